/*
 * Holds the one control page of the main window: the function library on the left, one work view
 * tab per menu of the found control in the middle, and the properties window on the right. The
 * page exists once, built by the nested creator's static field and reached through Instance. Find
 * control asks the bus for the control type and menu layout and hands them to a new ItemHandler on
 * tabControl1. InitiateControl then clears the page, builds the menu tabs and fills the function
 * library. ClearAll undoes this and turns off the read and create buttons, which EnableAll turns
 * on again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Calnolix.App.OCS
{
    /// <summary>
    /// The single control page: the function library, one work view per menu of the control and
    /// the properties window. The Instance singleton is reached from the items, so the menu, the
    /// tab control and the properties window are public.
    /// </summary>
    class TabPageControl : TabPage
    {
        #region Field

        /// <summary>
        /// HMI
        /// </summary>
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        public TabControl tabControl1;

        public PropertiesWindow propertiesWindow1;

        public MenuContainer menuContainerFunctions;

        private System.Windows.Forms.Button btnFindControl;
        private System.Windows.Forms.Button btnReadConfig;
        private System.Windows.Forms.Button btnCreateFunction;
        #endregion

        #region Behaviour

        /// <summary>
        /// Private constructor, only the nested creator can call this
        /// </summary>
        private TabPageControl()
        {
            InitializeComponent();
            DoubleBuffered = true;
            SetText();

            menuContainerFunctions.AcceptedItem = "function";
            menuContainerFunctions.RefSize = 30;

            // The three buttons sit in the footer of the function menu, not in the page's own
            // layout.
            menuContainerFunctions.Foot.Controls.Add(btnFindControl);
            menuContainerFunctions.Foot.Controls.Add(btnReadConfig);
            menuContainerFunctions.Foot.Controls.Add(btnCreateFunction);
            // Reading and creating need a control; EnableAll turns them on, ClearAll off again.
            btnReadConfig.Enabled = false;
            btnCreateFunction.Enabled = false;

            // Both bordered panels have a padding of 1, which leaves room for the frame that
            // panel_PaintBorder draws.
            splitContainer1.Panel1.Paint += new PaintEventHandler(panel_PaintBorder);
            splitContainer2.Panel2.Paint += new PaintEventHandler(panel_PaintBorder);

            // Every item put into the function library is hooked to the properties window, so a
            // click on it selects it.
            menuContainerFunctions.flpBody.ControlAdded += new ControlEventHandler(propertiesWindow1.RegisterItem);
        }

        void SetText()
        {
            propertiesWindow1.Head.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.propertiesWindow1.Head.Text");
            menuContainerFunctions.Text = SingletonTranslator.Instance.translate("TabPageHydraulic.menuContainerFunctions.Text");

            btnFindControl.Text = SingletonTranslator.Instance.translate("TabPageControl.btnFindControl.Text");
            btnReadConfig.Text = SingletonTranslator.Instance.translate("TabPageControl.btnReadConfig.Text");
            btnCreateFunction.Text = SingletonTranslator.Instance.translate("TabPageControl.btnCreateFunction.Text");
            Text = SingletonTranslator.Instance.translate("TabPageControl.Text");
        }

        /// <summary>
        /// Builds one work view per menu of ItemSupervisor's control, titled by its group and its
        /// number in that group, then fills the function library and enables the screens.
        /// </summary>
        public void InitiateControl()
        {
            CtrlItem control = ItemSupervisor.Instance.ControlItem;
            // The keys are indexed like MenuLayout: index 0 is the crane group, 1 the extra group
            // and 2 the on-off group.
            string[] groups = { "TabPageControl.wvc.Text.Crane", "TabPageControl.wvc.Text.Extra", "TabPageControl.wvc.Text.On-Off" };

            ClearAll();
            // A new control starts from the function library alone, in both function menus.
            ItemSupervisor.Instance.FunctionList.Clear();
            TabPageHydraulic.Instance.menuContainerFunctions.flpBody.Controls.Clear();
            // Menu numbers run on across groups. For example, MenuLayout {2, 1, 0} gives menus 1
            // and 2, titled by the crane key with 1 and 2, and menu 3, titled by the extra key
            // with 1.
            int menuNr = 1;
            for (int group = 0; group < groups.Length; group++)
            {
                for (int i = 1; i <= control.MenuLayout[group]; i++)
                {
                    tabControl1.Controls.Add(new WorkViewCtrl(menuNr++, SingletonTranslator.Instance.translate(groups[group]) + " " + i));
                }
            }

            // The function library is filled with as many symbols as the control reports.
            GUIUtils.InitFunctionLibrary(control.NumberOfSymbols);
            GUIUtils.InitAll();
        }

        #endregion

        #region Access Methods

        /// <summary>
        /// Nested class to create TabPageControl instance
        /// </summary>
        private sealed class SingletonCreator
        {
            /// <summary>
            /// The type initializer runs this once, so every Instance call returns the same page.
            /// </summary>
            private static readonly TabPageControl _instance = new TabPageControl();
            public static TabPageControl CreatorInstance
            {
                get { return _instance; }
            }
        }

        /// <summary>
        /// Access to the only TabPageControl instance
        /// </summary>
        public static TabPageControl Instance
        {
            get { return TabPageControl.SingletonCreator.CreatorInstance; }
        }

        #endregion

        #region Helper
        public void ClearAll()
        {
            // The menu pages go for good: a page only taken out of tabControl1 is still painted
            // with no menu selected. Disposing a page takes it out.
            while (tabControl1.TabCount > 0)
                tabControl1.TabPages[0].Dispose();
            menuContainerFunctions.flpBody.Controls.Clear();
            // Pages are disposed before the selection is cleared, so the old item may already be
            // disposed; the SelectedItem setter then skips unframing it.
            propertiesWindow1.SelectedItem = null;

            btnReadConfig.Enabled = false;
            btnCreateFunction.Enabled = false;

            Invalidate(true);
        }

        public void EnableAll()
        {
            btnReadConfig.Enabled = true;
            btnCreateFunction.Enabled = true;
        }
        #endregion

        private void panel_PaintBorder(object sender, PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            // The frame is a solid grey one-pixel line drawn around the panel's client rectangle.
            ControlPaint.DrawBorder(g, ((Panel)sender).ClientRectangle,
                Color.FromArgb(157, 157, 161), ButtonBorderStyle.Solid);
        }

        private void btnFindControl_Click(object sender, EventArgs e)
        {
            int symbolSize = 0;
            // GetControlType fills symbolSize by reference and returns the model, with null
            // meaning none; the menu layout is asked for only when a model came back.
            string model = ComUtils.GetControlType(ref symbolSize);
            byte[] layout = model == null ? null : ComUtils.GetNumberOfMenus();
            // Either a missing model or a missing layout ends here with the no-control message.
            if (layout == null)
            {
                MessageBox.Show(SingletonTranslator.Instance.translate("TabPageControl.Info.NoControl"));
                return;
            }
            XmlControlDescriptor descriptor = ItemRegistry.Instance.GetControlDescriptor(model);
            // The layout bytes and the symbol size go with the descriptor into the new ItemHandler
            // on tabControl1.
            new ItemHandler(descriptor, descriptor.Name, tabControl1, layout, symbolSize);
        }

        private void btnReadConfig_Click(object sender, EventArgs e)
        {
            try
            {
                // The flag tells ConfigReader whether the control is the RC_6F(old) model; any
                // exception is only shown as a message box.
                ConfigReader.ReadConfig(ItemSupervisor.Instance.ControlItem.Model.Equals("RC_6F(old)"));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnCreateFunction_Click(object sender, EventArgs e)
        {
            Form form;
            // The RC_6F(old) model gets the type 1 create form and every other model gets the type
            // 3 form; both are shown modally.
            if (ItemSupervisor.Instance.ControlItem.Model.Equals("RC_6F(old)"))
                form = new CreateFunctionType1Form();
            else
                form = new CreateFunctionType3Form();
            form.ShowDialog();
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The control is painted with the ports of the selected menu.
            if (tabControl1.SelectedTab != null)
                tabControl1.SelectedTab.Invalidate(true);
        }

        #region HMI
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.menuContainerFunctions = new Calnolix.App.OCS.MenuContainer();
            this.btnFindControl = new System.Windows.Forms.Button();
            this.btnReadConfig = new System.Windows.Forms.Button();
            this.btnCreateFunction = new System.Windows.Forms.Button();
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
            // menuContainerFunctions
            // 
            this.menuContainerFunctions.AcceptedItem = null;
            this.menuContainerFunctions.Cursor = System.Windows.Forms.Cursors.Default;
            this.menuContainerFunctions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.menuContainerFunctions.Location = new System.Drawing.Point(1, 1);
            this.menuContainerFunctions.Margin = new System.Windows.Forms.Padding(0);
            this.menuContainerFunctions.Name = "menuContainerFunctions";
            this.menuContainerFunctions.Size = new System.Drawing.Size(198, 696);
            this.menuContainerFunctions.TabIndex = 0;
            // 
            // btnFindControl
            // 
            this.btnFindControl.Location = new System.Drawing.Point(3, 8);
            this.btnFindControl.Name = "btnFindControl";
            this.btnFindControl.Size = new System.Drawing.Size(62, 23);
            this.btnFindControl.TabIndex = 1;
            this.btnFindControl.UseVisualStyleBackColor = true;
            this.btnFindControl.Click += new System.EventHandler(this.btnFindControl_Click);
            // 
            // btnReadConfig
            // 
            this.btnReadConfig.Location = new System.Drawing.Point(68, 8);
            this.btnReadConfig.Name = "btnReadConfig";
            this.btnReadConfig.Size = new System.Drawing.Size(62, 23);
            this.btnReadConfig.TabIndex = 2;
            this.btnReadConfig.UseVisualStyleBackColor = true;
            this.btnReadConfig.Click += new System.EventHandler(this.btnReadConfig_Click);
            // 
            // btnCreateFunction
            // 
            this.btnCreateFunction.Location = new System.Drawing.Point(133, 8);
            this.btnCreateFunction.Name = "btnCreateFunction";
            this.btnCreateFunction.Size = new System.Drawing.Size(62, 23);
            this.btnCreateFunction.TabIndex = 3;
            this.btnCreateFunction.UseVisualStyleBackColor = true;
            this.btnCreateFunction.Click += new System.EventHandler(this.btnCreateFunction_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(2, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(600, 698);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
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
            // TabPageControl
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
}
