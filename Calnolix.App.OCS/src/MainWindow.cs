/*
 * Runs the main window of a WinForms tool that edits a project file and shows the state of a USB
 * CAN link. The constructor opens the link, replaces menu texts with translations, adds the tab
 * pages and can load a file given at startup. Project data lives in the shared ItemSupervisor and
 * tab page singletons. New, Open, the startup load and closing each pass through PromptSave first,
 * which may call SaveProject, which falls through to SaveProjectAs when no path is recorded. A
 * background thread started on Load polls the link every 100 ms until FormClosing clears
 * StatusWorkerEnabled and closes the link.
 */
namespace Calnolix.App.OCS
{
    using Calnolix.Interop;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// Main application window. It owns the CAN connection opened in the constructor and closed on
    /// form closing, the project file path, and a background thread that refreshes the bus status
    /// label.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>
        /// Null or empty means the project has no file yet, so Save falls through to Save As.
        /// </summary>
        private string CurrentSaveFile;
        private IContainer components = null;
        /// <summary>
        /// The status thread reads this on each loop, so clearing it lets the thread end within one
        /// 100 ms sleep.
        /// </summary>
        private bool StatusWorkerEnabled = true;
        /// <summary>
        /// These controls are created and wired in InitializeComponent. SetText later replaces most
        /// of their designer texts with translated strings.
        /// </summary>
        private MenuStrip menuStrip1;
        private ToolStrip toolStrip1;
        private TabControl tcMain;
        private StatusStrip statusStrip;
        private ToolStripButton tsBtnConfig;
        private ToolStripButton tsBtnExec;
        private ToolStripButton tsBtnLoad;
        private ToolStripButton tsBtnLogger;
        private ToolStripButton tsBtnNew;
        private ToolStripButton tsBtnSave;
        private ToolStripMenuItem ConfigToolStripMenuItem;
        private ToolStripMenuItem LoggerToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem programToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripMenuItem toolsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripStatusLabel canStatusLabel;

        /// <summary>
        /// loadPath is a project file to open at startup. Null skips loading.
        /// </summary>
        public MainWindow(string loadPath)
        {
            // This must run first: SetText and InitApplication use the menu items and tcMain,
            // which are null until InitializeComponent creates them.
            this.InitializeComponent();
            // The title holds no file name yet. Each later successful load or save appends " - "
            // and the path.
            this.Text = CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion;
            // Together, these three styles make the form paint through an off-screen buffer during
            // WM_PAINT, which reduces flicker on redraw.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            // The CAN link is opened before the tabs and text are built, and it stays open until
            // the form closes.
            UsbCan.OpenCan("50", 0, uint.MaxValue);
            // This replaces the designer placeholder texts, such as "Unknown tag", before the
            // window is shown.
            this.SetText();
            this.InitApplication();
            // The save prompt only appears when a control item already exists. Cancel skips
            // loading the file but keeps the window.
            if ((loadPath != null) && this.PromptSave(SingletonTranslator.Instance.translate("MainWindow.MainWindow_FormClosing.PromtSave")))
            {
                try
                {
                    XMLLoader.Load(loadPath);
                    // The path is recorded only after Load succeeds, so a failed load leaves no
                    // path for a later Save to write to.
                    this.CurrentSaveFile = loadPath;
                    this.Text = CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion + " - " + this.CurrentSaveFile;
                }
                catch (Exception exception)
                {
                    // After a failed load, CurrentSaveFile stays null and the title has no file
                    // name, so a later Save opens the Save As dialog.
                    MessageBox.Show("An error occured: " + exception.Message, "Error loading file", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                }
            }
        }

        /// <summary>
        /// Close raises FormClosing, so Exit goes through the same save prompt and can be cancelled
        /// there.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Forms shown with ShowDialog are hidden rather than disposed when closed, so the form
            // is disposed here after the dialog returns.
            AboutForm form = new AboutForm();
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// Tabs appear in the order they are added: control, hydraulic, firmware update, error log,
        /// then manual.
        /// </summary>
        public void InitApplication()
        {
            // The tab pages are shared singleton instances. Adding one to this TabControl makes it
            // the control's parent.
            this.tcMain.Controls.Add(TabPageControl.Instance);
            this.tcMain.Controls.Add(TabPageHydraulic.Instance);
            this.tcMain.Controls.Add(TabPageFWUpdate.Instance);
            this.tcMain.Controls.Add(TabPageErrorLog.Instance);
            // The return value is discarded, so the tabs shown here do not depend on this check.
            AccessRights.Instance.AccessPermission("show_canctl");
            // Unlike the four shared pages, the manual page is a new instance each time this runs.
            this.tcMain.Controls.Add(new TabPageManual());
        }

        /// <summary>
        /// The components container is disposed only when disposing is true, which means the call
        /// came from Dispose() and not from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menus, toolbar, tab control and status strip. New, Open, Save, Program,
        /// Configure and CAN logger menu items share their click handlers with the matching toolbar
        /// buttons, so both paths run the same code. tcMain is added first, so it docks last and
        /// fills the space left between the top strips and the bottom status strip. AllowDrop is
        /// set here, which lets DragOver fire. The Load, FormClosing and DragOver handlers are
        /// attached at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainWindow));
            this.menuStrip1 = new MenuStrip();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.newToolStripMenuItem = new ToolStripMenuItem();
            this.openToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.saveToolStripMenuItem = new ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.toolsToolStripMenuItem = new ToolStripMenuItem();
            this.programToolStripMenuItem = new ToolStripMenuItem();
            this.ConfigToolStripMenuItem = new ToolStripMenuItem();
            this.LoggerToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.toolStrip1 = new ToolStrip();
            this.tsBtnNew = new ToolStripButton();
            this.tsBtnLoad = new ToolStripButton();
            this.tsBtnSave = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsBtnExec = new ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.tsBtnConfig = new ToolStripButton();
            this.tsBtnLogger = new ToolStripButton();
            this.tcMain = new TabControl();
            this.statusStrip = new StatusStrip();
            this.canStatusLabel = new ToolStripStatusLabel();
            this.menuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.statusStrip.SuspendLayout();
            base.SuspendLayout();
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem, this.toolsToolStripMenuItem, this.helpToolStripMenuItem });
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(0x3f8, 0x18);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "Unknown tag";
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.newToolStripMenuItem, this.openToolStripMenuItem, this.toolStripSeparator4, this.saveToolStripMenuItem, this.saveAsToolStripMenuItem, this.toolStripSeparator3, this.exitToolStripMenuItem });
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new Size(0x23, 20);
            this.fileToolStripMenuItem.Text = "File";
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new Size(0x88, 0x16);
            this.newToolStripMenuItem.Text = "New";
            this.newToolStripMenuItem.Click += new EventHandler(this.tsBtnNew_Click);
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new Size(0x88, 0x16);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new EventHandler(this.tsBtnLoad_Click);
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new Size(0x85, 6);
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new Size(0x88, 0x16);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new EventHandler(this.tsBtnSave_Click);
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new Size(0x88, 0x16);
            this.saveAsToolStripMenuItem.Text = "Save As...";
            this.saveAsToolStripMenuItem.Click += new EventHandler(this.saveAsToolStripMenuItem_Click);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new Size(0x85, 6);
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new Size(0x88, 0x16);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.programToolStripMenuItem, this.ConfigToolStripMenuItem, this.LoggerToolStripMenuItem });
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new Size(0x2c, 20);
            this.toolsToolStripMenuItem.Text = "Tools";
            this.programToolStripMenuItem.Name = "programToolStripMenuItem";
            this.programToolStripMenuItem.Size = new Size(0x8b, 0x16);
            this.programToolStripMenuItem.Text = "Program";
            this.programToolStripMenuItem.Click += new EventHandler(this.tsBtnExec_Click);
            this.ConfigToolStripMenuItem.Name = "ConfigToolStripMenuItem";
            this.ConfigToolStripMenuItem.Size = new Size(0x8b, 0x16);
            this.ConfigToolStripMenuItem.Text = "Configure";
            this.ConfigToolStripMenuItem.Click += new EventHandler(this.tsBtnConfig_Click);
            this.LoggerToolStripMenuItem.Name = "LoggerToolStripMenuItem";
            this.LoggerToolStripMenuItem.Size = new Size(0x8b, 0x16);
            this.LoggerToolStripMenuItem.Text = "CAN logger";
            this.LoggerToolStripMenuItem.Click += new EventHandler(this.tsBtnLogger_Click);
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.aboutToolStripMenuItem });
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new Size(40, 20);
            this.helpToolStripMenuItem.Text = "Help";
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new Size(0x72, 0x16);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.tsBtnNew, this.tsBtnLoad, this.tsBtnSave, this.toolStripSeparator1, this.tsBtnExec, this.toolStripSeparator2, this.tsBtnConfig, this.tsBtnLogger });
            this.toolStrip1.Location = new Point(0, 0x18);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new Size(0x3f8, 0x19);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "Unknown tag";
            this.tsBtnNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsBtnNew.Image = (Image) resources.GetObject("tsBtnNew.Image");
            this.tsBtnNew.ImageTransparentColor = Color.Magenta;
            this.tsBtnNew.Name = "tsBtnNew";
            this.tsBtnNew.Size = new Size(0x17, 0x16);
            this.tsBtnNew.Text = "Unknown tag";
            this.tsBtnNew.Click += new EventHandler(this.tsBtnNew_Click);
            this.tsBtnLoad.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsBtnLoad.Image = (Image) resources.GetObject("tsBtnLoad.Image");
            this.tsBtnLoad.ImageTransparentColor = Color.Magenta;
            this.tsBtnLoad.Name = "tsBtnLoad";
            this.tsBtnLoad.Size = new Size(0x17, 0x16);
            this.tsBtnLoad.Text = "Unknown tag";
            this.tsBtnLoad.Click += new EventHandler(this.tsBtnLoad_Click);
            this.tsBtnSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsBtnSave.Image = (Image) resources.GetObject("tsBtnSave.Image");
            this.tsBtnSave.ImageTransparentColor = Color.Magenta;
            this.tsBtnSave.Name = "tsBtnSave";
            this.tsBtnSave.Size = new Size(0x17, 0x16);
            this.tsBtnSave.Text = "Unknown tag";
            this.tsBtnSave.Click += new EventHandler(this.tsBtnSave_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 0x19);
            this.tsBtnExec.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsBtnExec.Image = (Image) resources.GetObject("tsBtnExec.Image");
            this.tsBtnExec.ImageTransparentColor = Color.Magenta;
            this.tsBtnExec.Name = "tsBtnExec";
            this.tsBtnExec.Size = new Size(0x17, 0x16);
            this.tsBtnExec.Text = "Unknown tag";
            this.tsBtnExec.Click += new EventHandler(this.tsBtnExec_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 0x19);
            this.tsBtnConfig.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsBtnConfig.Image = (Image) resources.GetObject("tsBtnConfig.Image");
            this.tsBtnConfig.ImageTransparentColor = Color.Magenta;
            this.tsBtnConfig.Name = "tsBtnConfig";
            this.tsBtnConfig.Size = new Size(0x17, 0x16);
            this.tsBtnConfig.Text = "Unknown tag";
            this.tsBtnConfig.Click += new EventHandler(this.tsBtnConfig_Click);
            this.tsBtnLogger.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsBtnLogger.Image = (Image) resources.GetObject("tsBtnLogger.Image");
            this.tsBtnLogger.ImageTransparentColor = Color.Magenta;
            this.tsBtnLogger.Name = "tsBtnLogger";
            this.tsBtnLogger.Size = new Size(0x17, 0x16);
            this.tsBtnLogger.Text = "CAN Logger";
            this.tsBtnLogger.Click += new EventHandler(this.tsBtnLogger_Click);
            this.tcMain.Dock = DockStyle.Fill;
            this.tcMain.Font = new Font("Arial", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.tcMain.Location = new Point(0, 0x31);
            this.tcMain.Margin = new Padding(0);
            this.tcMain.Multiline = true;
            this.tcMain.Name = "tcMain";
            this.tcMain.Padding = new Point(0, 0);
            this.tcMain.SelectedIndex = 0;
            this.tcMain.Size = new Size(0x3f8, 0x267);
            this.tcMain.TabIndex = 2;
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.canStatusLabel });
            this.statusStrip.Location = new Point(0, 0x298);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new Size(0x3f8, 0x16);
            this.statusStrip.TabIndex = 3;
            this.statusStrip.Text = "statusStrip1";
            this.canStatusLabel.BackColor = Color.Transparent;
            this.canStatusLabel.Name = "canStatusLabel";
            this.canStatusLabel.Size = new Size(0x6d, 0x11);
            this.canStatusLabel.Text = "toolStripStatusLabel1";
            base.AllowDrop = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(0xf3, 0xf3, 0xf7);
            base.ClientSize = new Size(0x3f8, 0x2ae);
            base.Controls.Add(this.tcMain);
            base.Controls.Add(this.statusStrip);
            base.Controls.Add(this.toolStrip1);
            base.Controls.Add(this.menuStrip1);
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MainMenuStrip = this.menuStrip1;
            base.Name = "MainWindow";
            this.Text = "Calnolix";
            base.Load += new EventHandler(this.MainWindow_Load);
            base.FormClosing += new FormClosingEventHandler(this.MainWindow_FormClosing);
            base.DragOver += new DragEventHandler(this.MainWindow_DragOver);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// DragEventArgs gives screen coordinates, so Shadow receives screen positions and not
        /// client positions.
        /// </summary>
        private void MainWindow_DragOver(object sender, DragEventArgs e)
        {
            // Keeps the drag preview 5 px below and right of the pointer. For example, pointer
            // (100, 200) puts it at (105, 205).
            Shadow.Move(new Point(e.X + 5, e.Y + 5));
        }

        /// <summary>
        /// Cancelling the save prompt, or a save that did not happen, keeps the window open.
        /// Otherwise the status thread stops and the CAN link closes.
        /// </summary>
        private void MainWindow_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This uses the same translated prompt text as New, Open and the startup load.
            if (!this.PromptSave(SingletonTranslator.Instance.translate("MainWindow.MainWindow_FormClosing.PromtSave")))
            {
                // Setting Cancel keeps the form open, and the status thread and the CAN link stay
                // as they were.
                e.Cancel = true;
            }
            else
            {
                // The flag is cleared before CloseCan so the worker stops polling the link that is
                // being closed.
                this.StatusWorkerEnabled = false;
                UsbCan.CloseCan();
            }
        }

        private void MainWindow_Load(object sender, EventArgs e)
        {
            // The thread is a background thread, so it cannot keep the process alive after the
            // window closes. It starts on Load rather than in the constructor so the status strip
            // handle can exist first.
            new Thread(new ThreadStart(this.StatusWorker)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Returns true when the caller may go on and discard the current project: either there is
        /// no control item, the user chose Yes and the project was saved, or the user chose No.
        /// </summary>
        private bool PromptSave(string str)
        {
            // A set ControlItem is the only test for unsaved work. Nothing here tracks changes, so
            // the prompt still appears right after a save.
            if (ItemSupervisor.Instance.ControlItem != null)
            {
                // Yes is the default button, so pressing Enter saves.
                DialogResult result = MessageBox.Show(str, "Save Project?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                if (result == DialogResult.Yes)
                {
                    // On Yes, the caller continues only if the project was saved: a failed save or
                    // a cancelled Save As dialog keeps it.
                    return this.SaveProject();
                }
                if (result == DialogResult.No)
                {
                    return true;
                }
                // Cancel, which is also what Escape or the dialog's close box return, makes the
                // caller stop.
                return false;
            }
            return true;
        }

        private void LoadProject()
        {
            if (this.PromptSave(SingletonTranslator.Instance.translate("MainWindow.MainWindow_FormClosing.PromtSave")))
            {
                // FilterIndex is 1-based, so 2 starts the dialog on the "*.ols" filter.
                // RestoreDirectory puts the process current directory back after the dialog
                // closes.
                OpenFileDialog dialog = new OpenFileDialog {
                    InitialDirectory = CalnolixSettings.LoadPath,
                    Filter = "All files (*.*)|*.*|ols files (*.ols)|*.ols",
                    FilterIndex = 2,
                    DefaultExt = "ols",
                    RestoreDirectory = true
                };
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // This reads the dialog's option flag, which defaults to true. It does not
                        // test the chosen file.
                        if (dialog.CheckFileExists)
                        {
                            // The current project is cleared before loading, so a failed load
                            // leaves an empty project instead of the old one.
                            this.NewProject();
                            try
                            {
                                // The file path is recorded only after Load returns, as in the
                                // constructor.
                                XMLLoader.Load(dialog.FileName);
                                this.CurrentSaveFile = dialog.FileName;
                                this.Text = CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion + " - " + this.CurrentSaveFile;
                            }
                            catch (Exception exception)
                            {
                                MessageBox.Show("An error occured: " + exception.Message, "Error loading file", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                            }
                        }
                    }
                    catch (Exception exception2)
                    {
                        // The outer catch handles exceptions thrown before loading starts, such as
                        // from NewProject. Load errors are caught by the inner handler.
                        MessageBox.Show("Error: Could not read file from disk. Original error: " + exception2.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the tabs and every list in the ItemSupervisor. Nulling ControlItem means a later
        /// PromptSave will not ask again.
        /// </summary>
        private void NewProject()
        {
            // The tab pages are cleared before the ItemSupervisor lists, and both happen before
            // the path and title are reset.
            TabPageHydraulic.Instance.ClearAll();
            TabPageControl.Instance.ClearAll();
            ItemSupervisor.Instance.ControlItem = null;
            ItemSupervisor.Instance.ValveList.Clear();
            ItemSupervisor.Instance.FunctionList.Clear();
            ItemSupervisor.Instance.UnitList.Clear();
            // This is the empty string rather than null. SaveProject treats both the same way, so
            // the next Save opens Save As.
            this.CurrentSaveFile = "";
            this.Text = CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion;
        }

        private bool SaveProject()
        {
            // When a path is recorded, Save writes to it with no dialog and no overwrite prompt.
            if ((this.CurrentSaveFile != null) && (this.CurrentSaveFile != ""))
            {
                try
                {
                    XMLLoader.Save(this.CurrentSaveFile);
                    return true;
                }
                catch (Exception exception)
                {
                    // On failure the method returns false, so a Yes in PromptSave does not let
                    // New, Open or closing go ahead.
                    MessageBox.Show("An error occured: " + exception.Message, "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                }
            }
            else
            {
                return this.SaveProjectAs();
            }
            return false;
        }

        private bool SaveProjectAs()
        {
            // With AddExtension and DefaultExt set, a name typed without an extension gets one.
            // For example, typing "pump" saves "pump.ols".
            SaveFileDialog dialog = new SaveFileDialog {
                InitialDirectory = CalnolixSettings.SavePath,
                Filter = "All files (*.*)|*.* | ols files (*.ols)|*.ols",
                FilterIndex = 2,
                AddExtension = true,
                DefaultExt = "ols",
                RestoreDirectory = true
            };
            // If the dialog is cancelled, the method returns false and the project stays unsaved.
            // A caller in PromptSave then stops.
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = dialog.FileName;
                // Only a successful save adopts the new path, so a failed Save As keeps the
                // earlier file as the save target.
                if (fileName != null)
                {
                    try
                    {
                        XMLLoader.Save(fileName);
                        this.CurrentSaveFile = dialog.FileName;
                        this.Text = CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion + " - " + this.CurrentSaveFile;
                        return true;
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show("An error occured: " + exception.Message, "Error saving file", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each key has the form "MainWindow.&lt;control name&gt;.Text". The toolbar buttons show
        /// images only, so their translated text appears as the tooltip.
        /// </summary>
        private void SetText()
        {
            this.menuStrip1.Text = SingletonTranslator.Instance.translate("MainWindow.menuStrip1.Text");
            this.fileToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.fileToolStripMenuItem.Text");
            this.newToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.newToolStripMenuItem.Text");
            this.openToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.openToolStripMenuItem.Text");
            this.saveToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.saveToolStripMenuItem.Text");
            this.toolsToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.toolsToolStripMenuItem.Text");
            this.programToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.programToolStripMenuItem.Text");
            this.ConfigToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.ConfigToolStripMenuItem.Text");
            this.LoggerToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.LoggerToolStripMenuItem.Text");
            this.saveAsToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.saveAsToolStripMenuItem.Text");
            this.exitToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.exitToolStripMenuItem.Text");
            this.helpToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.helpToolStripMenuItem.Text");
            this.aboutToolStripMenuItem.Text = SingletonTranslator.Instance.translate("MainWindow.aboutToolStripMenuItem.Text");
            this.toolStrip1.Text = SingletonTranslator.Instance.translate("MainWindow.toolStrip1.Text");
            this.tsBtnNew.Text = SingletonTranslator.Instance.translate("MainWindow.tsBtnNew.Text");
            this.tsBtnLoad.Text = SingletonTranslator.Instance.translate("MainWindow.tsBtnLoad.Text");
            this.tsBtnSave.Text = SingletonTranslator.Instance.translate("MainWindow.tsBtnSave.Text");
            this.tsBtnExec.Text = SingletonTranslator.Instance.translate("MainWindow.tsBtnExec.Text");
            this.tsBtnConfig.Text = SingletonTranslator.Instance.translate("MainWindow.tsBtnConfig.Text");
            this.tsBtnLogger.Text = SingletonTranslator.Instance.translate("MainWindow.tsBtnLogger.Text");
        }

        /// <summary>
        /// Runs off the UI thread. It polls about every 100 ms and marshals the label update
        /// through Invoke, because WinForms controls may only be touched on the thread that created
        /// them.
        /// </summary>
        private void StatusWorker()
        {
            // The delegate below captures this variable. Because Invoke waits for the delegate,
            // the UI reads the value just fetched in the same loop pass.
            string status = "";
            while (this.StatusWorkerEnabled)
            {
                // Invoke throws if no handle exists yet, so updates are skipped until the strip is
                // created.
                if (this.statusStrip.IsHandleCreated)
                {
                    // Read on the worker thread so a slow driver call blocks this loop and not the
                    // UI.
                    status = UsbCan.GetCanStatus();
                    // The window may close between the handle check and the Invoke, which then
                    // throws; the loop ends with the flag the closing cleared.
                    try
                    {
                        // Invoke blocks this thread until the UI thread has run the delegate, so
                        // label updates cannot pile up faster than the UI handles them.
                        this.statusStrip.Invoke((MethodInvoker) delegate {
                            // Connected and BitRate are read on the UI thread, and status on the
                            // worker. For example, with a connected link at 500 kbps and status
                            // "0", the label reads "CAN Status: Connected, Bus Speed: 500 kbps,
                            // Bus Errors: 0".
                            this.canStatusLabel.Text = "CAN Status: " + (UsbCan.Connected ? "Connected" : "Disconnected") + ", Bus Speed: " + UsbCan.BitRate + " kbps, Bus Errors: " + status;
                        });
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                // The sleep also runs when no handle exists yet, so before the strip is created
                // the handle is checked about every 100 ms.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// The result is ignored here. A cancelled or failed Save As leaves the path and title as
        /// they were.
        /// </summary>
        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SaveProjectAs();
        }

        /// <summary>
        /// Configure, Program and CAN logger each open a new modal form and dispose it after it
        /// closes.
        /// </summary>
        private void tsBtnConfig_Click(object sender, EventArgs e)
        {
            ConfigForm form = new ConfigForm();
            form.ShowDialog();
            form.Dispose();
        }

        private void tsBtnExec_Click(object sender, EventArgs e)
        {
            ProgramForm form = new ProgramForm();
            form.ShowDialog();
            form.Dispose();
        }

        private void tsBtnLoad_Click(object sender, EventArgs e)
        {
            this.LoadProject();
        }

        private void tsBtnLogger_Click(object sender, EventArgs e)
        {
            CanLoggerForm form = new CanLoggerForm();
            form.ShowDialog();
            form.Dispose();
        }

        /// <summary>
        /// This handles both the New toolbar button and the File &gt; New menu item. The project is
        /// cleared only if PromptSave allows it.
        /// </summary>
        private void tsBtnNew_Click(object sender, EventArgs e)
        {
            if (this.PromptSave(SingletonTranslator.Instance.translate("MainWindow.MainWindow_FormClosing.PromtSave")))
            {
                this.NewProject();
            }
        }

        /// <summary>
        /// With no recorded path, SaveProject opens the Save As dialog. The result is ignored here.
        /// </summary>
        private void tsBtnSave_Click(object sender, EventArgs e)
        {
            this.SaveProject();
        }
    }
}
