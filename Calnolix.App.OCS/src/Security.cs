using System;
using System.Security.Cryptography;
using System.Text;

namespace Calnolix.App.OCS
{
    class Security
    {
        /// <summary>
        /// The nested class creates the instance only when Instance is first read.
        /// </summary>
        private sealed class SingletonCreator
        {
            private static readonly Security _instance = new Security();
            public static Security CreatorInstance
            {
                get { return _instance; }
            } 
        } 

        private Security()
        {
        }

        public static Security Instance
        {
            get { return SingletonCreator.CreatorInstance; }
        }

        /// <summary>
        /// Call method with username and companyname from access configuration
        /// file to generate an authentication code. Compare generated code to
        /// authconde stored in file to validate the access. Code is SHA1 encoded
        /// with username and 64bit key and then converted to a hex text string.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="companyName"></param>
        public int RetreiveAccessLevel(string userName, string companyName, string authCode)
        {
            // Generats auth codes with name, company and each AccessLevel
            string genCodeAccess = null;

            // Maximal access level currently 10
            for (int i = 0; i < 10; i++)
            {
                // Levels 0 to 9 are tried in order, and the lowest match is returned. No match
                // returns -1, and a null authCode throws.
                genCodeAccess = this.GenerateAuthCode(userName, companyName, (i).ToString());
                // If the calculated code is same as the one in the file then set AccessLevel
                if (authCode.Equals(genCodeAccess))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Call method with username and companyname from access configuration
        /// file to generate an authentication code. Compare generated code to
        /// authconde stored in file to validate the access. Code is SHA1 encoded
        /// with username and 64bit key and then converted to a hex text string.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="companyName"></param>
        public bool ValidateAuthCode(string userName, string companyName, string authCode)
        {
            // Generats auth codes with name, company and each AccessLevel
            string genCodeAccess = null;

            // Maximal access level currently 10
            for (int i = 0; i < 10; i++)
            {
                // Runs the same search as RetreiveAccessLevel but reports only whether any level
                // matches.
                genCodeAccess = this.GenerateAuthCode(userName, companyName, i.ToString());
                // If the calculated code is same as the one in the file then set AccessLevel
                if (authCode.Equals(genCodeAccess))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Generates SHA1 AuthenticationCode based on Username and CompanyList
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="CompanyList"></param>
        /// <returns></returns>
        public string GenerateAuthCode(string Username, string CompanyList, string AccessLevel)
        {
            Encoding encoding = Encoding.ASCII;
            string hashString = "";
            // "2.5" gives "2". A version without '.' makes IndexOf return -1 and Substring throw.
            string major = CalnolixSettings.AppVersion.Substring(0,CalnolixSettings.AppVersion.IndexOf('.'));

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            // Hashes "user;level;company;major;key" as ASCII. Non-ASCII characters become '?', so
            // names that differ only there get the same code.
            sha1.ComputeHash(encoding.GetBytes(
                Username + ";" + AccessLevel + ";" + CompanyList + ";" +
                major + ";" + CalnolixSettings.Secure64BitKey));
            byte[] hash = sha1.Hash;

            foreach (byte b in hash)
            {
                if (b < 0x10)
                {
                    hashString = hashString + '0' + Convert.ToString(b, 16);
                }
                else
                    hashString += Convert.ToString(b, 16);
            }

            // Inserts a dash every four hex digits. The 40 digits become ten groups joined by nine
            // dashes, 49 characters in all.
            for (int i = 0; (4 + (i*5)) < hashString.Length; i++)
                hashString = hashString.Insert(4 + (i * 5),"-");
            
            // Equals is ordinal, so stored codes must match this case and dashing exactly.
            return hashString.ToUpper();
        }

        public bool ValidateUserPassword(string password, string hash)
        {
            string localHash = this.GeneratePasswordHash(password);
            if ( localHash.Equals(hash))
            { 
                return true; 
            }
            
            return false;
        }

        /// <summary>
        /// Returns 40 lowercase hex digits without dashes. ValidateUserPassword compares ordinally,
        /// so stored hashes must use this form too.
        /// </summary>
        public string GeneratePasswordHash(string password)
        {
            Encoding encoding = Encoding.ASCII;
            string hashString = null;

            SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
            sha1.ComputeHash(encoding.GetBytes(password));
            byte[] hash = sha1.Hash;

            foreach (byte b in hash)
            {
                if (b < 0x10)
                {
                    hashString = hashString + '0' + Convert.ToString(b, 16);
                }
                else
                    hashString += Convert.ToString(b, 16);
            }
            return hashString;
        }
    }
}
