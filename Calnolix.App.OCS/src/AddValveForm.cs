/*
 * Dialog that lists valve models from ItemRegistry.Instance.ValveTypes, previews the chosen one
 * and, on accept, builds an ItemHandler from it. Picking a list entry fills the name box, the
 * image group title and the picture from the matching XmlValveDescriptor. Typing in the search box
 * rebuilds the list with the matching models. The placeholder texts set in InitializeComponent are
 * replaced by translated ones once the controls exist.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
	/// <summary>
	/// Summary description for AddValveForm.
	/// </summary>
	public class AddValveForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox gBoxImage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnAccept;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.GroupBox gBoxSelectValve;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBox2;
		/// <summary>
		/// Control given by the caller and handed on unchanged to each ItemHandler made on accept.
		/// </summary>
		private Control parent = null;

		#region Windows Form Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Form Initializor

		private void InitializeComponent() {
			this.panel1 = new System.Windows.Forms.Panel();
			this.gBoxSelectValve = new System.Windows.Forms.GroupBox();
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBox2 = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnAccept = new System.Windows.Forms.Button();
			this.gBoxImage = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1.SuspendLayout();
			this.gBoxSelectValve.SuspendLayout();
			this.gBoxImage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.gBoxSelectValve);
			this.panel1.Controls.Add(this.btnCancel);
			this.panel1.Controls.Add(this.btnAccept);
			this.panel1.Controls.Add(this.gBoxImage);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(421, 432);
			this.panel1.TabIndex = 0;
			// 
			// gBoxSelectValve
			// 
			this.gBoxSelectValve.Controls.Add(this.listBox1);
			this.gBoxSelectValve.Controls.Add(this.label3);
			this.gBoxSelectValve.Controls.Add(this.textBox2);
			this.gBoxSelectValve.Controls.Add(this.label2);
			this.gBoxSelectValve.Controls.Add(this.label1);
			this.gBoxSelectValve.Controls.Add(this.textBox1);
			this.gBoxSelectValve.Location = new System.Drawing.Point(12, 12);
			this.gBoxSelectValve.Name = "gBoxSelectValve";
			this.gBoxSelectValve.Size = new System.Drawing.Size(397, 154);
			this.gBoxSelectValve.TabIndex = 7;
			this.gBoxSelectValve.TabStop = false;
			this.gBoxSelectValve.Text = "Unknown tag";
			// 
			// listBox1
			// 
			this.listBox1.FormattingEnabled = true;
			this.listBox1.Location = new System.Drawing.Point(92, 21);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(120, 95);
			this.listBox1.TabIndex = 6;
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(218, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(71, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Unknown tag";
			// 
			// textBox2
			// 
			this.textBox2.Location = new System.Drawing.Point(280, 21);
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(100, 20);
			this.textBox2.TabIndex = 4;
			this.textBox2.TextChanged += new System.EventHandler(this.textBox2_TextChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(10, 131);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(71, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "Unknown tag";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(71, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Unknown tag";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(92, 128);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(100, 20);
			this.textBox1.TabIndex = 3;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(334, 406);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Unknown tag";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnAccept
			// 
			this.btnAccept.Location = new System.Drawing.Point(253, 406);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(75, 23);
			this.btnAccept.TabIndex = 5;
			this.btnAccept.Text = "Unknown tag";
			this.btnAccept.UseVisualStyleBackColor = true;
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// gBoxImage
			// 
			this.gBoxImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.gBoxImage.Controls.Add(this.pictureBox1);
			this.gBoxImage.Location = new System.Drawing.Point(12, 172);
			this.gBoxImage.Name = "gBoxImage";
			this.gBoxImage.Size = new System.Drawing.Size(397, 228);
			this.gBoxImage.TabIndex = 4;
			this.gBoxImage.TabStop = false;
			this.gBoxImage.Text = "Unknown tag";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(3, 16);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(391, 209);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// AddValveForm
			// 
			this.AcceptButton = this.btnAccept;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(421, 432);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddValveForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Unknown tag";
			this.panel1.ResumeLayout(false);
			this.gBoxSelectValve.ResumeLayout(false);
			this.gBoxSelectValve.PerformLayout();
			this.gBoxImage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
		#endregion
		/// <summary>
		/// InitializeComponent must run first, because filling listBox1 and setting the translated
		/// texts both use the controls it creates.
		/// </summary>
		public AddValveForm(Control myParent)
		{
			this.InitializeComponent();
			this.parent = myParent;
			this.InitializeDataFields();

			this.SetText();
		}

		private void SetText()
		{
			this.gBoxSelectValve.Text = SingletonTranslator.Instance.translate("AddValveForm.gBoxSelectValve.Text");
			this.label3.Text = SingletonTranslator.Instance.translate("AddValveForm.label3.Text");
			this.label2.Text = SingletonTranslator.Instance.translate("AddValveForm.label2.Text");
			this.label1.Text = SingletonTranslator.Instance.translate("AddValveForm.label1.Text");
			this.btnCancel.Text = SingletonTranslator.Instance.translate("AddValveForm.btnCancel.Text");
			this.btnAccept.Text = SingletonTranslator.Instance.translate("AddValveForm.btnAccept.Text");
			this.gBoxImage.Text = SingletonTranslator.Instance.translate("AddValveForm.gBoxImage.Text");
			this.Text = SingletonTranslator.Instance.translate("AddValveForm.Text");
		}
		private void InitializeDataFields()
		{
			foreach ( XmlValveDescriptor vd in ItemRegistry.Instance.ValveTypes )
			{
				listBox1.Items.Add( vd.Model );
			}
		}
		#region Form Event Handler
		private void btnAccept_Click(object sender, System.EventArgs e)
		{
			if ( listBox1.SelectedItem != null )
			{
				// The list holds only model strings, so the descriptor is looked up again by
				// model, paired with whatever name is now in textBox1. The dialog closes only on
				// this path, so Accept with nothing selected does nothing.
				new ItemHandler(ItemRegistry.Instance.GetValveDescriptor(listBox1.SelectedItem.ToString()), textBox1.Text, parent, true);
				Close();
			}
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		#endregion
		private void listBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if ( listBox1.SelectedItem != null )
			{
				XmlValveDescriptor vd = ItemRegistry.Instance.GetValveDescriptor(listBox1.SelectedItem.ToString());
				textBox1.Text = vd.Name;
				gBoxImage.Text = vd.Model;
				pictureBox1.BackgroundImage = vd.Img;
			}
		}
		private void textBox2_TextChanged(object sender, System.EventArgs e)
		{
			// The handler is detached while the list is cleared and refilled so that rebuilding
			// does not run the preview code. The old selection is lost, and the preview keeps the
			// last valve shown.
			listBox1.SelectedIndexChanged -= new System.EventHandler( listBox1_SelectedIndexChanged );
			string searchKey = textBox2.Text;
			listBox1.Items.Clear();
			foreach ( XmlValveDescriptor vd in ItemRegistry.Instance.ValveTypes )
			{
				// Contains is case-sensitive, and an empty search key matches every model, so
				// emptying the box restores the full list.
				if ( vd.Model.Contains( searchKey ) )
				{
					listBox1.Items.Add( vd.Model );
				}
			}
			listBox1.SelectedIndexChanged += new System.EventHandler( listBox1_SelectedIndexChanged );
		}
	}
}
