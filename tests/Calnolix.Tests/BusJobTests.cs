/*
 * Drives the programming form, the CAN logger form and the error log through their handlers, while
 * the bus directory plays the control, the DA units and other nodes. Each test starts from
 * Project.New and builds what it needs in the two tabs. It then scripts replies with Reply, or
 * lets a helper answer every frame with Answer, and compares the frames found in tx and the text
 * the form shows. The programming tests poll until the compile worker is gone before they assert.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calnolix.App.OCS;
using Xunit;

namespace Calnolix.Tests
{
    /// <summary>
    /// Tools > Program, Tools > CAN logger and the error log, the bus playing the devices.
    /// </summary>
    public class BusJobTests
    {
        // A control answers on 0x703 with the frame it got, its first byte marked with 0x80; the
        // menu layout is answered with 0x8F and the type request as an RC_8F or RC_6F(old).
        static string[] Control(string line, string type)
        {
            // Fields split on single spaces: f[0] is the id, f[1] the flags, f[2] the length and
            // f[3] the first data byte.
            string[] f = line.Split(' ');
            // Frames to any id other than 700 get null, and Play then appends nothing to rx.
            if (f[0] != "700")
                return null;
            string first = f.Length > 3 ? f[3] : "";
            if (first == "06")
                return new[] { type };
            // A 4-byte frame starting 01 is answered with 8F. Any other first byte gains bit 0x80,
            // so 09 becomes 89 and FE stays FE.
            if (first == "01" && f[2] == "4")
                first = "8F";
            else if (first != "")
                first = (Convert.ToByte(first, 16) | 0x80).ToString("X2");
            // The reply keeps the request's length and echoes the remaining bytes; e.g. 700 2 7 09
            // 01 00 00 03 00 00 is answered by 703 2 7 89 01 00 00 03 00 00.
            return new[] { "703 2 " + f[2] + " " + first + " " + string.Join(" ", f.Skip(4)) };
        }

        // A DA unit at 0x180100 (raw 0x600080) answers its programming frames.
        static string[] Unit(string line)
        {
            string[] f = line.Split(' ');
            // Only frames to 600080 that carry at least one data byte are answered.
            if (f[0] != "600080" || f.Length < 4)
                return null;
            // The first byte maps FE to EE and FF to FF, 0C gains 0x10 (giving 1C), and anything
            // else gains one, so 01 becomes 02.
            string first = f[3] == "FE" ? "EE" : f[3] == "FF" ? "FF" : (Convert.ToByte(f[3], 16) + (f[3] == "0C" ? 0x10 : 1)).ToString("X2");
            return new[] { "600080 4 " + f[2] + " " + first + " " + string.Join(" ", f.Skip(4)) };
        }

        static void Wait()
        {
            // Polls every 50 ms, at most 600 times (about 30 s). On timeout the asserts still run
            // and report the failure.
            for (int i = 0; i < 600 && ItemProgrammer.Instance.tCompileWorker != null; i++)
                Thread.Sleep(50);
        }

        [Fact]
        public void ProgramUnitsSendsLeversMenusAndFrequency()
        {
            Bus bus = Project.New();
            CtrlItem control = Project.Control("RC_8F", 2, 1, 2);
            TabPageHydraulic hyd = TabPageHydraulic.Instance;
            UIItem valve;
            new ItemHandler(ItemRegistry.Instance.GetValveDescriptor("V4-200"), "V4", hyd.menuContainerValves.flpBody, out valve, true);
            ((WorkView)hyd.tabControl1.Controls[0]).PlaceValve(valve);
            ((WorkViewCtrl)TabPageControl.Instance.tabControl1.Controls[0]).ControlObject.AddItemFromSave(
                Project.InMenu(TabPageControl.Instance.menuContainerFunctions, "F001"), ((FuncPort)((ArrayList)control.MenuList[0])[0]).Coord);
            // The unit gets CAN id 0x180100 and serial 1. Its Frequency of 5 appears as the last
            // byte of the 0C frame asserted below.
            new ItemHandler(ItemRegistry.Instance.GetUnitDescriptor("DA13"), "DA13", hyd.menuContainerUnits.flpBody, 0x180100, 1);
            UIItem unit = (UIItem)hyd.menuContainerUnits.flpBody.Controls[0];
            ((UnitItem)unit.ParentItem).Frequency = 5;
            valve.AddItemFromSave(unit, ((Port)((ValveItem)valve.ParentItem).PortList[0]).Coord);
            // With no scripted replies queued, Unit answers every frame.
            bus.Answer(Unit);

            ProgramForm form = new ProgramForm();
            Project.Click(form, "btnPrgUnit_Click");
            Wait();

            Assert.Equal("Done", Project.Field<Label>(form, "lblPrgUnit").Text);
            // Only the last six frames are compared, so nothing sent before the unit's sequence is
            // checked; that sequence opens and closes with FF.
            Assert.Equal(new[] { "600080 4 1 FF", "600080 4 1 FE", "600080 4 4 01 A1 A0 00", "600080 4 4 03 01 00 00", "600080 4 2 0C 05", "600080 4 1 FF" },
                bus.Tx().Skip(bus.Tx().Length - 6));
        }

        [Fact]
        public void ProgramControlSendsMenusSymbolsAndTexts()
        {
            Bus bus = Project.New();
            CtrlItem control = Project.Control("RC_8F", 1, 0, 1);
            TabPageControl tab = TabPageControl.Instance;
            // Two user functions, each naming the other as its reverse, are both shown as LAMP.
            new ItemHandler(new XmlFunctionDescriptor("function", "FT001", "LAMP", 1, GUIUtils.DrawFunction("LAMP"), "FT033"), "LAMP", tab.menuContainerFunctions.flpBody);
            new ItemHandler(new XmlFunctionDescriptor("function", "FT033", "LAMP", 1, GUIUtils.DrawFunction("LAMP"), "FT001"), "LAMP", tab.menuContainerFunctions.flpBody);
            ((WorkViewCtrl)tab.tabControl1.Controls[0]).ControlObject.AddItemFromSave(Project.InMenu(tab.menuContainerFunctions, "F003"), ((FuncPort)((ArrayList)control.MenuList[0])[1]).Coord);
            ((WorkViewCtrl)tab.tabControl1.Controls[1]).ControlObject.AddItemFromSave(Project.InMenu(tab.menuContainerFunctions, "FT001"), ((FuncPort)((ArrayList)control.MenuList[1])[0]).Coord);
            // The type request 06 gets this four-byte frame, and every other frame to 700 is
            // echoed by Control.
            bus.Answer(line => Control(line, "703 2 4 86 20 08 00"));

            ProgramForm form = new ProgramForm();
            Project.Click(form, "btnPrgControl_Click");
            Wait();

            Assert.Equal("Done", Project.Field<Label>(form, "lblPrgControl").Text);
            // The whole of tx is compared, because the bus directory is new for this test.
            Assert.Equal(new[] {
                "700 2 1 FE", "700 2 1 06", "700 2 1 FF",
                "700 2 1 FE", "700 2 4 01 01 00 01",
                "700 2 7 09 01 00 00 03 00 00", "700 2 7 0A 01 00 00 00 00 00",
                "700 2 8 0B 01 01 01 4C 41 4D 50",
                "700 2 7 09 81 01 01 00 00 00", "700 2 7 0A 81 00 00 00 00 00",
                "700 2 1 FF" }, bus.Tx());
        }

        [Fact]
        public void ProgramOldControlSendsSymbolsAndLeverTexts()
        {
            Bus bus = Project.New();
            CtrlItem control = Project.Control("RC_6F(old)", 1, 0, 1);
            TabPageControl tab = TabPageControl.Instance;
            ((WorkViewCtrl)tab.tabControl1.Controls[0]).ControlObject.AddItemFromSave(Project.InMenu(tab.menuContainerFunctions, "F003"), ((FuncPort)((ArrayList)control.MenuList[0])[1]).Coord);
            // The old control answers the type request with a two-byte frame.
            bus.Answer(line => Control(line, "703 2 2 86 10"));

            ProgramForm form = new ProgramForm();
            Project.Click(form, "btnPrgControl_Click");
            Wait();

            Assert.Equal("Done", Project.Field<Label>(form, "lblPrgControl").Text);
            string[] sent = bus.Tx();
            // The first three frames are not compared, and the next four must match in order.
            // Below, exactly twenty frames must start with the 03 prefix, and the run must end
            // with FF.
            Assert.Equal(new[] { "700 2 1 FE", "700 2 4 01 01 00 01", "700 2 8 02 01 00 03 00 00 00 00", "700 2 8 03 01 01 01 00 00 00 00" }, sent.Skip(3).Take(4));
            Assert.Equal(4 * 5, sent.Count(l => l.StartsWith("700 2 8 03 01")));
            Assert.Equal("700 2 1 FF", sent.Last());
        }

        [Fact]
        public void LoggerWritesEachFrameToItsFile()
        {
            Bus bus = Project.New();
            // A GUID in the name keeps the log file distinct between runs.
            string name = "trial" + Guid.NewGuid().ToString("N");
            string file = CalnolixSettings.LogPath + "\\" + name + ".oll";
            CanLoggerForm form = new CanLoggerForm();
            Project.Field<TextBox>(form, "tBoxFileName").Text = name;
            Project.Click(form, "btnStart_Click");
            bus.Rx("703 2 2 86 06", "2800080 4 1 FE");
            // The pause lets the logger drain both frames before the next batch, as the comment
            // below requires.
            Thread.Sleep(1500);
            // Fourteen more frames after the queue has run empty: the label counts all 16.
            bus.Rx(Enumerable.Repeat("2800080 4 1 FE", 14).ToArray());
            Thread.Sleep(1500);
            Project.Click(form, "btnStop_Click");

            FileEncryption fe = new FileEncryption(CalnolixSettings.Secure64BitKey);
            string[] rows;
            using (StreamReader r = new StreamReader(fe.GetDecryptionStream(file)))
                rows = r.ReadToEnd().Split(new[] { "\r\n" }, StringSplitOptions.None);
            // The file is deleted before the asserts, so a failing assertion leaves no log behind.
            File.Delete(file);
            Assert.Equal("Can ID\t\tLength\tData\tTimeStamp\t", rows[0]);
            Assert.StartsWith("E0600000\t2\t8606\t", rows[1]);
            // The length and data columns carry the rx line's DLC and bytes (1 and FE), while the
            // ID column is not the line's raw hex.
            Assert.StartsWith("14180100\t1\tFE\t", rows[2]);
            Assert.Equal("Stopped", form.LoggerStatus);
            // 2 + 14 = 16 frames are counted.
            Assert.Equal("Log File Size: 16 Lines", form.LoggerSize);
        }

        [Fact]
        public void ErrorLogReadsAndClearsUnitErrors()
        {
            Bus bus = Project.New();
            // The request 480 1 0 makes the node append two 8-byte frames, which become the two
            // grid rows in that order.
            bus.Reply("480 1 0", "12000081 4 8 A1 03 4F 56 45 52 43 00", "12000101 4 8 B2 01 4C 4F 57 50 52 00");
            ErrorLog log = new ErrorLog();
            DataGridView grid = Project.Field<DataGridView>(log, "dataGridViewError");
            Project.Click(log, "btnGetError_Click");

            Assert.Equal(new[] { "DA13 2 A1 3 OVERC", "DA14 2 B2 1 LOWPR" },
                grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join(" ", Enumerable.Range(0, 5).Select(i => r.Cells[i].Value))));

            Project.Call(log, "GridView_RowLeave", grid, new DataGridViewCellEventArgs(0, 0));
            Project.Call(log, "GridView_RowEnter", grid, new DataGridViewCellEventArgs(0, 1));
            // Skip(1) drops the 480 request. Entering row 1 after leaving row 0 sends FF to the
            // first unit's id and FE to the second's.
            Assert.Equal(new[] { "600081 4 1 FF", "600101 4 1 FE" }, bus.Tx().Skip(1));
            // A shown grid enters a row before its values are set.
            grid.Rows.Add();
            Project.Call(log, "GridView_RowEnter", grid, new DataGridViewCellEventArgs(0, 2));

            Project.Click(log, "btnClrError_Click");
            // Clearing sends 481 1 0 and empties the grid.
            Assert.Equal("481 1 0", bus.Tx().Last());
            Assert.Equal(0, grid.Rows.Count);
        }

        [Fact]
        public void ErrorLogDecodesAndClearsPdbErrors()
        {
            Bus bus = Project.New();
            // Play answers a frame only when it equals the head of the queue, so these requests
            // must be sent in exactly this order to get their replies.
            bus.Reply("A6 2 0", "2800080 4 0");
            bus.Reply("220 2 4 FE 18 01 00", "221 2 1 00");
            bus.Reply("220 2 4 10 00 00 04", "221 2 4 10 0E 00 00");
            bus.Reply("220 2 4 10 00 04 04", "221 2 4 02 00 01 05");
            bus.Reply("220 2 4 10 00 08 04", "221 2 4 00 00 00 00");
            bus.Reply("220 2 4 10 01 00 04", "221 2 4 3C 00 07 09");
            bus.Reply("220 2 4 10 01 04 04", "221 2 4 00 00 00 00");
            bus.Reply("220 2 1 FF", "221 2 1 FF");
            ErrorLog log = new ErrorLog();
            DataGridView grid = Project.Field<DataGridView>(log, "dataGridViewError");
            Project.Click(log, "btnPdbError_Click");

            // Each row is compared as its two cells joined by one space.
            Assert.Equal(new[] { "Operating Time  01:00:00", "Overcurrent Errors 2", "Overvoltage Errors 0", "Undervoltage Errors 1",
                "Overtemperature Errors 5", "Last Error Time  00:01:00", "Last Error Code 7", "Power Cycles 9" },
                grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " " + r.Cells[1].Value));

            // The clear run gets its own script, queued after the first script has been used up.
            bus.Reply("A6 2 0", "2800080 4 0");
            bus.Reply("220 2 4 FE 18 01 00", "221 2 1 00");
            bus.Reply("220 2 2 13 01", "221 2 1 00");
            bus.Reply("220 2 1 FF", "221 2 1 FF");
            Project.Click(log, "btnClrPdbError_Click_1");
            // Only the last four frames, those of the clear run, are compared.
            Assert.Equal(new[] { "A6 2 0", "220 2 4 FE 18 01 00", "220 2 2 13 01", "220 2 1 FF" }, bus.Tx().Skip(bus.Tx().Length - 4));
            Assert.Equal(0, grid.Rows.Count);
        }
    }
}
