/*
 * Builds the single hydraulic page and a small table of operation access levels. The constructor
 * lays out three menu containers on the left, a tab control holding WorkView pages in the middle
 * and a properties window on the right. It then sets each menu's accepted item type and size,
 * moves the footer buttons into the menus and hooks every menu body so that added items reach the
 * properties window. The footer buttons open modal dialogs that fill a menu body directly.
 * AccessRights keeps a static Hashtable of operation names, which its singleton fills once and
 * AccessPermission compares against the current user's level.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Calnolix.App.OCS
{
    /// <summary>
    /// The single hydraulic page. The Instance singleton is reached from ValveItem, so the menus
    /// and the tab control below are public.
    /// </summary>
    class TabPageHydraulic : TabPage
    {
        #region Field

        /// <summary>
        /// HMI
        /// </summary>
        private SplitContainer splitContainer1;
		private SplitContainer splitContainer2;
        /// <summary>
        /// ValveItem casts every control in this collection to WorkView, so only WorkView pages
        /// should be added here.
        /// </summary>
        public TabControl tabControl1;
        
        /// <summary>
        /// Receives every control added to the three menu bodies through RegisterItem.
        /// </summary>
        private PropertiesWindow propertiesWindow1;

		public MenuContainer menuContainerUnits;
		public MenuContainer menuContainerValves;
		public MenuContainer menuContainerFunctions;

		private System.Windows.Forms.Button btnAddUnit;
		private System.Windows.Forms.Button btnAddValve;
		private System.Windows.Forms.Button btnSearchUnit;        
        #endregion

        #region Behaviour

        /// <summary>
        /// Private constructor, only the nested creator can call this
        /// </summary>
        private TabPageHydraulic()
        {
            // Must run first, because every later step reads controls that this call creates.
            InitializeComponent();
            DoubleBuffered = true;
            // Overwrites the designer's placeholder captions, so it has to follow
            // InitializeComponent.
            SetText();

            // These strings match the type tests in ValveItem ("DA" as a substring, "function"
            // exactly), which decide what may drop where.
            menuContainerUnits.AcceptedItem = "DA";
            menuContainerValves.AcceptedItem = "valve";
            menuContainerFunctions.AcceptedItem = "function";

			// InitializeComponent sets AcceptedItem to null and RefSize to 0, so these values only
			// hold because they are assigned afterwards.
			menuContainerUnits.RefSize = 40;
            menuContainerValves.RefSize = 120;
            menuContainerFunctions.RefSize = 30;

            // The designer creates the buttons but gives them no parent. Their Locations, (5,8)
            // and (100,8), are relative to each menu's Foot, so the unit buttons sit side by side.
            menuContainerUnits.Foot.Controls.Add(btnAddUnit);
			menuContainerUnits.Foot.Controls.Add(btnSearchUnit);
            menuContainerValves.Foot.Controls.Add(btnAddValve);
            // Adding valves stays off until EnableAll is called, and ClearAll turns it off again.
            btnAddValve.Enabled = false;

            // Only the menu panel and the properties panel get the border; the tab panel does not.
            splitContainer1.Panel1.Paint += new PaintEventHandler(panel_PaintBorder);
            splitContainer2.Panel2.Paint += new PaintEventHandler(panel_PaintBorder);

            // Every item added to a menu is registered with the properties window, including items
            // added by the dialogs below.
            menuContainerUnits.flpBody.ControlAdded += new ControlEventHandler(propertiesWindow1.RegisterItem);
            menuContainerValves.flpBody.ControlAdded += new ControlEventHandler(propertiesWindow1.RegisterItem);
            menuContainerFunctions.flpBody.ControlAdded += new ControlEventHandler(propertiesWindow1.RegisterItem);

            // A WorkView is always present, because AddFunction reads tabControl1.SelectedTab.
            tabControl1.Controls.Add(new WorkView());

        }

        /// <summary>
        /// Reads each caption from the translator under the key
        /// "TabPageHydraulic.&lt;control&gt;.Text". It is called only from the constructor, so
        /// later language changes are not shown unless it runs again.
        /// </summary>
        void SetText()
        {
            propertiesWindow1.Head.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.propertiesWindow1.Head.Text");
            menuContainerUnits.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.menuContainerUnits.Text");
            menuContainerValves.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.menuContainerValves.Text");
            menuContainerFunctions.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.menuContainerFunctions.Text");

            btnAddUnit.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.btnAddUnit.Text");
            btnAddValve.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.btnAddValve.Text");
            btnSearchUnit.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.btnSearchUnit.Text");
            Text = SingletonTranslator.Instance.translate("TabPageHydraulic.Text");
        }
        
        #endregion

        #region Access Methods

        /// <summary>
        /// Nested class to create TabPageHydraulic instance
        /// </summary>
        private sealed class SingletonCreator
        {
            /// <summary>
            /// The runtime runs this initialiser once, so every caller of Instance gets the same
            /// page and its controls.
            /// </summary>
            private static readonly TabPageHydraulic _instance = new TabPageHydraulic();
            public static TabPageHydraulic CreatorInstance
            {
                get { return _instance; }
            }        
        }

        /// <summary>
        /// Access to the only TabPageHydraulic instance
        /// </summary>
        public static TabPageHydraulic Instance
        {
            // The first read runs the private constructor and builds the whole control tree.
            get { return TabPageHydraulic.SingletonCreator.CreatorInstance; }
        }

        #endregion

        #region Helper
        /// <summary>
        /// Returns the page to its freshly constructed state, except that the constructor's
        /// translation and event wiring are not redone.
        /// </summary>
        public void ClearAll()
        {
            // A fresh WorkView is added afterwards so that a tab exists to select.
            tabControl1.Controls.Clear();
            menuContainerUnits.flpBody.Controls.Clear();
            menuContainerValves.flpBody.Controls.Clear();
            menuContainerFunctions.flpBody.Controls.Clear();
            // Repaints the properties window and its children after the items it displayed have
            // left the menus.
            propertiesWindow1.Invalidate(true);

            tabControl1.Controls.Add(new WorkView());

            // This matches the constructor, so adding valves needs EnableAll again after every
            // clear.
            btnAddValve.Enabled = false;

            Invalidate(true);
        }

        /// <summary>
        /// Only the add-valve button changes here; the unit buttons stay enabled throughout.
        /// </summary>
        public void EnableAll()
        {
            btnAddValve.Enabled = true;
        }
        #endregion
        /// <summary>
        /// Shared by two panels; the cast requires sender to be a Panel, which SplitterPanel is.
        /// </summary>
        private void panel_PaintBorder(object sender, PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            ControlPaint.DrawBorder(g, ((Panel)sender).ClientRectangle,
				Color.FromArgb(157, 157, 161), ButtonBorderStyle.Solid);
        }

        private void btnAddUnit_Click(object sender, EventArgs e)
		{
			// The dialog receives the units body and adds items to it itself, so the ControlAdded
			// hook registers them.
			AddDAForm newDa = new AddDAForm(menuContainerUnits.flpBody);
            newDa.ShowDialog();
            // Forms shown with ShowDialog are not disposed on close, so Dispose is called here.
            newDa.Dispose();
		}

		private void btnSearchUnit_Click(object sender, EventArgs e)
		{
			// The DA26 configuration dialog opens only when SearchDA26 reports true; the general
			// search dialog opens in every case.
			if(Calnolix.App.OCS.DA26.DA26Config.SearchDA26())
			{
				DA26.DA26Config dcf = new DA26.DA26Config();
				// Unlike the other dialogs, this one is shown with the page as its owner.
				dcf.ShowDialog(this);
				dcf.Dispose();
			}
            //Search for DA units
            SearchUnitForm sea = new SearchUnitForm(menuContainerUnits.flpBody);
			sea.ShowDialog();
			sea.Dispose();
		}

		private void btnAddValve_Click(object sender, EventArgs e)
		{
			// Only reachable after EnableAll, because the button starts disabled.
			AddValveForm newValve = new AddValveForm(menuContainerValves.flpBody);
			newValve.ShowDialog();
			newValve.Dispose();
		}
        
        #region HMI
        /// <summary>
        /// splitContainer1 puts the menus in a 200-pixel-minimum left panel. Its right panel holds
        /// splitContainer2, which splits the tab control (602 pixels) from the properties window.
        /// Layout is suspended until every child is configured.
        /// </summary>
        private void InitializeComponent()
		{
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.menuContainerUnits = new Calnolix.App.OCS.MenuContainer();
            this.menuContainerValves = new Calnolix.App.OCS.MenuContainer();
            this.menuContainerFunctions = new Calnolix.App.OCS.MenuContainer();
            this.btnAddUnit = new System.Windows.Forms.Button();
            this.btnAddValve = new System.Windows.Forms.Button();
            this.btnSearchUnit = new System.Windows.Forms.Button();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.propertiesWindow1 = new Calnolix.App.OCS.PropertiesWindow();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(243)))), ((int)(((byte)(247)))));
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 1);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.splitContainer1.Panel1.Controls.Add(this.menuContainerFunctions);
            this.splitContainer1.Panel1.Controls.Add(this.menuContainerValves);
            this.splitContainer1.Panel1.Controls.Add(this.menuContainerUnits);
            this.splitContainer1.Panel1.Padding = new System.Windows.Forms.Padding(1);
            this.splitContainer1.Panel1MinSize = 200;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(1023, 698);
            this.splitContainer1.SplitterDistance = 200;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 0;
            // 
            // splitContainer2
            // 
            this.splitContainer2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(243)))), ((int)(((byte)(247)))));
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Margin = new System.Windows.Forms.Padding(0);
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(243)))), ((int)(((byte)(247)))));
            this.splitContainer2.Panel1.Controls.Add(this.tabControl1);
            this.splitContainer2.Panel1.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.propertiesWindow1);
            this.splitContainer2.Panel2.Padding = new System.Windows.Forms.Padding(1);
            this.splitContainer2.Size = new System.Drawing.Size(822, 698);
            this.splitContainer2.SplitterDistance = 602;
            this.splitContainer2.SplitterWidth = 1;
            this.splitContainer2.TabIndex = 0;
            // 
            // menuContainerUnits
            // 
            this.menuContainerUnits.AcceptedItem = null;
            this.menuContainerUnits.Cursor = System.Windows.Forms.Cursors.Default;
            this.menuContainerUnits.Dock = System.Windows.Forms.DockStyle.Top;
            this.menuContainerUnits.Location = new System.Drawing.Point(1, 1);
            this.menuContainerUnits.Margin = new System.Windows.Forms.Padding(0);
            this.menuContainerUnits.Name = "menuContainerUnits";
            this.menuContainerUnits.RefSize = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.menuContainerUnits.Size = new System.Drawing.Size(198, 216);
            this.menuContainerUnits.TabIndex = 0;
            // 
            // menuContainerValves
            // 
            this.menuContainerValves.AcceptedItem = null;
            this.menuContainerValves.Cursor = System.Windows.Forms.Cursors.Default;
            this.menuContainerValves.Dock = System.Windows.Forms.DockStyle.Top;
            this.menuContainerValves.Location = new System.Drawing.Point(1, 217);
            this.menuContainerValves.Margin = new System.Windows.Forms.Padding(0);
            this.menuContainerValves.Name = "menuContainerValves";
            this.menuContainerValves.RefSize = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.menuContainerValves.Size = new System.Drawing.Size(198, 216);
            this.menuContainerValves.TabIndex = 0;
            // 
            // menuContainerFunctions
            // 
            this.menuContainerFunctions.AcceptedItem = null;
            this.menuContainerFunctions.Cursor = System.Windows.Forms.Cursors.Default;
            this.menuContainerFunctions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.menuContainerFunctions.Location = new System.Drawing.Point(1, 433);
            this.menuContainerFunctions.Margin = new System.Windows.Forms.Padding(0);
            this.menuContainerFunctions.Name = "menuContainerFunctions";
            this.menuContainerFunctions.RefSize = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.menuContainerFunctions.Size = new System.Drawing.Size(198, 264);
            this.menuContainerFunctions.TabIndex = 0;
            // 
            // btnAddUnit
            // 
            this.btnAddUnit.Location = new System.Drawing.Point(5, 8);
            this.btnAddUnit.Name = "btnAddUnit";
            this.btnAddUnit.Size = new System.Drawing.Size(80, 23);
            this.btnAddUnit.TabIndex = 1;
            this.btnAddUnit.UseVisualStyleBackColor = true;
            this.btnAddUnit.Click += new System.EventHandler(this.btnAddUnit_Click);
            // 
            // btnAddValve
            // 
            this.btnAddValve.Location = new System.Drawing.Point(5, 8);
            this.btnAddValve.Name = "btnAddValve";
            this.btnAddValve.Size = new System.Drawing.Size(80, 23);
            this.btnAddValve.TabIndex = 1;
            this.btnAddValve.UseVisualStyleBackColor = true;
            this.btnAddValve.Click += new System.EventHandler(this.btnAddValve_Click);
            // 
            // btnSearchUnit
            // 
            this.btnSearchUnit.Location = new System.Drawing.Point(100, 8);
            this.btnSearchUnit.Name = "btnSearchUnit";
            this.btnSearchUnit.Size = new System.Drawing.Size(80, 23);
            this.btnSearchUnit.TabIndex = 1;
            this.btnSearchUnit.UseVisualStyleBackColor = true;
            this.btnSearchUnit.Click += new System.EventHandler(this.btnSearchUnit_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(2, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(600, 698);
            this.tabControl1.TabIndex = 0;
            // 
            // propertiesWindow1
            // 
            this.propertiesWindow1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertiesWindow1.Location = new System.Drawing.Point(1, 1);
            this.propertiesWindow1.Name = "propertiesWindow1";
            this.propertiesWindow1.SelectedItem = null;
            this.propertiesWindow1.Size = new System.Drawing.Size(217, 696);
            this.propertiesWindow1.TabIndex = 0;
            // 
            // TabPageHydraulic
            // 
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(243)))), ((int)(((byte)(243)))), ((int)(((byte)(247)))));
            this.Controls.Add(this.splitContainer1);
            this.Padding = new System.Windows.Forms.Padding(0, 1, 1, 1);
            this.Size = new System.Drawing.Size(1024, 700);
            this.Text = "Unknown tag";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion
    }
    #region Access Rights
    /// <summary>
    /// Maps operation names to the lowest user level allowed to run them.
    /// </summary>
    class AccessRights
    {
        /// <summary>
        /// Add throws on a duplicate key. The table is static, so this constructor must run only
        /// once, which the singleton ensures.
        /// </summary>
        private AccessRights()
        {
            // These keys must match the strings passed to AccessPermission exactly; any other name
            // is denied.
            AccessTabel.Add("move_func", SecurityLevel.One);
            AccessTabel.Add("show_canctl", SecurityLevel.Five);
            AccessTabel.Add("show_canfilter", SecurityLevel.Five);
        }

        /// <summary>
        /// Security Levels
        /// </summary>
        enum SecurityLevel
        {
            /// <summary>
            /// Levels are zero-based: One is 0 and Five is 4. AccessPermission compares these
            /// integers with the user's Access.
            /// </summary>
            One = 0,
            Two = 1,
            Three = 2,
            Four = 3,
            Five = 4
        }

        /// <summary>
        /// Nested class to create AccessRights instance
        /// </summary>
        private sealed class SingletonCreator
        {
            /// <summary>
            /// Reading Instance for the first time fills the static table.
            /// </summary>
            private static readonly AccessRights _instance = new AccessRights();
            public static AccessRights CreatorInstance
            {
                get { return _instance; }
            }
        }

        /// <summary>
        /// Returns instance of AccessRights
        /// </summary>
        public static AccessRights Instance
        {
            get { return AccessRights.SingletonCreator.CreatorInstance; }
        }

        /// <summary>
        /// Returns if currents user has access to current operation.
        /// </summary>
        /// <param name="function">Operation to check</param>
        /// <returns>true if they has permission, false if not</returns>
        public bool AccessPermission(string function)
        {
            // An unknown operation name makes the Hashtable return null, and unboxing null throws;
            // the catch turns this, and any other failure, into a denial.
            try
            {
                // For example, "move_func" maps to One (0), so any Access of 0 or more passes.
                // "show_canctl" maps to Five (4), so a user with Access 3 is denied.
                if (UserManager.CurrentUser.Access >= (int)AccessTabel[function])
                    return true;

                return false;
            }
            catch { return false; }
        }

        #region Access Methods

        /// <summary>
        /// Get/Set Table of access rights
        /// </summary>
        public System.Collections.Hashtable AccessTabel
        {
            get { return _accessTable; }
            // A new table replaces the three entries added by the constructor unless it contains
            // them itself.
            set { _accessTable = value; }
        }
        #endregion

        #region Private Member
        /// <summary>
        /// Static and shared, so the setter replaces the table for every user of the class.
        /// </summary>
        static System.Collections.Hashtable _accessTable = new System.Collections.Hashtable();
        #endregion
    }
    #endregion
}
