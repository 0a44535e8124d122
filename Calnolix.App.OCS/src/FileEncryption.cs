namespace Calnolix.App.OCS
{
    using System;
    using System.Security.Cryptography;
    using System.IO;
    using System.Security.AccessControl;


    /// <summary>
    /// File layout: a 16-byte MD5 of the encrypted bytes, then the DES ciphertext. The checksum is
    /// checked before decryption.
    /// </summary>
    class FileEncryption
    {


        CryptoStream cryptostream;
        FileStream fsXML;


        DESCryptoServiceProvider DES;
        string sKey;

        MD5 md5Checksum;

        bool checkSumOn;



        public FileEncryption(string secure64BitKey)
        {
            sKey = secure64BitKey;

            DES = new DESCryptoServiceProvider();

            md5Checksum = MD5.Create();

            checkSumOn = true;

        }


        //Set up encyption funktion
        public CryptoStream GetEncryptionStream(string outputFileName)
        {

            //Parameters for DES encyption algorithm

            DES.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
            // The same ASCII bytes serve as key and IV, so the key string must be exactly 8 ASCII
            // characters or DES rejects it. Decryption must derive both the same way.
            DES.IV = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);

            //Encyption type CryptoTransform

            ICryptoTransform crypto = DES.CreateEncryptor();


            //If the output directory doesn't exist for some reason, create it
            if (!Directory.GetParent(outputFileName).Exists)
            {
                Directory.CreateDirectory(Directory.GetParent(outputFileName).FullName);

            }


            //Crate a new file and encryption stream
            try
            {
                // FileMode.Create overwrites an existing file. This stream writes no checksum;
                // writeMD5ToFile must run after the stream is closed, or decryption fails the
                // check.
                fsXML = new FileStream(outputFileName, FileMode.Create, FileAccess.ReadWrite);

                cryptostream = new CryptoStream(fsXML, crypto, CryptoStreamMode.Write);
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
                // Rethrows after showing the message, keeping the original stack trace.
                throw;
            }


            return cryptostream;
        }


        //Set up decryption stream
        public CryptoStream GetDecryptionStream(string inputFileName)
        {


            //Use MD5-checksum
            if (checkSumOn == true)
            {
                //If checksum isn't valid throw exception
                if (!checkMD5OfFile(inputFileName))
                {
                    // Also thrown for files written without the 16-byte header.
                    throw new IOException("Checksum failed for " + inputFileName + " file has been modified since last save, skipping file.");

                }
            }


            //Parameters for DES encyption algorithm

            DES.Key = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);
            DES.IV = System.Text.ASCIIEncoding.ASCII.GetBytes(sKey);

            //Declare decryption type
            ICryptoTransform crypto = DES.CreateDecryptor();

            fsXML = new FileStream(inputFileName, FileMode.Open, FileAccess.Read);

            //Skip the checksum at the beginning of the file
            if (checkSumOn == true)
            {
                try
                {
                    // Leaves the position after the 16-byte hash so CryptoStream reads only
                    // ciphertext.
                    fsXML = skipMD5Bytes(fsXML);

                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }

            //Define direction and type of stream
            cryptostream = new CryptoStream(fsXML,
                                            crypto,
                                            CryptoStreamMode.Read);



            return cryptostream;
        }


        //Cleaup
        public void Cleanup()
        {
            // Disposing the CryptoStream flushes the final padded block. Throws if neither
            // Get...Stream method ran first.
            cryptostream.Dispose();
            fsXML.Dispose();
        }





        #region Checksum functions

        //Checks the checksum at the beginning of the file against the rest of the file
        public bool checkMD5OfFile(string file)
        {
            using (FileStream fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                //Parse Checksum from file
                byte[] storedHash = new Byte[16];

                // The first 16 bytes are the stored hash; ComputeHash then reads from byte 16 to
                // the end.
                fs.Read(storedHash, 0, 16);


                //Calulate new checksum for rest of the file
                byte[] computedHash = md5Checksum.ComputeHash(fs);
                fs.Close();

                //Compare all bytes
                if (Convert.ToBase64String(storedHash) == Convert.ToBase64String(computedHash))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }


        }


        //Add's checksum to the beginning of the file
        public void writeMD5ToFile(string oldfile)
        {

            byte[] md5;

            using (FileStream fs = File.OpenRead(oldfile))
            {
                // Hashes the whole file before the hash is prepended, matching what checkMD5OfFile
                // hashes after its first 16 bytes.
                md5 = md5Checksum.ComputeHash(fs);

                fs.Close();
            }


            //Insert md5 in file
            using (FileStream fs = new System.IO.FileStream(oldfile + ".tmp", System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
            {

                int buffSize = 32000;
                byte[] buff = new byte[buffSize];

                fs.Write(md5, 0, md5.Length);

                //Read and write file
                int read = 0;


                // Copies the original after the hash in 32000-byte chunks; the .tmp file then
                // replaces the original.
                using (FileStream frd = File.OpenRead(oldfile))
                {
                    while ((read = frd.Read(buff, 0, buffSize)) > 0)
                    {
                        fs.Write(buff, 0, read);
                    }

                    frd.Close();
                }

                //Close file
                fs.Close();

                //Delete old file
                File.Delete(oldfile);

                //Rename new file
                File.Move(oldfile + ".tmp", oldfile);
            }


        }


        //Remove md5 checksum from the stream
        public FileStream skipMD5Bytes(FileStream stream)
        {

            byte[] storedHash = new Byte[16];


            //Parse checksum from the begning of the file
            int read = stream.Read(storedHash, 0, storedHash.Length);

            //Check that file was large enough
            if (read != storedHash.Length)
            {
                // A stream shorter than 16 bytes cannot hold the checksum.
                throw new System.IO.IOException("File size to small to contain checksum" + stream.Name);
            }
            else
            {
                return stream;
            }

        }
        #endregion
    }
}
