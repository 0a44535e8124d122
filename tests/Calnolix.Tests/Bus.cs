using System;
using System.IO;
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
            File.AppendAllText(Path.Combine(Dir, "rx"), string.Join("\n", lines) + "\n");
        }

        public string[] Tx()
        {
            string path = Path.Combine(Dir, "tx");
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }
    }
}
