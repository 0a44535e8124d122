// STAND-IN: not the CAN adapter's driver. This replaces the adapter's .NET wrapper (canlibCLSNET)
// with a virtual bus in files, holding only what KvaserDriver calls.
// With CANLIB_STUB_DIR=<dir> every frame written is appended to <dir>/tx as one line, and every line
// appended to <dir>/rx is read once, oldest first; the read position lasts across close and open.
// Line: "ID FLAGS DLC B0 ... B(DLC-1)", ID in hex, FLAGS in decimal (2 standard, 4 extended, +1
// remote request), bytes in hex. Without the variable nothing is written and nothing is read.
namespace canlibCLSNET
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    public static class Canlib
    {
        public enum canStatus
        {
            canOK = 0,
            canERR_NOMSG = -2
        }

        private static string rxDir;
        private static long rxPos;
        private static int filterCodeStd, filterMaskStd, filterCodeExt, filterMaskExt;
        private static readonly DateTime start = DateTime.Now;

        private static string Dir
        {
            get { return Environment.GetEnvironmentVariable("CANLIB_STUB_DIR"); }
        }

        public static void canInitializeLibrary()
        {
        }

        public static int canGetVersion()
        {
            return 1;
        }

        public static int canOpenChannel(int channel, int flags)
        {
            return 0;
        }

        public static canStatus canSetBusParams(int handle, int freq, int tseg1, int tseg2, int sjw, int noSamp, int syncmode)
        {
            return canStatus.canOK;
        }

        public static canStatus canBusOn(int handle)
        {
            return canStatus.canOK;
        }

        public static canStatus canClose(int handle)
        {
            return canStatus.canOK;
        }

        public static canStatus canFlushTransmitQueue(int handle)
        {
            return canStatus.canOK;
        }

        public static canStatus canReadStatus(int handle, ref long flags)
        {
            flags = 0;
            return canStatus.canOK;
        }

        /// <summary>
        /// isExtended 1 sets the filter for extended ids, 0 for standard ids. A frame passes when
        /// the bits set in mask are equal in its id and in code.
        /// </summary>
        public static canStatus canSetAcceptanceFilter(int handle, int code, int mask, int isExtended)
        {
            if (isExtended == 1)
            {
                filterCodeExt = code;
                filterMaskExt = mask;
            }
            else
            {
                filterCodeStd = code;
                filterMaskStd = mask;
            }
            return canStatus.canOK;
        }

        public static canStatus canWriteWait(int handle, int id, byte[] msg, int dlc, int flag, long timeout)
        {
            string dir = Dir;
            if (string.IsNullOrEmpty(dir))
            {
                return canStatus.canOK;
            }
            StringBuilder line = new StringBuilder();
            line.Append(id.ToString("X")).Append(' ').Append(flag).Append(' ').Append(dlc);
            for (int i = 0; i < dlc; i++)
            {
                line.Append(' ').Append(msg[i].ToString("X2"));
            }
            line.Append('\n');
            // Shared, so that a node reading tx at the same moment does not make the frame fail.
            using (FileStream fs = new FileStream(Path.Combine(dir, "tx"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
            {
                byte[] bytes = Encoding.ASCII.GetBytes(line.ToString());
                fs.Write(bytes, 0, bytes.Length);
            }
            return canStatus.canOK;
        }

        public static canStatus canRead(int handle, out int id, byte[] msg, out int dlc, out int flag, out long time)
        {
            id = 0;
            dlc = 0;
            flag = 0;
            time = (long)(DateTime.Now - start).TotalMilliseconds;
            string line;
            while ((line = NextRxLine()) != null)
            {
                string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 3)
                {
                    continue;
                }
                id = int.Parse(f[0], NumberStyles.HexNumber);
                flag = int.Parse(f[1]);
                dlc = int.Parse(f[2]);
                for (int i = 0; i < dlc && i < msg.Length; i++)
                {
                    msg[i] = byte.Parse(f[3 + i], NumberStyles.HexNumber);
                }
                bool ext = (flag & 4) != 0;
                if ((id & (ext ? filterMaskExt : filterMaskStd)) == ((ext ? filterCodeExt : filterCodeStd) & (ext ? filterMaskExt : filterMaskStd)))
                {
                    return canStatus.canOK;
                }
            }
            return canStatus.canERR_NOMSG;
        }

        /// <summary>
        /// The next whole line of rx after the read position, or null when none waits.
        /// </summary>
        private static string NextRxLine()
        {
            string dir = Dir;
            if (string.IsNullOrEmpty(dir))
            {
                return null;
            }
            if (dir != rxDir)
            {
                rxDir = dir;
                rxPos = 0;
            }
            string path = Path.Combine(dir, "rx");
            if (!File.Exists(path))
            {
                return null;
            }
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (fs.Length <= rxPos)
                {
                    return null;
                }
                fs.Position = rxPos;
                byte[] rest = new byte[fs.Length - rxPos];
                int n = fs.Read(rest, 0, rest.Length);
                int end = Array.IndexOf(rest, (byte)'\n', 0, n);
                if (end < 0)
                {
                    return null;
                }
                rxPos += end + 1;
                return Encoding.ASCII.GetString(rest, 0, end).Trim();
            }
        }
    }
}
