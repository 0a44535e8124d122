/*
 * Checks the shipped encrypted data files: the translation dictionary, the user file and the MD5
 * check that guards them. A test that writes a shipped file keeps its bytes and writes them back
 * in finally. The checksum test works on a temp copy, so the files stay as shipped for the other
 * tests.
 */
using System.IO;
using Calnolix.App.OCS;
using Xunit;

namespace Calnolix.Tests
{
    public class DataTests
    {
        [Fact]
        public void DictionaryHoldsBothLanguages()
        {
            SingletonTranslator t = SingletonTranslator.Instance;
            // readDictionary reports success as true. setLanguage then picks the language
            // translate answers in, and a key it does not know gives "Unknown tag".
            Assert.True(t.readDictionary(CalnolixSettings.DictionaryFile));
            t.setLanguage("swedish");
            Assert.Equal("Spara", t.translate("MainWindow.saveToolStripMenuItem.Text"));
            t.setLanguage("english");
            Assert.Equal("Save", t.translate("MainWindow.saveToolStripMenuItem.Text"));
            Assert.Equal("Unknown tag", t.translate("No.Such.Tag"));
        }

        [Fact]
        public void ShippedUsersLoadAndTheLicenceStaysUnset()
        {
            // The table is cleared first, so the lookup below sees only what LoadFromXml read.
            UserManager.UserTable.Clear();
            UserManager.Instance.LoadFromXml();
            User user = (User)UserManager.UserTable["operator"];
            // The stored hash accepts the right password and rejects a different one.
            Assert.True(Security.Instance.ValidateUserPassword("calnolix", user.PassHash));
            Assert.False(Security.Instance.ValidateUserPassword("wrong", user.PassHash));
            // The shipped settings leave the global user unauthorized, and authorizing with the
            // placeholder values below also fails.
            Assert.False(UserManager.Global.Authorized);
            Assert.False(UserManager.Instance.AuthGlobalUser("Unlicensed", "None",
                "0000-0000-0000-0000-0000-0000-0000-0000-0000-0000", "english"));
        }

        [Fact]
        public void AddedUserIsSavedAndLoadsAgain()
        {
            // The test writes the user file, so its shipped bytes are kept and restored whatever
            // happens.
            byte[] shipped = File.ReadAllBytes(CalnolixSettings.UserFile);
            try
            {
                UserManager.UserTable.Clear();
                UserManager.Instance.LoadFromXml();
                UserManager.Instance.AddUser(new User("tester", Security.Instance.GeneratePasswordHash("pw"), "swedish", 1, false));
                // Saving, clearing and loading again shows that the new user and its language came
                // back from the file, and that the shipped operator survived the save.
                UserManager.Instance.SaveToXml();
                UserManager.UserTable.Clear();
                UserManager.Instance.LoadFromXml();
                User user = (User)UserManager.UserTable["tester"];
                Assert.Equal("swedish", user.Language);
                Assert.True(UserManager.UserTable.ContainsKey("operator"));
            }
            finally
            {
                File.WriteAllBytes(CalnolixSettings.UserFile, shipped);
            }
        }

        [Fact]
        public void ChangedFileFailsItsChecksum()
        {
            // Works on a temp copy, so flipping a byte never touches the shipped dictionary.
            string copy = Path.GetTempFileName();
            File.Copy(CalnolixSettings.DictionaryFile, copy, true);
            FileEncryption fe = new FileEncryption(CalnolixSettings.Secure64BitKey);
            Assert.True(fe.checkMD5OfFile(copy));
            byte[] bytes = File.ReadAllBytes(copy);
            // XOR with 0xFF inverts every bit of byte 40. The copy passed checkMD5OfFile before
            // this change, and afterwards opening it for decryption throws IOException.
            bytes[40] ^= 0xFF;
            File.WriteAllBytes(copy, bytes);
            Assert.Throws<IOException>(() => fe.GetDecryptionStream(copy));
        }
    }
}
