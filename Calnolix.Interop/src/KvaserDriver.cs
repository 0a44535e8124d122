/*
 * Wraps a single canlib channel handle. The constructor initializes the library, and OpenCanPort
 * opens channel 0, sets its bus rate and goes on bus. The other methods act on the stored handle,
 * so they depend on OpenCanPort having run first. Each method that checks a canStatus result
 * throws an Exception whose message is the status name, and UsbCan tells the canERR_NOMSG case
 * apart by that name.
 */
namespace Calnolix.Interop
{
    using canlibCLSNET;
    using System;

    public class KvaserDriver
    {
        private const int canERR_TXBUFOFL = -13;
        /// <summary>
        /// Flag bits of KvaserCanMsg.flags. ReadMsg and WriteMsg translate them to and from
        /// canlib's own flag values.
        /// </summary>
        public const int CANMSG_EXTENDED = 0x80;
        public const int CANMSG_RTR = 0x40;
        /// <summary>
        /// Bits in the value GetStatus returns; UsbCan.GetCanStatus turns each set bit into text.
        /// </summary>
        public const int ERROR_BUS_OFF = 2;
        public const int ERROR_WARNING = 4;
        public const int ERROR_TX = 0x80;
        public const int ERROR_RX = 0x100;
        public const int ERROR_HW_OVERFLOW = 0x200;
        public const int ERROR_SW_OVERFLOW = 0x400;
        private int iCanHandle;

        public KvaserDriver()
        {
            Canlib.canInitializeLibrary();
        }

        public void CloseCanPort()
        {
            Canlib.canClose(this.iCanHandle);
        }

        public void Flush()
        {
            Canlib.canStatus status = Canlib.canFlushTransmitQueue(this.iCanHandle);
            if (status != Canlib.canStatus.canOK)
            {
                throw new Exception(status.ToString());
            }
        }

        public string GetVersion()
        {
            return Canlib.canGetVersion().ToString();
        }

        public long GetStatus()
        {
            long status = 0L;
            Canlib.canStatus result = Canlib.canReadStatus(this.iCanHandle, ref status);
            if (result != Canlib.canStatus.canOK)
            {
                throw new Exception(result.ToString());
            }
            return status;
        }

        /// <summary>
        /// Only 125000 selects its own rate code. Every other value, such as the 50000 that UsbCan
        /// passes, gets the same second code.
        /// </summary>
        public void OpenCanPort(int iBitrate)
        {
            if (iBitrate == 125000)
            {
                iBitrate = -4;
            }
            else
            {
                iBitrate = -7;
            }
            try
            {
                this.iCanHandle = Canlib.canOpenChannel(0, 8);
                Canlib.canStatus status = Canlib.canSetBusParams(this.iCanHandle, iBitrate, 0, 0, 0, 0, 0);
                if (status != Canlib.canStatus.canOK)
                {
                    throw new Exception("Unable to open CAN-port, Error code: " + status.ToString());
                }
                status = Canlib.canBusOn(this.iCanHandle);
                if (status != Canlib.canStatus.canOK)
                {
                    throw new Exception("Unable to open CAN-port, Error code: " + status.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        public KvaserCanMsg ReadMsg()
        {
            KvaserCanMsg msg = new KvaserCanMsg();
            Canlib.canStatus status = Canlib.canRead(this.iCanHandle, out msg.id, msg.data, out msg.len, out msg.flags, out msg.timestamp);
            // Translates canlib's flag values 4, 1 and 5 into CANMSG_EXTENDED, CANMSG_RTR and both
            // of them; any other value stays as read. The status check comes afterwards, so a
            // failed read throws and the message is discarded.
            if (msg.flags == 4)
            {
                msg.flags = CANMSG_EXTENDED;
            }
            else if (msg.flags == 1)
            {
                msg.flags = CANMSG_RTR;
            }
            else if (msg.flags == 5)
            {
                msg.flags = CANMSG_EXTENDED | CANMSG_RTR;
            }
            if (status != Canlib.canStatus.canOK)
            {
                throw new Exception(status.ToString());
            }
            return msg;
        }

        public void SetFilter(uint code, uint mask)
        {
            // Applies the same code and mask twice, with the last canlib argument set to 1 and
            // then 0, so the filter covers both extended and standard identifiers.
            Canlib.canStatus status = Canlib.canSetAcceptanceFilter(this.iCanHandle, (int)code, (int)mask, 1);
            if (status != Canlib.canStatus.canOK)
            {
                throw new Exception(status.ToString());
            }

            status = Canlib.canSetAcceptanceFilter(this.iCanHandle, (int)code, (int)mask, 0);

            if (status != Canlib.canStatus.canOK)
            {
                throw new Exception(status.ToString());
            }
        }

        public void WriteMsg(KvaserCanMsg msg, int iTimeout)
        {
            // Reverses the mapping in ReadMsg, and sends 2 when neither bit is set. The
            // comparisons need exact values, so flags that carry any other bit also fall back to
            // 2.
            int flags = 2;
            if (msg.flags == CANMSG_EXTENDED)
            {
                flags = 4;
            }
            else if (msg.flags == CANMSG_RTR)
            {
                flags = 1;
            }
            else if (msg.flags == (CANMSG_EXTENDED | CANMSG_RTR))
            {
                flags = 5;
            }
            // canWriteWait waits up to iTimeout milliseconds for the frame to go out; UsbCan
            // passes 50.
            Canlib.canStatus status = Canlib.canWriteWait(this.iCanHandle, msg.id, msg.data, msg.len, flags, iTimeout);
            if (status != Canlib.canStatus.canOK)
            {
                throw new Exception(status.ToString());
            }
        }
    }
}
