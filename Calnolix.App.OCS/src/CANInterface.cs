/*
 * Serializes CAN traffic through one shared instance. Each request writes a frame to the UsbCan
 * adapter, then polls the adapter until a matching reply arrives or a timeout in seconds runs out.
 * A static mutex is held across the whole write-then-read exchange in ComWorker, and around plain
 * writes in Send, so two exchanges never interleave their frames. Async callers get the reply
 * through their ReceiveCanMsg callback, while SendSync blocks on the same worker.
 */
using System;
using Calnolix.Interop;
using System.Threading;

namespace Calnolix.App.OCS
{
    class CANInterface
    {

        #region Private members
        /// <summary>
        /// Shared by every exchange and held from the write to the end of the receive, so a frame
        /// read by one thread cannot belong to another thread's request.
        /// </summary>
        private static Mutex mutex = new Mutex();
        #endregion

        #region Singleton

        private CANInterface()
        {

        }
        /// <summary>
        /// The single instance is built when SingletonCreator's static field is first initialized,
        /// which the runtime does once.
        /// </summary>
        public static CANInterface Instance
        {
            get
            {
                return SingletonCreator.CreatorInstance;
            }
        }
        #endregion

        #region Public delegates
        /// <summary>
        /// Matches ComWorker, so the worker can run through the delegate's BeginInvoke/EndInvoke
        /// pair.
        /// </summary>
        public delegate UsbCan.CANMsg SendOp(uint retid, uint id, ulong data, byte size, bool extended, int to);
        #endregion


        public void SendAsync(UIItem sender, uint id, ulong data, byte size, bool extended)
        {
            SendOp op = new SendOp(ComWorker);
            // The reply is expected on the same id that was sent, and a timeout of 0 becomes the
            // 2-second default in Receive.
            op.BeginInvoke(id, id, data, size, extended, 0, new AsyncCallback(sender.ReceiveCanMsg), null);
        }


        public void SendAsync(ItemProgrammer sender, uint retid, uint id, ulong data, byte size, bool extended)
        {
            SendOp op = new SendOp(ComWorker);
            op.BeginInvoke(retid, id, data, size, extended, 0, new AsyncCallback(sender.ReceiveCanMsg), null);
        }


        public UsbCan.CANMsg SendSync(uint retid, uint id, ulong data, byte size, bool extended, int to)
        {
            SendOp op = new SendOp(ComWorker);
            IAsyncResult res = op.BeginInvoke(retid, id, data, size, extended, to, null, null);
            // EndInvoke blocks until ComWorker returns, so the caller waits up to to seconds plus
            // any time spent waiting for the mutex.
            return op.EndInvoke(res);
        }


        public void Send(uint id, ulong data, byte size, bool extended = false)
        {
            mutex.WaitOne();
            UsbCan.WriteCan(id, data, size, extended);
            mutex.ReleaseMutex();
        }

        private UsbCan.CANMsg ComWorker(uint retid, uint id, ulong data, byte size, bool extended, int to)
        {
            UsbCan.CANMsg canmsg = new UsbCan.CANMsg();

            mutex.WaitOne();

            UsbCan.WriteCan(id, data, size, extended);

            Thread.Sleep(10);

            int status = Receive(out canmsg, retid, 0, to);

            mutex.ReleaseMutex();

            // A timeout or a non-positive status gives the caller a default-constructed CANMsg
            // instead of the last value read.
            if (status <= 0)
            {
                return new UsbCan.CANMsg();
            }
            else
            {
                return canmsg;
            }
        }


        public int Receive(out UsbCan.CANMsg msg)
        {
            int status = 0;

            TimeSpan time = new TimeSpan(0, 0, 2);
            DateTime starttime = DateTime.Now;

            // Busy-polls for up to 2 seconds and returns on the first read whose status is
            // anything but the no-message code, error codes included.
            while (DateTime.Now - starttime < time)
            {
                status = UsbCan.ReadCan(out msg);

                if (status != UsbCan.ERROR_USBCAN_NO_MESSAGE)
                {
                    return status;
                }
            }

            msg = new UsbCan.CANMsg();
            return -1;
        }


        public int Receive(out UsbCan.CANMsg msg, uint id, uint mask, int to)
        {
            int status = 0;

            // Mask 0 compares all bits, so with id 0x123 only a frame with id 0x123 matches. Id 0
            // clears the mask, and then (msg.id & 0) == 0 accepts any frame.
            mask = (mask == 0 ? 0xFFFFFFFF : mask);

            if (id == 0)
            {
                mask = 0;
            }

            // The timeout is in whole seconds, and 0 becomes 2.
            to = (to == 0 ? 2 : to);

            DateTime starttime = DateTime.Now;
            TimeSpan time = new TimeSpan(0, 0, to);

            while (DateTime.Now - starttime < time)
            {
                status = UsbCan.ReadCan(out msg);

                if (status != UsbCan.ERROR_USBCAN_NO_MESSAGE && (msg.id & mask) == id)
                {
                    return status;
                }
            }

            msg = new UsbCan.CANMsg();
            return -1;

        }


        /// <summary>
        /// Resets the adapter by closing it and reopening it with the bit rate and filter settings
        /// held by UsbCan.
        /// </summary>
        public void ClearCan()
        {
            UsbCan.CloseCan();
            UsbCan.OpenCan(UsbCan.BitRate, UsbCan.FilterCode, UsbCan.FilterMask);
        }


        #region Private classes

        private sealed class SingletonCreator
        {
            public static CANInterface CreatorInstance
            {
                get
                {
                    return _instance;
                }
            }

            public SingletonCreator() { }

            private static readonly CANInterface _instance = new CANInterface();
        }

        #endregion


    }
}
