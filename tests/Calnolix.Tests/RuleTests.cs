/*
 * Checks the placing rules on the hydraulic and control tabs: which valve ports a unit may take
 * and how it is turned, and how dropping a function on a valve or a control also places its paired
 * function and takes it out of the function menu. It also checks which function kinds each control
 * model's menus accept, and that taken ports and functions already placed are refused. Helpers
 * build units, bare function items and a project with a control and one four-section valve, and
 * read port coordinates so that drops land exactly on a port.
 */
using System.Collections;
using System.Drawing;
using System.Linq;
using Calnolix.App.OCS;
using Xunit;

namespace Calnolix.Tests
{
    /// <summary>
    /// The placing rules of valves and controls.
    /// </summary>
    public class RuleTests
    {
        static TabPageHydraulic Page { get { return TabPageHydraulic.Instance; } }

        /// <summary>
        /// ItemHandler adds the new unit at the end of the unit menu, so the last control of that
        /// panel is the one just made.
        /// </summary>
        static UIItem Unit(string model)
        {
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor(model), model, Page.menuContainerUnits.flpBody, 0);
            return (UIItem)Page.menuContainerUnits.flpBody.Controls[Page.menuContainerUnits.flpBody.Controls.Count - 1];
        }

        /// <summary>
        /// A function item built by hand with a blank 52 by 50 image; it sits in no menu, so a drop
        /// tests only the control's rule for its model.
        /// </summary>
        static UIItem Function(string model)
        {
            FuncItem f = new FuncItem();
            f.Model = model;
            f.Type = "function";
            f.SizeUnits = 1;
            f.Img = new Bitmap(52, 50);
            return new UIItem(f, true);
        }

        /// <summary>
        /// Valve port lists hold Port objects and function port lists hold FuncPort objects; both
        /// are read through Coord.
        /// </summary>
        static Point At(ArrayList ports, int index)
        {
            object p = ports[index];
            return p is Port ? ((Port)p).Coord : ((FuncPort)p).Coord;
        }

        /// <summary>
        /// A new project with a control and a four-section valve without functions on its page.
        /// </summary>
        static UIItem PlacedValve()
        {
            Project.New();
            Project.Control("RC_8F", 2, 1, 2);
            UIItem valve;
            new ItemHandler(ItemRegistry.Instance.GetValveDescriptor("V4-200"), "V4", Page.menuContainerValves.flpBody, out valve, false);
            ((WorkView)Page.tabControl1.Controls[0]).PlaceValve(valve);
            return valve;
        }

        [Fact]
        public void UnitsFitTheValveRowsOrAreRefused()
        {
            UIItem valve = PlacedValve();
            ValveItem v = (ValveItem)valve.ParentItem;
            UIItem first = Unit("DA13"), second = Unit("DA13");

            // Ports 0 and 3 lie on the top row at y 60 and port 4 on a lower row at y 340;
            // function port 0 sits below port 0, and function port 5 sits further down and to the
            // right.
            Assert.Equal(new[] { new Point(100, 60), new Point(400, 60), new Point(100, 340) }, new[] { At(v.PortList, 0), At(v.PortList, 3), At(v.PortList, 4) });
            Assert.Equal(new[] { new Point(100, 140), new Point(200, 260) }, new[] { At(v.FuncPortList, 0), At(v.FuncPortList, 5) });

            // Port 2 is refused for a DA13, so first keeps its menu parent.
            valve.AddItemFromSave(first, At(v.PortList, 2));
            Assert.NotSame(valve, first.Parent);
            // At port 0 the unit is accepted and the valve becomes its parent.
            valve.AddItemFromSave(first, At(v.PortList, 0));
            Assert.Same(valve, first.Parent);
            // Port 1 is refused for second while first sits at port 0.
            valve.AddItemFromSave(second, At(v.PortList, 1));
            Assert.NotSame(valve, second.Parent);
            valve.AddItemFromSave(second, At(v.PortList, 4));
            Assert.Same(valve, second.Parent);
            // A unit placed on the lower row is turned round.
            Assert.True(second.Rotated);

            // Moving a placed unit frees its old ports: after the move, port 0 has no owner and
            // ports 1 to 3 belong to first.
            valve.AddItemFromSave(first, At(v.PortList, 1));
            Assert.Equal(new object[] { null, first.ParentItem, first.ParentItem, first.ParentItem, second.ParentItem },
                v.PortList.Cast<Port>().Take(5).Select(p => (object)p.Owner));
        }

        [Fact]
        public void FunctionOnAValveTakesItsReverseAlong()
        {
            UIItem valve = PlacedValve();
            ValveItem v = (ValveItem)valve.ParentItem;
            UIItem slew = Project.InMenu(Page.menuContainerFunctions, "F003");

            // Dropping F003 on function port 1 also puts F004 on function port 5 and takes F004
            // out of the function menu.
            valve.AddItemFromSave(slew, At(v.FuncPortList, 1));
            Assert.Equal("F004", ((FuncPort)v.FuncPortList[5]).Owner.Model);
            Assert.Null(Project.InMenu(Page.menuContainerFunctions, "F004"));

            // Adding slew to the menu panel takes it off the valve, because a WinForms control has
            // one parent; this frees every function port, returns F004 to the menu and leaves the
            // valve with no child controls.
            Page.menuContainerFunctions.flpBody.Controls.Add(slew);
            Assert.All(v.FuncPortList.Cast<FuncPort>(), fp => Assert.Null(fp.Owner));
            Assert.NotNull(Project.InMenu(Page.menuContainerFunctions, "F004"));
            Assert.Empty(valve.Controls);
        }

        [Fact]
        public void ControlMenusTakeTheirGroupsFunctions()
        {
            Project.New();
            CtrlItem old = Project.Control("RC_6F(old)", 1, 1, 1);
            ArrayList onOff = (ArrayList)old.MenuList[2];
            // The crane menu of RC_6F(old) has 12 function ports.
            Assert.Equal(12, ((ArrayList)old.MenuList[0]).Count);
            // The on/off menu has eight ports: sections 1 to 4 on the upper half, then 1 to 4
            // again on the lower.
            Assert.Equal(new[] { 1, 2, 3, 4, 1, 2, 3, 4 }, onOff.Cast<FuncPort>().Select(fp => fp.SecNum));
            Assert.Equal(new[] { true, true, true, true, false, false, false, false }, onOff.Cast<FuncPort>().Select(fp => fp.Upper));

            WorkViewCtrl[] views = TabPageControl.Instance.tabControl1.Controls.Cast<WorkViewCtrl>().ToArray();
            string[] models = { "F010", "FT001", "T001" };
            // RC_6F(old): symbols on the crane and extra menus, texts only on the on/off menu.
            Assert.Equal(new[] { true, false, false, true, false, false, false, false, true }, Drops(old, views, models));

            Project.New();
            CtrlItem rc6 = Project.Control("RC_6F", 1, 1, 1);
            views = TabPageControl.Instance.tabControl1.Controls.Cast<WorkViewCtrl>().ToArray();
            // RC_6F: everything on crane and extra, no symbols on the on/off menu.
            Assert.Equal(new[] { true, true, true, true, true, true, false, true, true }, Drops(rc6, views, models));
        }

        /// <summary>
        /// Drops each model on its own port index in every view's menu, with views in tab order,
        /// and returns views times models booleans; MenuNr counts from 1, so it is lowered by one
        /// to index MenuList. Each drop gets a fresh FuncPort to fill.
        /// </summary>
        static bool[] Drops(CtrlItem control, WorkViewCtrl[] views, string[] models)
        {
            // Each model has its own port, the same on every menu.
            return views.SelectMany(view => models.Select((m, i) =>
            {
                FuncPort fp = new FuncPort();
                ArrayList ports = (ArrayList)control.MenuList[view.MenuNr - 1];
                return control.DoFuncDrop(Function(m), ((FuncPort)ports[i]).Coord, ref fp, view);
            })).ToArray();
        }

        [Fact]
        public void ControlRefusesTakenPortsAndASecondPlace()
        {
            Project.New();
            CtrlItem control = Project.Control("RC_8F", 1, 0, 0);
            WorkViewCtrl view = (WorkViewCtrl)TabPageControl.Instance.tabControl1.Controls[0];
            ArrayList ports = (ArrayList)control.MenuList[0];
            UIItem boom = Project.InMenu(TabPageControl.Instance.menuContainerFunctions, "F001");
            UIItem slew = Project.InMenu(TabPageControl.Instance.menuContainerFunctions, "F003");
            FuncPort fp = new FuncPort();

            // Dropping F001 on port 0 also places F002 on port 8.
            Assert.True(control.DoFuncDrop(boom, ((FuncPort)ports[0]).Coord, ref fp, view));
            Assert.Equal("F002", ((FuncPort)ports[8]).Owner.Model);
            // Port 0 is taken by F001 and port 8 by the F002 placed with it, so slew is refused on
            // both.
            Assert.False(control.DoFuncDrop(slew, ((FuncPort)ports[0]).Coord, ref fp, view));
            Assert.False(control.DoFuncDrop(slew, ((FuncPort)ports[8]).Coord, ref fp, view));
            // F001 is already placed, so a second place for it, even on a free port, is refused.
            Assert.False(control.DoFuncDrop(boom, ((FuncPort)ports[1]).Coord, ref fp, view));
            // fp is reused across drops; the refused drops leave port 1 free for slew.
            Assert.True(control.DoFuncDrop(slew, ((FuncPort)ports[1]).Coord, ref fp, view));
        }
    }
}
