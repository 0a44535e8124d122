/*
 * Searches the CAN bus for units and lets the user add the ones it finds to a parent control.
 * SearchUnits sends each known unit type's IDReq command and lists each replying id that fits one
 * of that type's serial ranges. Accept turns every ticked row into a new ItemHandler under the
 * parent, lays the parent out once and closes.
 */
using System;
using System.Windows.Forms;
using Calnolix.Interop;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Searches the bus for DA units, each unit type by its IDReq command, and adds the ticked
    /// ones to the parent as connected units.
    /// </summary>
    public class SearchUnitForm : Form
    {
        private Control parent;

        public SearchUnitForm(Control myParent)
        {
            parent = myParent;
            InitializeComponent();
            SetText();
        }

        private void SetText()
        {
            this.Text = SingletonTranslator.Instance.translate("SearchUnitForm.Text");
            this.btnSearch.Text = SingletonTranslator.Instance.translate("SearchUnitForm.btnSearch.Text");
            this.btnAccept.Text = SingletonTranslator.Instance.translate("AddDAForm.btnAccept.Text");
            this.btnCancel.Text = SingletonTranslator.Instance.translate("AddDAForm.btnCancel.Text");
            this.columnType.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.DeviceTable.DeviceType");
            this.columnId.Text = SingletonTranslator.Instance.translate("SearchUnitForm.columnId.Text");
            this.columnSerial.Text = SingletonTranslator.Instance.translate("FirmwareUpdate.DeviceTable.SerialNumber");
        }

        /// <summary>
        /// Lists every unit answering its type's IDReq with an id inside the type's serial ranges.
        /// </summary>
        public void SearchUnits()
        {
            listUnits.Items.Clear();
            foreach (XmlUnitDescriptor unit in ItemRegistry.Instance.UnitTypes)
            {
                UsbCan.CANMsg msg;
                UsbCan.WriteCan(unit.GetCommand(Command.IDReq), 0x00, 0, false);
                // Replies are read until Receive returns none, and then the next unit type is
                // asked.
                while (CANInterface.Instance.Receive(out msg, 0x14000000, 0xF4000000, 1) > 0)
                {
                    // Only the low 24 bits of the CAN id are kept; they are shown as six hex
                    // digits and also serve as the row key.
                    uint id = 0x00FFFFFF & msg.id;
                    foreach (Range range in unit.SerialRange)
                    {
                        // An id fits a range from min - 1 to max - 1; for example, min 0x100 and
                        // max 0x1FF accept 0x0FF to 0x1FE. The key check keeps an id that answers
                        // twice, or fits two ranges, to a single row.
                        if (id >= range.min - 1 && id <= range.max - 1 && !listUnits.Items.ContainsKey(id.ToString("X6")))
                        {
                            ListViewItem item = new ListViewItem(new string[] { unit.Model, id.ToString("X6"), ComUtils.ConvertCanId(id, range.min).ToString() });
                            item.Name = id.ToString("X6");
                            // The descriptor is carried in the tag so that Accept can rebuild the
                            // unit from the row.
                            item.Tag = unit;
                            item.Checked = true;
                            listUnits.Items.Add(item);
                        }
                    }
                }
            }
        }

        private void btnSearch_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            SearchUnits();
            Cursor = Cursors.Default;
        }

        private void btnAccept_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listUnits.CheckedItems)
            {
                XmlUnitDescriptor unit = (XmlUnitDescriptor)item.Tag;
                // The id is parsed back from the hex text of column 1 and the serial from the
                // decimal text of column 2, so both columns must keep the formats SearchUnits
                // writes.
                new ItemHandler(unit, unit.Name, parent, Convert.ToUInt32(item.SubItems[1].Text, 16), long.Parse(item.SubItems[2].Text));
            }
            parent.PerformLayout();
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        #region Windows Form Designer generated code

        private ListView listUnits;
        private ColumnHeader columnType;
        private ColumnHeader columnId;
        private ColumnHeader columnSerial;
        private Button btnSearch;
        private Button btnAccept;
        private Button btnCancel;

        /// <summary>
        /// Besides building the controls, this hooks Shown to btnSearch_Click, so a search runs as
        /// soon as the dialog opens.
        /// </summary>
        private void InitializeComponent()
        {
            this.listUnits = new System.Windows.Forms.ListView();
            this.columnType = new System.Windows.Forms.ColumnHeader();
            this.columnId = new System.Windows.Forms.ColumnHeader();
            this.columnSerial = new System.Windows.Forms.ColumnHeader();
            this.btnSearch = new System.Windows.Forms.Button();
            this.btnAccept = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listUnits
            // 
            this.listUnits.CheckBoxes = true;
            this.listUnits.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnType,
            this.columnId,
            this.columnSerial});
            this.listUnits.FullRowSelect = true;
            this.listUnits.Location = new System.Drawing.Point(12, 12);
            this.listUnits.Name = "listUnits";
            this.listUnits.Size = new System.Drawing.Size(300, 200);
            this.listUnits.TabIndex = 0;
            this.listUnits.View = System.Windows.Forms.View.Details;
            this.columnType.Width = 100;
            this.columnId.Width = 90;
            this.columnSerial.Width = 90;
            // 
            // btnSearch
            // 
            this.btnSearch.Location = new System.Drawing.Point(12, 222);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 23);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // btnAccept
            // 
            this.btnAccept.Location = new System.Drawing.Point(156, 222);
            this.btnAccept.Name = "btnAccept";
            this.btnAccept.Size = new System.Drawing.Size(75, 23);
            this.btnAccept.TabIndex = 2;
            this.btnAccept.UseVisualStyleBackColor = true;
            this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(237, 222);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // SearchUnitForm
            // 
            this.ClientSize = new System.Drawing.Size(324, 257);
            this.Controls.Add(this.listUnits);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.btnAccept);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchUnitForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Shown += new System.EventHandler(this.btnSearch_Click);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
