using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calnolix.Tests
{
    /// <summary>
    /// A fresh directory for the stand-in bus: the test plays the other nodes by appending to rx
    /// and reads what the program sent from tx.
    /// </summary>
    public class Bus
    {
        public readonly string Dir;

        public Bus()
        {
            Dir = Path.Combine(Path.GetTempPath(), "canbus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("CANLIB_STUB_DIR", Dir);
        }

        public void Rx(params string[] lines)
        {
            if (lines.Length > 0)
                using (FileStream fs = new FileStream(Path.Combine(Dir, "rx"), FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (StreamWriter w = new StreamWriter(fs))
                    w.Write(string.Join("\n", lines) + "\n");
        }

        /// <summary>
        /// Plays a node that answers: once the program has sent the request line (the next one
        /// still waiting, in the order given), the replies are appended to rx.
        /// </summary>
        public void Reply(string request, params string[] replies)
        {
            lock (script)
            {
                if (request != null)
                    script.Enqueue(new KeyValuePair<string, string[]>(request, replies));
                if (player == null)
                {
                    // Only what is sent from now on is answered.
                    seen = Tx().Length;
                    player = new Thread(Play) { IsBackground = true };
                    player.Start();
                }
            }
        }

        /// <summary>
        /// Plays a node that answers every frame the script does not: node gets each line sent
        /// and gives the lines to append to rx, or null.
        /// </summary>
        public void Answer(Func<string, string[]> node)
        {
            this.node = node;
            Reply(null);
        }

        private readonly Queue<KeyValuePair<string, string[]>> script = new Queue<KeyValuePair<string, string[]>>();
        private Func<string, string[]> node;
        private Thread player;

        private int seen;

        private void Play()
        {
            while (Environment.GetEnvironmentVariable("CANLIB_STUB_DIR") == Dir)
            {
                string text = Read("tx");
                // Only whole lines count; the last one may still be being written.
                string[] tx = text.Substring(0, text.LastIndexOf('\n') + 1).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (; seen < tx.Length; seen++)
                {
                    lock (script)
                    {
                        if (script.Count > 0 && script.Peek().Key == tx[seen])
                            Rx(script.Dequeue().Value);
                        else if (node != null)
                            Rx(node(tx[seen]) ?? new string[0]);
                    }
                }
                Thread.Sleep(5);
            }
        }

        public string[] Tx()
        {
            return Read("tx").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        // The program may be writing the file: it is read without locking the writer out.
        private string Read(string name)
        {
            string path = Path.Combine(Dir, name);
            if (!File.Exists(path))
                return "";
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader r = new StreamReader(fs))
                return r.ReadToEnd();
        }
    }
}
