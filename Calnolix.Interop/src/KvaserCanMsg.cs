/*
 * Holds one CAN frame in the form canlib reads and writes it: identifier, timestamp, flags, data
 * length and an eight-byte data buffer. The constructor sets all of them to zero.
 */
namespace Calnolix.Interop
{
    public class KvaserCanMsg
    {
        public int id;
        public long timestamp;
        public int flags;
        public int len;
        public byte[] data;

        public KvaserCanMsg()
        {
            this.data = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                this.data[i] = 0;
            }
            this.id = 0;
            this.timestamp = 0L;
            this.flags = 0;
            this.len = 0;
        }
    }
}
