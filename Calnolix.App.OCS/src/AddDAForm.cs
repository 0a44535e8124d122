using System;
using System.Windows.Forms;
using Calnolix.App.OCS.DA26;

namespace Calnolix.App.OCS
{
    public partial class AddDAForm : Form //Form used when adding a DA
    {
        private Control parent;

        /// <summary>
        /// Keeps the parent so that an accepted unit is added into it and laid out there.
        /// </summary>
        public AddDAForm(Control myParent)
        {
            parent = myParent;
            InitializeComponent();
            InitializeDataFields();
            SetText();
        }

        private void SetText()
        {
            this.groupBox2.Text = SingletonTranslator.Instance.translate("AddDAForm.groupBox2.Text");
            this.lblDeviceType.Text = SingletonTranslator.Instance.translate("AddDAForm.lblDeviceType.Text");
            this.label1.Text = SingletonTranslator.Instance.translate("AddDAForm.label1.Text");
            this.groupBox1.Text = SingletonTranslator.Instance.translate("AddDAForm.groupBox1.Text");
            this.btnCancel.Text = SingletonTranslator.Instance.translate("AddDAForm.btnCancel.Text");
            this.btnAccept.Text = SingletonTranslator.Instance.translate("AddDAForm.btnAccept.Text");
            this.Text = SingletonTranslator.Instance.translate("AddDAForm.Text");
        }
        
        

        /// <summary>
        /// initialize all data fields with the DAs supported by the GUI. 
        /// </summary>
        private void InitializeDataFields()
        {
            // Iterate through each of the device types and add them to the combobox
            foreach (XmlUnitDescriptor unitDesc in ItemRegistry.Instance.UnitTypes)
            {                   
                // Combo index i matches UnitTypes[i]. Accept and selection rely on this order, so
                // "DA26" must stay the last entry.
                comboBox1.Items.Add(unitDesc.Model);
            }
            //need to add DA26 manually
            comboBox1.Items.Add("DA26");
        }

        /// <summary>
        /// Nothing happens when no item is selected. DA26 opens its own configuration dialog
        /// instead of creating a unit, and this form stays open.
        /// </summary>
        private void btnAccept_Click(object sender, EventArgs e) // User wants to add device
        {
            // Create new ItemHandler with selected Device
            if (comboBox1.SelectedItem != null && comboBox1.SelectedItem.ToString() != "DA26")
            {
                // An id of 0 creates an unconnected unit, with no CAN query.
                new ItemHandler((XmlUnitDescriptor)ItemRegistry.Instance.UnitTypes[comboBox1.SelectedIndex], textBox1.Text, parent, 0);

                parent.PerformLayout();
                this.Close();
            }
            else if(comboBox1.SelectedItem != null && comboBox1.SelectedItem.ToString() == "DA26")
            {
                Form frmDA26Config = new DA26Config();
                frmDA26Config.ShowDialog(this);
                frmDA26Config.Dispose();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e) // Cancel action and close form
        {
            Close();
        }
        // When a new object is chosen from the combobox display image and set default name
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reached only after a selection, so SelectedItem is not null here.
            if (comboBox1.SelectedItem.ToString() == "DA26")
            {
                textBox1.Text = "DA26";
                this.groupBox1.Text = "DA26";
                this.pictureBox1.BackgroundImage = global::Calnolix.App.OCS.Properties.Resources.DA26F;
            }
            else
            {
                // For non-DA26 entries, SelectedIndex is a valid UnitTypes index because of the
                // order used when filling the combo box.
                textBox1.Text = ((XmlUnitDescriptor)ItemRegistry.Instance.UnitTypes[comboBox1.SelectedIndex]).Name;
                this.groupBox1.Text = ((XmlUnitDescriptor)ItemRegistry.Instance.UnitTypes[comboBox1.SelectedIndex]).Model;
                this.pictureBox1.BackgroundImage = ((XmlUnitDescriptor)ItemRegistry.Instance.UnitTypes[comboBox1.SelectedIndex]).Img;
            }
        }
    }
}
