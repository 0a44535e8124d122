/*
 * Reads an S19 file into firmware sections against an XML memory map, and drives the UsbCan
 * wrapper against a Bus object that records sent frames and queues received ones. The S19 test
 * checks the parsed map areas, where sections start and how long they are, and how section data is
 * handed out in words of up to eight bytes. The CAN test checks the text form of sent frames, how
 * received frames are decoded and filtered, and the status strings around open and close.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Calnolix.Interop;
using Xunit;

namespace Calnolix.Tests
{
    public class InteropTests
    {
        /// <summary>
        /// Area bounds are hex strings, and FLASH1 lies above 16 bits, so an address that only the
        /// S2 record can reach is mapped as well.
        /// </summary>
        const string MemMap = @"<mcus>
  <mcu>
    <type>S12C_64</type>
    <areas>
      <area><name>EEPROM</name> <startaddr>0400</startaddr> <endaddr>07FF</endaddr></area>
      <area><name>FLASH0</name> <startaddr>C000</startaddr> <endaddr>FFFF</endaddr></area>
      <area><name>FLASH1</name> <startaddr>30000</startaddr> <endaddr>33FFF</endaddr></area>
    </areas>
  </mcu>
</mcus>";

        [Fact]
        public void ReadS19SplitsSectionsAtAddressGaps()
        {
            string file = Path.GetTempFileName();
            // The S1 records at 0400 (16 bytes) and 0410 (4 bytes) run on without a gap, so they
            // form one 20-byte section, while C000 and 030000 each start a new one; the trailing
            // empty string makes the last line blank.
            File.WriteAllLines(file, new[] {
                "S0030000FC",
                "S1130400000102030405060708090A0B0C0D0E0F00",
                "S10704101011121300",
                "S107C000A1A2A3A400",
                "S208030000010203043D",
                "S9030000FC", "" });
            FirmwareDataContainer data = new FirmwareDataContainer();
            List<MemorySection> map = null;

            // map goes in as null and comes back filled from the XML, in the order the areas are
            // listed.
            Assert.True(new Reads19().ReadS19(ref data, ref map, file, "S12C_64", XmlReader.Create(new StringReader(MemMap))));

            Assert.Equal(new[] { "EEPROM", "FLASH0", "FLASH1" }, map.Select(m => m.name));
            Assert.Equal(0xC000, map[1].startaddr);
            FirmwareDataSection[] sections = Enumerable.ToArray(Sections(data));
            Assert.Equal(new[] { "EEPROM", "FLASH0", "FLASH1" }, sections.Select(s => s.AreaName));
            Assert.Equal(new uint[] { 0x400, 0xC000, 0x30000 }, sections.Select(s => s.StartAddr));
            Assert.Equal(new uint[] { 20, 4, 4 }, sections.Select(s => s.Size));
            // GetNextData hands out up to eight bytes per call with the first byte in the most
            // significant position, so the third call gets only the last four of the 20 bytes.
            Assert.Equal(0x0001020304050607UL, sections[0].GetNextData());
            Assert.Equal(0x08090A0B0C0D0E0FUL, sections[0].GetNextData());
            Assert.Equal(0x10111213UL, sections[0].GetNextData());
            Assert.Equal(0x01020304UL, sections[2].GetNextData());
            // Size totals the bytes of all sections: 20 + 4 + 4 = 28.
            Assert.Equal(28, data.Size);

            Assert.False(data.Add(0x420, 2, "ABC", 0, null));

            // A first record at address 0 opens a section too.
            File.WriteAllLines(file, new[] { "S1070000A1A2A3A400" });
            data = new FirmwareDataContainer();
            Assert.True(new Reads19().ReadS19(ref data, ref map, file, "S12C_64", XmlReader.Create(new StringReader(MemMap))));
            Assert.Equal(new uint[] { 0 }, Sections(data).Select(s => s.StartAddr));
        }

        /// <summary>
        /// Wraps the container's enumerator so LINQ can be used; each enumeration of the result
        /// calls GetEnumerator again and starts from the first section.
        /// </summary>
        static IEnumerable<FirmwareDataSection> Sections(FirmwareDataContainer data)
        {
            IEnumerator<FirmwareDataSection> e = data.GetEnumerator();
            while (e.MoveNext())
            {
                yield return e.Current;
            }
        }

        [Fact]
        public void UsbCanWritesAndReadsTheStandInBus()
        {
            Bus bus = new Bus();
            Assert.True(UsbCan.OpenCan("50", 0, uint.MaxValue));
            Assert.Equal("NO_ERROR", UsbCan.GetCanStatus());

            UsbCan.WriteCan(0xE000, 0xFE, 1, false);
            UsbCan.WriteCan(0x03180004, 0x1122, 2, true);
            // Each sent frame is recorded as one line of hex fields; the standard id 0xE000 shows
            // as 700 and the extended id 0x03180004 as 600002.
            Assert.Equal(new[] { "700 2 1 FE", "600002 4 2 11 22" }, bus.Tx());

            bus.Rx("703 2 2 86 06", "600002 4 3 01 02 03");
            UsbCan.CANMsg msg;
            // ReadCan returns 1 for a frame taken from the queue; the received 703 comes back as
            // id 0xE0600000, and its two bytes pack to 0x8606.
            Assert.Equal(1, UsbCan.ReadCan(out msg));
            Assert.Equal(0xE0600000u, msg.id);
            Assert.Equal(2, msg.len);
            Assert.Equal(0x8606UL, msg.data);
            // Receive accepts only a frame whose id, masked with 0xFF000000, equals 0x03000000,
            // which the extended frame 0x03180004 does.
            Assert.Equal(1, UsbCan.Receive(out msg, 0x03000000, 0xFF000000, 1));
            Assert.Equal(0x03180004u, msg.id);
            Assert.Equal(UsbCan.CANMSG_EXTENDED, msg.flags);
            Assert.Equal(0x010203UL, msg.data);
            // With both queued frames taken, ReadCan returns -7.
            Assert.Equal(-7, UsbCan.ReadCan(out msg));

            bus.Rx("703 2 1 FF");
            // The only queued frame has a standard id that fails the filter, so Receive returns
            // -1.
            Assert.Equal(-1, UsbCan.Receive(out msg, 0x03000000, 0xFF000000, 1));

            Assert.True(UsbCan.CloseCan());
            Assert.Equal("NOT CONNECTED", UsbCan.GetCanStatus());
        }
    }
}
