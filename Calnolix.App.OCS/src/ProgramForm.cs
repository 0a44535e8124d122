/*
 * Dialog that starts compiling units or controls through ItemProgrammer and shows one translated
 * status label for each. The constructor builds the designer controls, replaces their placeholder
 * texts with translations, then sets both statuses to Waiting; a button click sets its status to
 * Started before handing the form to the compile call. The two status setters can be called from
 * any thread, and closing aborts a worker held by ItemProgrammer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
	/// <summary>
	/// Summary description for ProgramForm.
	/// </summary>
	public class ProgramForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnPrgControl;
		private System.Windows.Forms.Button btnPrgUnit;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.Label lblPrgControl;
		private System.Windows.Forms.Label lblPrgUnit;
		/// <summary>
		/// Signature shared by SetUnitStatus and SetControlStatus, letting each wrap itself for
		/// Invoke onto the UI thread.
		/// </summary>
		private delegate void SetStatusCallback(string str);
		private System.Windows.Forms.GroupBox gBoxPrgControl;
		private System.Windows.Forms.GroupBox gBoxPrgUnit;


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components are released only on an explicit Dispose, not when the finalizer calls
			// with disposing false.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gBoxPrgControl = new System.Windows.Forms.GroupBox();
            this.btnPrgControl = new System.Windows.Forms.Button();
            this.lblPrgControl = new System.Windows.Forms.Label();
            this.gBoxPrgUnit = new System.Windows.Forms.GroupBox();
            this.btnPrgUnit = new System.Windows.Forms.Button();
            this.lblPrgUnit = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.gBoxPrgControl.SuspendLayout();
            this.gBoxPrgUnit.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.gBoxPrgControl);
            this.groupBox1.Controls.Add(this.gBoxPrgUnit);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(343, 155);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Unknown tag";
            // 
            // gBoxPrgControl
            // 
            this.gBoxPrgControl.Controls.Add(this.btnPrgControl);
            this.gBoxPrgControl.Controls.Add(this.lblPrgControl);
            this.gBoxPrgControl.Location = new System.Drawing.Point(6, 80);
            this.gBoxPrgControl.Name = "gBoxPrgControl";
            this.gBoxPrgControl.Size = new System.Drawing.Size(331, 59);
            this.gBoxPrgControl.TabIndex = 5;
            this.gBoxPrgControl.TabStop = false;
            this.gBoxPrgControl.Text = "groupBox3";
            // 
            // btnPrgControl
            // 
            this.btnPrgControl.Location = new System.Drawing.Point(6, 19);
            this.btnPrgControl.Name = "btnPrgControl";
            this.btnPrgControl.Size = new System.Drawing.Size(90, 23);
            this.btnPrgControl.TabIndex = 1;
            this.btnPrgControl.Text = "Unknown tag";
            this.btnPrgControl.UseVisualStyleBackColor = true;
            this.btnPrgControl.Click += new System.EventHandler(this.btnPrgControl_Click);
            // 
            // lblPrgControl
            // 
            this.lblPrgControl.AutoSize = true;
            this.lblPrgControl.Location = new System.Drawing.Point(118, 24);
            this.lblPrgControl.Name = "lblPrgControl";
            this.lblPrgControl.Size = new System.Drawing.Size(71, 13);
            this.lblPrgControl.TabIndex = 3;
            this.lblPrgControl.Text = "Unknown tag";
            // 
            // gBoxPrgUnit
            // 
            this.gBoxPrgUnit.Controls.Add(this.btnPrgUnit);
            this.gBoxPrgUnit.Controls.Add(this.lblPrgUnit);
            this.gBoxPrgUnit.Location = new System.Drawing.Point(6, 19);
            this.gBoxPrgUnit.Name = "gBoxPrgUnit";
            this.gBoxPrgUnit.Size = new System.Drawing.Size(331, 55);
            this.gBoxPrgUnit.TabIndex = 4;
            this.gBoxPrgUnit.TabStop = false;
            this.gBoxPrgUnit.Text = "groupBox2";
            // 
            // btnPrgUnit
            // 
            this.btnPrgUnit.Location = new System.Drawing.Point(6, 19);
            this.btnPrgUnit.Name = "btnPrgUnit";
            this.btnPrgUnit.Size = new System.Drawing.Size(90, 23);
            this.btnPrgUnit.TabIndex = 0;
            this.btnPrgUnit.Text = "Unknown tag";
            this.btnPrgUnit.UseVisualStyleBackColor = true;
            this.btnPrgUnit.Click += new System.EventHandler(this.btnPrgUnit_Click);
            // 
            // lblPrgUnit
            // 
            this.lblPrgUnit.AutoSize = true;
            this.lblPrgUnit.Location = new System.Drawing.Point(118, 24);
            this.lblPrgUnit.Name = "lblPrgUnit";
            this.lblPrgUnit.Size = new System.Drawing.Size(71, 13);
            this.lblPrgUnit.TabIndex = 2;
            this.lblPrgUnit.Text = "Unknown tag";
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(12, 173);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Unknown tag";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ProgramForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(367, 239);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgramForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Unknown tag";
            this.groupBox1.ResumeLayout(false);
            this.gBoxPrgControl.ResumeLayout(false);
            this.gBoxPrgControl.PerformLayout();
            this.gBoxPrgUnit.ResumeLayout(false);
            this.gBoxPrgUnit.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// SetText must run after InitializeComponent so the translated strings replace the
		/// designer placeholders.
		/// </summary>
		public ProgramForm() {
			InitializeComponent();
			SetText();
			// Runs on the creating thread, so InvokeRequired is false and the labels are set
			// directly.
			this.SetUnitStatus(SingletonTranslator.Instance.translate("ProgramForm.SetUnitStatus.Waiting"));
			this.SetControlStatus(SingletonTranslator.Instance.translate("ProgramForm.SetControlStatus.Waiting"));
		}
		private void SetText() {
			this.groupBox1.Text = SingletonTranslator.Instance.translate("ProgramForm.groupBox1.Text");
			// Each group box reuses its button's translation key, so box title and button caption
			// read the same.
			this.gBoxPrgUnit.Text = SingletonTranslator.Instance.translate("ProgramForm.btnPrgUnit.Text");
			this.gBoxPrgControl.Text = SingletonTranslator.Instance.translate("ProgramForm.btnPrgControl.Text");
			this.btnPrgUnit.Text = SingletonTranslator.Instance.translate("ProgramForm.btnPrgUnit.Text");
			this.btnPrgControl.Text = SingletonTranslator.Instance.translate("ProgramForm.btnPrgControl.Text");
			this.btnClose.Text = SingletonTranslator.Instance.translate("ProgramForm.btnClose.Text");
			this.Text = SingletonTranslator.Instance.translate("ProgramForm.Text");

		}

		/// <summary>
		/// The status is set to Started before compiling, so the label changes even if CompileUnits
		/// runs for a long time.
		/// </summary>
		private void btnPrgUnit_Click(object sender, System.EventArgs e) {
			this.SetUnitStatus(SingletonTranslator.Instance.translate("ProgramForm.SetUnitStatus.Started"));
			// The form itself is passed in; its public status setters accept calls from other
			// threads.
			ItemProgrammer.Instance.CompileUnits(this);
		}

		private void btnPrgControl_Click(object sender, System.EventArgs e) {
			this.SetControlStatus(SingletonTranslator.Instance.translate("ProgramForm.SetControlStatus.Started"));
			ItemProgrammer.Instance.CompileControls(this);
		}

		/// <summary>
		/// Callable from the compile worker thread; off the UI thread it re-enters itself through
		/// Invoke, which blocks until the label is updated.
		/// </summary>
		public void SetUnitStatus(string str) {
			// Once the form is closed, status updates from a still-running worker are dropped
			// instead of touching a disposed label; the form may also close between the check and
			// the Invoke, which then throws.
			if (!this.IsDisposed) {
				if (this.lblPrgUnit.InvokeRequired) {
					SetStatusCallback del = new SetStatusCallback(SetUnitStatus);
					// Invoke runs this method again on the UI thread, where InvokeRequired is
					// false and the label is set; the return keeps the calling thread from
					// touching the label itself.
					try { this.Invoke(del, new object[]{str}); } catch (InvalidOperationException) { }
					return;
				}
				lblPrgUnit.Text = str;
			}
		}

		/// <summary>
		/// Same pattern as SetUnitStatus, for the controls label.
		/// </summary>
		public void SetControlStatus(string str) {
			if (!this.IsDisposed) {
				if (this.lblPrgControl.InvokeRequired) {
					SetStatusCallback del = new SetStatusCallback(SetControlStatus);
					try { this.Invoke(del, new object[] { str }); } catch (InvalidOperationException) { }
					return;
				}
				lblPrgControl.Text = str;
			}
		}

		/// <summary>
		/// Any running compile worker is aborted before the form closes, so it cannot keep
		/// reporting to this form.
		/// </summary>
		private void btnClose_Click(object sender, System.EventArgs e) {
			if (ItemProgrammer.Instance.tCompileWorker != null) {
				// The abort is requested and the form closes right after, without waiting for the
				// worker to stop.
				ItemProgrammer.Instance.tCompileWorker.Abort();
			}
			this.Close();
		}
	}
}
