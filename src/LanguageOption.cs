/*
 * Holds one language choice offered to the user: an id, the name to show and the language code, as
 * built by ConfigurationLoader from each Language element.
 */
namespace Installer
{
	/// <summary>
	/// Summary description for LanguageOption.
	/// </summary>
	public class LanguageOption
	{
		public LanguageOption(int id, string displayName, string languageCode)
		{
			m_id = id;
			m_displayName = displayName;
			m_languageCode = languageCode;
		}

		private int m_id;

		public int Id
		{
			get {return m_id;}
			set {m_id = value;}
		}

		private string m_languageCode;

		public string LanguageCode
		{
			get {return m_languageCode;}
			set {m_languageCode = value;}
		}

		private string m_displayName;

		public string DisplayName
		{
			get {return m_displayName;}
			set {m_displayName = value;}
		}
	}
}
