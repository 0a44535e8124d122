/*
 * Loads a Motorola S-record file into a FirmwareDataContainer. ReadS19 first fills memorymap with
 * the chosen MCU's named address areas from an XML memory map, then reads the file line by line.
 * S1 records (16-bit address) and S2 records (24-bit address) are split into address, data byte
 * count, hex data and checksum and passed to FirmwareDataContainer.Add; lines of every other type
 * are skipped. A record whose address does not continue the previous one carries the name of its
 * map area, which makes the container open a new section.
 */
namespace Calnolix.Interop
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Xml;
    [Flags]
    public enum MemoryFlags
    {
        EEPROM = 0x1,
        FLASH0 = 0x2,
        FLASH1 = 0x4,
        FLASH2 = 0x8,
        RETRY  = 0x10
    }

    public class Reads19
    {
        private List<MemorySection> memorymap = new List<MemorySection>();

        public Reads19()
        {
        }

        public bool ReadS19(ref FirmwareDataContainer data, ref List<MemorySection> memMap, string path, string mcuName, XmlReader memMapFile)
        {
            string str;
            this.ReadMcuXml(mcuName, memMapFile);
            // memMap becomes this instance's own list, so a later ReadS19 on the same instance
            // clears and refills the list the caller holds.
            memMap = this.memorymap;
            
            StreamReader reader = new StreamReader(path);
            
            if (!File.Exists(path))
            {
                return false;
            }
            
            // No record sits at the end of the address space, so the first record always opens a
            // section, also one at address 0.
            uint prevAddr = uint.MaxValue;
            uint prevSize = 0;

            while ((str = reader.ReadLine()) != null)
            {
                // A line shorter than two characters, such as a blank last line, is no record.
                string recordType = str.PadRight(2).Substring(0, 2);

                if (recordType == "S1")
                {
                    // An S1 line is "S1", two hex digits of byte count, four of address, the data
                    // and a two-digit checksum. The count includes the two address bytes and the
                    // checksum byte, hence minus 3. For example, a count of 0x13 gives 16 data
                    // bytes, taken from the 32 characters between the first 8 and the last 2.
                    uint key = Convert.ToUInt32(str.Substring(4, 4), 0x10);
                    uint size = Convert.ToUInt32(str.Substring(2, 2), 0x10) - 3;
                    string name = null;

                    // A gap or jump in the address starts a new section, and so does the first
                    // record.
                    if (key != (prevAddr + prevSize))
                    {
                        name = this.AddMemoryName(key);
                    }

                    string recordData = str.Substring(8, str.Length - 10);
                    byte checksum = Convert.ToByte(str.Substring(str.Length - 2, 2), 0x10);
                    data.Add(key, size, recordData, checksum, name);
                    prevAddr = key;
                    prevSize = size;
                }
                else if (recordType == "S2")
                {
                    // S2 uses a six-digit address, so the count loses 4 bytes and the data starts
                    // at character 10.
                    uint key = Convert.ToUInt32(str.Substring(4, 6), 0x10);
                    uint size = Convert.ToUInt32(str.Substring(2, 2), 0x10) - 4;
                    string name = null;

                    if (key != (prevAddr + prevSize))
                    {
                        name = this.AddMemoryName(key);
                    }

                    string recordData = str.Substring(10, str.Length - 12);
                    byte checksum = Convert.ToByte(str.Substring(str.Length - 2, 2), 0x10);
                    data.Add(key, size, recordData, checksum, name);
                    prevAddr = key;
                    prevSize = size;
                }
            }
            reader.Close();
            return true;
        }

        /// <summary>
        /// Returns the name of the first area whose inclusive range holds addr. An address outside
        /// every area gives "Not defined", which is still non-null and so still opens a new
        /// section.
        /// </summary>
        private string AddMemoryName(uint addr)
        {
            for (int i = 0; i < this.memorymap.Count; i++)
            {
                if (((this.memorymap[i].startaddr <= addr) && (this.memorymap[i].endaddr >= addr)))
                {
                    return this.memorymap[i].name;
                }
            }

            return "Not defined";
        }

        /// <summary>
        /// Scans the mcu elements in document order until it finds one whose type text equals
        /// mcuName. It then reads each area below that element's areas as a name plus a hexadecimal
        /// start and end address, and stops. If no mcu matches, the map stays empty.
        /// </summary>
        private void ReadMcuXml(string mcuName, XmlReader reader)
        {
            this.memorymap.Clear();
            
            try
            {
                while (reader.ReadToFollowing("mcu"))
                {
                    reader.ReadToFollowing("type");
                    
                    if (reader.ReadElementContentAsString() == mcuName)
                    {
                        reader.ReadToFollowing("areas");
                        XmlReader subTree = reader.ReadSubtree();
                        
                        while (subTree.ReadToFollowing("area"))
                        {
                            subTree.ReadToFollowing("name");
                            MemorySection item = new MemorySection();
                            item.name = subTree.ReadElementContentAsString();
                            subTree.ReadToFollowing("startaddr");
                            item.startaddr = Convert.ToInt32(subTree.ReadElementContentAsString(), 0x10);
                            subTree.ReadToFollowing("endaddr");
                            item.endaddr = Convert.ToInt32(subTree.ReadElementContentAsString(), 0x10);
                            this.memorymap.Add(item);
                        }
                        
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
               throw ex;
            }
        }
    }
}
