/*
 * Collects firmware data as an ordered list of FirmwareDataSection objects. A record passed to Add
 * with a name opens a new section, and a record with a null name is appended to the most recent
 * section. Size adds up the byte counts of all sections, and Reset rewinds each section's read
 * position so its words can be fetched again.
 */
namespace Calnolix.Interop
{
    using System.Collections;
    using System.Collections.Generic;

    public class FirmwareDataContainer
    {
        private uint prevAddr;
        private uint prevSize;
        private List<FirmwareDataSection> MemoryArea;
        private int index;

        public FirmwareDataContainer()
        {
            this.index = -1;
            this.MemoryArea = new List<FirmwareDataSection>();
        }

        /// <summary>
        /// index starts at -1, so the first call must carry a name; otherwise the list lookup
        /// throws.
        /// </summary>
        public bool Add(uint addr, uint size, string data, byte checksum, string name)
        {
            if (name != null)
            {
                this.MemoryArea.Add(new FirmwareDataSection(addr, name));
                this.index++;
            }

            if (!this.MemoryArea[this.index].AddData(data))
            {
                return false;
            }

            this.prevAddr = addr;
            this.prevSize = size;
            return true;
        }

        public IEnumerator<FirmwareDataSection> GetEnumerator()
        {
           
            return this.MemoryArea.GetEnumerator();
        }

        public void Reset()
        {
            foreach (FirmwareDataSection section in this.MemoryArea)
            {
                section.Reset();
            }
        }

        public int Size
        {
            get
            {
                int total = 0;
                foreach (FirmwareDataSection section in this.MemoryArea)
                {
                    total += (int) section.Size;
                }
                return total;
            }
        }
    }
}
