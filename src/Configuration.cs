/*
 * Holds the settings that ConfigurationLoader reads from Configuration.xml: launch path, registry
 * key, URLs, the dependency list and the language options. TotalInstallationSize works out the
 * space still needed from the dependencies that are not yet available.
 */
namespace Installer
{
	/// <summary>
	/// Summary description for Configuration.
	/// </summary>
	public class Configuration
	{
		public Configuration()
		{
			// Both lists are created here so the loader can Add to them at once and callers never
			// find them null.
			m_dependencyList = new DependencyList();
			m_languageOptionList = new LanguageOptionList();
		}

		private string m_applicationLaunchPath;

		public string ApplicationLaunchPath
		{
			get {return m_applicationLaunchPath;}
			set {m_applicationLaunchPath = value;}
		}

		private string m_applicationRegistryKey;

		public string ApplicationRegistryKey
		{
			get {return m_applicationRegistryKey;}
			set {m_applicationRegistryKey = value;}
		}

		private string m_programUrl;

		public string ProgramUrl
		{
			get {return m_programUrl;}
			set {m_programUrl = value;}
		}

		private string m_languageFileUrl;

		public string LanguageFileUrl
		{
			get {return m_languageFileUrl;}
			set {m_languageFileUrl = value;}
		}
		
		private DependencyList m_dependencyList;

		public DependencyList DependencyList
		{
			get {return m_dependencyList;}
			set {m_dependencyList = value;}
		}
		
		private int m_totalInstallationSize = 0;
		/// <summary>
		/// Gets the total nessesary to install dependencies and applications.<br>
		/// Returns installation size in kB 
		/// </summary>
		public int TotalInstallationSize
		{
			get 
			{
				// Zero doubles as the not-yet-computed marker, so the sum is built once and then
				// cached. Later changes to IsAvaiable or to the list are not reflected, and a sum
				// of zero is recomputed on every call. Example: two missing dependencies with
				// InstallationSize 100 and Size 50, and InstallationSize 200 and Size 80, give
				// 430.
				if(m_totalInstallationSize == 0)
				{
					foreach(Dependency dependency in m_dependencyList)
					{
						if(!dependency.IsAvaiable)
						{
							m_totalInstallationSize += dependency.InstallationSize + dependency.Size;
						}
					}
				}
                return m_totalInstallationSize;
			}
		}

		private LanguageOptionList m_languageOptionList;

		public LanguageOptionList LanguageOptionList 
		{
			get {return m_languageOptionList;}
			set {m_languageOptionList = value;}
		}

		/// <summary>
		/// Get a string of all URLs to be downloaded
		/// </summary>
		/// <returns></returns>
		public string GetUrlString()
		{
			string urlString = "";
			return urlString;
		}
	}
}
