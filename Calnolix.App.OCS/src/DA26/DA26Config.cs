using System;
using System.Windows.Forms;
using Calnolix.Interop;

namespace Calnolix.App.OCS.DA26
{
    /// <summary>
    /// Finds a DA26 on the bus and shows it: its picture, CAN id, serial number and type.
    /// </summary>
    public class DA26Config : Form
    {
        private static uint foundId;
        private static long foundSerial;

        public DA26Config()
        {
            InitializeComponent();
            this.Text = "DA26";
            this.btnClose.Text = SingletonTranslator.Instance.translate("ProgramForm.btnClose.Text");
            this.pictureBox1.BackgroundImage = global::Calnolix.App.OCS.Properties.Resources.DA26F;
        }

        /// <summary>
        /// Asks the bus with the DA26's IDReq; true when a DA26 answers inside its serial range.
        /// </summary>
        public static bool SearchDA26()
        {
            XmlDeviceDescriptor da26 = ItemRegistry.Instance.GetDeviceDescriptor("DA26");
            UsbCan.CANMsg msg;
            bool found = false;

            UsbCan.WriteCan(da26.GetCommand(Command.IDReq), 0x00, 0, false);
            while (CANInterface.Instance.Receive(out msg, 0x14000000, 0xF4000000, 1) > 0)
            {
                uint id = 0x00FFFFFF & msg.id;
                foreach (Range range in da26.SerialRange)
                {
                    if (!found && id >= range.min - 1 && id <= range.max - 1)
                    {
                        foundId = id;
                        foundSerial = ComUtils.ConvertCanId(id, range.min);
                        found = true;
                    }
                }
            }
            return found;
        }

        private void DA26Config_Load(object sender, EventArgs e)
        {
            int type = 0xFF;
            if (foundId == 0 && !SearchDA26())
            {
                lblUnit.Text = SingletonTranslator.Instance.translate("DA26Config.NotFound");
                return;
            }
            ComUtils.GetUnitType(foundId, "DA26", out type);
            lblUnit.Text = "CAN ID: " + foundId.ToString("X6") + "\n"
                + SingletonTranslator.Instance.translate("FirmwareUpdate.DeviceTable.SerialNumber") + ": " + foundSerial + "\n"
                + SingletonTranslator.Instance.translate("DA26Config.Type") + ": " + (type == 0xFF ? "NA" : type.ToString());
            // A search's answer is shown once: the next entry asks the bus again.
            foundId = 0;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        private PictureBox pictureBox1;
        private Label lblUnit;
        private Button btnClose;

        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.lblUnit = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(150, 150);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // lblUnit
            // 
            this.lblUnit.Location = new System.Drawing.Point(170, 12);
            this.lblUnit.Name = "lblUnit";
            this.lblUnit.Size = new System.Drawing.Size(170, 150);
            this.lblUnit.TabIndex = 1;
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(265, 170);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 2;
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // DA26Config
            // 
            this.ClientSize = new System.Drawing.Size(352, 205);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.lblUnit);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DA26Config";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.DA26Config_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
