/*
 * Drives the hydraulic tab: adding valves and units through their forms, searching for units and
 * the DA26 on the bus, placing units and functions on a valve, selecting units, and dropping a
 * found unit on a placed one. Project.New() returns the scripted bus, and Project.Control builds a
 * control before tests that use functions. The UIItem controls in the menu containers carry their
 * model objects as ParentItem. ItemHandler is created directly to put a unit into the units menu,
 * with an id and a serial number when it stands for a unit found on the bus.
 */
using System.Linq;
using System.Windows.Forms;
using Calnolix.App.OCS;
using Calnolix.App.OCS.DA26;
using Xunit;

namespace Calnolix.Tests
{
    public class HydraulicTests
    {
        static TabPageHydraulic Page { get { return TabPageHydraulic.Instance; } }

        /// <summary>
        /// Selects model in the form's list and accepts; the new valve is taken as the last item of
        /// the valve menu.
        /// </summary>
        static UIItem AddValve(string model)
        {
            AddValveForm form = new AddValveForm(Page.menuContainerValves.flpBody);
            ListBox list = Project.Field<ListBox>(form, "listBox1");
            list.SelectedItem = model;
            Project.Click(form, "btnAccept_Click");
            return Page.menuContainerValves.flpBody.Controls.Cast<UIItem>().Last();
        }

        /// <summary>
        /// Lists the owner model of each function port in port order, with "-" where a port is
        /// empty.
        /// </summary>
        static string[] Owners(ValveItem valve)
        {
            return valve.FuncPortList.Cast<FuncPort>().Select(fp => fp.Owner == null ? "-" : fp.Owner.Model).ToArray();
        }

        [Fact]
        public void AddValvePlacesItsPredefinedFunctions()
        {
            Project.New();
            Project.Control("RC_8F", 2, 1, 2);

            UIItem valve = AddValve("V4-100");

            Assert.Equal("Valve 4 sections", valve.ParentItem.Name);
            // V4-100 comes with its functions placed: F001, F003, F005 and F007 on the first four
            // ports, their pairs F002 to F008 on the next four, and one UI control for each.
            Assert.Equal(new[] { "F001", "F003", "F005", "F007", "F002", "F004", "F006", "F008" }, Owners((ValveItem)valve.ParentItem));
            Assert.Equal(8, valve.Controls.Count);
            Assert.Contains(valve.ParentItem, ItemSupervisor.Instance.ValveList.Cast<Item>());
        }

        [Fact]
        public void AddUnitMakesAnUnconnectedUnit()
        {
            Project.New();
            AddDAForm form = new AddDAForm(Page.menuContainerUnits.flpBody);
            // Choosing DA14 and accepting adds a single unit with SizeUnits 4 that was not found
            // on the bus, so it is not connected.
            Project.Field<ComboBox>(form, "comboBox1").SelectedItem = "DA14";
            Project.Click(form, "btnAccept_Click");

            UnitItem unit = (UnitItem)Assert.Single(ItemSupervisor.Instance.UnitList.Cast<UnitItem>());
            Assert.Equal("DA14", unit.Model);
            Assert.Equal(4, unit.SizeUnits);
            Assert.False(unit.Connected);
            Assert.Same(unit, ((UIItem)Page.menuContainerUnits.flpBody.Controls[0]).ParentItem);
        }

        [Fact]
        public void SearchFindsUnitsOnTheBus()
        {
            Bus bus = Project.New();
            // A DA13 answers its IDReq and an id outside every range is ignored; then the DA13
            // reports its lever and menu configuration (shifted one byte) when its type is read.
            bus.Rx("2800080 4 0", "2FFFF80 4 0");
            SearchUnitForm form = new SearchUnitForm(Page.menuContainerUnits.flpBody);
            // SearchUnits sends the search frame checked below and takes in the two ids already
            // supplied. The type frames are supplied afterwards, before Accept reads them.
            form.SearchUnits();
            bus.Rx("600080 4 4 02 A1 A2 A3", "600080 4 4 04 01 01 01");
            Project.Click(form, "btnAccept_Click");

            Assert.Contains("100 2 0", bus.Tx());
            UnitItem unit = (UnitItem)Assert.Single(ItemSupervisor.Instance.UnitList.Cast<UnitItem>());
            Assert.Equal("DA13", unit.Model);
            // The found unit is connected and keeps the id and serial number from its answer.
            Assert.True(unit.Connected);
            Assert.Equal(0x180100u, unit.CanID);
            Assert.Equal(1, unit.SerialNumber);
            Assert.Equal("0", unit.DAType);
        }

        [Fact]
        public void SearchFindsTheDA26AndEachEntryAsksAgain()
        {
            Bus bus = Project.New();
            // With nothing on the bus the search fails; once an answer is supplied it succeeds,
            // and a form made afterwards shows its picture.
            Assert.False(DA26Config.SearchDA26());
            bus.Rx("2800180 4 0");
            Assert.True(DA26Config.SearchDA26());
            DA26Config found = new DA26Config();
            Assert.NotNull(Project.Field<PictureBox>(found, "pictureBox1").BackgroundImage);
            Project.Call(found, "DA26Config_Load", null, System.EventArgs.Empty);
            // Loading the form shows the CAN id of the found unit.
            Assert.StartsWith("CAN ID: ", Project.Field<Label>(found, "lblUnit").Text);

            // The DA26 has stopped answering: a later entry asks again and tells so.
            DA26Config gone = new DA26Config();
            Project.Call(gone, "DA26Config_Load", null, System.EventArgs.Empty);
            Assert.Equal("No DA26 answers on the bus.", Project.Field<Label>(gone, "lblUnit").Text);
            Assert.Equal(new[] { "102 2 0", "102 2 0", "102 2 0" }, bus.Tx().Where(f => f == "102 2 0"));
        }

        [Fact]
        public void UnitsAndFunctionsArePlacedOnAValve()
        {
            Project.New();
            Project.Control("RC_8F", 2, 1, 2);
            UIItem valve = AddValve("V4-200");
            WorkView view = (WorkView)Page.tabControl1.Controls[0];
            // Placing the valve on the first work view opens a second tab.
            view.PlaceValve(valve);
            ValveItem valveItem = (ValveItem)valve.ParentItem;

            // A unit added with id 0 has not been found on the bus; it is the only item in the
            // units menu.
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA13"), "DA13", Page.menuContainerUnits.flpBody, 0);
            UIItem unit = (UIItem)Page.menuContainerUnits.flpBody.Controls[0];
            // Dropping the DA13 on the valve's first port moves it from the units menu onto the
            // valve, where it owns ports 0 to 2.
            valve.AddItemFromSave(unit, ((Port)valveItem.PortList[0]).Coord);
            // F005 on function port 3 brings its pair F006 to port 7, four ports on; ports 2 and 6
            // of V4-200 stay empty.
            valve.AddItemFromSave(Project.InMenu(Page.menuContainerFunctions, "F005"), ((FuncPort)valveItem.FuncPortList[3]).Coord);

            Assert.Same(valve, view.ValveObj);
            Assert.Equal(2, Page.tabControl1.TabCount);
            Assert.Same(valve, unit.Parent);
            Assert.True(unit.Placed);
            Assert.Equal(new[] { true, true, true, false }, valveItem.PortList.Cast<Port>().Take(4).Select(p => p.Owner == unit.ParentItem));
            Assert.Equal(new[] { "F001", "F003", "-", "F005", "F002", "F004", "-", "F006" }, Owners(valveItem));
        }

        [Fact]
        public void SelectingAUnitShowsItAndLightsItsLed()
        {
            Bus bus = Project.New();
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA14"), "DA14", Page.menuContainerUnits.flpBody, 0);
            bus.Rx("600100 4 5 02 A1 A2 A3 A4", "600100 4 5 04 01 01 01 01");
            // This second DA14 is given an id and serial number 1 after its configuration frames
            // were supplied.
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA14"), "DA14", Page.menuContainerUnits.flpBody, 0x180200, 1);
            UIItem first = (UIItem)Page.menuContainerUnits.flpBody.Controls[0];
            UIItem connected = (UIItem)Page.menuContainerUnits.flpBody.Controls[1];
            PropertiesWindow window = Project.Field<PropertiesWindow>(Page, "propertiesWindow1");

            // Clicking the connected unit selects it, shows its item in the property grid and
            // sends FE to its id.
            Project.Call(connected, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.Same(connected, window.SelectedItem);
            Assert.True(connected.Selected);
            Assert.Same(connected.ParentItem, Project.Field<PropertyGrid>(window, "propertyGrid").SelectedObject);
            Assert.Equal("600100 4 1 FE", bus.Tx().Last());

            // Selecting the other unit deselects the first and sends FF to the connected one; the
            // connected unit's DAType stays "0".
            Project.Call(first, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Assert.False(connected.Selected);
            Assert.True(first.Selected);
            Assert.Equal("600100 4 1 FF", bus.Tx().Last());
            Assert.Equal("0", ((UnitItem)connected.ParentItem).DAType);
        }

        [Fact]
        public void FoundUnitDroppedOnAPlacedOneGivesItsIdentity()
        {
            Project.New();
            Project.Control("RC_8F", 2, 1, 2);
            UIItem valve = AddValve("V4-200");
            ((WorkView)Page.tabControl1.Controls[0]).PlaceValve(valve);
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA13"), "Placed", Page.menuContainerUnits.flpBody, 0);
            UIItem placed = (UIItem)Page.menuContainerUnits.flpBody.Controls[0];
            valve.AddItemFromSave(placed, ((Port)((ValveItem)valve.ParentItem).PortList[0]).Coord);
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA13"), "Found", Page.menuContainerUnits.flpBody, 0x180102, 2);
            // The placed unit left the units menu when it went onto the valve, so the found unit
            // is now item 0.
            UIItem found = (UIItem)Page.menuContainerUnits.flpBody.Controls[0];

            // The drag carries the found UI item, and DragEnter must allow Move before DragDrop
            // runs.
            DragEventArgs drop = new DragEventArgs(new DataObject(found), 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move);
            Project.Call(placed, "item_DragEnter", placed, drop);
            Assert.Equal(DragDropEffects.Move, drop.Effect);
            Project.Call(placed, "item_DragDrop", placed, drop);

            // The placed unit takes the found unit's id and serial number and becomes connected,
            // but keeps its own name. The found item is disposed, leaving a single unit in
            // UnitList.
            UnitItem unit = (UnitItem)placed.ParentItem;
            Assert.True(unit.Connected);
            Assert.Equal(0x180102u, unit.CanID);
            Assert.Equal(2, unit.SerialNumber);
            Assert.Equal("Placed", unit.Name);
            Assert.True(found.IsDisposed);
            Assert.Same(unit, Assert.Single(ItemSupervisor.Instance.UnitList.Cast<UnitItem>()));
        }
    }
}
