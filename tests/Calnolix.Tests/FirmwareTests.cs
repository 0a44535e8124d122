/*
 * Checks the S12C programmer plugin and the firmware update form against a simulated bootloader on
 * the bus. ReadFirmware parses an S19 file into a FirmwareDataContainer, using the decrypted
 * memory map. Bootloader answers each programming frame by echoing its data on a paired command.
 * The tests compare the frames sent with the expected sequence after dropping those that begin
 * with 8C or A0. The update form test first scripts the search replies, then switches the bus to
 * the bootloader to program one found device.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using Calnolix.App.OCS;
using Calnolix.Interop;
using Xunit;

namespace Calnolix.Tests
{
    public class FirmwareTests
    {
        /// <summary>
        /// Maps a command byte to the byte its echo is sent on; 0x40, 0x42 and 0x44 all share 0x46.
        /// </summary>
        static readonly Dictionary<uint, uint> Echoes = new Dictionary<uint, uint> {
            { 0x40, 0x46 }, { 0x42, 0x46 }, { 0x44, 0x46 }, { 0x4E, 0x50 }, { 0x66, 0x6E } };

        /// <summary>
        /// A bootloader: each programming frame comes back on its echo id with the same data,
        /// except the commands given as silent.
        /// </summary>
        static string[] Bootloader(string line, params uint[] silent)
        {
            // A line holds the hex id, a field that must be 4, and then the data bytes.
            string[] f = line.Split(' ');
            // The command is the top byte of the converted id. The low 24 bits are kept, so a
            // frame with command 0x4E is answered on 0x50 with the rest of the id and the same
            // data.
            uint packed = UsbCan.toMotorolaId(Convert.ToUInt32(f[0], 16), true);
            uint command = packed >> 24;
            // Returns null instead of an echo in three cases: other kinds of line, commands
            // without an entry in Echoes, and commands the test silences.
            if (f[1] != "4" || !Echoes.ContainsKey(command) || silent.Contains(command))
                return null;
            uint echo = UsbCan.fromMotorolaId((Echoes[command] << 24) | (packed & 0x00FFFFFF), true);
            return new[] { echo.ToString("X") + " 4 " + string.Join(" ", f.Skip(2)) };
        }

        /// <summary>
        /// Defaults to the shipped DA13_R0110.s19 for the S12C_64 device; a test may pass its own
        /// S19 file, and ReadS19 fills data by ref.
        /// </summary>
        static FirmwareDataContainer ReadFirmware(string file = null)
        {
            FirmwareDataContainer data = new FirmwareDataContainer();
            List<MemorySection> map = null;
            FileEncryption fe = new FileEncryption(CalnolixSettings.Secure64BitKey);
            using (XmlReader reader = XmlReader.Create(fe.GetDecryptionStream(CalnolixSettings.MemMapFile)))
                new Reads19().ReadS19(ref data, ref map, file ?? CalnolixSettings.S19Path + "\\DA13_R0110.s19", "S12C_64", reader);
            return data;
        }

        /// <summary>
        /// Gives the protected blocks of the first listed DA13 firmware version, which the
        /// programmer is given to skip.
        /// </summary>
        static List<MemBlock> Protected()
        {
            return ItemRegistry.Instance.GetDeviceDescriptor("DA13").Firmware.Versions[0].ProtectedMemory;
        }

        [Fact]
        public void PluginProgramsEverySelectedAreaButTheProtectedBlock()
        {
            Bus bus = Project.New();
            bus.Answer(line => Bootloader(line));
            FirmwareProgrammer prog = PluginManager.GetProgrammer("S12C");
            List<StatusEventArgs> status = new List<StatusEventArgs>();
            // Every status report is collected, to check the final state and the order of the
            // percentages.
            prog.StatusEvent += (s, e) => status.Add(e);

            // This run covers EEPROM and three flash areas while skipping the protected block.
            Assert.True(prog.Start(ReadFirmware(), 0x180100, Protected(), null,
                MemoryFlags.EEPROM | MemoryFlags.FLASH0 | MemoryFlags.FLASH1 | MemoryFlags.FLASH2));

            string[] tx = bus.Tx();
            // EEPROM data goes four bytes per 9C frame, with a two-byte address in front. Each
            // flash area starts with an 84 frame giving its start and end address, followed by
            // eight-byte 88 frames. C100 to C10F is 16 bytes, so it takes two frames.
            Assert.Equal(new[] {
                "8000080 4 0",
                "9C00080 4 6 04 00 10 11 12 13", "9C00080 4 6 04 04 14 15 16 17",
                "9C00080 4 6 04 08 18 19 1A 1B", "9C00080 4 6 04 0C 1C 1D 1E 1F",
                "8400080 4 8 00 00 C1 00 00 00 C1 0F",
                "8800080 4 8 B0 B1 B2 B3 B4 B5 B6 B7", "8800080 4 8 B8 B9 BA BB BC BD BE BF",
                "8400080 4 8 00 03 00 00 00 03 00 0F",
                "8800080 4 8 40 41 42 43 44 45 46 47", "8800080 4 8 48 49 4A 4B 4C 4D 4E 4F",
                "CC00080 4 0" }, tx.Where(l => !l.StartsWith("8C") && !l.StartsWith("A0")));
            Assert.Equal(100, status.Last().Percentage);
            Assert.Equal(Status.Success, status.Last().Status);
            // Percentages must never go down: the reported list must equal itself sorted.
            Assert.Equal(status.Select(s => s.Percentage).OrderBy(p => p), status.Select(s => s.Percentage));
        }

        [Fact]
        public void PluginSendsEachByteAtItsAddressWhateverTheRecordLengths()
        {
            Bus bus = Project.New();
            bus.Answer(line => Bootloader(line));
            // A 6-byte EEPROM record, a 20-byte flash record and 16 bytes straight after it.
            string file = System.IO.Path.GetTempFileName();
            // The addresses 0400, D000 and D014 make the two flash records contiguous, since D000
            // plus 20 bytes is D014.
            System.IO.File.WriteAllLines(file, new[] {
                "S1090400202122232425" + "00",
                "S117D000404142434445464748494A4B4C4D4E4F50515253" + "00",
                "S113D014606162636465666768696A6B6C6D6E6F" + "00" });

            Assert.True(PluginManager.GetProgrammer("S12C").Start(ReadFirmware(file), 0x180100, new List<MemBlock>(), null,
                MemoryFlags.EEPROM | MemoryFlags.FLASH0));

            // The 6 EEPROM bytes split into 4 + 2. The 36 flash bytes, D000 to D023, go as four
            // full frames plus one of 4, and the third frame joins the end of one record to the
            // start of the next.
            Assert.Equal(new[] {
                "8000080 4 0",
                "9C00080 4 6 04 00 20 21 22 23", "9C00080 4 4 04 04 24 25",
                "8400080 4 8 00 00 D0 00 00 00 D0 23",
                "8800080 4 8 40 41 42 43 44 45 46 47", "8800080 4 8 48 49 4A 4B 4C 4D 4E 4F",
                "8800080 4 8 50 51 52 53 60 61 62 63", "8800080 4 8 64 65 66 67 68 69 6A 6B",
                "8800080 4 4 6C 6D 6E 6F",
                "CC00080 4 0" }, bus.Tx().Where(l => !l.StartsWith("8C") && !l.StartsWith("A0")));
        }

        [Fact]
        public void PluginFailsWhenAnEchoIsMissing()
        {
            Bus bus = Project.New();
            // With 0x4E silenced, the missing echo stops the run: Start returns false after only
            // two frames.
            bus.Answer(line => Bootloader(line, 0x4E));
            FirmwareProgrammer prog = PluginManager.GetProgrammer("S12C");
            Assert.False(prog.Start(ReadFirmware(), 0x180100, Protected(), null, MemoryFlags.EEPROM | MemoryFlags.FLASH0));
            Assert.Equal(2, bus.Tx().Length);

            // The same programmer can still complete a later run for FLASH1 alone.
            Assert.True(prog.Start(ReadFirmware(), 0x180100, Protected(), null, MemoryFlags.FLASH1));
        }

        /// <summary>
        /// Splits text into 6-character chunks and pads the last one with NUL. Each chunk becomes a
        /// frame on raw, with the character codes in hex, so an 18-character text gives three
        /// frames.
        /// </summary>
        static string Text(string raw, string text)
        {
            StringBuilder lines = new StringBuilder();
            for (int i = 0; i < text.Length; i += 6)
            {
                string part = text.Substring(i, Math.Min(6, text.Length - i)).PadRight(6, '\0');
                lines.Append(raw + " 4 6 " + string.Join(" ", part.Select(c => ((int)c).ToString("X2"))) + "\n");
            }
            return lines.ToString().TrimEnd('\n');
        }

        [Fact]
        public void SearchListsTheDevicesAndUpdateProgramsOne()
        {
            Bus bus = Project.New();
            // Each of the three identity replies is answered with a text reply naming a module,
            // its revision and its MCU. The DA99 device does not appear in the table checked
            // below.
            bus.Reply("100 2 0", "2800080 4 0");
            bus.Reply("101 2 0", "2800100 4 0");
            bus.Reply("104 2 0", "2800200 4 0");
            bus.Reply("4600080 5 0", Text("4600080", "Module: DA13 Revision: R01.05 MCU: S12C_64 ").Split('\n'));
            bus.Reply("4600100 5 0", Text("4600100", "Module: DA99 Revision: R01.05 MCU: S12C_64 ").Split('\n'));
            bus.Reply("4600200 5 0", Text("4600200", "Module: RC_6F Revision: R01.10 MCU: S12C_64 ").Split('\n'));
            // The device at 600000 answers a text query 0B and a 0A query whose last byte, 2A,
            // becomes the number 42 in the table.
            bus.Reply("600000 4 1 0B", Text("600000", "MD2 Display R01.02").Split('\n'));
            bus.Reply("600000 4 1 0A", "600000 4 4 0A 00 00 2A");
            FirmwareUpdate fw = new FirmwareUpdate();
            Project.Click(fw, "btnSearch_Click");

            DataTable table = Project.Field<DataTable>(fw, "DeviceTable");
            // Each row is checked as columns 1, 2, 3 and 0, that is model, number, revision and
            // the first column.
            Assert.Equal(new[] { "DA13 1 R01.05 True", "RC_6F 1 R01.10 False", "Display_6F 42 R01.02 True" },
                table.Rows.Cast<DataRow>().Select(r => r[1] + " " + r[2] + " " + r[3] + " " + r[0]));

            DataRow da13 = table.Rows[0];
            // Against the shipped DA13 firmware, R01.00 and R01.09 report an update while R01.10
            // and R00.99 do not.
            Assert.Equal(new[] { true, true, false, false }, new[] { "R01.00", "R01.09", "R01.10", "R00.99" }.Select(rev =>
            {
                da13[3] = ComUtils.ConvertToRevision(rev);
                return (bool)Project.Call(fw, "IsUpdateAvalible", da13);
            }));

            // The bus now answers as a bootloader, so UpdateSingle can program the DA13 row; the
            // test checks its flash range frame and the final CC frame.
            bus.Answer(line => Bootloader(line));
            da13[3] = ComUtils.ConvertToRevision("R01.05");
            Assert.True((bool)Project.Call(fw, "IsUpdateAvalible", da13));
            Assert.True((bool)Project.Call(fw, "UpdateSingle", da13, 3));
            Assert.Contains("8400080 4 8 00 00 C1 00 00 00 C1 0F", bus.Tx());
            Assert.Equal("CC00080 4 0", bus.Tx().Where(l => !l.StartsWith("A0")).Last());
        }
    }
}
