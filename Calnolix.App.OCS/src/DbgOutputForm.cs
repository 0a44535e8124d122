/*
 * Window that collects text lines in a multiline box, with a Clear button and a public progress
 * bar for callers to drive.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
	/// <summary>
	/// Summary description for DbgOutputForm.
	/// </summary>
	public class DbgOutputForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox tbOutput;
		private System.Windows.Forms.GroupBox gbCtrl;
		private System.Windows.Forms.Button btnClear;
		public System.Windows.Forms.ProgressBar progressBar1;

		public DbgOutputForm()
		{
			InitializeComponent();
		}
		private void btnClear_Click(object sender, System.EventArgs e)
		{
			tbOutput.Clear();
		}
		/// <summary>
		/// Callable from any thread: off the UI thread it re-enters itself through Invoke, which
		/// waits until the UI thread has appended the line. Each call adds str plus CRLF.
		/// </summary>
		public void SetText( string str)
		{
			if (Output.InvokeRequired)
			{
				SetTextCallback d = new SetTextCallback(SetText);
				this.Invoke(d, new object[] { str });
			}
			else
			{
				Output.Text += str + "\r\n";
			}
		}
		public TextBox Output
		{
			get {return tbOutput;}
			set {tbOutput = value;}
		}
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
		private void InitializeComponent() {
			this.tbOutput = new System.Windows.Forms.TextBox();
			this.gbCtrl = new System.Windows.Forms.GroupBox();
			this.btnClear = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.gbCtrl.SuspendLayout();
			this.SuspendLayout();
			// 
			// tbOutput
			// 
			this.tbOutput.AcceptsReturn = true;
			this.tbOutput.AcceptsTab = true;
			this.tbOutput.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tbOutput.Location = new System.Drawing.Point(0, 0);
			this.tbOutput.Multiline = true;
			this.tbOutput.Name = "tbOutput";
			this.tbOutput.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbOutput.Size = new System.Drawing.Size(409, 281);
			this.tbOutput.TabIndex = 0;
			this.tbOutput.WordWrap = false;
			// 
			// gbCtrl
			// 
			this.gbCtrl.Controls.Add(this.progressBar1);
			this.gbCtrl.Controls.Add(this.btnClear);
			this.gbCtrl.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.gbCtrl.Location = new System.Drawing.Point(0, 281);
			this.gbCtrl.Name = "gbCtrl";
			this.gbCtrl.Size = new System.Drawing.Size(409, 71);
			this.gbCtrl.TabIndex = 1;
			this.gbCtrl.TabStop = false;
			this.gbCtrl.Text = SingletonTranslator.Instance.translate("DbgOutputForm.gbCtrl.Text");
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(12, 36);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(75, 23);
			this.btnClear.TabIndex = 0;
			this.btnClear.Text = SingletonTranslator.Instance.translate("DbgOutputForm.btnClear.Text");
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(141, 36);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(256, 23);
			this.progressBar1.TabIndex = 1;
			// 
			// DbgOutputForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(409, 352);
			this.Controls.Add(this.tbOutput);
			this.Controls.Add(this.gbCtrl);
			this.Name = "DbgOutputForm";
			this.Text = SingletonTranslator.Instance.translate("DbgOutputForm.Text");
			this.gbCtrl.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		/// <summary>
		/// Matches SetText's signature so it can be passed to Invoke.
		/// </summary>
		private delegate void SetTextCallback(string str);
	}
}
