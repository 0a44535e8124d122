using System;
using System.Windows.Forms;
using Calnolix.Interop;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Help > About: the program's name and version, the CAN driver's version and the licence
    /// holder.
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
            this.Text = SingletonTranslator.Instance.translate("MainWindow.aboutToolStripMenuItem.Text");
            this.btnClose.Text = SingletonTranslator.Instance.translate("ProgramForm.btnClose.Text");
            this.lblAbout.Text = CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion + "." + CalnolixSettings.AppMinorVersion + "\n\n"
                + SingletonTranslator.Instance.translate("AboutForm.Driver") + ": " + UsbCan.Version() + "\n"
                + SingletonTranslator.Instance.translate("AboutForm.Licence") + ": " + UserManager.Global.Name + " " + UserManager.Global.Company;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        private Label lblAbout;
        private Button btnClose;

        private void InitializeComponent()
        {
            this.lblAbout = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblAbout
            // 
            this.lblAbout.Location = new System.Drawing.Point(12, 12);
            this.lblAbout.Name = "lblAbout";
            this.lblAbout.Size = new System.Drawing.Size(296, 80);
            this.lblAbout.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(233, 98);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(320, 133);
            this.Controls.Add(this.lblAbout);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
