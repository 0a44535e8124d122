using System;
using System.Windows.Forms;
using Calnolix.Interop;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// The dialog shown while a search or an update runs on a worker thread. The worker sets
    /// Header and sends StatusEventArgs; Status.Exit closes the dialog, so the same instance can
    /// be shown again for the next run.
    /// </summary>
    public class ProgressForm : Form
    {
        public ProgressForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window is made before the form turns visible, so the worker, which starts once it
        /// is visible, can always invoke on it; showing the form again makes it anew.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            if (value && !IsHandleCreated)
                CreateHandle();
            base.SetVisibleCore(value);
        }

        public string Header
        {
            set
            {
                if (this.InvokeRequired)
                    this.Invoke(new MethodInvoker(() => { lblHeader.Text = value; }));
                else
                    lblHeader.Text = value;
            }
        }

        public void StatusEventHandler(object sender, StatusEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<StatusEventArgs>(StatusEventHandler), new object[] { sender, e });
                return;
            }
            lblMessage.Text = e.Message;
            progressBar1.Value = Math.Max(0, Math.Min(100, e.Percentage));
            if (e.Status == Status.Exit)
                this.Close();
        }

        #region Windows Form Designer generated code

        private Label lblHeader;
        private Label lblMessage;
        private ProgressBar progressBar1;

        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblMessage = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.lblHeader.Location = new System.Drawing.Point(12, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(360, 20);
            this.lblHeader.TabIndex = 0;
            // 
            // lblMessage
            // 
            this.lblMessage.Location = new System.Drawing.Point(12, 35);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(360, 20);
            this.lblMessage.TabIndex = 1;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 60);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(360, 20);
            this.progressBar1.TabIndex = 2;
            // 
            // ProgressForm
            // 
            this.ClientSize = new System.Drawing.Size(384, 92);
            this.ControlBox = false;
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
