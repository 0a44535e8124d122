using System;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Shows the item of the selected UIItem in a property grid. A click on a registered UIItem
    /// selects it.
    /// </summary>
    class PropertiesWindow : Panel
    {
        private UIItem _selectedItem;

        public PropertiesWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hooked to a menu's ControlAdded, so every item put into the menu can be selected.
        /// </summary>
        public void RegisterItem(object sender, ControlEventArgs e)
        {
            if (e.Control is UIItem)
                Register((UIItem)e.Control);
        }

        public void Register(UIItem item)
        {
            // Removed first, so an item that comes back to a menu is not registered twice.
            item.MouseClick -= item_MouseClick;
            item.MouseClick += item_MouseClick;
            item.DragDrop -= item_DragDrop;
            item.DragDrop += item_DragDrop;
        }

        private void item_MouseClick(object sender, MouseEventArgs e)
        {
            SelectedItem = (UIItem)sender;
        }

        /// <summary>
        /// Runs after the item's own drop: a found unit dropped on the selected one has given it
        /// new values, which the grid reads again.
        /// </summary>
        private void item_DragDrop(object sender, DragEventArgs e)
        {
            if (sender == _selectedItem)
                propertyGrid.Refresh();
        }

        /// <summary>
        /// The item before is unframed and, if it is a unit, its LED goes dark; the new one is
        /// framed and a unit's LED lights.
        /// </summary>
        public UIItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != null && !_selectedItem.IsDisposed)
                {
                    _selectedItem.Selected = false;
                    if (_selectedItem.ParentItem is UnitItem)
                        _selectedItem.LEDOff();
                }
                _selectedItem = value;
                propertyGrid.SelectedObject = value == null ? null : value.ParentItem;
                if (value != null)
                {
                    value.Selected = true;
                    if (value.ParentItem is UnitItem)
                        value.LEDOn();
                }
            }
        }

        public PanelHeader Head
        {
            get { return pHead; }
        }

        #region Component Designer generated code

        private PanelHeader pHead;
        private PropertyGrid propertyGrid;

        private void InitializeComponent()
        {
            this.pHead = new PanelHeader();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.SuspendLayout();
            // 
            // pHead
            // 
            this.pHead.Dock = System.Windows.Forms.DockStyle.Top;
            this.pHead.Location = new System.Drawing.Point(0, 0);
            this.pHead.Name = "pHead";
            this.pHead.Size = new System.Drawing.Size(200, 25);
            this.pHead.TabIndex = 0;
            // 
            // propertyGrid
            // 
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.HelpVisible = false;
            this.propertyGrid.Location = new System.Drawing.Point(0, 25);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(200, 275);
            this.propertyGrid.TabIndex = 1;
            this.propertyGrid.ToolbarVisible = false;
            // 
            // PropertiesWindow
            // 
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.pHead);
            this.Size = new System.Drawing.Size(200, 300);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
