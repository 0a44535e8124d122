using System;
using System.IO;
using System.Security.Cryptography;

namespace Calnolix.App.OCS
{
    /// <summary>
    /// Copies the Database tree given as the only argument to CalnolixSettings.RootPath. Every
    /// file under Data ending in .xml is written as the .olx of the same name through
    /// FileEncryption, the way the program itself writes its data files.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string source = Path.GetFullPath(args[0]);
            string target = Path.Combine(CalnolixSettings.RootPath, "Database");
            FileEncryption fileEncryption = new FileEncryption(CalnolixSettings.Secure64BitKey);

            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string relative = file.Substring(source.Length + 1);
                string destination = Path.Combine(target, relative);
                Directory.CreateDirectory(Path.GetDirectoryName(destination));
                if (relative.StartsWith("Data" + Path.DirectorySeparatorChar) && file.EndsWith(".xml"))
                {
                    destination = Path.ChangeExtension(destination, ".olx");
                    byte[] data = File.ReadAllBytes(file);
                    CryptoStream stream = fileEncryption.GetEncryptionStream(destination);
                    stream.Write(data, 0, data.Length);
                    fileEncryption.Cleanup();
                    fileEncryption.writeMD5ToFile(destination);
                }
                else
                {
                    File.Copy(file, destination, true);
                }
            }
            Directory.CreateDirectory(Path.Combine(target, "bin", "pgm"));
            Directory.CreateDirectory(Path.Combine(CalnolixSettings.RootPath, "Log"));
            Console.WriteLine("Database installed at " + target);
            return 0;
        }
    }
}
