using System;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Asks for a user name and password and checks them against UserManager.UserTable. The user
    /// found becomes UserManager.CurrentUser; Cancel ends the program.
    /// </summary>
    public class LoginForm : Form
    {
        public LoginForm()
        {
            InitializeComponent();
            this.Text = CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion;
            this.lblUserName.Text = SingletonTranslator.Instance.translate("LoginForm.lblUserName.Text");
            this.lblPassword.Text = SingletonTranslator.Instance.translate("LoginForm.lblPassword.Text");
            this.btnLogin.Text = SingletonTranslator.Instance.translate("LoginForm.btnLogin.Text");
            this.btnCancel.Text = SingletonTranslator.Instance.translate("AddDAForm.btnCancel.Text");
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            User user = (User)UserManager.UserTable[tBoxUserName.Text];
            if (user == null || !Security.Instance.ValidateUserPassword(tBoxPassword.Text, user.PassHash))
            {
                lblError.Text = SingletonTranslator.Instance.translate("LoginForm.Wrong");
                tBoxPassword.Clear();
                return;
            }
            UserManager.CurrentUser = user;
            this.DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        private Label lblUserName;
        private Label lblPassword;
        private Label lblError;
        private TextBox tBoxUserName;
        private TextBox tBoxPassword;
        private Button btnLogin;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            this.tBoxUserName = new System.Windows.Forms.TextBox();
            this.tBoxPassword = new System.Windows.Forms.TextBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblUserName
            // 
            this.lblUserName.Location = new System.Drawing.Point(12, 15);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(90, 20);
            this.lblUserName.TabIndex = 0;
            // 
            // tBoxUserName
            // 
            this.tBoxUserName.Location = new System.Drawing.Point(108, 12);
            this.tBoxUserName.Name = "tBoxUserName";
            this.tBoxUserName.Size = new System.Drawing.Size(160, 20);
            this.tBoxUserName.TabIndex = 1;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(12, 41);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(90, 20);
            this.lblPassword.TabIndex = 2;
            // 
            // tBoxPassword
            // 
            this.tBoxPassword.Location = new System.Drawing.Point(108, 38);
            this.tBoxPassword.Name = "tBoxPassword";
            this.tBoxPassword.PasswordChar = '*';
            this.tBoxPassword.Size = new System.Drawing.Size(160, 20);
            this.tBoxPassword.TabIndex = 3;
            // 
            // lblError
            // 
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Location = new System.Drawing.Point(12, 66);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(256, 20);
            this.lblError.TabIndex = 4;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(112, 92);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(75, 23);
            this.btnLogin.TabIndex = 5;
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(193, 92);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnLogin;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(280, 127);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.tBoxUserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.tBoxPassword);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
