/*
 * User stores one login: name, password hash, language, access level and a hidden flag.
 * UserManager keys its table by UserName.
 */
namespace Calnolix.App.OCS
{
	/// <summary>
	/// Summary description for User.
	/// </summary>
	internal class User
	{
		private string			_username;
		/// <summary>
		/// For new users this holds the result of Security.GeneratePasswordHash, and it is saved
		/// and loaded unchanged.
		/// </summary>
		private string			_passHash;
		private string			_language;
		private int				_access;
		/// <summary>
		/// Hidden users are left out by SaveToXml.
		/// </summary>
		private bool			_hidden;

		public User() {
		}
		public User(string user, string pass, string lang, int access, bool hidden) {
			UserName		= user;
			PassHash		= pass;
			Language		= lang;
			Access			= access;
			Hidden			= hidden;
		}

		public string UserName
		{
			get { return _username; }
			set { _username = value; }
		}
		public string PassHash
		{
			get { return _passHash; }
			set { _passHash = value; }
		}
		public string Language
		{
			get { return _language; }
			set { _language = value; }
		}
		public int Access
		{
			get { return _access; }
			set { _access = value; }
		}
		public bool Hidden
		{
			get { return _hidden; }
			set { _hidden = value; }
		}
	}
}
