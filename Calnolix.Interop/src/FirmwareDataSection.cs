namespace Calnolix.Interop
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
 
    /// <summary>
    /// Stores the section's data as 64-bit words of up to 16 hex characters, in address order:
    /// every word but the section's last holds 8 bytes. Size counts bytes, not words.
    /// </summary>
    public class FirmwareDataSection
    {
        private IEnumerator<ulong> enumerator;
        private string areaName;
        private List<ulong> data = new List<ulong>();

        private uint startAddr;
        private uint size;

        public FirmwareDataSection(uint start, string name)
        {
            this.startAddr = start;
            this.areaName = name;
        }

        /// <summary>
        /// Takes only even-length hex strings of 2 to 64 characters, so at most 32 bytes per
        /// record. A rejected string leaves the section unchanged.
        /// </summary>
        public bool AddData(string str)
        {
            if ((str.Length % 2) != 0)
            {
                return false;
            }

            if ((str.Length > 0x40) || (str.Length < 2))
            {
                return false;
            }
            
            while (str.Length > 1)
            {
                // A short last word, the tail of the record before, is filled up first.
                int fill = (int)(8 - this.size % 8) % 8;
                if (fill > 0)
                {
                    fill = Math.Min(fill, str.Length / 2);
                    this.data[this.data.Count - 1] = (this.data[this.data.Count - 1] << (8 * fill)) | Convert.ToUInt64(str.Substring(0, 2 * fill), 0x10);
                    str = str.Remove(0, 2 * fill);
                    this.size += (uint)fill;
                }
                // Each full 16-character chunk becomes one word of 8 bytes.
                else if (str.Length >= 0x10)
                {
                    this.data.Add(Convert.ToUInt64(str.Substring(0, 0x10), 0x10));
                    str = str.Remove(0, 0x10);
                    this.size += 8;
                }
                else
                {
                    // A shorter tail becomes a word of its own, right-aligned in the low bits. For
                    // example "ABCD" gives 0xABCD and adds 2 to Size, so a 20-byte record gives
                    // three words, and the next record of the section fills the third one up.
                    this.data.Add(Convert.ToUInt64(str.Substring(0, str.Length), 0x10));
                    this.size += (uint)(str.Length / 2);
                    str = str.Remove(0, str.Length);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the words one at a time and throws InvalidOperationException once they run out.
        /// Adding data after the first read invalidates the enumerator.
        /// </summary>
        public ulong GetNextData()
        {
            if (this.enumerator == null)
            {
                this.enumerator = this.data.GetEnumerator();
            }
            if (!this.enumerator.MoveNext())
            {
                throw new InvalidOperationException();
            }
            return this.enumerator.Current;
        }

        /// <summary>
        /// Calls Reset on the List enumerator, which puts it back before the first word.
        /// </summary>
        public void Reset()
        {
            if (this.enumerator != null)
            {
                this.enumerator.Reset();
            }
        }

        public string AreaName
        {
            get
            {
                return this.areaName;
            }
            set
            {
                this.areaName = value;
            }
        }

        public uint Size
        {
            get
            {
                return this.size;
            }
            set
            {
                this.size = value;
            }
        }

        public uint StartAddr
        {
            get
            {
                return this.startAddr;
            }
            set
            {
                this.startAddr = value;
            }
        }
    }
}
