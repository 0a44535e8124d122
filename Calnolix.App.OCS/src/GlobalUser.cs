/*
 * GlobalUser holds the licence holder's name, company, key, default language, access level and
 * authorized flag. UserManager keeps one shared instance in Global and fills it in AuthGlobalUser
 * only after the key validates. SaveToXml writes the name, company, key and language, but not the
 * access level or the flag.
 */
namespace Calnolix.App.OCS
{
	/// <summary>
	/// Summary description for GlobalUser.
	/// </summary>
	internal class GlobalUser
	{
		private string			_name;
		private string			_company;
		private string			_authKey;
		private string			_defaultLanguage;
		/// <summary>
		/// Set by AuthGlobalUser from Security.RetreiveAccessLevel; it is not saved, so after a
		/// load it comes only from revalidating the key.
		/// </summary>
		private int				_accessLevel;
		/// <summary>
		/// True only after AuthGlobalUser accepted the name, company and key; a new instance starts
		/// false.
		/// </summary>
		private bool			_authorized;
		
		public GlobalUser()
		{
		}

		public GlobalUser(string name, string company, string authKey, string defaultLanguage, int accessLevel, bool authorized) {
			Name				= name;
			Company				= company;
			AuthKey				= authKey;
			DefaultLanguage		= defaultLanguage;
			AccessLevel			= accessLevel;
			Authorized			= authorized;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public string Company
		{
			get { return _company; }
			set { _company = value; }
		}
		public string AuthKey
		{
			get { return _authKey; }
			set { _authKey = value; }
		}
		public string DefaultLanguage
		{
			get { return _defaultLanguage; }
			set { _defaultLanguage = value; }
		}
		public int AccessLevel
		{
			get { return _accessLevel; }
			set { _accessLevel = value; }
		}
		public bool Authorized
		{
			get { return _authorized; }
			set { _authorized = value; }
		}
	}
}
