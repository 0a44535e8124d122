/*
 * Offers a static, process-wide front end to one KvaserDriver. OpenCan creates the driver on first
 * use and opens the port, and the send, receive, flush, close and status methods all go through
 * that shared instance, turning driver exceptions into strings or integer codes. Identifiers cross
 * this class in a packed byte layout the code calls Motorola: the write methods unpack it for
 * canlib, and ReadCan packs received identifiers into it. Frame data travels as a ulong whose most
 * significant used byte is the first byte on the bus.
 */
namespace Calnolix.Interop
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;

    public static class UsbCan
    {
        /// <summary>
        /// These have the same bit values as KvaserDriver.CANMSG_EXTENDED and CANMSG_RTR, so flags
        /// built from them go straight into KvaserDriver.WriteMsg.
        /// </summary>
        public static byte CANMSG_EXTENDED = 0x80;
        public static byte CANMSG_RTR = 0x40;

        public const uint ACCEPTANCE_CODE_ALL = 0;
        public const uint ACCEPTANCE_MASK_ALL = 0xFFFFFFFF;

        private static uint filter_code = 0;
        private static uint filter_mask = 0xFFFFFFFF;

        public const int ERROR_USBCAN_OK = 1;
        public const int ERROR_USBCAN_NOT_OPEN = -4;
        public const int ERROR_USBCAN_NO_MESSAGE = -7;

        public const string CAN_BAUD_125K = "125";
        public const string CAN_BAUD_50K = "50";

        private static bool connected;
        private static string bitRate;
        private static string defaultBitRate;
        private static string lastError;
        private static string canStatus;

        private static KvaserDriver cDriver;

        private static bool CanDriverInitialized = false;

        static UsbCan()
        {
            connected = false;
            bitRate = "50";
            defaultBitRate = "50";
            lastError = "NO_ERROR";
            canStatus = "NO_ERROR";
        }

        public static bool OpenCan(string baudRate, uint acceptanceCode, uint acceptanceMask)
        {
            // The driver is built once per process. If its construction throws, the flag stays
            // false and the next call tries again.
            if (!CanDriverInitialized)
            {
                try
                {
                    cDriver = new KvaserDriver();
                    CanDriverInitialized = true;
                }
                catch
                {
                    connected = false;
                    return false;
                }
            }
            
            try
            {
                // Any string other than "125" opens the port at 50 kbit/s.
                int iBitrate = 50000;
                if (baudRate == CAN_BAUD_125K)
                {
                    iBitrate = 125000;
                }
                cDriver.OpenCanPort(iBitrate);
                if ((acceptanceCode != ACCEPTANCE_CODE_ALL) || (acceptanceMask != ACCEPTANCE_MASK_ALL))
                {
                    cDriver.SetFilter(acceptanceCode, acceptanceMask);
                }
                // BitRate keeps the caller's string, not the rate that was actually used.
                bitRate = baudRate;
                connected = true;
                return true;
            }
            catch
            {
                connected = false;
                return false;
            }
        }

        public static bool CloseCan()
        {
            // The transmit queue is flushed first, and that result is not checked. If no driver
            // has been created, cDriver is null, both calls end in their catch blocks and the
            // method returns false.
            FlushCan();
            try
            {
                cDriver.CloseCanPort();
                connected = false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool FlushCan()
        {
            try
            {
                cDriver.Flush();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string WriteCanRemote(uint id)
        {
            try
            {
                // The identifier is unpacked in the standard layout, so only its low 16 bits
                // count. It is sent as a remote frame of length 0 with a 50 ms timeout, and any
                // exception, whatever its cause, returns the same text.
                id = fromMotorolaId(id, false);
                KvaserCanMsg msg = new KvaserCanMsg();
                msg.id = (int)id;
                msg.flags = UsbCan.CANMSG_RTR;
                msg.len = 0;
                cDriver.WriteMsg(msg, 50);
                return "OK";
            }
            catch
            {
                return "No drivers installed.";
            }
        }

        public static string WriteCan(uint id, ulong data, byte size, bool extended)
        {
            KvaserCanMsg msg;
            try
            {
                msg = new KvaserCanMsg();
                // The remote flag comes from the packed identifier: bit 0 for an extended
                // identifier, bit 20 ((id >> 16) & 0x10) for a standard one.
                if (extended)
                {
                    msg.flags |= UsbCan.CANMSG_EXTENDED;
                    if ((id & 1) == 1)
                    {
                        msg.flags |= UsbCan.CANMSG_RTR;
                    }
                }
                else if (((id >> 0x10) & 0x10) == 0x10)
                {
                    msg.flags |= UsbCan.CANMSG_RTR;
                }
                msg.id = (int)fromMotorolaId(id, extended);
                // fromMotorolaData reverses the low size bytes, and the buffer is then filled
                // least significant byte first, so the top used byte goes out first. For example,
                // data 0x112233 with size 3 becomes 0x332211 and is sent as bytes 11 22 33.
                data = fromMotorolaData(data, (int)size);
                byte[] buffer = new byte[8];
                buffer[0] = (byte)data;
                buffer[1] = (byte)(data >> 8);
                buffer[2] = (byte)(data >> 0x10);
                buffer[3] = (byte)(data >> 0x18);
                buffer[4] = (byte)(data >> 0x20);
                buffer[5] = (byte)(data >> 40);
                buffer[6] = (byte)(data >> 0x30);
                buffer[7] = (byte)(data >> 0x38);
                msg.data = buffer;
                msg.len = size;
                cDriver.WriteMsg(msg, 50);
                return "OK";
            }
            catch
            {
                return "No drivers installed.";
            }
        }

        /// <summary>
        /// If the driver is missing or fails, the error goes to the console and an empty string is
        /// returned.
        /// </summary>
        public static string Version()
        {
            StringBuilder builder = new StringBuilder(100);
            try
            {
                builder.Append(cDriver.GetVersion());
            }
            catch (Exception ex)
            {
                if (ex.InnerException != null)
                {
                    Console.WriteLine(ex.Message + " Inner:" + ex.InnerException.Message);
                }
                else
                {
                    Console.WriteLine(ex.Message + " Inner:null");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns ERROR_USBCAN_OK with the frame, ERROR_USBCAN_NO_MESSAGE when the driver's
        /// exception is named canERR_NOMSG, and ERROR_USBCAN_NOT_OPEN for any other exception,
        /// including a null driver. On both errors msgOut is zeroed.
        /// </summary>
        public static int ReadCan(out CANMsg msgOut)
        {
            KvaserCanMsg inMsg = new KvaserCanMsg();
            int result = 0;
            try
            {
                inMsg = cDriver.ReadMsg();
                msgOut = ConvertKvaserMsgToProgramMsg(inMsg);
                if ((inMsg.flags & CANMSG_EXTENDED) != 0)
                {
                    msgOut.id = toMotorolaId(msgOut.id, true);
                }
                else
                {
                    msgOut.id = toMotorolaId(msgOut.id, false);
                }
                // With no data bytes the conversion still copied buffer byte 0 into data, so it is
                // cleared here.
                if (msgOut.len == 0)
                {
                    msgOut.data = 0L;
                }
                result = ERROR_USBCAN_OK;
            }
            catch (Exception ex)
            {
                if (ex.Message == "canERR_NOMSG")
                {
                    result = ERROR_USBCAN_NO_MESSAGE;
                }
                else
                {
                    result = ERROR_USBCAN_NOT_OPEN;
                }
                msgOut = new CANMsg();
            }
            return result;
        }

        /// <summary>
        /// A mask of 0 means compare all bits, and an id of 0 sets the mask to 0 so a message with
        /// any identifier matches. The timeout is in whole seconds, with 0 meaning 2, and the loop
        /// polls without pausing. A failed read leaves a zeroed message, which matches only when id
        /// is 0, so otherwise polling continues until the time runs out. The comparison uses the
        /// packed identifier, for example id 0x24600000 with mask 0xFFE00000 for standard
        /// identifier 0x123.
        /// </summary>
        public static int Receive(out CANMsg msg, uint id, uint mask, int to)
        {
            int result = 0;
            if (mask == 0)
            {
                mask = 0xffffffff;
            }

            if (id == 0)
            {
                mask = 0;
            }
            
            if (to == 0)
            {
                to = 2;
            }
            DateTime now = DateTime.Now;
            TimeSpan span = new TimeSpan(0, 0, to);
            while ((DateTime.Now - now) < span)
            {
                result = ReadCan(out msg);
                if (result != ERROR_USBCAN_NO_MESSAGE)
                {
                    if ((msg.id & mask) == id)
                    {
                        return result;
                    }
                    continue;
                }
            }
            msg = new CANMsg();
            return -1;
        }

        /// <summary>
        /// Reads the driver status only when Connected; otherwise it returns "NOT CONNECTED" and
        /// leaves Status unchanged. Each set error bit adds its text and the trailing comma is
        /// trimmed, so status 0x84 gives "ERROR_WARNINGG, ERROR_TX". A failed read leaves status 0
        /// and gives "NA".
        /// </summary>
        public static string GetCanStatus()
        {
            long status = 0;
            string statusText = "";
            bool hasError = false;

            if (Connected)
            {
                try
                {
                    status = cDriver.GetStatus();
                }
                catch
                {
                    statusText = "NA";
                    hasError = true;
                }
                if ((status & KvaserDriver.ERROR_BUS_OFF) != 0)
                {
                    statusText = statusText + "ERROR_BUS_OFF, ";
                    hasError = true;
                }
                if ((status & KvaserDriver.ERROR_WARNING) != 0)
                {
                    statusText = statusText + "ERROR_WARNINGG, ";
                    hasError = true;
                }
                if ((status & KvaserDriver.ERROR_TX) != 0)
                {
                    statusText = statusText + "ERROR_TX, ";
                    hasError = true;
                }
                if ((status & KvaserDriver.ERROR_RX) != 0)
                {
                    statusText = statusText + "ERROR_RX, ";
                    hasError = true;
                }
                if ((status & KvaserDriver.ERROR_HW_OVERFLOW) != 0)
                {
                    statusText = statusText + "ERROR_HW_OVERFLOW, ";
                    hasError = true;
                }
                if ((status & KvaserDriver.ERROR_SW_OVERFLOW) != 0)
                {
                    statusText = statusText + "ERROR_SW_OVERFLOW, ";
                    hasError = true;
                }
                if (!hasError)
                {
                    statusText = "NO_ERROR";
                }
                statusText = statusText.TrimEnd(new char[] { ',', ' ' });
                lastError = statusText;
                canStatus = statusText;
                return statusText;
            }
            return "NOT CONNECTED";
        }

        /// <summary>
        /// Packs the used data bytes so the first one ends up most significant: bytes 11 22 33 with
        /// length 3 give 0x112233, the same order WriteCan sends. The casts keep only the low 32
        /// bits of the timestamp and the low 8 bits of the flags.
        /// </summary>
        private static UsbCan.CANMsg ConvertKvaserMsgToProgramMsg(KvaserCanMsg inMsg)
        {
            CANMsg msg = new CANMsg();
            msg.id = (uint)inMsg.id;
            msg.timestamp = (uint)inMsg.timestamp;
            msg.len = (byte)inMsg.len;
            msg.flags = (byte)inMsg.flags;
            msg.data = inMsg.data[0];
            
            for (int i = 1; i < msg.len; i++)
            {
                msg.data = (msg.data << 8) | inMsg.data[i];
            }
            return msg;
        }

        public static string BitRate
        {
            get
            {
                return bitRate;
            }
        }

        public static string DefaultBitRate
        {
            get
            {
                return defaultBitRate;
            }
            set
            {
                defaultBitRate = value;
            }
        }

        public static uint FilterCode
        {
            get
            {
                return filter_code;
            }
        }

        public static uint FilterMask
        {
            get
            {
                return filter_mask;
            }
        }

        public static bool Connected
        {
            get
            {
                return connected;
            }
        }

        public static string Status
        {
            get
            {
                return canStatus;
            }
        }

        /// <summary>
        /// Packs a plain identifier into the four-byte layout. For a standard identifier, bits 10
        /// to 3 form the top byte and bits 2 to 0 the top three bits of the next byte, so 0x123
        /// gives 0x24600000. For an extended identifier, bits 28 to 21 form the first byte. Bits 20
        /// to 18 and 17 to 15 fill bits 7 to 5 and 2 to 0 of the second byte, with bits 3 and 4
        /// set. Bits 14 to 7 form the third byte, and bits 6 to 0 are shifted left by one into the
        /// fourth.
        /// </summary>
        public static uint toMotorolaId(ulong canId, bool extend)
        {
            uint[] bytes = new uint[4];
            if (extend)
            {
                bytes[0] = (uint)((canId & 0x1fe00000L) >> 0x15);
                bytes[1] = (uint)((canId & 0x1c0000L) >> 13);
                bytes[1] |= (uint)((canId & 0x38000L) >> 15);
                bytes[2] = (uint)((canId & 0x7f80L) >> 7);
                bytes[3] = (uint)((canId & 0x7fL) << 1);
                bytes[1] |= 0x18;
            }
            else
            {
                bytes[0] = (uint)((canId & 0x7f8L) >> 3);
                bytes[1] = (uint)((canId & 7L) << 5);
                bytes[2] = 0;
                bytes[3] = 0;
            }
            uint packed = (bytes[0] & 0xff) << 0x18;
            packed |= (bytes[1] & 0xff) << 0x10;
            packed |= (bytes[2] & 0xff) << 8;
            return (packed | (bytes[3] & 0xff));
        }

        /// <summary>
        /// Reverses the extended packing for four separate bytes, ignoring bits 3 and 4 of the
        /// second byte and bit 0 of the last. For a standard identifier the result is shifted right
        /// by 18, which keeps the 11 bits taken from the first two bytes.
        /// </summary>
        public static uint fromMotorolaId(uint[] canId, bool extended)
        {
            uint id = ((((canId[0] << 0x15) | ((canId[1] & 0xe0) << 13)) | ((canId[1] & 7) << 15)) | (canId[2] << 7)) | ((canId[3] & 0xfe) >> 1);
            if (!extended)
            {
                id = id >> 0x12;
            }
            return id;
        }

        /// <summary>
        /// Unpacks the same way from one uint: an extended identifier takes all four bytes, a
        /// standard one only the low two, so 0x2460 gives 0x123.
        /// </summary>
        public static uint fromMotorolaId(uint canIdIn, bool extended)
        {
            uint[] bytes = new uint[4];
            if (extended)
            {
                bytes[0] = (canIdIn & 0xff000000) >> 0x18;
                bytes[1] = (canIdIn & 0xff0000) >> 0x10;
                bytes[2] = (canIdIn & 0xff00) >> 8;
                bytes[3] = canIdIn & 0xff;
            }
            else
            {
                bytes[0] = (canIdIn & 0xff00) >> 8;
                bytes[1] = canIdIn & 0xff;
            }
            uint id = ((((bytes[0] << 0x15) | ((bytes[1] & 0xe0) << 13)) | ((bytes[1] & 7) << 15)) | (bytes[2] << 7)) | ((bytes[3] & 0xfe) >> 1);
            if (!extended)
            {
                id = id >> 0x12;
            }
            return id;
        }

        /// <summary>
        /// Reverses the order of the low nrByte bytes and drops any bytes above them, so 0x112233
        /// with 3 gives 0x332211. An nrByte of 0 gives 0.
        /// </summary>
        private static ulong fromMotorolaData(ulong canData, int nrByte)
        {
            ulong reversed = 0;
            for (int i = 0; i < nrByte; i++)
            {
                reversed = reversed << 8;
                reversed |= canData & 0xff;
                canData = canData >> 8;
            }
            return reversed;
        }
        
        /// <summary>
        /// Pack = 1 removes padding, so the fields lie back to back in 18 bytes. data holds the
        /// frame bytes with the first one most significant.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CANMsg
        {
            public uint id;
            public uint timestamp;
            public byte flags;
            public byte len;
            public ulong data;
        }
    }
}
