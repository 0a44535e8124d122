/*
 * Builds a project with a control, two placed functions, a valve with a unit on it and a spare
 * unit, then saves it, clears it, loads it and saves again. It compares the two files, the owner
 * of every port, and some names and values. A second test checks that Load throws XmlException, or
 * a subclass of it, both for a file that is not well formed and for an empty valves element.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using Calnolix.App.OCS;
using Xunit;

namespace Calnolix.Tests
{
    public class ProjectFileTests
    {
        /// <summary>
        /// Flattens every port's owner into one array: function ports of each control menu and of
        /// each valve give the owner's model, valve ports give the owner's name, and a free port
        /// gives "-". The order follows the lists, so two projects compare equal only if each port
        /// keeps its owner.
        /// </summary>
        static string[] Placed()
        {
            ItemSupervisor p = ItemSupervisor.Instance;
            return p.ControlItem.MenuList.Cast<ArrayList>().SelectMany(m => m.Cast<FuncPort>())
                .Concat(p.ValveList.Cast<ValveItem>().SelectMany(v => v.FuncPortList.Cast<FuncPort>()))
                .Select(fp => fp.Owner == null ? "-" : fp.Owner.Model)
                .Concat(p.ValveList.Cast<ValveItem>().SelectMany(v => v.PortList.Cast<Port>()).Select(pt => pt.Owner == null ? "-" : pt.Owner.Name))
                .ToArray();
        }

        [Fact]
        public void SavedProjectOpensAgainTheSame()
        {
            Project.New();
            CtrlItem control = Project.Control("RC_8F", 2, 1, 2);
            TabPageControl tab = TabPageControl.Instance;
            // FT001 and FT033 share the name WINCH\nUP, and each descriptor names the other in its
            // last argument, so after loading they can be told apart only by model, as the FT033
            // check at the end shows.
            new ItemHandler(new XmlFunctionDescriptor("function", "FT001", "WINCH\nUP", 1, GUIUtils.DrawFunction("WINCH\nUP"), "FT033"), "WINCH\nUP", tab.menuContainerFunctions.flpBody);
            new ItemHandler(new XmlFunctionDescriptor("function", "FT033", "WINCH\nUP", 1, GUIUtils.DrawFunction("WINCH\nUP"), "FT001"), "WINCH\nUP", tab.menuContainerFunctions.flpBody);
            // Tab 3 is the first on/off view; the layout 2, 1, 2 gives two crane views, one extra
            // view and two on/off views, as the tab names checked after loading show.
            UIItem onOff = ((WorkViewCtrl)tab.tabControl1.Controls[3]).ControlObject;
            onOff.AddItemFromSave(Project.InMenu(tab.menuContainerFunctions, "FT001"), ((FuncPort)((ArrayList)control.MenuList[3])[2]).Coord);
            UIItem crane = ((WorkViewCtrl)tab.tabControl1.Controls[0]).ControlObject;
            crane.AddItemFromSave(Project.InMenu(tab.menuContainerFunctions, "F003"), ((FuncPort)((ArrayList)control.MenuList[0])[1]).Coord);

            TabPageHydraulic hyd = TabPageHydraulic.Instance;
            UIItem valve;
            new ItemHandler(ItemRegistry.Instance.GetValveDescriptor("V4-200"), "Main valve", hyd.menuContainerValves.flpBody, out valve, true);
            ((WorkView)hyd.tabControl1.Controls[0]).PlaceValve(valve);
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA14"), "Front unit", hyd.menuContainerUnits.flpBody, 0);
            UIItem unit = (UIItem)hyd.menuContainerUnits.flpBody.Controls[0];
            ((UnitItem)unit.ParentItem).Frequency = 7;
            // Attaching the unit at valve port 4 makes it the owner of that port, which Placed
            // records by name.
            valve.AddItemFromSave(unit, ((Port)((ValveItem)valve.ParentItem).PortList[4]).Coord);
            // The second unit stays unplaced, so the save also has to keep units that own no port.
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA13"), "Spare unit", hyd.menuContainerUnits.flpBody, 0);

            string[] placed = Placed();
            string first = Path.GetTempFileName(), second = Path.GetTempFileName();
            XMLLoader.Save(first);
            // New clears the lists and tabs, so the load cannot reuse any object from the first
            // build.
            Project.New();
            XMLLoader.Load(first);
            XMLLoader.Save(second);

            // Equal text means nothing was lost or reordered in the round trip.
            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
            Assert.Equal(placed, Placed());
            // First relies on the unit list keeping the saved order, in which the front unit came
            // first.
            UnitItem loaded = ItemSupervisor.Instance.UnitList.Cast<UnitItem>().First();
            Assert.Equal(7, loaded.Frequency);
            Assert.Equal("Front unit", loaded.Name);
            Assert.Equal(new[] { "Crane 1", "Crane 2", "Extra 1", "On/Off 1", "On/Off 2" }, tab.tabControl1.Controls.Cast<WorkViewCtrl>().Select(w => w.Text));
            Assert.Equal("Main valve", hyd.tabControl1.Controls[0].Text);
            Assert.Equal("WINCH\nUP", ItemSupervisor.Instance.FunctionList.Cast<FuncItem>().Single(f => f.Model == "FT033").Name);
        }

        [Fact]
        public void UnreadableFileThrows()
        {
            Project.New();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<valves><valve/>");
            // An unclosed root element fails while the XML is being read.
            Assert.ThrowsAny<XmlException>(() => XMLLoader.Load(file));
            File.WriteAllText(file, "<valves/>");
            // A well-formed but empty valves document throws as well, so Load needs more than
            // well-formed XML.
            Assert.ThrowsAny<XmlException>(() => XMLLoader.Load(file));
        }
    }
}
