/*
 * Wraps a Model so that each of its long-running steps runs on a newly created thread, while the
 * events it raises are delivered on the thread that constructed this object. Each public step
 * method stores any arguments in fields and hands a parameterless start method to RunInThread,
 * then returns at once. When the worker's Model raises an event, the matching handler re-raises
 * this class's event of the same name through Invoke on a hidden control, so subscribers such as
 * forms run on that thread. Properties pass straight through to the same Model instance.
 */
using System;
using System.Threading;
using Microsoft.Win32;

using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace Installer
{
	public class ModelThreaded : IModel
	{
		/// <summary>
		/// A single Model is shared by every worker thread and by the property accessors; all calls
		/// and all state go to this one instance.
		/// </summary>
		private Model m_model = new Model();																																
		/// <summary>
		/// This control is never shown; it exists only so that its Invoke can marshal calls onto
		/// the thread that owns its handle.
		/// </summary>
		private Control m_dummyControl = new Control();																			     
				
		public ModelThreaded()
		{
			// Forces the handle to be created now, on the constructing thread, which is the thread
			// Invoke later runs on. This object must therefore be built on the UI thread that is
			// to receive the events.
			m_dummyControl.CreateControl();
			// Every Model event is hooked once here, and each handler below follows the same relay
			// pattern.
			m_model.DownloadConfigurationCompleted += new EventHandler(m_model_DownloadConfigurationCompleted);
			m_model.DownloadConfigurationStatus += new EventHandler(m_model_DownloadConfigurationStatus);
			m_model.DownloadLanguageCompleted += new EventHandler(m_model_DownloadLanguageCompleted);
			m_model.DownloadLanguageStatus += new EventHandler(m_model_DownloadLanguageStatus);
			m_model.LoadConfigurationCompleted += new EventHandler(m_model_LoadConfigurationCompleted);
			m_model.LoadLanguageCompleted +=new EventHandler(m_model_LoadLanguageCompleted);
			m_model.CheckDependenciesCompleted +=new EventHandler(m_model_CheckDependenciesCompleted);
			m_model.CheckDependenciesStatus +=new EventHandler(m_model_CheckDependenciesStatus);
			m_model.DownloadDependenciesCompleted +=new EventHandler(m_model_DownloadDependenciesCompleted);
			m_model.DownloadDependenciesStatus +=new EventHandler(m_model_DownloadDependenciesStatus);
			m_model.InstallDependenciesCompleted +=new EventHandler(m_model_InstallDependenciesCompleted);
			m_model.InstallDependenciesStatus +=new EventHandler(m_model_InstallDependenciesStatus);
			m_model.LaunchApplicationCompleted +=new EventHandler(m_model_LaunchApplicationCompleted);
			m_model.UploadInstallationReportCompleted +=new EventHandler(m_model_UploadInstallationReportCompleted);
			m_model.UploadInstallationReportStatus +=new EventHandler(m_model_UploadInstallationReportStatus);
		}
		
		private void m_model_DownloadConfigurationCompleted(object sender, EventArgs e)
		{
			if(DownloadConfigurationCompleted != null)
			{
				// Invoke is synchronous: the worker thread waits until all subscribers have
				// returned, so Completed handlers can read CommandSuccess or CommandErrorCode
				// before the worker continues. The Model's own sender and EventArgs are not passed
				// along; the delegate receives whatever arguments Control.Invoke supplies when
				// none are given.
				m_dummyControl.Invoke(DownloadConfigurationCompleted);
			}
		}
		
		private void m_model_DownloadConfigurationStatus(object sender, EventArgs e)
		{
			if(DownloadConfigurationStatus != null)
			{
				m_dummyControl.Invoke(DownloadConfigurationStatus);
			}
		}
		
		private void m_model_DownloadLanguageCompleted(object sender, EventArgs e)
		{
			if(DownloadLanguageCompleted != null)
			{
				m_dummyControl.Invoke(DownloadLanguageCompleted);
			}
		}
		
		private void m_model_DownloadLanguageStatus(object sender, EventArgs e)
		{
			if(DownloadLanguageStatus != null)
			{
				m_dummyControl.Invoke(DownloadLanguageStatus);
			}
		}
		
		private void m_model_LoadConfigurationCompleted(object sender, System.EventArgs e)
		{
			if(LoadConfigurationCompleted != null)
			{
				m_dummyControl.Invoke(LoadConfigurationCompleted);
			}
		}
		
		private void m_model_LoadLanguageCompleted(object sender, EventArgs e)
		{
			if(LoadLanguageCompleted != null)
			{
				m_dummyControl.Invoke(LoadLanguageCompleted);
			}
		}
		
		private void m_model_CheckDependenciesCompleted(object sender, EventArgs e)
		{
			if(CheckDependenciesCompleted != null)
			{
				m_dummyControl.Invoke(CheckDependenciesCompleted);
			}
		}
		
		private void m_model_CheckDependenciesStatus(object sender, EventArgs e)
		{
			if(CheckDependenciesStatus != null)
			{
				m_dummyControl.Invoke(CheckDependenciesStatus);
			}
		}
		
		private void m_model_DownloadDependenciesCompleted(object sender, EventArgs e)
		{
			if(DownloadDependenciesCompleted != null)
			{
				m_dummyControl.Invoke(DownloadDependenciesCompleted);
			}
		}
		
		private void m_model_DownloadDependenciesStatus(object sender, EventArgs e)
		{
			if(DownloadDependenciesStatus != null)
			{
				m_dummyControl.Invoke(DownloadDependenciesStatus);
			}
		}
		
		private void m_model_InstallDependenciesCompleted(object sender, EventArgs e)
		{
			if(InstallDependenciesCompleted != null)
			{
				m_dummyControl.Invoke(InstallDependenciesCompleted);
			}
		}
		
		private void m_model_InstallDependenciesStatus(object sender, EventArgs e)
		{
			if(InstallDependenciesStatus != null)
			{
				m_dummyControl.Invoke(InstallDependenciesStatus);
			}
		}
		
		private void m_model_LaunchApplicationCompleted(object sender, EventArgs e)
		{
			if(LaunchApplicationCompleted != null)
			{
				m_dummyControl.Invoke(LaunchApplicationCompleted);
			}
		}

		private void m_model_UploadInstallationReportStatus(object sender, EventArgs e)
		{
			if(UploadInstallationReportStatus != null)
			{
				m_dummyControl.Invoke(UploadInstallationReportStatus);
			}
		}
		
		private void m_model_UploadInstallationReportCompleted(object sender, EventArgs e)
		{
			if(UploadInstallationReportCompleted != null)
			{
				m_dummyControl.Invoke(UploadInstallationReportCompleted);
			}
		}

		/// <summary>
		/// These accessors run on the caller's thread and read or write the Model directly, with no
		/// marshaling, even while a worker thread is using it.
		/// </summary>
		public string UserEmail
		{
			get
			{
				return m_model.UserEmail;
			}
			set
			{
				m_model.UserEmail = value;
			}
		}
		
		public bool UserAcceptsContact
		{
			get
			{
				return m_model.UserAcceptsContact;
			}
			set
			{
				m_model.UserAcceptsContact = value;
			}
		}
		
		public LanguageOption CurrentLanguageOption
		{
			get
			{
				return m_model.CurrentLanguageOption;
			}
			set
			{
				m_model.CurrentLanguageOption = value;
			}
		}
		
		public StorageCard CurrentInstallLocation
		{
			get
			{
				return m_model.CurrentInstallLocation;
			}
			set
			{
				m_model.CurrentInstallLocation = value;
			}
		}
		
		public bool CommandSuccess 
		{
			get
			{
				return m_model.CommandSuccess;
			}
		}
		
		public ErrorCode CommandErrorCode
		{
			get
			{
				return m_model.CommandErrorCode;
			}
		}
		
		public Configuration CurrentConfiguration
		{
			get
			{
				return m_model.CurrentConfiguration;
			}
		}
		
		public Dependency CurrentDependency
		{
			get
			{
				return m_model.CurrentDependency;
			}		
		}
		
		public Dependency ConfigurationDependency
		{
			get
			{
				return m_model.ConfigurationDependency;
			}
		}
		
		public Dependency LanguageDependency
		{
			get
			{
				return m_model.LanguageDependency;
			}
		}
		
		public StorageCardList CurrentStorageCardList
		{
			get
			{
				return m_model.CurrentStorageCardList;
			}
		}
		
		public InstallationReport InstallationReport
		{
			get
			{
				return m_model.InstallationReport;
			}
			set
			{
				m_model.InstallationReport = value;
			}
		}
		
		public bool LaunchBeforeShutdown
		{
			get
			{
				return m_model.LaunchBeforeShutdown;
			}
			set
			{
				m_model.LaunchBeforeShutdown = value;
			}
		}

		/// <summary>
		/// Returns as soon as the thread is started; the outcome is signalled only through
		/// DownloadConfigurationCompleted and the status event.
		/// </summary>
		public void DownloadConfiguration()
		{
			RunInThread(new ThreadStart(StartDownloadConfiguration));
		}
		
		private void StartDownloadConfiguration()
		{
			m_model.DownloadConfiguration();
		}
		
		public event EventHandler DownloadConfigurationCompleted;
		public event EventHandler DownloadConfigurationStatus;

		public void DownloadLanguage()
		{
			// Points the thread straight at the Model's method instead of a local start method;
			// the effect is the same.
			RunInThread(new ThreadStart(this.m_model.DownloadLanguage));
		}
		
		private void DownloadLanguageStart()
		{
			m_model.DownloadLanguage();
		}
		
		public event EventHandler DownloadLanguageCompleted;
		public event EventHandler DownloadLanguageStatus;
	
		public void LoadConfiguration()
		{
			RunInThread(new ThreadStart(this.LoadConfigurationStart));
		}
		
		private void LoadConfigurationStart()
		{
			m_model.LoadConfiguration();
		}
		
		public event EventHandler LoadConfigurationCompleted;

		public void LoadLanguage()
		{
			RunInThread(new ThreadStart(this.LoadLanguageStart));
		}
		
		private void LoadLanguageStart()
		{
			m_model.LoadLanguage();
		}
		
		public event EventHandler LoadLanguageCompleted;

		public void CheckDependencies()
		{
			// ThreadStart takes no arguments, so the flag reaches the worker through
			// m_parameterReadyForInstall. This overload resets the flag to false so that a value
			// left over from an earlier call is not reused.
			m_parameterReadyForInstall = false;
			RunInThread(new ThreadStart(this.CheckDependenciesStart));
		}

		public void CheckDependencies(bool ReadyForInstall)
		{
			m_parameterReadyForInstall = ReadyForInstall;
			RunInThread(new ThreadStart(this.CheckDependenciesStart));
		}

		private void CheckDependenciesStart()
		{
			m_model.CheckDependencies(m_parameterReadyForInstall);
		}

		/// <summary>
		/// Written on the caller's thread just before the worker starts, and read once by
		/// CheckDependenciesStart.
		/// </summary>
		private bool m_parameterReadyForInstall;
		public event EventHandler CheckDependenciesCompleted;
		public event EventHandler CheckDependenciesStatus;

		public void DownloadDependencies()
		{
			RunInThread(new ThreadStart(this.DownloadDependenciesStart));
		}
		
		private void DownloadDependenciesStart()
		{
			m_model.DownloadDependencies();
		}
		
		public event EventHandler DownloadDependenciesCompleted;
		public event EventHandler DownloadDependenciesStatus;

		public void InstallDependencies()
		{
			RunInThread(new ThreadStart(this.InstallDependenciesStart));
		}
		
		private void InstallDependenciesStart()
		{
			m_model.InstallDependencies();
		}
		
		public event EventHandler InstallDependenciesCompleted;
		public event EventHandler InstallDependenciesStatus;

		public void LaunchApplication()
		{
			RunInThread(new ThreadStart(this.LaunchApplicationStart));
		}
		
		private void LaunchApplicationStart()
		{
			m_model.LaunchApplication();
		}
		
		public event EventHandler LaunchApplicationCompleted;

		public void UploadInstallationReport(string email, bool userAcceptsContact)
		{
			// The e-mail and consent flag are kept in fields for the same reason, and the worker
			// reads them in UploadInstallationReportStart.
			m_parameterEmail = email;
			m_parameterUserAcceptsContact = userAcceptsContact;
			RunInThread(new ThreadStart(this.UploadInstallationReportStart));
		}
		
		private void UploadInstallationReportStart()
		{
			m_model.UploadInstallationReport(m_parameterEmail, m_parameterUserAcceptsContact);
		}
		
		private string m_parameterEmail;
		private bool m_parameterUserAcceptsContact;
		public event EventHandler UploadInstallationReportCompleted;
		public event EventHandler UploadInstallationReportStatus;
		
		//asynchronous helpers
		delegate void AsyncMethod();
		
		/// <summary>
		/// Starts a fresh thread on each call with no join or queue. Several steps can therefore
		/// run at once on the same Model if a caller starts one before the previous Completed event
		/// arrives; chaining the steps is left to the subscribers of those events.
		/// </summary>
		void RunInThread(ThreadStart methodToExecute)
		{
			Thread myThread = new Thread(methodToExecute);
			myThread.Start();
		}
	}
}
