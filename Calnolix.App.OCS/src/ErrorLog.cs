/*
 * Shows device error data read over the CAN bus in a grid, in one of two layouts chosen by
 * SetupGridView. In general mode a remote request is broadcast, replies whose top id byte is 0x90
 * are matched to device ranges from ItemRegistry, and each becomes a row carrying a hidden raw id.
 * In PDB mode the names for table addresses are loaded from PDBLog.inf, table bytes are fetched in
 * a request/reply dialog over ids 0x14C0 and 0x4400, and bytes sharing a name are merged into one
 * value. In general mode, row enter and leave handlers share PrevRow to switch device LEDs as the
 * selection moves. The grid contents can be cleared or written to a tab-separated file.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using Calnolix.Interop;


namespace Calnolix.App.OCS
{
    public class ErrorLog : UserControl
    {
        #region Designer

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnClrError;
        private System.Windows.Forms.Button btnPdbError;
        private System.Windows.Forms.Button btnGetError;
        private System.Windows.Forms.DataGridView dataGridViewError;
        private System.Windows.Forms.Button btnSaveError;
        private System.Windows.Forms.Button btnClrTable;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnClrPdbError;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnClrTable = new System.Windows.Forms.Button();
            this.btnSaveError = new System.Windows.Forms.Button();
            this.btnClrError = new System.Windows.Forms.Button();
            this.btnPdbError = new System.Windows.Forms.Button();
            this.btnGetError = new System.Windows.Forms.Button();
            this.dataGridViewError = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnClrPdbError = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewError)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnClrTable
            // 
            this.btnClrTable.Location = new System.Drawing.Point(478, 42);
            this.btnClrTable.Name = "btnClrTable";
            this.btnClrTable.Size = new System.Drawing.Size(75, 23);
            this.btnClrTable.TabIndex = 4;
            this.btnClrTable.Text = "Clear Table";
            this.btnClrTable.UseVisualStyleBackColor = true;
            this.btnClrTable.Click += new System.EventHandler(this.btnClrTable_Click);
            // 
            // btnSaveError
            // 
            this.btnSaveError.Location = new System.Drawing.Point(344, 10);
            this.btnSaveError.Name = "btnSaveError";
            this.btnSaveError.Size = new System.Drawing.Size(75, 55);
            this.btnSaveError.TabIndex = 3;
            this.btnSaveError.Text = "Save Errors to File";
            this.btnSaveError.UseVisualStyleBackColor = true;
            this.btnSaveError.Click += new System.EventHandler(this.btnSaveError_Click);
            // 
            // btnClrError
            // 
            this.btnClrError.Location = new System.Drawing.Point(101, 10);
            this.btnClrError.Name = "btnClrError";
            this.btnClrError.Size = new System.Drawing.Size(75, 55);
            this.btnClrError.TabIndex = 2;
            this.btnClrError.Text = "Clear General Errors";
            this.btnClrError.UseVisualStyleBackColor = true;
            this.btnClrError.Click += new System.EventHandler(this.btnClrError_Click);
            // 
            // btnPdbError
            // 
            this.btnPdbError.Location = new System.Drawing.Point(182, 10);
            this.btnPdbError.Name = "btnPdbError";
            this.btnPdbError.Size = new System.Drawing.Size(75, 55);
            this.btnPdbError.TabIndex = 1;
            this.btnPdbError.Text = "Read PDB Errors";
            this.btnPdbError.UseVisualStyleBackColor = true;
            this.btnPdbError.Click += new System.EventHandler(this.btnPdbError_Click);
            // 
            // btnGetError
            // 
            this.btnGetError.Location = new System.Drawing.Point(20, 10);
            this.btnGetError.Name = "btnGetError";
            this.btnGetError.Size = new System.Drawing.Size(75, 55);
            this.btnGetError.TabIndex = 0;
            this.btnGetError.Text = "Read General Errors";
            this.btnGetError.UseVisualStyleBackColor = true;
            this.btnGetError.Click += new System.EventHandler(this.btnGetError_Click);
            // 
            // dataGridViewError
            // 
            this.dataGridViewError.AllowUserToAddRows = false;
            this.dataGridViewError.AllowUserToDeleteRows = false;
            this.dataGridViewError.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewError.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewError.Location = new System.Drawing.Point(0, 75);
            this.dataGridViewError.MultiSelect = false;
            this.dataGridViewError.Name = "dataGridViewError";
            this.dataGridViewError.ReadOnly = true;
            this.dataGridViewError.Size = new System.Drawing.Size(803, 514);
            this.dataGridViewError.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.btnClrPdbError);
            this.panel1.Controls.Add(this.btnSaveError);
            this.panel1.Controls.Add(this.btnClrTable);
            this.panel1.Controls.Add(this.btnClrError);
            this.panel1.Controls.Add(this.btnGetError);
            this.panel1.Controls.Add(this.btnPdbError);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(10);
            this.panel1.Size = new System.Drawing.Size(803, 75);
            this.panel1.TabIndex = 1;
            // 
            // btnClrPdbError
            // 
            this.btnClrPdbError.Location = new System.Drawing.Point(263, 10);
            this.btnClrPdbError.Name = "btnClrPdbError";
            this.btnClrPdbError.Size = new System.Drawing.Size(75, 55);
            this.btnClrPdbError.TabIndex = 5;
            this.btnClrPdbError.Text = "Clear PDB Errors";
            this.btnClrPdbError.UseVisualStyleBackColor = true;
            this.btnClrPdbError.Click += new System.EventHandler(this.btnClrPdbError_Click_1);
            // 
            // ErrorLog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridViewError);
            this.Controls.Add(this.panel1);
            this.Name = "ErrorLog";
            this.Size = new System.Drawing.Size(803, 589);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewError)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Holds the hidden ID of the row last left, for GridView_RowEnter to compare against. It
        /// starts as a boxed int 0, which never equals a uint cell value, so the first row entered
        /// sends LEDOff for id 0.
        /// </summary>
        private object PrevRow = 0;

        /// <summary>
        /// InitializeComponent must run first because SetupGridView and SetText use the controls it
        /// creates; the grid starts in the general-error layout.
        /// </summary>
        public ErrorLog()
        {
            DoubleBuffered = true;
            this.InitializeComponent();
            this.SetupGridView(true);
            this.SetText();
        }

        /// <summary>
        /// Replaces the designer's button captions with translations looked up by the key
        /// "ErrorLog.&lt;control&gt;.Text".
        /// </summary>
        private void SetText()
        {
            btnGetError.Text = SingletonTranslator.Instance.translate("ErrorLog.btnGetError.Text");
            btnPdbError.Text = SingletonTranslator.Instance.translate("ErrorLog.btnPdbError.Text");
            btnClrError.Text = SingletonTranslator.Instance.translate("ErrorLog.btnClrError.Text");
            btnClrPdbError.Text = SingletonTranslator.Instance.translate("ErrorLog.btnClrPdbError.Text");
            btnSaveError.Text = SingletonTranslator.Instance.translate("ErrorLog.btnSaveError.Text");
            btnClrTable.Text = SingletonTranslator.Instance.translate("ErrorLog.btnClrTable.Text");
        }

        /// <summary>
        /// Setting ColumnCount adds or drops columns at the end, so switching layouts reuses the
        /// first columns under new names and drops the rest.
        /// </summary>
        private void SetupGridView(bool general)
        {
            this.dataGridViewError.ColumnHeadersDefaultCellStyle.BackColor = Color.Navy;
            this.dataGridViewError.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;

            if (general)
            {
                this.dataGridViewError.ColumnCount = 6;
                this.dataGridViewError.Columns[0].Name = "Device Type";
                this.dataGridViewError.Columns[1].Name = "SNR";
                this.dataGridViewError.Columns[2].Name = "Lever/Pos";
                this.dataGridViewError.Columns[3].Name = "Number of Errors";
                this.dataGridViewError.Columns[4].Name = "Error Message";
                this.dataGridViewError.Columns[5].Name = "ID";
                // The hidden ID column stores the raw 24-bit device id; the row handlers read it
                // by name, and SaveErrors leaves it out.
                this.dataGridViewError.Columns[5].Visible = false;
                
                //remove first to avoid mutilple registrations
                this.dataGridViewError.RowEnter -= new
                    DataGridViewCellEventHandler(this.GridView_RowEnter);
                // Removing a handler that is not attached does nothing, so the remove-then-add
                // pattern leaves exactly one registration no matter how often general mode is set
                // up.
                this.dataGridViewError.RowLeave -= new
                    DataGridViewCellEventHandler(this.GridView_RowLeave);

                this.dataGridViewError.RowEnter += new
                    DataGridViewCellEventHandler(this.GridView_RowEnter);
                this.dataGridViewError.RowLeave += new
                    DataGridViewCellEventHandler(this.GridView_RowLeave);
            }
            else
            {
                // else setup for PDB errors
                this.dataGridViewError.ColumnCount = 2;
                this.dataGridViewError.Columns[0].Name = "Error Type";
                this.dataGridViewError.Columns[1].Name = "Value";

                //remove LED event
                this.dataGridViewError.RowEnter -= new
                    DataGridViewCellEventHandler(this.GridView_RowEnter);
                // The PDB layout has no "ID" column, so the handlers must be detached; with them
                // attached, Cells["ID"] would throw on every row change.
                this.dataGridViewError.RowLeave -= new
                    DataGridViewCellEventHandler(this.GridView_RowLeave);
            }

            this.dataGridViewError.RowHeadersVisible = false;
            this.dataGridViewError.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            this.dataGridViewError.AutoSizeRowsMode =
                DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.dataGridViewError.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewError.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewError.MultiSelect = false;
        }

        /// <summary>
        /// Blocks until Receive returns zero or less, adding one row per reply whose device id
        /// falls within a known serial range; replies that match no range are dropped.
        /// </summary>
        private void ReadErrors()
        {
            UsbCan.CANMsg msg = new UsbCan.CANMsg();
            uint id = 0x00;

            //clear can
            CANInterface.Instance.ClearCan();
            // A remote frame asks every device for its error log; the preceding ClearCan discards
            // buffered frames so that old ones are not read as replies.
            UsbCan.WriteCanRemote(0x9010); // send command error log

            while(CANInterface.Instance.Receive(out msg, 0x90000000,
                0xFF000000, 0) > 0)		// receive type a command
            {
                foreach (Range range in ItemRegistry.Instance.SerialRanges)
                {
                    // Only the low 24 bits identify the device; the top byte, 0x90 here, is the
                    // reply type that the Receive mask selected.
                    id = 0x00FFFFFF & msg.id;
                    if (id >= range.min && id <= range.max)
                    {
                        // Example: data 0x0A03414243444500 gives Lever/Pos "A" from the top byte,
                        // a count of 3 from the next byte, and the message "ABCDE" from bytes 2 to
                        // 6.
                        this.dataGridViewError.Rows.Add
                           (range.name,
                            ComUtils.ConvertCanId(id, range.min),
                            String.Format("{0:X}", (0xFF & (msg.data >> 56))),
                            (0xFF & (msg.data >> 48)),
                            ConvertToString(msg.data),
                            id);
                        // Stops at the first range that contains the id, so if ranges overlap, the
                        // earlier one in SerialRanges names the device.
                        break;
                    }
                }
            }
        }

        private void ReadPdbErrors()
        {
            StreamReader read = null;
            // Each usable line holds a four-digit hex address, and the name starts at character 9
            // and runs to a '[' if one follows. For example, "0102     ErrTime [s]" maps 0x0102 to
            // "ErrTime ". Lines of nine characters or fewer are skipped, and a repeated address
            // makes Hashtable.Add throw.
            string path = CalnolixSettings.RootPath + "\\Database\\Data\\PDBLog.inf";
            try
            {
                read = new StreamReader(path);
            }
            catch
            {
                MessageBox.Show("Unable to open file: " + path +
                    ", can not proceed decoding!",
                    "Error reading file", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Hashtable name = new Hashtable();
            ArrayList listOut = new ArrayList();
            // Opening handshake: the reply to this id must carry top byte 0x14, since (0xFF00 &
            // 0x14C0) << 16 is 0x14000000. The low 24 bits of that reply's id are then sent to
            // 0x4400 marked with 0xFE in the top byte, and a reply with top byte 0x44 is awaited.
            // ClearPdbErrors repeats the same sequence.
            uint id = 0x0014C0;
            byte tableind = 0, index = 0;
            int counter = 3;
            string inString;
            string outString = null;
            ushort addr = 0;
            uint value = 0;
            
            while (read.Peek() > 0)
            {
                inString = read.ReadLine();
                if (inString.Length > 9)
                {
                    addr = Convert.ToUInt16(inString.Substring(0, 4), 16);
                    if (inString.IndexOf("[") > 0)
                    {
                        outString = inString.Substring(9,
                            inString.IndexOf("[") - 9);
                    }
                    else
                    {
                        outString = inString.Substring(9);
                    }
                    name.Add(addr, outString);

                }
            }
            //destruct
            read.Close();

            // send command to start dialog with pid
            // send command to start dialog with obd table
            // send command to initalize obd table

            UsbCan.CANMsg msg = new UsbCan.CANMsg();
            UsbCan.WriteCan(id, 0, 0, false);
            if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                0xFF000000, 0) <= 0)
                return;

            id = 0x00004400;
            UsbCan.WriteCan(id, 0x00000000FFFFFFFF & (0xFFFFFFFFFE000000 | (0x00FFFFFF & msg.id)), 4, false);
            if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                0xFF000000, 0) <= 0)
                return;

            // send request command to start new dialog - using pid 0x02
            UsbCan.WriteCan(id, (0x10000000 | ((ulong)tableind << 16) |
                ((ulong)index << 8) | 0x04), 4, false);
            while (true)
            {
                if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                    0xFF000000, 0) > 0)
                {
                    // get history table for all devices
                    while (true)
                    {
                        try
                        {
                            // Each reply carries four bytes, taken from bits 31–24 down to 7–0,
                            // and each is paired with the name of the next address, table << 8 |
                            // index. The index advances here, so the next request resumes where
                            // this reply stopped.
                            addr = (ushort)(((uint)tableind << 8) | index);
                            index++;
                            // An address missing from the file gives null, and ToString on it
                            // throws; this catch is what ends a table. It moves to the next table
                            // at index 0 and discards the reply's remaining bytes.
                            outString = name[addr].ToString();
                            listOut.Add(new object[] { outString,
                                String.Format("{0:X}", (0xFF & (msg.data >> (counter * 8))))
                            });

                        }
                        catch
                        {
                            tableind++;
                            index = 0;
                            break;
                        }
                        counter--;
                        if (counter < 0)
                        {
                            break;
                        }
                    }
                    counter = 3;
                }
                else
                    break;
                // if tableind is > 1 we have requested all tables; break
                if (tableind > 1)
                {
                    break;
                }
                UsbCan.WriteCan(id, (0x10000000 | ((ulong)tableind << 16) |
                    ((ulong)index << 8) | 0x04), 4, false);
            }
            // end of dialog
            UsbCan.WriteCan(id, 0xFF, 1, false);
            // If the end-of-dialog reply never arrives, the method returns before decoding, so no
            // rows are shown even when table data was received.
            if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                0xFF000000, 0) <= 0)
                return;

            // decoding the information recived in detail
            int i = 0, index2 = 0;
            string outString1 = null, outString2 = null;
            object[] line1 = null;
            object[] line2 = null;
            // Runs of consecutive entries with the same name form one little-endian value, first
            // byte lowest. For example, "Op Time" 10, "Op Time" 02, then "Count" 05 give Op Time
            // 0x0210 = 528, shown as 00:08:48, and Count 5. IndexOf("Time") > 0 misses a name that
            // begins with "Time", which then shows as a plain number.
            for (; i < listOut.Count; i++)
            {
                line1 = (object[])listOut[i];
                if (i + 1 >= listOut.Count)
                {
                    // last entry closes the current value
                    outString1 = line1[0].ToString();
                    value |= Convert.ToUInt32((string)line1[1], 16) << index2 * 8;
                    if (outString1.IndexOf("Time") > 0)
                        dataGridViewError.Rows.Add(outString1, TimeSpan.FromSeconds(value));
                    else
                        dataGridViewError.Rows.Add(outString1, value);
                }
                else
                {
                    // write error data to collumn
                    line2 = (object[])listOut[i + 1];
                    outString1 = line1[0].ToString();
                    outString2 = line2[0].ToString();
                    if (outString1.Equals(outString2))
                    {
                        value |= Convert.ToUInt32((string)line1[1], 16) << index2 * 8;
                        index2++;
                    }
                    else
                    {
                        value |= Convert.ToUInt32((string)line1[1], 16) << index2 * 8;
                        if (outString1.IndexOf("Time") > 0)
                            dataGridViewError.Rows.Add(outString1, TimeSpan.FromSeconds(value));
                        else
                            dataGridViewError.Rows.Add(outString1, value);
                        index2 = 0;
                        value = 0;
                    }
                }
            }
        }

        private void ClearErrors()
        {
            // Only sends the remote clear command and does not wait for a reply; the button
            // handler has already emptied the grid.
            UsbCan.WriteCanRemote(0x9030); // send command clear error
        }

        private void ClearPdbErrors()
        {
            uint id = 0x0014C0;

            UsbCan.CANMsg msg = new UsbCan.CANMsg();
            UsbCan.WriteCan(id, 0, 0, false);
            if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                0xFF000000, 0) <= 0)
                return;

            id = 0x00004400;
            UsbCan.WriteCan(id, 0x00000000FFFFFFFF & (0xFFFFFFFFFE000000 | (0x00FFFFFF & msg.id)), 4, false);
            if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                0xFF000000, 0) <= 0)
                return;


            // send request to open routine
            UsbCan.WriteCan(id, 0x00001301, 2, false);

            if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                0xFF000000, 0) <= 0)
                return;

            // end of dialog
            UsbCan.WriteCan(id, 0xFF, 1, false);

            if (CANInterface.Instance.Receive(out msg, (0xFF00 & id) << 16,
                0xFF000000, 0) <= 0)
                return;
        }

        private void SaveErrors()
        {
            SaveFileDialog saveDlg = new SaveFileDialog();
            saveDlg.InitialDirectory = CalnolixSettings.SavePath;
            saveDlg.Filter = "log files (*.log)|*.log|All files (*.*)|*.*";
            // FilterIndex is 1-based, so 2 preselects "All files" instead of "*.log".
            saveDlg.FilterIndex = 2;
            saveDlg.AddExtension = true;
            saveDlg.DefaultExt = "log";
            saveDlg.RestoreDirectory = true;
            if (saveDlg.ShowDialog() == DialogResult.OK)
            {
                if (saveDlg.FileName != null &&
                    saveDlg.FileName != "")
                {
                    if (File.Exists(saveDlg.FileName))
                    {
                        // No is the default button, so pressing Enter keeps the existing file and
                        // aborts the save.
                        if (MessageBox.Show("File exists, Overwrite?",
                            "File exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            File.Delete(saveDlg.FileName);
                        }
                        else
                            return;
                    }


                    using (StreamWriter write =
                        new StreamWriter(saveDlg.FileName))
                    {
                        // Writes only the visible columns, header names separated by three tabs
                        // and cell values by four tabs; a null cell value is written as empty
                        // text.
                        for (int i = 0; i < dataGridViewError.ColumnCount; i++)
                        {
                            if(dataGridViewError.Columns[i].Visible)
                                write.Write(dataGridViewError.Columns[i].Name + "\t\t\t");
                        }
                        write.Write(write.NewLine);
                        foreach (DataGridViewRow row in dataGridViewError.Rows)
                        {
                            for ( int i = 0; i < dataGridViewError.ColumnCount; i++)
                            {
                                if(dataGridViewError.Columns[i].Visible)
                                    write.Write(row.Cells[i].Value + "\t\t\t\t");
                            }
                            write.Write(write.NewLine);
                        }
                    }
                }
            }
        }

        private void ClearGridView()
        {
            this.dataGridViewError.Rows.Clear();
        }

        /// <summary>
        /// Turns bytes 2 through 6 of the payload, counted from the top, into five characters, one
        /// char per byte value; the top two bytes and the lowest byte are left out.
        /// </summary>
        private string ConvertToString(ulong hex)
        {
            string outString = null;
            for (int i = 3; i < 8; i++)
            {
                outString += (char)(0xFF & (hex >> (64 - (i * 8))));
            }
            return outString;
        }

        public void LEDOn(uint CanID)
        {
            // Keeps the low 24 bits of the device id and sets 0x03 as the top byte; for example,
            // 0x90123456 becomes 0x03123456. The one-byte payload is 0xFE here and 0xFF in LEDOff.
            uint canid = (0x03000000 | (0x00FFFFFF & CanID));

            CANInterface.Instance.Send(canid, 0xFE, 1, true);
        }


        public void LEDOff(uint CanID)
        {
            uint canid = (0x03000000 | (0x00FFFFFF & CanID));

            CANInterface.Instance.Send(canid, 0xFF, 1, true);
        }

        #region Events

        private void btnGetError_Click(object sender, EventArgs e)
        {
            // The read runs on the UI thread and blocks it; the button is disabled until the read
            // returns.
            btnGetError.Enabled = false;
            this.ClearGridView();
            this.SetupGridView(true);
            this.ReadErrors();
            btnGetError.Enabled = true;
        }

        private void btnPdbError_Click(object sender, EventArgs e)
        {
            btnPdbError.Enabled = false;
            // Rows are cleared before the layout switch, so old rows are never reshaped into the
            // new columns.
            this.ClearGridView();
            this.SetupGridView(false);
            this.ReadPdbErrors();
            btnPdbError.Enabled = true;
        }

        private void btnClrError_Click(object sender, EventArgs e)
        {
            btnClrError.Enabled = false;

            this.ClearGridView();
            this.ClearErrors();

            btnClrError.Enabled = true;
        }

        private void btnClrPdbError_Click_1(object sender, EventArgs e)
        {
            btnClrPdbError.Enabled = false;

            this.ClearGridView();
            this.ClearPdbErrors();

            btnClrPdbError.Enabled = true;
        }

        private void btnSaveError_Click(object sender, EventArgs e)
        {
            this.SaveErrors();
        }

        private void btnClrTable_Click(object sender, EventArgs e)
        {
            this.ClearGridView();
        }

        private void GridView_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView gridView = (DataGridView)sender;

            // Re-entering the row of the device that was just left changes no LED.
            if( Equals(PrevRow, gridView.Rows[e.RowIndex].Cells["ID"].Value) )
                return;

            // previous row; LED off
            this.LEDOff(Convert.ToUInt32(PrevRow));
            // if row is of Gauge type; LED on
            // A row is entered before its values are set, and the new row has none.
            if ("DA13".Equals(gridView.Rows[e.RowIndex].Cells[0].Value) ||
                "DA14".Equals(gridView.Rows[e.RowIndex].Cells[0].Value))
            {
                this.LEDOn(Convert.ToUInt32(gridView.Rows[e.RowIndex].Cells["ID"].Value));
            }

        }
        private void GridView_RowLeave(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView gridView = (DataGridView)sender;
            PrevRow = gridView.Rows[e.RowIndex].Cells["ID"].Value;
        }

        #endregion
    }
}
