// The programmer of the S12C devices' bootloader. Every frame is an extended frame whose id is a
// Command value with the device's CAN id in its low 24 bits, and every request is answered on the
// matching echo id with the same data, or the run fails:
//   PROG_MODE_PROT, no data                 enter programming mode, answered on FLASH_ECHO_PROT
//   FLASH_ERASE_PROT, start and end (4+4)   erase those flash bytes and write from start on,
//                                           answered on FLASH_ERASE_ECHO_PROT
//   FLASH_WRITE_PROT, 8 data bytes          write them at the write address, which moves on,
//                                           answered on FLASH_WRITE_ECHO_PROT
//   EEPROM_WRITE_PROT, address (2) and up to 4 data bytes, answered on EEPROM_WRITE_ECHO_PROT
//   END_PROG_MODE_PROT, no data             leave programming mode, answered on
//                                           END_PROG_MODE_ECHO_PROT
// Flash is written in 8-byte words from each section's start; a word that touches a protected
// block is neither erased nor written, so the flash is erased and written in runs between them.
namespace Calnolix.Programmer.S12C
{
    using System;
    using System.Collections.Generic;
    using Calnolix.Interop;

    public class S12CProgrammer : FirmwareProgrammer
    {
        private uint id;
        private int done;
        private int total;

        public override bool Start(FirmwareDataContainer container, uint snr, List<MemBlock> protectedMemory, List<MemorySection> mcuMemory, MemoryFlags flags)
        {
            id = snr & 0x00FFFFFF;
            done = 0;
            total = 0;
            container.Reset();
            foreach (FirmwareDataSection section in container)
            {
                if (Selected(section, flags))
                    total += (int)section.Size;
            }

            SendStatus("Entering programming mode", Status.Working, 0);
            if (!Send(Command.PROG_MODE_PROT, Command.FLASH_ECHO_PROT, 0, 0))
                return false;

            foreach (FirmwareDataSection section in container)
            {
                if (!Selected(section, flags))
                    continue;
                SendStatus("Writing " + section.AreaName, Status.Working, total == 0 ? 0 : 100 * done / total);
                if (!(section.AreaName == "EEPROM" ? WriteEeprom(section) : WriteFlash(section, protectedMemory)))
                    return false;
            }

            if (!Send(Command.END_PROG_MODE_PROT, Command.END_PROG_MODE_ECHO_PROT, 0, 0))
                return false;
            SendStatus("Programming done", Status.Success, 100);
            return true;
        }

        private static bool Selected(FirmwareDataSection section, MemoryFlags flags)
        {
            MemoryFlags area;
            return Enum.TryParse(section.AreaName, out area) && area != MemoryFlags.RETRY && (flags & area) != 0;
        }

        private bool WriteEeprom(FirmwareDataSection section)
        {
            for (uint offset = 0; offset < section.Size; offset += 8)
            {
                ulong word = section.GetNextData();
                int length = (int)Math.Min(8, section.Size - offset);
                for (int half = 0; half < length; half += 4)
                {
                    int count = Math.Min(4, length - half);
                    ulong bytes = (word >> (8 * (length - half - count))) & (0xFFFFFFFFUL >> (8 * (4 - count)));
                    ulong data = ((ulong)((section.StartAddr + offset + (uint)half) & 0xFFFF) << (8 * count)) | bytes;
                    if (!Send(Command.EEPROM_WRITE_PROT, Command.EEPROM_WRITE_ECHO_PROT, data, (byte)(2 + count)))
                        return false;
                }
                Progress(length);
            }
            return true;
        }

        private bool WriteFlash(FirmwareDataSection section, List<MemBlock> protectedMemory)
        {
            bool erased = false;
            for (uint offset = 0; offset < section.Size; offset += 8)
            {
                ulong word = section.GetNextData();
                uint address = section.StartAddr + offset;
                int length = (int)Math.Min(8, section.Size - offset);
                if (IsProtected(address, address + (uint)length - 1, protectedMemory))
                {
                    erased = false;
                }
                else
                {
                    if (!erased)
                    {
                        uint end = RunEnd(section, offset, protectedMemory);
                        if (!Send(Command.FLASH_ERASE_PROT, Command.FLASH_ERASE_ECHO_PROT, ((ulong)address << 32) | end, 8))
                            return false;
                        erased = true;
                    }
                    if (!Send(Command.FLASH_WRITE_PROT, Command.FLASH_WRITE_ECHO_PROT, word, (byte)length))
                        return false;
                }
                Progress(length);
            }
            return true;
        }

        /// <summary>
        /// The last address of the run of unprotected words that starts at offset.
        /// </summary>
        private static uint RunEnd(FirmwareDataSection section, uint offset, List<MemBlock> protectedMemory)
        {
            uint end = section.StartAddr + offset;
            for (; offset < section.Size; offset += 8)
            {
                uint last = section.StartAddr + Math.Min(offset + 8, section.Size) - 1;
                if (IsProtected(section.StartAddr + offset, last, protectedMemory))
                    break;
                end = last;
            }
            return end;
        }

        private static bool IsProtected(uint first, uint last, List<MemBlock> protectedMemory)
        {
            foreach (MemBlock block in protectedMemory)
            {
                if (first <= (uint)block.EndAddr && last >= (uint)block.StartAddr)
                    return true;
            }
            return false;
        }

        private void Progress(int bytes)
        {
            int before = total == 0 ? 0 : 100 * done / total;
            done += bytes;
            int now = total == 0 ? 0 : 100 * done / total;
            if (now != before)
                SendStatus("Programming", Status.Working, now);
        }

        /// <summary>
        /// Sends one request and waits a second for its echo carrying the same data.
        /// </summary>
        private bool Send(Command command, Command echo, ulong data, byte size)
        {
            UsbCan.CANMsg msg;
            UsbCan.WriteCan((uint)command | id, data, size, true);
            if (UsbCan.Receive(out msg, (uint)echo | id, 0xFFFFFFFF, 1) < 0 || msg.len != size || msg.data != data)
            {
                SendStatus("No answer to " + command, Status.Error, total == 0 ? 0 : 100 * done / total);
                return false;
            }
            return true;
        }
    }
}
