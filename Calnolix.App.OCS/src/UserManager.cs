/*
 * UserManager holds the process-wide user table, the licence holder and the current user in static
 * fields, reached through one instance. Users sit in a Hashtable keyed by user name, so adding a
 * name twice throws ArgumentException. SaveToXml writes the licence block and visible users as
 * indented XML through an encryption stream. LoadFromXml opens the same file through a decryption
 * stream, adds a hidden admin, revalidates the licence and adds each stored user. Both methods
 * share one FileEncryption object and call its Cleanup when done.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Calnolix.App.OCS
{
	internal class UserManager
	{
		private static Hashtable _userTable        = new Hashtable();
		private static GlobalUser _globalUser      = new GlobalUser();
		private static User _currentUser           = new User();
		/// <summary>
		/// Built once from the configured key and used by both SaveToXml and LoadFromXml.
		/// </summary>
		private static FileEncryption fileEncryption = new FileEncryption(CalnolixSettings.Secure64BitKey);

		private UserManager()
		{
		}
		//instantiate the class
		public static UserManager Instance
		{
			// All state is static, so this instance only gives callers one place to reach the
			// methods; the nested class creates it.
			get{return SingletonCreator.CreatorInstance;}
		}
		public void AddUser(User user) {
			try {
				// String keys match ordinally and case-sensitively, so 'Admin' and 'admin' can
				// both be present.
				UserTable.Add(user.UserName, user);
			} catch (Exception ex) {
				throw ex;
			}
		}
		public void RemoveUser(User user) {
			// Removing a name that is not in the table does nothing.
			UserTable.Remove(user.UserName);
		}
		public void RemoveUser(String username) {
			UserTable.Remove(username);
		}
		public bool AuthGlobalUser(String name, String company, String authkey, String defaultlang) {
			// Global is changed only when the code validates; on failure it keeps its previous
			// values.
			if (Security.Instance.ValidateAuthCode(name, company, authkey)) {
				Global.Name				= name;
				Global.Company			= company;
				Global.AuthKey			= authkey;
				Global.DefaultLanguage	= defaultlang;
				Global.AccessLevel		= Security.Instance.RetreiveAccessLevel(name, company, authkey);
				Global.Authorized		= true;
				return true;
			} else
				return false;
		}
		/// <summary>
		/// Writes the global licence block and then every user through the encryption stream. Hidden
		/// users are left out, since LoadFromXml adds them itself.
		/// </summary>
		public void SaveToXml() {
			XmlWriterSettings settings  = new XmlWriterSettings();
			settings.Indent = true;
			CryptoStream     fs         = fileEncryption.GetEncryptionStream(CalnolixSettings.UserFile);
			StreamWriter     sw         = new StreamWriter(fs);
			XmlWriter		usercfgfile = XmlWriter.Create(sw, settings);
			try {
				usercfgfile.WriteStartElement("usercfg");
				usercfgfile.WriteStartElement("global");
				usercfgfile.WriteElementString("name",		Global.Name);
				usercfgfile.WriteElementString("company",	Global.Company);
				usercfgfile.WriteElementString("authkey",	Global.AuthKey);
				// This element name must match the one LoadFromXml reads, letter for letter.
				usercfgfile.WriteElementString("defaultlangauge", Global.DefaultLanguage);
				usercfgfile.WriteEndElement();
			
				usercfgfile.WriteStartElement("users");
				foreach (DictionaryEntry kv in UserTable) {
					User u = (User) kv.Value;
					if (u.Hidden) continue;
					usercfgfile.WriteStartElement("user");
					usercfgfile.WriteElementString("username", u.UserName);
					usercfgfile.WriteElementString("password", u.PassHash);
					usercfgfile.WriteElementString("language", u.Language);
					// Written as decimal text; LoadFromXml reads it back with
					// ReadElementContentAsInt.
					usercfgfile.WriteElementString("access", "" + u.Access);
					usercfgfile.WriteEndElement();
				}
				usercfgfile.WriteEndElement();
			
				usercfgfile.WriteEndElement();
			} catch(Exception ex) {
				// A write error is shown, not rethrown; the finally block still runs.
				MessageBox.Show(ex.Message);
			} finally {
				usercfgfile.Close();
				fileEncryption.Cleanup();
				// Runs last, after the writer is closed, even when writing failed.
				fileEncryption.writeMD5ToFile((CalnolixSettings.UserFile));
			}
		}
		public void LoadFromXml() {
			XmlReader		    reader;
			CryptoStream	    fs;
			try {
				// If the file cannot be opened or read, the method returns before touching the
				// table, so no admin user is added either.
				fs		= fileEncryption.GetDecryptionStream((CalnolixSettings.UserFile));
				reader  = XmlReader.Create(fs);
			} catch {
				return;
			}
			// The hidden admin is added before the file is read and is never saved. A stored user
			// named admin would collide with it and stop the load.
			User u        = new User();
			u.UserName    = "admin";
			u.PassHash    = "<default-admin-password-hash>";
			u.Language    = "english";
			u.Access      = 5;
			u.Hidden      = true;
			AddUser(u);
			
			try {
				reader.ReadToFollowing("global");
				reader.ReadToFollowing("name");
				String name	= reader.ReadElementContentAsString();
				reader.ReadToFollowing("company");
				String company      = reader.ReadElementContentAsString();
				reader.ReadToFollowing("authkey");
				String authkey      = reader.ReadElementContentAsString();
				reader.ReadToFollowing("defaultlangauge");
				String defaultlang  = reader.ReadElementContentAsString();
				// The return value is ignored: with an invalid key Global keeps its old values and
				// the users are still loaded.
				AuthGlobalUser(name, company, authkey, defaultlang);
				
				// Only the first users element is read; the break ends the loop after it.
				while(reader.ReadToFollowing("users")) {
					// The subtree reader stops at the end of this element, so the search for user
					// elements cannot run past it.
					XmlReader users = reader.ReadSubtree();
					while(users.ReadToFollowing("user")) {
						User user = new User();
						// Fields are searched forward in the order SaveToXml writes them:
						// username, password, language, access.
						users.ReadToFollowing("username");
						user.UserName = users.ReadElementContentAsString();
						users.ReadToFollowing("password");
						user.PassHash = users.ReadElementContentAsString();
						users.ReadToFollowing("language");
						user.Language = users.ReadElementContentAsString();
						users.ReadToFollowing("access");
						// A non-numeric access value throws here; the catch shows it, and users
						// after this one are not added.
						user.Access         = users.ReadElementContentAsInt();
						user.Hidden			= false;
						// A duplicate name throws ArgumentException, which ends the load at this
						// user; earlier users stay in the table.
						AddUser(user);
					}
					users.Close();
					break;
				}
			} catch(Exception ex) {
			    MessageBox.Show(ex.Message);
			} finally {
				reader.Close();
				fileEncryption.Cleanup();
			}
		}
		public static Hashtable UserTable
		{
			get { return _userTable; }
			set { _userTable = value; }
		}

		public static GlobalUser Global
		{
			get { return _globalUser; }
			set { _globalUser = value; }
		}
		public static User CurrentUser
		{
			get { return _currentUser; }
			set { _currentUser = value; }
		}
		private sealed class SingletonCreator
		{
			/// <summary>
			/// The runtime initializes this static field once for the nested type, giving one
			/// shared UserManager without explicit locking.
			/// </summary>
			private static readonly UserManager _instance = new UserManager();
			
			public static UserManager CreatorInstance
			{
				get{return _instance;}
			}
		}
	}
}
