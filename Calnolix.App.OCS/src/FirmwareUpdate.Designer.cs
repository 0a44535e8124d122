namespace Calnolix.App.OCS
{
    partial class FirmwareUpdate
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPageVerInfo;
        private System.Windows.Forms.TabPage tabPageRevInfo;
        private System.Windows.Forms.Button btnUpdateSel;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.DataGridView GridViewDevice;
        private System.Windows.Forms.TextBox tbVersionInfo;
        private System.Windows.Forms.TextBox tbRevisionInfo;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private PanelHeader panelHeader1;
        private PanelHeader panelHeader3;
        private PanelHeader panelHeader2;
        private System.Windows.Forms.Panel panel1;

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
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageVerInfo = new System.Windows.Forms.TabPage();
            this.tbVersionInfo = new System.Windows.Forms.TextBox();
            this.tabPageRevInfo = new System.Windows.Forms.TabPage();
            this.tbRevisionInfo = new System.Windows.Forms.TextBox();
            this.btnUpdateSel = new System.Windows.Forms.Button();
            this.btnSearch = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.GridViewDevice = new System.Windows.Forms.DataGridView();
            this.panelHeader1 = new Calnolix.App.OCS.PanelHeader();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelHeader3 = new Calnolix.App.OCS.PanelHeader();
            this.panelHeader2 = new Calnolix.App.OCS.PanelHeader();
            this.tabControl1.SuspendLayout();
            this.tabPageVerInfo.SuspendLayout();
            this.tabPageRevInfo.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridViewDevice)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageVerInfo);
            this.tabControl1.Controls.Add(this.tabPageRevInfo);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabControl1.Location = new System.Drawing.Point(1, 26);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(340, 194);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPageVerInfo
            // 
            this.tabPageVerInfo.Controls.Add(this.tbVersionInfo);
            this.tabPageVerInfo.Location = new System.Drawing.Point(4, 22);
            this.tabPageVerInfo.Name = "tabPageVerInfo";
            this.tabPageVerInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageVerInfo.Size = new System.Drawing.Size(332, 168);
            this.tabPageVerInfo.TabIndex = 0;
            this.tabPageVerInfo.Text = "Version Info";
            this.tabPageVerInfo.UseVisualStyleBackColor = true;
            // 
            // tbVersionInfo
            // 
            this.tbVersionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbVersionInfo.Location = new System.Drawing.Point(3, 3);
            this.tbVersionInfo.Multiline = true;
            this.tbVersionInfo.Name = "tbVersionInfo";
            this.tbVersionInfo.ReadOnly = true;
            this.tbVersionInfo.Size = new System.Drawing.Size(326, 162);
            this.tbVersionInfo.TabIndex = 0;
            // 
            // tabPageRevInfo
            // 
            this.tabPageRevInfo.Controls.Add(this.tbRevisionInfo);
            this.tabPageRevInfo.Location = new System.Drawing.Point(4, 22);
            this.tabPageRevInfo.Name = "tabPage2";
            this.tabPageRevInfo.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageRevInfo.Size = new System.Drawing.Size(332, 168);
            this.tabPageRevInfo.TabIndex = 1;
            this.tabPageRevInfo.Text = "Change Log";
            this.tabPageRevInfo.UseVisualStyleBackColor = true;
            // 
            // tbRevisionInfo
            // 
            this.tbRevisionInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbRevisionInfo.Location = new System.Drawing.Point(3, 3);
            this.tbRevisionInfo.Multiline = true;
            this.tbRevisionInfo.Name = "tbRevisionInfo";
            this.tbRevisionInfo.ReadOnly = true;
            this.tbRevisionInfo.Size = new System.Drawing.Size(326, 162);
            this.tbRevisionInfo.TabIndex = 0;
            // 
            // btnUpdateSel
            // 
            this.btnUpdateSel.Location = new System.Drawing.Point(92, 12);
            this.btnUpdateSel.Name = "btnUpdateSel";
            this.btnUpdateSel.Size = new System.Drawing.Size(101, 41);
            this.btnUpdateSel.TabIndex = 1;
            this.btnUpdateSel.Text = "Update Selected";
            this.btnUpdateSel.UseVisualStyleBackColor = true;
            this.btnUpdateSel.Click += new System.EventHandler(this.btnUpdateSel_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(12, 12);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 41);
            this.btnSearch.TabIndex = 0;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.GridViewDevice);
            this.splitContainer1.Panel1.Controls.Add(this.panelHeader1);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Panel2.Controls.Add(this.panelHeader3);
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Panel2.Controls.Add(this.panelHeader2);
            this.splitContainer1.Panel2.Padding = new System.Windows.Forms.Padding(1);
            this.splitContainer1.Size = new System.Drawing.Size(803, 589);
            this.splitContainer1.SplitterDistance = 457;
            this.splitContainer1.TabIndex = 4;
            // 
            // GridViewDevice
            // 
            this.GridViewDevice.AllowUserToAddRows = false;
            this.GridViewDevice.AllowUserToDeleteRows = false;
            this.GridViewDevice.AllowUserToResizeRows = false;
            this.GridViewDevice.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.GridViewDevice.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.GridViewDevice.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridViewDevice.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GridViewDevice.Location = new System.Drawing.Point(1, 26);
            this.GridViewDevice.MultiSelect = false;
            this.GridViewDevice.Name = "GridViewDevice";
            this.GridViewDevice.ReadOnly = true;
            this.GridViewDevice.RowHeadersVisible = false;
            this.GridViewDevice.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridViewDevice.Size = new System.Drawing.Size(455, 562);
            this.GridViewDevice.TabIndex = 0;
            this.GridViewDevice.SelectionChanged += new System.EventHandler(this.GridViewDevice_SelectionChanged);
            this.GridViewDevice.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.GridViewDevice_CellContentClick);
            // 
            // panelHeader1
            // 
            this.panelHeader1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader1.Location = new System.Drawing.Point(1, 1);
            this.panelHeader1.Name = "panelHeader1";
            this.panelHeader1.Size = new System.Drawing.Size(455, 25);
            this.panelHeader1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.btnSearch);
            this.panel1.Controls.Add(this.btnUpdateSel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(1, 245);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(340, 64);
            this.panel1.TabIndex = 4;
            // 
            // panelHeader3
            // 
            this.panelHeader3.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader3.Location = new System.Drawing.Point(1, 220);
            this.panelHeader3.Name = "panelHeader3";
            this.panelHeader3.Size = new System.Drawing.Size(340, 25);
            this.panelHeader3.TabIndex = 3;
            // 
            // panelHeader2
            // 
            this.panelHeader2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader2.Location = new System.Drawing.Point(1, 1);
            this.panelHeader2.Name = "panelHeader2";
            this.panelHeader2.Size = new System.Drawing.Size(340, 25);
            this.panelHeader2.TabIndex = 2;
            // 
            // FirmwareUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(243)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.splitContainer1);
            this.Name = "FirmwareUpdate";
            this.Size = new System.Drawing.Size(803, 589);
            this.tabControl1.ResumeLayout(false);
            this.tabPageVerInfo.ResumeLayout(false);
            this.tabPageVerInfo.PerformLayout();
            this.tabPageRevInfo.ResumeLayout(false);
            this.tabPageRevInfo.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.GridViewDevice)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
