/*
 * Checks the ComUtils helpers against scripted bus replies, and the item registry against the
 * shipped data files. Most tests start from Project.New(), which returns a Bus. Reply pairs a sent
 * frame with the frames answered to it, and Tx lists what was sent, so a test can check both the
 * parsed result and the exact order of frames. Tests that change shared singletons or shipped
 * files put them back in a finally block, so later tests see the original data.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calnolix.App.OCS;
using Xunit;

namespace Calnolix.Tests
{
    public class ComUtilsTests
    {
        /// <summary>
        /// Scripts the three exchanges GetControlType makes: FE first, then the type query 06
        /// answered by typeReply, then FF. It returns the model and the size joined by a space, for
        /// example "RC_8F 32".
        /// </summary>
        static string ControlType(Bus bus, params string[] typeReply)
        {
            bus.Reply("700 2 1 FE", "703 2 1 FE");
            bus.Reply("700 2 1 06", typeReply);
            bus.Reply("700 2 1 FF", "703 2 1 FF");
            int size = 0;
            string model = ComUtils.GetControlType(ref size);
            return model + " " + size;
        }

        [Fact]
        public void ControlTypeMenusAndTextsFromTheBus()
        {
            // Each case gets a fresh bus so scripted replies do not carry over. A reply with two
            // data bytes gives RC_6F(old), and the four-byte replies give the newer models.
            Assert.Equal("RC_8F 32", ControlType(Project.New(), "703 2 4 86 20 08 00"));
            Assert.Equal("RC_6F 16", ControlType(Project.New(), "703 2 4 86 10 06 00"));
            Assert.Equal("RC_6F(old) 12", ControlType(Project.New(), "703 2 2 86 0C"));

            Bus bus = Project.New();
            bus.Reply("700 2 1 FE", "703 2 1 FE");
            bus.Reply("700 2 1 41", "703 2 4 81 03 02 01");
            bus.Reply("700 2 1 FF", "703 2 1 FF");
            // The menu counts are the data bytes after the leading 81 of the reply, so 81 03 02 01
            // yields {3, 2, 1}.
            Assert.Equal(new byte[] { 3, 2, 1 }, ComUtils.GetNumberOfMenus());

            // The text request for function 7 is answered in two frames, and GetFunctionText joins
            // the characters of both into one string.
            bus.Reply("700 2 2 4B 07", "703 2 6 57 49 4E 2D 43 48", "703 2 6 0A 20 55 50 00 00");
            Assert.Equal("WINCH\nUP", ComUtils.GetFunctionText(7));
        }

        [Fact]
        public void NoControlAnswerGivesNull()
        {
            // No replies are scripted, so the control never answers. GetControlType returns null
            // and leaves the ref size unchanged, as the preset 5 shows.
            Project.New();
            int size = 5;
            Assert.Null(ComUtils.GetControlType(ref size));
            Assert.Equal(5, size);
        }

        [Fact]
        public void UnitTypeOfDA14()
        {
            Bus bus = Project.New();
            // The single 00 query is answered with two frames, from which GetUnitType derives type
            // 2.
            bus.Reply("600100 4 1 00", "600100 4 5 02 B1 B3 B2 B4", "600100 4 5 04 02 02 02 02");
            int type;
            Assert.True(ComUtils.GetUnitType(0x180200, "DA14", out type));
            Assert.Equal(2, type);
            // GetUnitType brackets its query with FE before and FF after, and sends nothing else.
            Assert.Equal(new[] { "600100 4 1 FE", "600100 4 1 00", "600100 4 1 FF" }, bus.Tx());
        }

        [Fact]
        public void RevisionsAndIds()
        {
            Revision r = ComUtils.ConvertToRevision("R01.22");
            Assert.Equal(1u, r.major);
            Assert.Equal(22u, r.minor);
            Assert.Equal("R01.22", r.ToString());
            // Revisions compare by major first and then minor, both as numbers. So R01.09 is below
            // R01.22 because 9 < 22, and R00.99 is below it because its major 0 is lower.
            Assert.True(ComUtils.ConvertToRevision("R01.09") < r);
            Assert.True(ComUtils.ConvertToRevision("R02.00") >= r);
            Assert.False(ComUtils.ConvertToRevision("R00.99") >= r);
            Assert.Equal(6u, ComUtils.ConvertCanId(11, 1));
        }

        [Fact]
        public void RegistryListsTheShippedData()
        {
            Project.Load();
            ItemRegistry registry = ItemRegistry.Instance;
            // The registry lists are checked in order, so adding or reordering entries in the
            // shipped data changes these expectations.
            Assert.Equal(new[] { "DA13", "DA14" }, registry.UnitTypes.Cast<XmlUnitDescriptor>().Select(u => u.Model));
            Assert.Equal(new[] { "RC_6F(old)", "RC_6F", "RC_8F" }, registry.ControlTypes.Cast<XmlControlDescriptor>().Select(c => c.Model));
            Assert.Equal(10, registry.FunctionTypes.Count);
            Assert.Equal(new[] { "V4-100", "V4-200", "V6-100" }, registry.ValveTypes.Cast<XmlValveDescriptor>().Select(v => v.Model));
            Assert.Contains(ItemRegistry.ListDeviceTypes, d => d.Model == "Display_8F");

            XmlDeviceDescriptor da13 = registry.GetDeviceDescriptor("DA13");
            Assert.Equal(0x2000u, da13.GetCommand(Command.IDReq));
            Assert.Equal(0x180101u, da13.SerialRange[0].min);
            FirmwareVersionDescriptor fw = da13.Firmware.Versions.Single();
            Assert.Equal("DA13_R0110.s19", fw.FileName);
            Assert.Equal("R01.10", fw.EndRev.ToString());
            Assert.Equal(0xC0FF, fw.ProtectedMemory[0].EndAddr);
            Assert.Equal(16, registry.GetControlDescriptor("RC_8F").Coords.Length);
            // The V6-100 layout repeats F000, so Functions keeps both duplicates and stored order.
            Assert.Equal(new[] { "F001", "F003", "F005", "F000", "F000", "FX001" }, registry.GetValveDescriptor("V6-100").Functions);
        }

        [Fact]
        public void LayoutOfAnotherCompanyIsHidden()
        {
            Project.Load();
            // The valve file is stored encrypted with Secure64BitKey, so the test decrypts it,
            // edits the XML as text and encrypts it again with the same key.
            FileEncryption fe = new FileEncryption(CalnolixSettings.Secure64BitKey);
            string xml;
            using (StreamReader r = new StreamReader(fe.GetDecryptionStream(CalnolixSettings.ValveFile)))
                xml = r.ReadToEnd();
            // The replace depends on the exact whitespace of the shipped file. It gives the valve
            // whose description ends in "two free" a company list naming Other.
            xml = xml.Replace("two free</description>\n        <companies></companies>", "two free</description>\n        <companies>Other</companies>");
            byte[] shipped = File.ReadAllBytes(CalnolixSettings.ValveFile);
            string company = UserManager.Global.Company;
            // ParseValves appends to ValveTypes, so the count taken before parsing marks where the
            // new entries start and what to remove afterwards.
            int before = ItemRegistry.Instance.ValveTypes.Count;
            try
            {
                using (StreamWriter w = new StreamWriter(fe.GetEncryptionStream(CalnolixSettings.ValveFile)))
                    w.Write(xml);
                // The checksum is rewritten after the new content is written, because a file whose
                // bytes no longer match it fails to decrypt (see ChangedFileFailsItsChecksum).
                fe.writeMD5ToFile(CalnolixSettings.ValveFile);
                UserManager.Global.Company = "Mine";
                Project.Call(ItemRegistry.Instance, "ParseValves");
                // With the user's company set to Mine, the valve limited to Other is left out, and
                // only V4-100 and V6-100 are appended.
                Assert.Equal(new[] { "V4-100", "V6-100" }, ItemRegistry.Instance.ValveTypes.Cast<XmlValveDescriptor>().Skip(before).Select(v => v.Model));
            }
            finally
            {
                // Puts back the registry list, the global company and the shipped bytes even when
                // an assertion fails, since later tests share all three.
                ItemRegistry.Instance.ValveTypes.RemoveRange(before, ItemRegistry.Instance.ValveTypes.Count - before);
                UserManager.Global.Company = company;
                File.WriteAllBytes(CalnolixSettings.ValveFile, shipped);
            }
        }
    }
}
