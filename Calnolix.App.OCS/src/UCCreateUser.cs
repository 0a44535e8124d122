/*
 * UCCreateUser collects a user name, password and language, checks each against fixed character
 * rules with error icons, and adds a new User to the shared UserManager table. The Add button runs
 * all checks and builds the user with a hashed password, access level 0 and not hidden. It then
 * resets the fields and raises AuthUserConfirmed. A duplicate name comes back from the table as an
 * ArgumentException and is shown in a message box. The language list is filled once from the
 * translator when the control is built.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Calnolix.App.OCS
{
	/// <summary>
	/// User control for adding new users to the system
	/// </summary>
	public class UCCreateUser : System.Windows.Forms.UserControl
	{
		public delegate void AuthUserEvent();
		public event AuthUserEvent AuthUserConfirmed;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.TextBox tBoxUserName;
		private System.Windows.Forms.TextBox tBoxPassword;
		private System.Windows.Forms.ComboBox cBoxLanguage;
		private System.Windows.Forms.Label lblHeading;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.Button btnCancel;


		public UCCreateUser()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it fills cBoxLanguage, which must exist
			// first.
			InitializeData();
		}
		//! Prefetch data for controls
		private void InitializeData()
		{
			foreach(String s in SingletonTranslator.Instance.Languages) {
				// Languages are added as plain strings; the chosen one is later stored on the User
				// through SelectedItem.ToString().
				cBoxLanguage.Items.Add(s);
			}
		}
        private void AddUser()
        {
            try
            {
                // Callers must validate first, because SelectedItem is dereferenced here. The text
                // box holds the plain password, and only its hash reaches the table.
                UserManager.Instance.AddUser(new User(
                    tBoxUserName.Text,
                    Security.Instance.GeneratePasswordHash(tBoxPassword.Text),
                    cBoxLanguage.SelectedItem.ToString(),
                    0,
                    false));
            }
            catch
            {
                throw;
            }
            // Reached only when the add did not throw, so a rejected name leaves the entered
            // values in place for correction.
            tBoxUserName.Clear();
            tBoxPassword.Clear();
            // The combo has at least one item here, since ValidateLanguage required a selection.
            cBoxLanguage.SelectedIndex = 0;
            // Removes any error icons left from earlier validation, so the empty form shows none.
            errorProvider1.SetError(this.tBoxUserName, "");
            errorProvider1.SetError(this.tBoxPassword, "");
        }
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			if (ValidateInput()) {
                try
                {
                    this.AddUser();
                    // Raised only after a successful add; with no subscriber this call throws, and
                    // the second catch below then shows that error.
                    AuthUserConfirmed();
                }
                catch (ArgumentException)
                {
                    // A duplicate name makes the user table throw this.
                    MessageBox.Show("Username exists, please choose another username.");
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
			}
		}

		private void tBoxUserName_TextChanged(object sender, System.EventArgs e)
		{
			TextBox tb	= (TextBox)sender;
			ValidateUserName(tb.Text);
		}

		private void tBoxPassword_TextChanged(object sender, System.EventArgs e)
		{
			TextBox tb	= (TextBox)sender;
			ValidatePassword(tb.Text);
		}
		private bool ValidateInput() {
			// The checks short-circuit: if the name fails, the password and language are not
			// checked and their icons keep their last state.
			if (ValidateUserName(tBoxUserName.Text)	&&	ValidatePassword(tBoxPassword.Text)	&&	ValidateLanguage())
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns true only for a non-empty string of ASCII letters and digits. Example: 'joe.b'
		/// stops at '.', sets the character message and returns false; an empty string gets the
		/// empty message instead.
		/// </summary>
		private bool ValidateUserName(String source) {
			bool errorOccurred		= false;
			String errStatus		= null;
			String errChar			= "Only characters a-z,A-Z,0-9 are allowed";
			String errEmpty			= "Username can not be empty";
			if (source != "") {
				foreach(char c in source) {
					if (!CharIs09(c) && !CharIsaz(c) && !CharIsAZ(c))
					{
						errorOccurred = true;
						errStatus	= errChar;
						break;
					}
				}
			} else {
					errorOccurred = true;
					errStatus		= errEmpty;
			}
			if (errorOccurred) {
				// The icon settings are reapplied on each failure, and BlinkIfDifferentError makes
				// the icon blink when a different message replaces the current one.
				errorProvider1.SetIconAlignment(tBoxUserName, ErrorIconAlignment.MiddleRight);
				errorProvider1.SetIconPadding(tBoxUserName, 2);
				errorProvider1.BlinkStyle	= ErrorBlinkStyle.BlinkIfDifferentError;
				errorProvider1.SetError(tBoxUserName, errStatus);
				return false;
			} else {
				// An empty string clears the icon for this box.
				errorProvider1.SetError(tBoxUserName, "");
				return true;
            }
		}
		/// <summary>
		/// Follows the name check but also accepts CharIsSpecial. Example: 'pa ss' fails at the
		/// space (code 32), which lies below the allowed symbol range.
		/// </summary>
		private bool ValidatePassword(String source) {
			bool errorOccurred		= false;
			String errStatus		= null;
			String errChar			= "Only characters a-z,A-Z,0-9 and !" + '"' + "#$%&'()*+,-./ are allowed";
			String errEmpty			= "Password can not be empty";
			if (source != "") {
				foreach(char c in source) {
					if (!CharIs09(c) && !CharIsaz(c) && !CharIsAZ(c) && !CharIsSpecial(c))
					{
						errorOccurred = true;
						errStatus	= errChar;
						break;
					}
				}
			} else {
				errorOccurred = true;
				errStatus		= errEmpty;
			}
			if (errorOccurred) {
				errorProvider1.SetIconAlignment(tBoxPassword, ErrorIconAlignment.MiddleRight);
				errorProvider1.SetIconPadding(tBoxPassword, 2);
				errorProvider1.BlinkStyle	= ErrorBlinkStyle.BlinkIfDifferentError;
				errorProvider1.SetError(tBoxPassword, errStatus);
				return false;
			} else {
				errorProvider1.SetError(tBoxPassword, "");
				return true;
			}
		}
		private bool ValidateLanguage() {
			// The check is on SelectedItem, not on the combo's text.
			if (cBoxLanguage.SelectedItem == null) {
				errorProvider1.SetIconAlignment(cBoxLanguage, ErrorIconAlignment.MiddleRight);
				errorProvider1.SetIconPadding(cBoxLanguage, 2);
				errorProvider1.BlinkStyle	= ErrorBlinkStyle.BlinkIfDifferentError;
				errorProvider1.SetError(cBoxLanguage, "Please choose language");
				return false;
			} else {
				errorProvider1.SetError(cBoxLanguage, "");
				return true;
			}
		}
		/// <summary>
		/// These range checks cover ASCII only, so letters such as 'é' are rejected.
		/// </summary>
		private bool CharIsAZ(char c) {
			if (c >= 'A' && c <= 'Z')
				return true;
			else
				return false;
		}
		private bool CharIsaz(char c) {
			if (c >= 'a' && c <= 'z')
				return true;
			else
				return false;
		}
		private bool CharIs09(char c) {
			if (c >= '0' && c <= '9')
				return true;
			else
				return false;
		}
		/// <summary>
		/// '!' to '/' spans codes 33 to 47, the exact symbols listed in the password error text.
		/// </summary>
		private bool CharIsSpecial(char c) {
			if (c >= '!' && c <= '/')
				return true;
			else
				return false;
		}
		/// <summary>
		/// Gets or sets the bold heading text shown above the fields.
		/// </summary>
		public string Message {
			get { return lblHeading.Text; }
			set { lblHeading.Text = value; }
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.components = new System.ComponentModel.Container();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.btnAdd = new System.Windows.Forms.Button();
			this.tBoxUserName = new System.Windows.Forms.TextBox();
			this.tBoxPassword = new System.Windows.Forms.TextBox();
			this.cBoxLanguage = new System.Windows.Forms.ComboBox();
			this.lblHeading = new System.Windows.Forms.Label();
			this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// lblLanguage
			// 
			this.lblLanguage.AutoSize = true;
			this.lblLanguage.Location = new System.Drawing.Point(259, 35);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(55, 13);
			this.lblLanguage.TabIndex = 12;
			this.lblLanguage.Text = "Language";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(138, 36);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 13);
			this.label2.TabIndex = 9;
			this.label2.Text = "Password";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(17, 36);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 13);
			this.label1.TabIndex = 11;
			this.label1.Text = "User Name";
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(241, 87);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(68, 23);
			this.btnAdd.TabIndex = 10;
			this.btnAdd.Text = "Add User";
			this.btnAdd.UseVisualStyleBackColor = true;
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// tBoxUserName
			// 
			this.tBoxUserName.Location = new System.Drawing.Point(20, 52);
			this.tBoxUserName.Name = "tBoxUserName";
			this.tBoxUserName.Size = new System.Drawing.Size(100, 20);
			this.tBoxUserName.TabIndex = 6;
			// 
			// tBoxPassword
			// 
			this.tBoxPassword.Location = new System.Drawing.Point(141, 51);
			this.tBoxPassword.Name = "tBoxPassword";
			this.tBoxPassword.Size = new System.Drawing.Size(100, 20);
			this.tBoxPassword.TabIndex = 7;
			this.tBoxPassword.UseSystemPasswordChar = true;
			// 
			// cBoxLanguage
			// 
			this.cBoxLanguage.FormattingEnabled = true;
			this.cBoxLanguage.Location = new System.Drawing.Point(262, 51);
			this.cBoxLanguage.Name = "cBoxLanguage";
			this.cBoxLanguage.Size = new System.Drawing.Size(121, 21);
			this.cBoxLanguage.TabIndex = 8;
			// 
			// lblHeading
			// 
			this.lblHeading.AutoSize = true;
			this.lblHeading.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblHeading.Location = new System.Drawing.Point(17, 14);
			this.lblHeading.Name = "lblHeading";
			this.lblHeading.Size = new System.Drawing.Size(41, 13);
			this.lblHeading.TabIndex = 13;
			this.lblHeading.Text = "label3";
			// 
			// errorProvider1
			// 
			this.errorProvider1.ContainerControl = this;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(315, 87);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(68, 23);
			this.btnCancel.TabIndex = 14;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// UCCreateUser
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblHeading);
			this.Controls.Add(this.lblLanguage);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.tBoxUserName);
			this.Controls.Add(this.tBoxPassword);
			this.Controls.Add(this.cBoxLanguage);
			this.Name = "UCCreateUser";
			this.Size = new System.Drawing.Size(403, 118);
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
