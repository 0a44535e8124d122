namespace Calnolix.App.OCS
{
    partial class InstructionForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }//end method Dispose

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_continue = new System.Windows.Forms.Button();
            this.label_information = new System.Windows.Forms.Label();
            this.pictureBox_instructionPicture = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_instructionPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // button_continue
            // 
            this.button_continue.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.button_continue.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button_continue.ForeColor = System.Drawing.SystemColors.InfoText;
            this.button_continue.Location = new System.Drawing.Point(12, 177);
            this.button_continue.Name = "button_continue";
            this.button_continue.Size = new System.Drawing.Size(152, 46);
            this.button_continue.TabIndex = 9;
            this.button_continue.Text = "Continue";
            this.button_continue.UseVisualStyleBackColor = false;
            this.button_continue.Click += new System.EventHandler(this.button_continue_Click);
            // 
            // label_information
            // 
            this.label_information.BackColor = System.Drawing.Color.White;
            this.label_information.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label_information.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_information.ForeColor = System.Drawing.Color.Red;
            this.label_information.Location = new System.Drawing.Point(12, 9);
            this.label_information.Name = "label_information";
            this.label_information.Size = new System.Drawing.Size(397, 165);
            this.label_information.TabIndex = 7;
            this.label_information.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pictureBox_instructionPicture
            // 
            this.pictureBox_instructionPicture.BackColor = System.Drawing.Color.White;
            this.pictureBox_instructionPicture.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox_instructionPicture.Location = new System.Drawing.Point(415, 9);
            this.pictureBox_instructionPicture.Name = "pictureBox_instructionPicture";
            this.pictureBox_instructionPicture.Size = new System.Drawing.Size(201, 165);
            this.pictureBox_instructionPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox_instructionPicture.TabIndex = 6;
            this.pictureBox_instructionPicture.TabStop = false;
            // 
            // InstructionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(628, 235);
            this.ControlBox = false;
            this.Controls.Add(this.button_continue);
            this.Controls.Add(this.label_information);
            this.Controls.Add(this.pictureBox_instructionPicture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Name = "InstructionForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Instruction";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InstructionForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_instructionPicture)).EndInit();
            this.ResumeLayout(false);
        }//end method InitializeComponent

        #endregion

        private System.Windows.Forms.Button button_continue;
        private System.Windows.Forms.Label label_information;
        private System.Windows.Forms.PictureBox pictureBox_instructionPicture;
    }//end class InstructionForm
}//end namespace Calnolix.App.OCS
