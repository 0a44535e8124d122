/*
 * Records received CAN messages into an encrypted log file, controlled from a form with Start,
 * Stop and Close buttons. StartLogger opens the encrypted stream for the entered name, writes a
 * header row and starts a background thread running LoggWorker. LoggWorker polls the CAN interface
 * and appends one tab-separated row per message with a non-zero id. The worker and the UI thread
 * share the stream and the size label, and label updates and stopping are passed to the UI thread
 * with Invoke. StopLogger ends the thread, closes the stream and then passes the file path to
 * writeMD5ToFile.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Resources;
using System.ComponentModel;
using System.Drawing;
using static Calnolix.Interop.UsbCan;


namespace Calnolix.App.OCS
{
	public class CanLoggerForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Null while no logger runs; StartLogger and StopLogger both test it, so a repeated Start
        /// or Stop does nothing.
        /// </summary>
        private Thread tLogger = null;
        /// <summary>
        /// Opened by CreateFileStream and set back to null when the logger stops, so it only holds
        /// a stream while tLogger is set.
        /// </summary>
        private CryptoStream fs = null;
        private FileEncryption fileEncryption;
        /// <summary>
        /// Kept after the file is opened so that StopLogger can hand the same file to
        /// writeMD5ToFile.
        /// </summary>
        private string path;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gBoxControls;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.TextBox tBoxFileName;
        private System.Windows.Forms.Label lblFileName;
        private System.Windows.Forms.Label lblLoggerStatus;
        private System.Windows.Forms.Label lblLogSize;

        public CanLoggerForm()
        {
            InitializeComponent();
            SetText();
            fileEncryption = new FileEncryption(CalnolixSettings.Secure64BitKey);
            // Stops a running logger when the form is disposed, so the file is closed even if
            // neither Stop nor Close was pressed.
            this.Disposed +=new EventHandler(TerminateThread);

            btnStart.Enabled = true;
            btnStop.Enabled = false;
        }
        private void SetText()
        {
            btnStart.Text = SingletonTranslator.Instance.translate("Logger.btnStart.Text");
            btnStop.Text = SingletonTranslator.Instance.translate("Logger.btnStop.Text");
            btnClose.Text = SingletonTranslator.Instance.translate("Logger.btnClose.Text");
            gBoxControls.Text = SingletonTranslator.Instance.translate("Logger.gBoxControls.Text");
            lblFileName.Text = SingletonTranslator.Instance.translate("Logger.lblFileName.Text");
            lblLoggerStatus.Text = SingletonTranslator.Instance.translate("Logger.lblLoggerStatus.Text");
            lblLogSize.Text = SingletonTranslator.Instance.translate("Logger.lblLogSize.Text");
        }
        private void btnStart_Click(object sender, System.EventArgs e)
        {
            StartLogger();
        }

        private void btnStop_Click(object sender, System.EventArgs e)
        {
            StopLogger();
        }
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            StopLogger();
            Close();
        }
        private delegate void SetLogSizeCallback(string str);

        private void SetLogSize(string str)
        {
            if (this.lblLogSize.InvokeRequired)
            {
                SetLogSizeCallback d = new SetLogSizeCallback(SetLogSize);
                // Invoke is synchronous, so the worker thread waits here until the label has been
                // updated.
                this.Invoke(d, new object[] { str });
            }
            else
            {
                this.LoggerSize = str;
            }
        }
        private void TerminateThread(object sender, EventArgs e)
        {
            StopLogger();

        }

        private void CreateFileStream()
        {
            if (tBoxFileName.Text == "")
            {
                throw new Exception("Please enter filename.");
            }
            // For the name run1 this gives LogPath followed by \run1.oll; the typed name is used
            // without any checks.
            path = CalnolixSettings.LogPath + "\\" + tBoxFileName.Text + ".oll";
            
            if (File.Exists(path))
            {
                // The default button is No, so pressing Enter keeps the existing file and cancels
                // the start.
                if (MessageBox.Show("File exists, Overwrite?",
                    "File exists",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                {
                    File.Delete(path);
                }
                else
                {
                    // StartLogger shows messages only for plain Exception, so this case ends the
                    // start without a message box.
                    throw new IOException("File existed, please choose another filename.");
                }
            }
            try
            {
                fs = fileEncryption.GetEncryptionStream(path);
            }
            catch
            {
                throw;
            }
        }
        private void AddText(CryptoStream stream, string value)
        {
            // GetBytes doesn't prepend the preamble, so no byte order mark is written even though
            // one is requested here.
            System.Text.UTF8Encoding encoding=new System.Text.UTF8Encoding(true);
            
            Byte[] encodedText =encoding.GetBytes (value);
            stream.Write(encodedText, 0, encodedText.Length);
        }
        private void AddRow(string[] row)
        {
            // Every field, the last one included, is followed by a tab, and the row then ends with
            // CRLF.
            for (int i = 0; i < row.Length; i++)
            {
                 AddText(fs,row[i]);
                 AddText(fs, "\t");
            }  
            AddText(fs,"\r\n");
        }
        private void LoggWorker()
        {
            // The counts last as long as the logger runs, over every pass of the outer loop.
            int count = 0;
            int totalCount = 0;
            while (true)
            {
                CANMsg temp = new CANMsg();
                // Reads until Receive returns zero or less, and then the outer loop polls again at
                // once without waiting.
                while (CANInterface.Instance.Receive(out temp, 0u, 0u, 0) > 0)
                {
                    // Messages with id 0 are neither written nor counted.
                    if (temp.id != 0)
                    {
	                    // The columns are the id in hex, the length in decimal, the data with
	                    // format X2, and the local time followed by a colon and the message
	                    // timestamp.
	                    String[] arr1 = new String[]{String.Format("{0:X}",temp.id),temp.len.ToString(),String.Format("{0:X2}",temp.data), DateTime.Now.ToLongTimeString() + ":" + temp.timestamp};
	                    AddRow(arr1);
                        // The label is refreshed with the lines written on every eighth stored
                        // message.
                        count++;
                        // The total grows in steps of 8, so the label can lag up to 7 rows behind,
                        // and the header row isn't counted. At a total of 200000 the limit is not
                        // yet exceeded, so the logger stops when the total reaches 200008.
                        if (count > 7)
                        {
                            totalCount = totalCount + count;
                            SetLogSize("Log File Size: " + totalCount + " Lines");
                            count = 0;
                            if (totalCount > 200000) StopLogger();
                        }
                    }
                }
            }
        }
        private void StartLogger()
        {
            if (tLogger != null)
                return;
            
            try
            {
                // If this throws, the buttons and status have not been changed yet, so the form
                // stays in its stopped state.
                this.CreateFileStream();
                this.btnStart.Enabled = false;
                this.btnStop.Enabled = true;
                this.SetLogSize("Log File Size: " + 0 + " Lines");
                this.LoggerStatus = SingletonTranslator.Instance.translate("Logger.LoggerStatus.Running");
                
                string[] col1 = new string[] { "Can ID\t","Length","Data","TimeStamp"};
                AddRow(col1);
                
                // The CAN interface is cleared before the worker starts, so the log holds only
                // messages received after this point.
                CANInterface.Instance.ClearCan();
                tLogger = new Thread(new ThreadStart(this.LoggWorker));
                tLogger.IsBackground = true;
                tLogger.Start();
            }
            catch (Exception e)
            {
                // Messages are shown only for exceptions of exactly type Exception, such as the
                // empty-name case; IOException and every other type are dropped silently.
                if (e.GetType().Equals(typeof(Exception)))
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        private delegate void StoploggerCallback();
        
        public void StopLogger()
        {
            if (tLogger == null)
                return;
            // The worker calls this when the row limit is reached, so the method reruns itself on
            // the UI thread and returns.
            if (btnStart.InvokeRequired )
            {
                StoploggerCallback d=new StoploggerCallback (StopLogger);
                this.Invoke(d ,null ); 
                return;
            }
            this.btnStart.Enabled = true;
            this.btnStop.Enabled = false;
            this.LoggerStatus = SingletonTranslator.Instance.translate("Logger.LoggerStatus.Stopped");
            tLogger.Abort();
            tLogger = null;
            // Closing the CryptoStream writes its final block, so the file is complete before
            // Cleanup and writeMD5ToFile run with the path.
            fs.Close();
            fileEncryption.Cleanup();
            fileEncryption.writeMD5ToFile(path);
            fs = null;
        }

        public string LoggerStatus
        {
            get
            {
                return this.lblLoggerStatus.Text;
            }
            set
            {
                this.lblLoggerStatus.Text = value;
            }
        }

        public string LoggerSize
        {
            get
            {
                return this.lblLogSize.Text;
            }
            set
            {
                this.lblLogSize.Text = value;
            }
        }
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
        {
			// Only the designer components are released here; a running logger is stopped by the
			// Disposed handler that the constructor sets.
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
            this.gBoxControls = new System.Windows.Forms.GroupBox();
            this.lblLoggerStatus = new System.Windows.Forms.Label();
            this.lblLogSize = new System.Windows.Forms.Label();
            this.lblFileName = new System.Windows.Forms.Label();
            this.tBoxFileName = new System.Windows.Forms.TextBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.gBoxControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBoxControls
            // 
            this.gBoxControls.Controls.Add(this.lblLoggerStatus);
            this.gBoxControls.Controls.Add(this.lblLogSize);
            this.gBoxControls.Controls.Add(this.lblFileName);
            this.gBoxControls.Controls.Add(this.tBoxFileName);
            this.gBoxControls.Controls.Add(this.btnStop);
            this.gBoxControls.Controls.Add(this.btnStart);
            this.gBoxControls.Location = new System.Drawing.Point(12, 12);
            this.gBoxControls.Name = "gBoxControls";
            this.gBoxControls.Size = new System.Drawing.Size(371, 165);
            this.gBoxControls.TabIndex = 0;
            this.gBoxControls.TabStop = false;
            this.gBoxControls.Text = "Log to file";
            // 
            // lblLoggerStatus
            // 
            this.lblLoggerStatus.AutoSize = true;
            this.lblLoggerStatus.Location = new System.Drawing.Point(6, 74);
            this.lblLoggerStatus.Name = "lblLoggerStatus";
            this.lblLoggerStatus.Size = new System.Drawing.Size(117, 13);
            this.lblLoggerStatus.TabIndex = 5;
            this.lblLoggerStatus.Text = "Logger status: Stopped";
            // 
            // lblLogSize
            // 
            this.lblLogSize.AutoSize = true;
            this.lblLogSize.Location = new System.Drawing.Point(6, 96);
            this.lblLogSize.Name = "lblLogSize";
            this.lblLogSize.Size = new System.Drawing.Size(102, 13);
            this.lblLogSize.TabIndex = 4;
            this.lblLogSize.Text = "Log file size: 0 Lines";
            // 
            // lblFileName
            // 
            this.lblFileName.AutoSize = true;
            this.lblFileName.Location = new System.Drawing.Point(6, 25);
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(80, 13);
            this.lblFileName.TabIndex = 3;
            this.lblFileName.Text = "Enter file name:";
            // 
            // tBoxFileName
            // 
            this.tBoxFileName.Location = new System.Drawing.Point(6, 41);
            this.tBoxFileName.Name = "tBoxFileName";
            this.tBoxFileName.Size = new System.Drawing.Size(210, 20);
            this.tBoxFileName.TabIndex = 2;
            // 
            // btnStop
            // 
            this.btnStop.Location = new System.Drawing.Point(87, 122);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(75, 23);
            this.btnStop.TabIndex = 1;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(6, 122);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(308, 183);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // CanLoggerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 213);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.gBoxControls);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CanLoggerForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CAN Logger";
            this.gBoxControls.ResumeLayout(false);
            this.gBoxControls.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
