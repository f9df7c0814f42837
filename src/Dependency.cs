/*
 * Describes one component the installer may need. It holds the fields read from a Dependency
 * element in Configuration.xml, plus state filled in while the component is checked, downloaded
 * and installed, such as Status, PercentDowloaded, BytesDownloaded and Installed.
 */
using System;

namespace Installer
{
	/// <summary>
	/// Summary description for Dependency.
	/// </summary>
	public class Dependency
	{
        public Dependency()
		{
		}

		/// <summary>
		/// Assigned from UIDGenerator.NewId when the configuration is loaded.
		/// </summary>
		private int m_dependencyId;

		public int DependencyId
		{
			get {return m_dependencyId;}
			set {m_dependencyId = value;}
		}

		private string m_name;

		public string Name
		{
			get {return m_name;}
			set {m_name = value;}
		}

		private string m_version;

		public string Version
		{
			get {return m_version;}
			set {m_version = value;}
		}

		private string m_regestryCheckKey;

		public string RegestryCheckKey
		{
			get {return m_regestryCheckKey;}
			set {m_regestryCheckKey = value;}
		}

		private string m_url;

		public string Url
		{
			get {return m_url;}
			set {m_url = value;}
		}

		/// <summary>
		/// Starts false, so a dependency counts toward Configuration.TotalInstallationSize until
		/// something marks it available.
		/// </summary>
		private bool m_isAvaiable = false;

		private bool m_requiresReboot;

		public bool RequiresReboot
		{
			get {return m_requiresReboot;}
			set {m_requiresReboot = value;}
		}

		private bool m_showCabInstallerUI;

		public bool ShowCabInstallerUI
		{
			get {return m_showCabInstallerUI;}
			set {m_showCabInstallerUI = value;}
		}

		/// <summary>
		/// Parsed from the Size element; Configuration adds it to InstallationSize while the
		/// dependency is not available.
		/// </summary>
		private int m_size;

		public int Size
		{
			get {return m_size;}
			set {m_size = value;}
		}
		
		private int m_installationSize;

		public int InstallationSize
		{
			get {return m_installationSize;}
			set {m_installationSize = value;}
		}
		
		public bool IsAvaiable
		{
			get{return m_isAvaiable;}
			set{m_isAvaiable = value;}
		}

		/// <summary>
		/// Starts at None, and its name is printed for each dependency in the completed
		/// installation report.
		/// </summary>
		private DependencyStatus m_status = DependencyStatus.None;

		public DependencyStatus Status
		{
			get{return m_status;}
			set{m_status = value;}
		}
	
		
		private int m_percentDowloaded = 0;

		public int PercentDowloaded
		{
			get{return m_percentDowloaded;}
			set{m_percentDowloaded = value;}
		}


		/// <summary>
		/// Set by ConfigurationLoader to the part of Url from the last slash on, or to the whole
		/// Url when it has no slash.
		/// </summary>
		private string m_nameOnDisk;

		public string NameOnDisk
		{
			get {return m_nameOnDisk;}
			set {m_nameOnDisk = value;}
		}
		
		private bool m_installed;


		public bool Installed
		{
			get{return m_installed;}
			set{m_installed = value;}
		}
		
		private bool m_rebootAccepted;

		public bool RebootAccepted
		{
			get {return m_rebootAccepted;}
			set {m_rebootAccepted = value;}
		}

		private string m_versionDll;

		public string VersionDll
		{
			get {return m_versionDll;}
			set {m_versionDll = value;}
		}

		private bool m_languageSpecific;

		public bool LanguageSpecific
		{
			get {return m_languageSpecific;}
			set {m_languageSpecific = value;}
		}

		private double m_bytesDownloaded;

		public double BytesDownloaded
		{
			get {return m_bytesDownloaded;}
			set {m_bytesDownloaded = value;}
		}
	}
}
