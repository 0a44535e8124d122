/*
 * User control for installing an update archive. The user picks an .olz file, the update button
 * extracts it into the temp folder under the root path, and the user is then asked whether to
 * close the application. The button stays disabled until the path text changes. InstallUpdate
 * checks every entry path against the temp folder before deleting the old folder and extracting.
 * Any failure is wrapped in an exception that the click handler shows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Calnolix.App.OCS
{
	public class UCUpdate : UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public UCUpdate()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// The update button stays disabled until a path is typed or browsed.
			btnUpdate.Enabled = false;

		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.tBoxUpdatePath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnBrowse);
            this.groupBox1.Controls.Add(this.btnUpdate);
            this.groupBox1.Controls.Add(this.tBoxUpdatePath);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(399, 105);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = SingletonTranslator.Instance.translate("UCUpdate.groupBox1.Text");
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(295, 42);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(24, 19);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = SingletonTranslator.Instance.translate("UCUpdate.btnBrowse.Text");
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // btnUpdate
            // 
            this.btnUpdate.Location = new System.Drawing.Point(6, 68);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(75, 23);
            this.btnUpdate.TabIndex = 2;
            this.btnUpdate.Text = SingletonTranslator.Instance.translate("UCUpdate.btnUpdate.Text");
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // tBoxUpdatePath
            // 
            this.tBoxUpdatePath.Location = new System.Drawing.Point(6, 42);
            this.tBoxUpdatePath.Name = "tBoxUpdatePath";
            this.tBoxUpdatePath.Size = new System.Drawing.Size(283, 20);
            this.tBoxUpdatePath.TabIndex = 1;
            this.tBoxUpdatePath.TextChanged += new System.EventHandler(this.tBoxUpdatePath_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 26);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = SingletonTranslator.Instance.translate("UCUpdate.label1.Text");
            // 
            // UCUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "UCUpdate";
            this.Size = new System.Drawing.Size(405, 300);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

        private Button btnBrowse;
        private Button btnUpdate;
        private System.Windows.Forms.TextBox tBoxUpdatePath;
        private GroupBox groupBox1;
        private Label label1;

        #region Event handlers

        private void btnBrowse_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDlg = new System.Windows.Forms.OpenFileDialog();
            openFileDlg.InitialDirectory = CalnolixSettings.RootPath;
            openFileDlg.Filter = "Calnolix Compressed Archive files (*.olz)|*.olz";
            openFileDlg.FilterIndex = 2;
            openFileDlg.DefaultExt = "olz";
            openFileDlg.Multiselect = false;
            openFileDlg.RestoreDirectory = true;
            if (openFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    if (openFileDlg.CheckFileExists)
                    {
                        // Setting the path raises TextChanged, which enables the update button.
                        tBoxUpdatePath.Text = openFileDlg.FileName;
                    }
                }
                catch (Exception error)
                {
                    MessageBox.Show("Error: Could not read file from disk. Original error: " + error.Message);
                }
            }
            openFileDlg.Dispose();
        }

        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            if (tBoxUpdatePath.Text != null)
            {
                try
                {
                    InstallUpdate(tBoxUpdatePath.Text);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // On failure the restart question is skipped.
                    return;
                }
                if (MessageBox.Show("Update requires a restart. Restart Now?", "Update Complete", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    try
                    {
                        // Closing is attempted only when the application allows it; otherwise a
                        // Yes answer has no effect.
                        if (Application.AllowQuit)
                        {
                            Application.Exit(new CancelEventArgs(true));
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error closing application: " + ex.Message);
                    }
                }
            }

        }

        #endregion

        public void InstallUpdate(string fileName)
        {
            try
            {
                // Disabled while extracting; it is enabled again only by a change of the path
                // text.
                btnUpdate.Enabled = false;
                //Use the sharpziplib to extract the archive into the temp folder
                FastZip fz = new FastZip();

                // Entries are checked before the old temp folder is deleted, so a rejected archive
                // leaves that folder as it was.
                CheckEntryPaths(fileName, CalnolixSettings.RootPath + "\\temp");

                if (Directory.Exists(CalnolixSettings.RootPath + "\\temp"))
                {
                    // Removes the previous extraction so no files from an earlier update remain.
                    Directory.Delete(CalnolixSettings.RootPath + "\\temp", true);
                }
                // A null file filter extracts all entries.
                fz.ExtractZip(fileName, CalnolixSettings.RootPath + "\\temp", null); //no filter
            }
            catch (Exception er)
            {
                // Any failure, including a rejected entry path, reaches the caller as this
                // exception, with the original as the inner exception.
                throw new Exception("Error while extracting files " + fileName, er);
            }
        }

        /// <summary>
        /// Throws if any archive entry would resolve to a path outside the target folder; nothing
        /// is extracted here.
        /// </summary>
        private static void CheckEntryPaths(string fileName, string targetDirectory)
        {
            // Full path with exactly one trailing separator, so a sibling folder such as temp2
            // does not pass the prefix test for temp.
            string basePath = Path.GetFullPath(targetDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            ZipFile zf = new ZipFile(fileName);
            try
            {
                foreach (ZipEntry entry in zf)
                {
                    string entryName = entry.Name.Replace('/', Path.DirectorySeparatorChar);
                    // GetFullPath resolves ".." parts, so an entry named "../x" ends up in the
                    // root folder itself and fails the prefix test.
                    string entryPath = Path.GetFullPath(Path.Combine(basePath, entryName));
                    // Case is ignored because Windows compares paths case-insensitively.
                    if (!entryPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new InvalidDataException("Archive entry " + entry.Name + " lies outside the extraction folder");
                    }
                }
            }
            finally
            {
                // Closes the archive both on success and when an entry is rejected.
                zf.Close();
            }
        }

        private void clearfolders()
        {
            if (Directory.Exists(CalnolixSettings.RootPath + "\\temp"))
            {
                Directory.Delete(CalnolixSettings.RootPath + "\\temp", true);
            }
        }

        private void tBoxUpdatePath_TextChanged(object sender, EventArgs e)
        {
            if (((TextBox)sender).Text != null)
            {
                // Any change to the path text enables the update button.
                btnUpdate.Enabled = true;
            }
        }
	}
}
