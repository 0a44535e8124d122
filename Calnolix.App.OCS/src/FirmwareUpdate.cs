/*
 * Finds machine control devices on the CAN bus, lists them in a grid and programs new firmware
 * onto the rows the user flags. Search and update each run on a background thread while the shared
 * progress form is shown modally on the UI thread. The worker reports to that form through
 * StatusEvent, which is wired up before the thread starts and removed after it is joined. A search
 * first sends an ID request for each known device type and adds a row per new reply. It then asks
 * every row for its version text, parses revision, MCU and product number, and flags rows whose
 * revision falls inside an updatable firmware range. An update reads the encrypted memory map and
 * the row's S19 file, shows device instructions, drives the MCU's programmer with retries, and
 * then searches again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using Calnolix.Interop;
using System.Threading;
using System.Security.Cryptography;

namespace Calnolix.App.OCS
{
    public partial class FirmwareUpdate : UserControl
    {
        /// <summary>
        /// Backing table for the grid. The search worker adds and removes rows and the update
        /// worker reads them, while DeviceExists and the version pass query the table by ID and
        /// device type.
        /// </summary>
        private DataTable DeviceTable;
        /// <summary>
        /// Translated column names that also serve as the table's column keys, so every row access
        /// through them depends on the constructor setting them before CreateTable runs.
        /// </summary>
        private String updateFirmwareCol;
        private String deviceTypeCol;
        private String serialNumberCol;
        private String revisionCol;
        /// <summary>
        /// One progress form is reused for both search and update; each run attaches its
        /// StatusEventHandler to StatusEvent and shows the form modally.
        /// </summary>
        private ProgressForm progForm = new ProgressForm();
        private Reads19 binReader;
        /// <summary>
        /// Set by SendIdRequest when an RC_6F or RC_8F answers. SearchBus reads it to decide
        /// whether to add the matching display row, and ParseDisplayVersionInfo stores it as the
        /// display's product number. SearchBus resets it to empty at the start of each search.
        /// </summary>
        private String displayType = "";

        /// <summary>
        /// Raised only through SetStatus; while no progress form is attached it is null and status
        /// updates are dropped.
        /// </summary>
        private event EventHandler<StatusEventArgs> StatusEvent;

        public FirmwareUpdate()
        {
            InitializeComponent();

            //Translate all column names
            updateFirmwareCol = SingletonTranslator.Instance.translate("FirmwareUpdate.DeviceTable.UpdateFirmware");
            deviceTypeCol = SingletonTranslator.Instance.translate("FirmwareUpdate.DeviceTable.DeviceType");
            serialNumberCol = SingletonTranslator.Instance.translate("FirmwareUpdate.DeviceTable.SerialNumber");
            revisionCol = SingletonTranslator.Instance.translate("FirmwareUpdate.DeviceTable.Revision");

            // Must come after the column names are translated, because CreateTable uses them as
            // the column names and binds the table to the grid.
            CreateTable();

            // Both split panels draw a one-pixel border in panel_PaintBorder; their Padding of 1
            // keeps the docked children from covering it.
            splitContainer1.Panel1.Paint += new PaintEventHandler(panel_PaintBorder);
            splitContainer1.Panel2.Paint += new PaintEventHandler(panel_PaintBorder);

            //Translate all panel headers
            panelHeader1.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.panelHeader1.Text");
            panelHeader2.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.panelHeader2.Text");
            panelHeader3.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.panelHeader3.Text");

            //Translate all button names
            btnSearch.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.btnSearch.Text");
            btnUpdateSel.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.btnUpdateSel.Text");
            tabPageVerInfo.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.tabPageVerInfo.Text");
            tabPageRevInfo.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.tabPageRevInfo.Text");

            binReader = new Reads19();
        }

        /// <summary>
        /// Column order matters: the Boolean update flag is column 0, which
        /// GridViewDevice_CellContentClick checks by index. The remaining columns carry the ID, the
        /// parsed MCU and product number, the raw version text and the descriptors that later steps
        /// read back by name.
        /// </summary>
        private void CreateTable()
        {
            DeviceTable = new DataTable("Devices");
            DeviceTable.Columns.Add(new DataColumn(updateFirmwareCol, typeof(Boolean), "", MappingType.Element));
            DeviceTable.Columns.Add(new DataColumn(deviceTypeCol, typeof(String), "", MappingType.Element));
            DeviceTable.Columns.Add(new DataColumn(serialNumberCol, typeof(UInt32), "", MappingType.Element));
            DeviceTable.Columns.Add(new DataColumn(revisionCol, typeof(Revision), "", MappingType.Element));
            DeviceTable.Columns.Add(new DataColumn("PossibleUpdate", typeof(Revision), "", MappingType.Hidden));
            DeviceTable.Columns.Add(new DataColumn("ID", typeof(UInt32), "", MappingType.Hidden));
            DeviceTable.Columns.Add(new DataColumn("MCU", typeof(String), "", MappingType.Hidden));
            DeviceTable.Columns.Add(new DataColumn("ProductNumber", typeof(String), "", MappingType.Hidden));
            DeviceTable.Columns.Add(new DataColumn("VersionInfo", typeof(String), "", MappingType.Hidden));
            DeviceTable.Columns.Add(new DataColumn("DeviceDescriptor", typeof(XmlDeviceDescriptor), "", MappingType.Hidden));
            DeviceTable.Columns.Add(new DataColumn("FirmwareDescriptor", typeof(FirmwareVersionDescriptor), "", MappingType.Hidden));

            GridViewDevice.DataSource = DeviceTable;
        }

        /// <summary>
        /// Searches for all connected machine control devices
        /// </summary>
        private void SearchBus()
        {
            // Progress for the ID pass is count over the number of types minus two; with 10 types,
            // no is 8 and the first status reports 100 * 1 / 8, truncated to 12 percent.
            Int32 no = ItemRegistry.ListDeviceTypes.Count - 2;
            Int32 count = 1;
            displayType = "";

            // This runs on a worker started just before ShowDialog, so it spins until the UI
            // thread has made the progress form visible; the header and status updates below
            // target that visible form.
            do { } while (!progForm.Visible);
            progForm.Header = SingletonTranslator.Instance.translate("FirmwareUpdate.progForm.Searching");

            foreach (XmlDeviceDescriptor type in ItemRegistry.ListDeviceTypes)
            {
                //Update status
                SetStatus(SingletonTranslator.Instance.translate("FirmwareUpdate.Status.SearchingFor") + " " + type.Name, Status.Working, (Int32)(100 * ((decimal)count / (decimal)(no))));

                // Display types and the old RC type get no ID request and do not advance the
                // progress count.
                if (!type.Type.Equals("RC_6F(old)") && !type.Type.Equals("Display_6F") && !type.Type.Equals("Display_8F"))
                {
                    //Send id request
                    SendIdRequest(type);

                    //Increment progress
                    count++;
                }
                //If we have a MD2 display, search for this one separately
                if ((type.Type.Equals("Display_6F") && displayType.Equals("Display_6F")) || (type.Type.Equals("Display_8F") && displayType.Equals("Display_8F")))
                {
                    // A display row gets the fixed ID 0x180000 only when displayType was set to
                    // the same type by an earlier RC reply in this loop, so the RC type must come
                    // before its display type in ListDeviceTypes.
                    AddNewDevice(type, 0x180000);
                }
            }
            // rowCount lets the version pass detect that a parse has removed the current row.
            int rowCount = DeviceTable.Rows.Count;

            //Go through all devicelists and add version infromation
            for (int i = 0; i < DeviceTable.Rows.Count; i++)
            {
                // Progress here is i over the current row count, e.g. 50 percent at i = 2 of 4
                // rows.
                DataRow row = DeviceTable.Rows[i];
                //Update Status
                SetStatus(SingletonTranslator.Instance.translate("FirmwareUpdate.Status.GatherInfo") + " " + row[deviceTypeCol], Status.Working, (Int32)(100 * (i / ((decimal)(DeviceTable.Rows.Count)))));

                // Display rows are queried with the display version request; all other rows use
                // the generic version request.
                if (row[deviceTypeCol].Equals("Display_6F") || row[deviceTypeCol].Equals("Display_8F"))
                {
                    if (SendDisplayVersionRequest(row))
                        //Set if an update is avalible
                        row[updateFirmwareCol] = IsUpdateAvalible(row);
                    else
                        if (rowCount != DeviceTable.Rows.Count)
                        {
                            // The failed parse removed this row, so the next row has moved to
                            // index i; stepping back keeps it from being skipped. When nothing was
                            // removed, the row stays in the table with its update flag false.
                            i--;
                            rowCount = DeviceTable.Rows.Count;
                        }
                        else
                            continue;
                }
                else
                {
                    //Send version info request
                    if (SendVersionInfoRequest(row))
                        //Set if an update is avalible
                        row[updateFirmwareCol] = IsUpdateAvalible(row);
                    else
                        if (rowCount != DeviceTable.Rows.Count)
                        {
                            i--;
                            rowCount = DeviceTable.Rows.Count;
                        }
                        else
                            continue;
                }
            }

            //Update Status
            SetStatus(SingletonTranslator.Instance.translate("FirmwareUpdate.Status.SearchDone"), Status.Exit, 100);
        }

        /// <summary>
        /// Runs on the update worker thread. Each row flagged in the update column is programmed in
        /// table order through UpdateSingle with maxRetries 3. The outcome is shown in a message
        /// box, and a one-second pause follows before the next row.
        /// </summary>
        private void UpdateSelected()
        {
            //Update Status
            do { } while (!progForm.Visible);
            progForm.Header = SingletonTranslator.Instance.translate("FirmwareUpdate.progForm.Programming");

            foreach (DataRow row in DeviceTable.Rows)
            {
                // Every row gets false in AddNewDevice, so this cast does not meet DBNull.
                if ((Boolean)row[updateFirmwareCol] == true)
                {
                    progForm.Header = SingletonTranslator.Instance.translate("FirmwareUpdate.progForm.ProgrammingRow") + " " + row[deviceTypeCol].ToString();
                    if (!UpdateSingle(row, 3))
                        MessageBox.Show(SingletonTranslator.Instance.translate("FirmwareUpdate.Info.UpdateFailed"), SingletonTranslator.Instance.translate("FirmwareUpdate.Info.Cycle"), MessageBoxButtons.OK);
                    else
                        MessageBox.Show(SingletonTranslator.Instance.translate("FirmwareUpdate.Info.UpdateFinished"), SingletonTranslator.Instance.translate("FirmwareUpdate.Info.Cycle"), MessageBoxButtons.OK);
                    
                    System.Threading.Thread.Sleep(1000);
                }
            }

            //Update Status
            SetStatus(SingletonTranslator.Instance.translate("FirmwareUpdate.Status.UpdateDone"), Status.Exit, 100);
        }

        /// <summary>
        /// Returns true only when the S19 image was read and the programmer reported success. The
        /// first phase prepares the data and fails with a message box and error status; the second
        /// shows device instructions and then programs.
        /// </summary>
        private Boolean UpdateSingle(DataRow row, int maxRetries)
        {
            Boolean result = false;
            String file;
            //Fetch all section and Data.
            FirmwareDataContainer fdc = new FirmwareDataContainer();
            FirmwareProgrammer prog;
            List<MemorySection> section = new List<MemorySection>();
            int retries = 0;
            string mcuType;
            FileEncryption fileEncryption = new FileEncryption(CalnolixSettings.Secure64BitKey);
            // The memory map file is encrypted. It is read through a decrypting stream, and the
            // XmlReader and the stream under it are closed in the finally block whether or not
            // reading succeeds.
            CryptoStream cryptoSteam = fileEncryption.GetDecryptionStream(CalnolixSettings.MemMapFile);
            XmlReader xmlCryptoReader = XmlReader.Create(cryptoSteam);

            try
            {
                // Read Item from row
                mcuType = row["MCU"].ToString();
                // Keeps the part of the MCU value before its first underscore as the programmer
                // key, e.g. S12C_64 gives S12C. A value with no underscore makes Substring throw,
                // which lands in the catch below.
                mcuType = mcuType.Substring(0, mcuType.IndexOf("_"));

                prog = PluginManager.GetProgrammer(mcuType);

                //Initiate the reader and read file
                file = CalnolixSettings.S19Path + "\\" + ((FirmwareVersionDescriptor)row["FirmwareDescriptor"]).FileName;
                // ReadS19 fills fdc and section from the S19 file, guided by the decrypted memory
                // map; returning here still runs the finally block.
                if (!binReader.ReadS19(ref fdc, ref section, file, row["MCU"].ToString(), xmlCryptoReader))
                    return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                SetStatus(SingletonTranslator.Instance.translate("FirmwareUpdate.Status.ReadBinaryError"), Status.Error, 0);
                return false;
            }
            finally //Close the stream even if Exceptions is thrown
            {
                xmlCryptoReader.Close();
                fileEncryption.Cleanup();
            }
            // Called outside both try blocks; it may block on a modal dialog until the user closes
            // it.
            DisplayUserInstructions(row);

            try
            {
                prog.StatusEvent += new EventHandler<StatusEventArgs>(progForm.StatusEventHandler);
                // With maxRetries 3, each failure shows the power-cycle prompt and increments
                // retries, and the loop runs while retries <= 3, so a device gets at most four
                // attempts. Each attempt writes EEPROM and the three flash areas, passing the row
                // ID and the descriptor's protected memory.
                do
                {
                    result = prog.Start(fdc,
                                        (UInt32)row["ID"],
                                        ((FirmwareVersionDescriptor)row["FirmwareDescriptor"]).ProtectedMemory,
                                        section,
                                        MemoryFlags.EEPROM | MemoryFlags.FLASH0 | MemoryFlags.FLASH1 | MemoryFlags.FLASH2);
                    if (!result && maxRetries > 1)
                    {
                        MessageBox.Show(SingletonTranslator.Instance.translate("FirmwareUpdate.Info.CyclePower"), SingletonTranslator.Instance.translate("FirmwareUpdate.Info.Cycle"), MessageBoxButtons.OK);
                        retries++;
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                while (!result && retries <= maxRetries);
                // After four failed attempts retries is 4, so this reports failure.
                if (!result && retries >= maxRetries)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                SetStatus(SingletonTranslator.Instance.translate("FirmwareUpdate.Info.UpdateError"), Status.Error, 0);
                return false;
            }
            finally //Cleanup handler even if exception is thrown
            {
                // A new delegate with the same target and method compares equal, so this removes
                // the handler added above.
                prog.StatusEvent -= new EventHandler<StatusEventArgs>(progForm.StatusEventHandler);
            }
            
            return true;
        }

        /// <summary>
        /// Picks an instruction dialog by device type; types not listed get no dialog.
        /// </summary>
        private void DisplayUserInstructions(DataRow row)
        {
            //Send Instructions
            InstructionForm instruction;
            switch(row[deviceTypeCol] as String)
            {
                case "RC_6F":
                case "RC_8F":
                case "Display_6F":
                case "Display_8F":
                    instruction = new InstructionForm("InstructionForm.Controller", Properties.Resources.battery);
                    break;

                case "Dec_2":
                    instruction = new InstructionForm("InstructionForm.DecoderMcu2", Properties.Resources.decoder);
                    break;

                default:
                    return;
            }

            // Invoke runs the dialog on the UI thread and waits for it, so the update worker
            // pauses until the user closes it; the form is disposed right after.
            this.Invoke(new MethodInvoker(() => { instruction.ShowDialog(this); instruction.Dispose(); }));
        }
        
        /// <summary>
        /// Returns true if an update is avalible, sets the possible update version if true
        /// </summary>
        private Boolean IsUpdateAvalible(DataRow row)
        {
            // Returns false when the device disallows updates or no revision was parsed. Otherwise
            // the first version whose StartRev <= revision < EndRev wins, and its EndRev and
            // descriptor are stored for UpdateSingle and the change log tab. With ranges [A, B)
            // and [B, C), a device at B gets the second one because the end bound is exclusive.
            XmlDeviceDescriptor deviceDescriptor = (XmlDeviceDescriptor)row["DeviceDescriptor"];

            if (!deviceDescriptor.Firmware.AllowUpdate)
                return false;

            if (row[revisionCol] is DBNull)
                return false;

            foreach (FirmwareVersionDescriptor firmwareDescriptor in deviceDescriptor.Firmware.Versions)
            {
                if (((Revision)row[revisionCol] >= firmwareDescriptor.StartRev && (Revision)row[revisionCol] < firmwareDescriptor.EndRev))
                {
                    row["PossibleUpdate"] = firmwareDescriptor.EndRev;
                    row["FirmwareDescriptor"] = firmwareDescriptor;
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Send a request for version info, return true if a reply is recived
        /// </summary>
        private Boolean SendVersionInfoRequest(DataRow row)
        {
            String recStr = "";
            UsbCan.CANMsg id_recData = new UsbCan.CANMsg();

            // '+' binds tighter than '|', so the request goes to 0x23000000 | (ID + 1); an ID of
            // 0x20 gives 0x23000021.
            UsbCan.WriteCan(0x23000000 | (UInt32)row["ID"] + 1, 0, 0, true);

            //Receive all id_response
            while (CANInterface.Instance.Receive(out id_recData, 0x23000000, 0xFF000000, 2) > 0)
            {
                // Each frame adds six characters via ConvertToString, and the loop ends once
                // Receive returns zero. With no reply recStr stays empty, the first Substring in
                // ParseVersionInfo throws, and the parse fails.
                recStr += ConvertToString(id_recData.data);
            }

            return ParseVersionInfo(row, recStr);
        }

        /// <summary>
        /// Send a request for display version info, return true if a reply is recived
        /// </summary>
        private Boolean SendDisplayVersionRequest(DataRow row)
        {
            String recStr = "";
            UsbCan.CANMsg id_recData = new UsbCan.CANMsg();

            // Same collect-and-concatenate pattern as SendVersionInfoRequest with the fixed
            // display request; the text goes to ParseDisplayVersionInfo instead.
            UsbCan.WriteCan(0x03180000, 0x0b, 1, true);

            //Receive all id_response
            while (CANInterface.Instance.Receive(out id_recData, 0x03180000, 0xFFFF0000, 2) > 0)
            {
                recStr += ConvertToString(id_recData.data);
            }

            return ParseDisplayVersionInfo(row, recStr);
        }

        /// <summary>
        /// Expects the markers Module:, Revision: and MCU: in that order. After each cut the text
        /// starts with the marker, so the value begins one past its first colon. For "Module: X
        /// Revision: Y MCU: ..." the product number is the trimmed text between the two markers,
        /// i.e. X.
        /// </summary>
        private Boolean ParseVersionInfo(DataRow row, String str)
        {
            // The raw text is stored before parsing, so the Version Info tab shows it even when
            // parsing fails.
            row["VersionInfo"] = str;
            String productNumber;
            String MCU;

            try
            {
                str = str.Substring(str.IndexOf("Module:"));
                productNumber = str.Substring(str.IndexOf("Module:") + str.IndexOf(":") + 1, str.IndexOf("Revision:") - (str.IndexOf("Module:") + str.IndexOf(":") + 1)).Trim();
                str = str.Substring(str.IndexOf("Revision:"));
                String revision = str.Substring(str.IndexOf("Revision:") + str.IndexOf(":") + 1, str.IndexOf("MCU:") - (str.IndexOf("Revision:") + str.IndexOf(":") + 1)).Trim();
                str = str.Substring(str.IndexOf("MCU:"));
                // The MCU substring starts after "MCU:", and its length is the offset of the first
                // underscore in the remaining text, so it can run past the underscore;
                // UpdateSingle cuts the value back at that underscore. A missing marker or text
                // that is too short throws and is caught below.
                MCU = str.Substring(str.IndexOf("MCU:") + str.IndexOf(":") + 1, str.IndexOf("_") - str.IndexOf("MCU:")).Trim();

                row[revisionCol] = ComUtils.ConvertToRevision(revision);
                // "Mcu" resolves to the MCU column because DataTable column lookup by name falls
                // back to a case-insensitive match.
                row["Mcu"] = MCU;
                row["ProductNumber"] = productNumber;
            }
            catch 
            {
                // A parse failure leaves the row in the table, so SearchBus simply moves on to the
                // next row.
                return false;
            }

            //Check foull play
            if (!productNumber.Equals((String)row[deviceTypeCol]))
            {
                // A reply whose product number differs from the row's device type removes the row;
                // SearchBus sees the row count drop and steps its index back.
                DeviceTable.Rows.Remove(row);
                return false;
            }

            return true;
        }

        private Boolean ParseDisplayVersionInfo(DataRow row, String str)
        {
            // Accepts R followed by at least two digits, with an optional dot between them and an
            // optional further dot part, e.g. R12, R1.2 or R1.2.3, but not R1.
            System.Text.RegularExpressions.Regex versionRegex = new System.Text.RegularExpressions.Regex(@"\bR\d+[.]?\d+([.]\d+)?\b");

            if (versionRegex.IsMatch(str))
            {
                String revision = versionRegex.Match(str).ToString();

                row["VersionInfo"] = "MD2 Display" + "\r\n" + revision;
                row[revisionCol] = ComUtils.ConvertToRevision(revision);
                // Display rows get a fixed MCU and take their product number from displayType, so
                // UpdateSingle picks the S12C programmer for them.
                row["Mcu"] = "S12C_64";
                row["ProductNumber"] = displayType;
                row[serialNumberCol] = SendDisplaySerialRequest();
            }
            else
            {
                // A reply without a revision removes the display row, as a product mismatch does
                // in ParseVersionInfo.
                DeviceTable.Rows.Remove(row);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the low 24 bits of any four-byte reply whose top byte is 0x0a, the same value
        /// passed in the request; e.g. data 0x0A000123 gives 291. A later matching frame overwrites
        /// an earlier one, and with none the serial is 0.
        /// </summary>
        private UInt32 SendDisplaySerialRequest()
        {
            UInt32 serial = 0;
            UsbCan.CANMsg id_recData = new UsbCan.CANMsg();

            UsbCan.WriteCan(0x03180000, 0x0a, 1, true);

            //Receive all id_response
            while (CANInterface.Instance.Receive(out id_recData, 0x03180000, 0xFFFF0000, 1) > 0)
            {
                if (id_recData.len == 4 && id_recData.data >> (8 * 3) == 0x0a)
                    serial = (UInt32)(id_recData.data & 0x00FFFFFF);
            }

            return serial;
        }

        /// <summary>
        /// Each reply's frame ID is cut to its low 24 bits, e.g. 0x14000025 gives 0x25. IDs outside
        /// the type's serial ranges or already in the table are ignored. An accepted RC_6F or RC_8F
        /// also sets displayType so that SearchBus adds the matching display row.
        /// </summary>
        private void SendIdRequest(XmlDeviceDescriptor xdd)
        {
            UInt32 id;
            UsbCan.CANMsg id_recData = new UsbCan.CANMsg();

            UsbCan.WriteCan(xdd.GetCommand(Command.IDReq), 0x00, 0, false);

            //Receive all id_response
            while (CANInterface.Instance.Receive(out id_recData, 0x14000000, 0xF4000000, 1) > 0)
            {
                id = (0x00FFFFFF & id_recData.id);
                if (CheckInRange(xdd, id) && !DeviceExists(id, xdd.Type))
                {
                    switch (xdd.Type)
                    {
                        case "RC_6F":
                            displayType = "Display_6F";
                            break;
                        case "RC_8F":
                            displayType = "Display_8F";
                            break;
                    }
                    AddNewDevice(xdd, id);
                }
            }
        }
        
        /// <summary>
        /// Runs on the UI thread: ShowDialog blocks here while the worker runs, and Join waits for
        /// it to finish. The closing search refreshes revisions and update flags for the programmed
        /// devices.
        /// </summary>
        private void UpdateFirmwareEventHandler()
        {
            StatusEvent += new EventHandler<StatusEventArgs>(progForm.StatusEventHandler);
            Thread t = new Thread(this.UpdateSelected);
            t.IsBackground = true;
            t.Name = "UpdateSelectedThread";
            t.Start();
            progForm.ShowDialog();
            t.Join();
            StatusEvent -= new EventHandler<StatusEventArgs>(progForm.StatusEventHandler);
            SearchEventHandler();
        }

        private void SearchEventHandler()
        {
            // Rows are cleared first, because DeviceExists and the version pass read the whole
            // table. The worker adds and removes rows, so the grid is bound again only after it
            // has ended.
            DeviceTable.Rows.Clear();
            GridViewDevice.DataSource = null;
            // The handler is attached before the worker starts, so the first status it raises
            // reaches the progress form.
            StatusEvent += new EventHandler<StatusEventArgs>(progForm.StatusEventHandler);
            Thread t = new Thread(this.SearchBus);
            t.IsBackground = true;
            t.Name = "SearchCANThread";
            t.Start();
            // ShowDialog makes progForm visible, which releases the worker's wait loop in
            // SearchBus.
            progForm.ShowDialog();
            t.Join();
            StatusEvent -= new EventHandler<StatusEventArgs>(progForm.StatusEventHandler);
            GridViewDevice.DataSource = DeviceTable;
            GridViewDevice.Invalidate();
        }

        private Boolean DeviceExists(UInt32 id, String type)
        {
            // The filter brackets the translated column name with ] escaped and doubles single
            // quotes in the type, as DataTable expression syntax needs, so a type O'x becomes
            // 'O''x'. A null type is matched as empty text.
            DataRow[] rows = DeviceTable.Select(String.Format("ID = {0} AND [" + deviceTypeCol.Replace("]", "\\]") + "] = '{1}'", id, (type ?? "").Replace("'", "''")));
            if (rows != null && rows.Length > 0)
            {
                return true;
            }
            return false;
        }

        private Boolean CheckInRange(XmlDeviceDescriptor xdd, UInt32 id)
        {
            foreach (Range range in xdd.SerialRange)
            {
                // Accepts IDs one below each range, from min - 1 to max - 1; for a range 33 to 64,
                // IDs 32 to 63 pass. AddNewDevice adds one before its own range check, so the two
                // checks agree.
                if (id >= (range.min - 1) && id <= (range.max - 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Every row starts with the update flag false. The type column holds the descriptor's
        /// Model, which ParseVersionInfo later compares with the reported product number.
        /// </summary>
        private void AddNewDevice(XmlDeviceDescriptor xdd, UInt32 id)
        {
            DataRow row = DeviceTable.NewRow();
            row[updateFirmwareCol] = false;
            row[deviceTypeCol] = xdd.Model;
            row["ID"] = id;
            row["DeviceDescriptor"] = xdd;
            id++;
            foreach (Range range in xdd.SerialRange)
            {
                if (id >= range.min && id <= range.max)
                {
                    // Derived from ID + 1 within the matching range, with integer division: for
                    // min 33, IDs 32, 33 and 34 become 33, 34 and 35 and give serials 1, 2 and 2.
                    // If several ranges match the last one wins, and if none matches the serial
                    // stays DBNull.
                    row[serialNumberCol] = ((id - range.min + 1) / 2) + 1;
                }
            }
            DeviceTable.Rows.Add(row);
        }

        /// <summary>
        /// Takes the six low bytes of data, highest first, as one character each and drops the top
        /// two bytes; low bytes 0x41 to 0x46 give "ABCDEF".
        /// </summary>
        private String ConvertToString(UInt64 data)
        {
            String retstr = null;
            for (Int32 i = 5; i >= 0; i--)
            {
                retstr += ((char)((data >> 8 * i) & 0xFF));
            }
            return retstr;
        }

        private void SetStatus(String msg, Status status, Int32 percentage)
        {
            // Copying the delegate first makes the null check and the call use the same handler
            // list even if the UI thread unsubscribes in between.
            EventHandler<StatusEventArgs> handler = StatusEvent;
            if (handler != null)
            {
                handler(this, new StatusEventArgs(msg, status, percentage));
            }
        }

        private void btnUpdateSel_Click(object sender, EventArgs e)
        {
            UpdateFirmwareEventHandler();
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            SearchEventHandler();
        }

        private void GridViewDevice_SelectionChanged(object sender, EventArgs e)
        {
            if (GridViewDevice.SelectedRows.Count > 0)
            {
                tbVersionInfo.Text = ((DataRowView)GridViewDevice.SelectedRows[0].DataBoundItem).Row["VersionInfo"].ToString();

                // FirmwareDescriptor stays DBNull until IsUpdateAvalible finds a matching range;
                // for such rows the change log tab is cleared.
                object m = ((DataRowView)GridViewDevice.SelectedRows[0].DataBoundItem).Row["FirmwareDescriptor"];
                if(!(m is DBNull))
                    tbRevisionInfo.Text = ((FirmwareVersionDescriptor)m).Description;
                else
                    tbRevisionInfo.Text = "";
            }
        }

        private void panel_PaintBorder(object sender, PaintEventArgs pe)
        {
            ControlPaint.DrawBorder(pe.Graphics, ((Panel)sender).ClientRectangle, Color.FromArgb(157, 157, 161), ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Only column 0, the update flag, reacts. The flag is toggled only when IsUpdateAvalible
        /// still finds a range, which also refreshes PossibleUpdate and FirmwareDescriptor; rows
        /// without a range keep their value.
        /// </summary>
        private void GridViewDevice_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            //Check if we have any data in the grid
            if (DeviceTable.Rows.Count <= 0)
                return;

            //Check that we pressed the right column
            if (e.ColumnIndex == 0)
            {
                //Check that we have a valid row id.
                if (e.RowIndex <= DeviceTable.Rows.Count && e.RowIndex >= 0)
                {
                    //Get the row for the given grid
                    DataRow row = ((DataRowView)GridViewDevice.Rows[e.RowIndex].DataBoundItem).Row;
                    //Check if program is enabled
                    if (IsUpdateAvalible(row))
                    {
                        //Flip the value
                        if ((Boolean)row[e.ColumnIndex] == true)
                            row[updateFirmwareCol] = false;
                        else
                            row[updateFirmwareCol] = true;

                        //Invalidate the cell and make sure the whole row is repainted
                        GridViewDevice.UpdateCellValue(e.ColumnIndex, e.RowIndex);
                        // Invalidate(true) repaints the grid and its child controls, so the
                        // toggled check box shows at once.
                        GridViewDevice.Invalidate(true);
                    }
                }
            }
        }
    }
}
