/*
 * Drives the control tab of the UI through its click handlers, with the bus scripted to answer as
 * a control, then checks the resulting CtrlItem, its menus and the function library. Project.Click
 * invokes a handler by name, and Rx supplies the frames the control sends back. Project.Control
 * builds a control of a given model and menu counts, so a test can start either from a bus search
 * or from a ready control. Menus are read through CtrlItem.MenuList: each menu is an ArrayList of
 * FuncPort positions whose Owner is the placed function.
 */
using System.Linq;
using System.Windows.Forms;
using Calnolix.App.OCS;
using Xunit;

namespace Calnolix.Tests
{
    public class ControlTests
    {
        static TabPageControl Page { get { return TabPageControl.Instance; } }

        // The control answers on 0x703 (packed 0xE0600000): config mode, its type, its menus.
        static readonly string[] Rc8fWith212 = {
            "703 2 1 FE", "703 2 4 86 10 08 00", "703 2 1 FF",
            "703 2 1 FE", "703 2 4 81 02 01 02", "703 2 1 FF" };

        /// <summary>
        /// Returns the model of the function that owns a symbol position, or "-" for an empty one.
        /// Both menu and index are zero-based, into MenuList and into that menu's ArrayList.
        /// </summary>
        static string Owner(CtrlItem control, int menu, int index)
        {
            FuncPort fp = (FuncPort)((System.Collections.ArrayList)control.MenuList[menu])[index];
            return fp.Owner == null ? "-" : fp.Owner.Model;
        }

        [Fact]
        public void FindControlBuildsItsMenus()
        {
            Bus bus = Project.New();
            bus.Rx(Rc8fWith212);
            // Finding the control reads its type and then its menu counts, each inside its own
            // FE/FF bracket, as the frame list checked below shows.
            Project.Click(Page, "btnFindControl_Click");

            CtrlItem control = ItemSupervisor.Instance.ControlItem;
            Assert.Equal("RC_8F", control.Model);
            Assert.Equal(16, control.NumberOfSymbols);
            // The menu counts 2, 1, 2 become two Crane tabs, one Extra tab and two On/Off tabs, in
            // that order.
            Assert.Equal(new[] { "Crane 1", "Crane 2", "Extra 1", "On/Off 1", "On/Off 2" },
                Page.tabControl1.Controls.Cast<WorkViewCtrl>().Select(w => w.Text));
            Assert.All(Page.tabControl1.Controls.Cast<WorkViewCtrl>(), w => Assert.Same(control, w.ControlObject.ParentItem));
            Assert.Equal(new[] { "F001", "F002", "F003", "F004", "F005", "F006", "F007", "F008" },
                Page.menuContainerFunctions.flpBody.Controls.Cast<UIItem>().Select(u => u.ParentItem.Model));
            // The hydraulic page's function menu is filled as well, and it begins with FX001 and
            // FX002 before F001.
            Assert.Equal(new[] { "FX001", "FX002", "F001" }, TabPageHydraulic.Instance.menuContainerFunctions.flpBody.Controls.Cast<UIItem>().Take(3).Select(u => u.ParentItem.Model));
            Assert.Equal(new[] { "700 2 1 FE", "700 2 1 06", "700 2 1 FF", "700 2 1 FE", "700 2 1 41", "700 2 1 FF" }, bus.Tx());
        }

        static string[] Models(MenuContainer menu)
        {
            return menu.flpBody.Controls.Cast<UIItem>().Select(u => u.ParentItem.Model).ToArray();
        }

        [Fact]
        public void FindingAgainStartsFromTheFunctionLibrary()
        {
            Bus bus = Project.New();
            bus.Rx(Rc8fWith212);
            Project.Click(Page, "btnFindControl_Click");
            // The hydraulic menu and the function count are captured after the first find, so the
            // second find can be compared with them.
            string[] hydraulic = Models(TabPageHydraulic.Instance.menuContainerFunctions);
            int functions = ItemSupervisor.Instance.FunctionList.Count;

            bus.Rx(Rc8fWith212);
            Project.Click(Page, "btnFindControl_Click");

            // A repeated find must not add functions again: both function menus and FunctionList
            // come out the same as after the first find.
            Assert.Equal(hydraulic, Models(TabPageHydraulic.Instance.menuContainerFunctions));
            Assert.Equal(8, Page.menuContainerFunctions.flpBody.Controls.Count);
            Assert.Equal(functions, ItemSupervisor.Instance.FunctionList.Count);
        }

        [Fact]
        public void NewAfterFindDisposesTheMenus()
        {
            Bus bus = Project.New();
            bus.Rx(Rc8fWith212);
            Project.Click(Page, "btnFindControl_Click");
            WorkViewCtrl crane = (WorkViewCtrl)Page.tabControl1.Controls[0];
            // NewProject is called on a fresh MainWindow. The menu views created by the find must
            // end up disposed and the tab control empty.
            MainWindow window = new MainWindow(null);

            Project.Call(window, "NewProject");

            Assert.True(crane.IsDisposed);
            Assert.True(crane.ControlObject.IsDisposed);
            Assert.Empty(Page.tabControl1.Controls);
            // The window is disposed by hand because the test never shows or closes it.
            window.Dispose();
        }

        // A menu's two symbol words: flags and positions 1-4, then positions 5-8 all empty.
        static void Menu(Bus bus, string menu, string first)
        {
            bus.Reply("700 2 2 49 " + menu, "703 2 7 89 " + menu + " " + first);
            bus.Reply("700 2 2 4A " + menu, "703 2 7 8A " + menu + " 00 00 00 00 00");
        }

        [Fact]
        public void ReadConfigPlacesSymbolsAndTexts()
        {
            Bus bus = Project.New();
            // With menus 2, 1, 2, menu codes 01 to 03 address the crane and extra menus and 81 to
            // 82 the On/Off menus, as scripted below.
            CtrlItem control = Project.Control("RC_8F", 2, 1, 2);
            bus.Reply("700 2 1 FE", "703 2 1 FE");
            // Crane 1: pictures 1 and 3 at positions 1 and 2; On/Off 1: text 5 at position 1.
            Menu(bus, "01", "00 01 03 00 00");
            Menu(bus, "02", "00 00 00 00 00");
            Menu(bus, "03", "00 00 00 00 00");
            // The leading 01 marks this position as a text rather than a picture, so the read also
            // requests text 5 with 4B 05.
            Menu(bus, "81", "01 05 00 00 00");
            bus.Reply("700 2 2 4B 05", "703 2 6 4C 49 47 48 54 00");
            Menu(bus, "82", "00 00 00 00 00");
            bus.Reply("700 2 1 FF", "703 2 1 FF");
            Project.Click(Page, "btnReadConfig_Click");

            // Pictures 1 and 3 become F001 and F003 at positions 0 and 1; position 2 stays empty.
            Assert.Equal(new[] { "F001", "F003", "-" }, new[] { Owner(control, 0, 0), Owner(control, 0, 1), Owner(control, 0, 2) });
            // On this RC_8F each placed function brings its pair eight positions on, so F002 and
            // F004 sit at 8 and 9.
            Assert.Equal(new[] { "F002", "F004" }, new[] { Owner(control, 0, 8), Owner(control, 0, 9) });
            // Text 5 becomes FT005, and its pair FT037 (5 + 32) lands eight positions on. The text
            // read from the control becomes its name.
            Assert.Equal("FT005", Owner(control, 3, 0));
            Assert.Equal("FT037", Owner(control, 3, 8));
            Assert.Equal("LIGHT", ItemSupervisor.Instance.FunctionList.Cast<FuncItem>().Single(f => f.Model == "FT005").Name);
            Assert.Contains("700 2 2 4B 05", bus.Tx());
            Assert.Contains("700 2 2 4A 82", bus.Tx());

            // A text the control does not give fails the read, and the control leaves config mode.
            bus.Reply("700 2 1 FE", "703 2 1 FE");
            // This second read scripts a menu that points at text 5, but the 4B request for that
            // text gets no reply.
            Menu(bus, "01", "01 05 00 00 00");
            bus.Reply("700 2 1 FF", "703 2 1 FF");
            Assert.StartsWith("Failed the read text string", Assert.Throws<System.Exception>(() => ConfigReader.ReadConfig()).Message);
            // Even when the read fails, the last frame sent is FF, so the control is not left in
            // config mode.
            Assert.Equal("700 2 1 FF", bus.Tx().Last());
        }

        [Fact]
        public void CreateFunctionMakesAPair()
        {
            Project.New();
            Project.Control("RC_6F", 2, 1, 2);
            CreateFunctionType3Form form = new CreateFunctionType3Form();
            TextBox line = Project.Field<TextBox>(form, "tBoxInput11");
            foreach (char c in "xwinch")
                line.AppendText(c.ToString());
            // Deleting the first character leaves the caret at 0.
            line.Text = line.Text.Substring(1);
            Project.Click(form, "btnAccept_Click");

            // Accepting the form creates a pair of text functions numbered 32 apart, FT001 and
            // FT033, each naming the other as its ReverseFunction.
            FuncItem up = ItemSupervisor.Instance.FunctionList.Cast<FuncItem>().Single(f => f.Model == "FT001");
            FuncItem down = ItemSupervisor.Instance.FunctionList.Cast<FuncItem>().Single(f => f.Model == "FT033");
            // The input is stored upper-cased: once the leading x is removed, the name is WINCH
            // followed by a line break.
            Assert.Equal("WINCH\n", up.Name);
            Assert.Equal("FT033", up.ReverseFunction);
            Assert.Equal("FT001", down.ReverseFunction);
            Assert.NotNull(Project.InMenu(Page.menuContainerFunctions, "FT033"));
            // After accepting, the form's name field moves on to the next free number, FT002.
            Assert.Equal("FT002", Project.Field<TextBox>(form, "tBoxName1").Text);
        }

        [Fact]
        public void FunctionIsPlacedOnAControlMenu()
        {
            Project.New();
            CtrlItem control = Project.Control("RC_6F", 2, 1, 2);
            // Tab 2 is the Extra menu, matching MenuList[2] on a control with menus 2, 1, 2.
            WorkViewCtrl extra = (WorkViewCtrl)Page.tabControl1.Controls[2];
            FuncPort port = (FuncPort)((System.Collections.ArrayList)control.MenuList[2])[4];

            // Dropping F003 on position 4 of that menu places it, and its pair F004 lands six
            // positions on at 10. That is why the menu view then holds two controls.
            extra.ControlObject.AddItemFromSave(Project.InMenu(Page.menuContainerFunctions, "F003"), port.Coord);

            Assert.Equal("F003", Owner(control, 2, 4));
            Assert.Equal("F004", Owner(control, 2, 10));
            Assert.Equal(2, extra.ControlObject.Controls.Count);
            // The library entry stays in the function menu after it has been placed.
            Assert.NotNull(Project.InMenu(Page.menuContainerFunctions, "F003"));
        }
    }
}
