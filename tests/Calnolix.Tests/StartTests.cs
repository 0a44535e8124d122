/*
 * Runs the program's start-up paths through the real forms: login against the user file, the main
 * window's tabs and menu texts in a chosen language, File > New after opening a saved project, and
 * applying an update archive. It also covers adding a user in the configure form and reading it
 * back, loading plugins from a folder with a file that is no assembly, and the about text. Private
 * fields and handlers are reached through Project.Field, Project.Click and Project.Call, and the
 * translator language, the user file and the installed update file are restored in finally blocks.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calnolix.App.OCS;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Calnolix.Tests
{
    public class StartTests
    {
        [Fact]
        public void LoginAcceptsTheShippedUserOnly()
        {
            Project.Load();
            // The user table is shared, so it is cleared and read again from the file before the
            // form checks against it.
            UserManager.UserTable.Clear();
            UserManager.Instance.LoadFromXml();
            LoginForm login = new LoginForm();
            Project.Field<TextBox>(login, "tBoxUserName").Text = "operator";
            Project.Field<TextBox>(login, "tBoxPassword").Text = "wrong";
            Project.Click(login, "btnLogin_Click");
            // A wrong password leaves DialogResult at None, so the form stays open and shows the
            // error text.
            Assert.Equal(DialogResult.None, login.DialogResult);
            Assert.Equal("Wrong user name or password.", Project.Field<Label>(login, "lblError").Text);

            Project.Field<TextBox>(login, "tBoxPassword").Text = "calnolix";
            Project.Click(login, "btnLogin_Click");
            // With the shipped password the form closes with OK and sets the current user.
            Assert.Equal(DialogResult.OK, login.DialogResult);
            Assert.Equal("operator", UserManager.CurrentUser.UserName);
        }

        [Fact]
        public void MainWindowShowsItsTabsInTheUsersLanguage()
        {
            Project.New();
            // The translator is a shared singleton, so setting Swedish before the window is built
            // gives the window Swedish texts; the finally block sets English back for the other
            // tests.
            SingletonTranslator.Instance.setLanguage("swedish");
            try
            {
                MainWindow window = new MainWindow(null);
                TabControl tabs = Project.Field<TabControl>(window, "tcMain");
                Assert.Equal(5, tabs.TabCount);
                Assert.IsType<TabPageManual>(tabs.TabPages[4]);
                // The hydraulic tab is the singleton page itself, placed second.
                Assert.Same(TabPageHydraulic.Instance, tabs.TabPages[1]);
                Assert.Equal("Arkiv", Project.Field<ToolStripMenuItem>(window, "fileToolStripMenuItem").Text);
                Assert.Equal("Spara som...", Project.Field<ToolStripMenuItem>(window, "saveAsToolStripMenuItem").Text);
                // The manual page's first control holds the manual text, which starts with USER
                // MANUAL even with Swedish set.
                Assert.StartsWith("USER MANUAL", tabs.TabPages[4].Controls[0].Text);
                window.Dispose();
            }
            finally
            {
                SingletonTranslator.Instance.setLanguage("english");
            }
        }

        [Fact]
        public void NewAfterOpenLeavesAnEmptyProject()
        {
            Project.New();
            Project.Control("RC_6F", 1, 1, 0);
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA13"), "DA13", TabPageHydraulic.Instance.menuContainerUnits.flpBody, 0);
            string file = Path.GetTempFileName();
            XMLLoader.Save(file);
            // The project is cleared so that the window alone has to bring the saved control back.
            Project.New();

            // Passing a file path makes the constructor load it and put the path in the title.
            MainWindow window = new MainWindow(file);
            Assert.Equal("RC_6F", ItemSupervisor.Instance.ControlItem.Model);
            Assert.EndsWith(file, window.Text);
            // NewProject is private and is called here as the menu would call it.
            Project.Call(window, "NewProject");

            Assert.Null(ItemSupervisor.Instance.ControlItem);
            Assert.Empty(ItemSupervisor.Instance.UnitList);
            Assert.Empty(ItemSupervisor.Instance.FunctionList);
            Assert.Empty(TabPageControl.Instance.tabControl1.Controls);
            Assert.Empty(TabPageHydraulic.Instance.menuContainerUnits.flpBody.Controls);
            // After New, the title is the program name and version with no file.
            Assert.Equal(CalnolixSettings.AppName + " " + CalnolixSettings.AppVersion, window.Text);
            window.Dispose();
        }

        [Fact]
        public void UpdateArchiveIsAppliedAtStart()
        {
            string zip = Path.GetTempFileName();
            // The archive has one entry whose path follows the install folders under the root.
            using (ZipOutputStream z = new ZipOutputStream(File.Create(zip)))
            {
                z.PutNextEntry(new ZipEntry("Database/Doc/update-note.txt"));
                byte[] text = System.Text.Encoding.ASCII.GetBytes("updated");
                z.Write(text, 0, text.Length);
            }
            string installed = Path.Combine(CalnolixSettings.RootPath, "Database", "Doc", "update-note.txt");
            try
            {
                // InstallUpdate alone does not put the file in place; that happens only once
                // Program.ApplyUpdate runs.
                new UCUpdate().InstallUpdate(zip);
                Assert.False(File.Exists(installed));
                // Program is reached through its Type, and ApplyUpdate is invoked with no
                // instance.
                Project.Call(typeof(MainWindow).Assembly.GetType("Calnolix.App.OCS.Program"), "ApplyUpdate");
                Assert.Equal("updated", File.ReadAllText(installed));
                // Applying the update also removes the temp folder under the root.
                Assert.False(Directory.Exists(Path.Combine(CalnolixSettings.RootPath, "temp")));
            }
            finally
            {
                File.Delete(installed);
            }
        }

        [Fact]
        public void UserAddedInConfigureLogsInNextStart()
        {
            Project.Load();
            // The user file's bytes are kept so that the finally block can undo the user added
            // here.
            byte[] shipped = File.ReadAllBytes(CalnolixSettings.UserFile);
            try
            {
                UserManager.UserTable.Clear();
                UserManager.Instance.LoadFromXml();
                ConfigForm form = new ConfigForm();
                UCCreateUser create = Project.Field<UCCreateUser>(form, "ucCreateUser1");
                // An empty user name is refused: only the hidden admin and the shipped user stay.
                Project.Field<TextBox>(create, "tBoxPassword").Text = "secret1";
                Project.Field<ComboBox>(create, "cBoxLanguage").SelectedItem = "swedish";
                Project.Click(create, "btnAdd_Click");
                Assert.Equal(2, UserManager.UserTable.Count);

                Project.Field<TextBox>(create, "tBoxUserName").Text = "anna";
                Project.Field<TextBox>(create, "tBoxPassword").Text = "secret1";
                Project.Field<ComboBox>(create, "cBoxLanguage").SelectedItem = "swedish";
                // btnAdd_Click writes the new user to the user file, as the reload below shows.
                Project.Click(create, "btnAdd_Click");

                // Clearing and reloading proves the user comes from the file and not from memory.
                UserManager.UserTable.Clear();
                UserManager.Instance.LoadFromXml();
                User anna = (User)UserManager.UserTable["anna"];
                // The stored hash checks against the password entered in the form.
                Assert.True(Security.Instance.ValidateUserPassword("secret1", anna.PassHash));
                Assert.Equal("swedish", anna.Language);
            }
            finally
            {
                File.WriteAllBytes(CalnolixSettings.UserFile, shipped);
            }
        }

        [Fact]
        public void PluginsLoadPastAFileThatIsNoAssembly()
        {
            Project.Load();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // A dll file whose bytes are not a .NET assembly.
            File.WriteAllBytes(Path.Combine(dir, "native.dll"), new byte[] { 0x7F, 0x45, 0x4C, 0x46, 0, 0, 0, 0 });
            // Loading has to pass over that file without throwing, and the S12C programmer can
            // still be found afterwards.
            PluginManager.LoadPlugins(dir);
            Assert.NotNull(PluginManager.GetProgrammer("S12C"));
        }

        [Fact]
        public void AboutShowsTheVersions()
        {
            Project.New();
            // The label holds the program version followed by other versions, here a CAN driver
            // line; Project.New leaves the bus open before the form is built.
            string text = Project.Field<Label>(new AboutForm(), "lblAbout").Text;
            Assert.StartsWith("Calnolix CS 2.5.0", text);
            Assert.Contains("CAN driver: 1", text);
        }
    }
}
