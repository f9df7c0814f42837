/*
 * Drives the installer's steps in order: download and load the configuration, download and load
 * the language file, check which listed dependencies are already on the device, download the
 * missing CAB files to main memory or a storage card, install them, then launch the app and upload
 * a report. Each step starts from a public method and, for the download, load, check and install
 * steps, ends by setting CommandSuccess and CommandErrorCode and then raising that step's
 * Completed event. Status events fire in between for progress. Callers read shared state such as
 * the current configuration, dependency and install location from properties after each event.
 * Caught failures become an error code and usually an InstallationReport naming the step reached.
 */
using System;
using Installer.InstallationReportService;
using System.Web;
using System.IO;
using Microsoft.Win32;

namespace Installer
{
    internal class Model : IModel
    {

        #region private fields

        /// <summary>
        /// Set through UserEmail; UploadInstallationReport takes the email as a parameter and does
        /// not read this field.
        /// </summary>
        private string m_userEmail;
        private bool m_userAcceptsContact;

        /// <summary>
        /// Null until LoadConfiguration succeeds. DownloadLanguage, CheckDependencies, the
        /// dependency download methods, InstallDependencies and LaunchApplication all dereference
        /// it, so they must run after a successful load.
        /// </summary>
        private Configuration m_currentConfiguration;
        /// <summary>
        /// Result of the most recent step, written only by the SetCommandStatus overloads. Read it
        /// right after a Completed event, because starting another step overwrites it.
        /// </summary>
        private bool m_commandStatus;
        private ErrorCode m_commandErrorCode;

        /// <summary>
        /// The dependency the view should show. The check, download and install loops each move it
        /// as they go, and Status event handlers read it through CurrentDependency.
        /// </summary>
        private Dependency m_currentDependency;

        /// <summary>
        /// The configuration and language downloaders are created fresh for each attempt and set
        /// back to null when the attempt ends. The dependency downloader is created once in the
        /// constructor and reused for every CAB.
        /// </summary>
        private FileDownloader.Downloader m_configurationDownloader;
        private FileDownloader.Downloader m_languageDownloader;
        private FileDownloader.Downloader m_dependencyDownloader;

        /// <summary>
        /// Placeholder dependencies whose Status and PercentDowloaded track the configuration and
        /// language downloads, so those downloads can be shown like any listed dependency.
        /// </summary>
        private Dependency m_configurationDependency = null;
        private Dependency m_languageDependency = null;

        private CABInstallation.CABInstaller m_cabInstaller;

        /// <summary>
        /// Must be set before DownloadDependencies or InstallDependencies. IsMainMemory picks the
        /// application folder; otherwise the card path builds a path such as \Storage Card\app.cab.
        /// </summary>
        private StorageCard m_currentInstallLocation = null;
        private LanguageOption m_currentLanguageOption = null;

        private bool m_launchBeforeShutdown;

        /// <summary>
        /// Replaced on each failure and on full success with the step reached.
        /// UploadInstallationReport sends its step and message.
        /// </summary>
        private InstallationReport m_installationReport;

        #endregion

        public string UserEmail
        {
            get { return m_userEmail; }
            set { m_userEmail = value; }
        }

        public bool UserAcceptsContact
        {
            get { return m_userAcceptsContact; }
            set { m_userAcceptsContact = value; }
        }
        public bool CommandSuccess
        {
            get { return m_commandStatus; }
        }
        public ErrorCode CommandErrorCode
        {
            get { return m_commandErrorCode; }
        }
        public Configuration CurrentConfiguration
        {
            get { return m_currentConfiguration; }
        }
        public Dependency CurrentDependency
        {
            get { return m_currentDependency; }
        }
        public Dependency ConfigurationDependency
        {
            get { return m_configurationDependency; }
        }

        public Dependency LanguageDependency
        {
            get { return m_languageDependency; }
        }

        public StorageCardList CurrentStorageCardList
        {
            // Not cached here; every get asks SystemInformation again.
            get { return SystemInformation.StorageCardList; }
        }
        public StorageCard CurrentInstallLocation
        {
            get { return m_currentInstallLocation; }
            set { m_currentInstallLocation = value; }
        }
        public LanguageOption CurrentLanguageOption
        {
            get { return m_currentLanguageOption; }
            set { m_currentLanguageOption = value; }
        }
        public InstallationReport InstallationReport
        {
            get { return m_installationReport; }
            set { m_installationReport = value; }
        }
        public bool LaunchBeforeShutdown
        {
            get { return m_launchBeforeShutdown; }
            set { m_launchBeforeShutdown = value; }
        }




        /// <summary>
        /// Only the dependency downloader and CAB installer live for the model's lifetime. The two
        /// placeholder dependencies get fresh ids and start at status None, so their rows can be
        /// added to a view before any download begins.
        /// </summary>
        public Model()
        {

            m_dependencyDownloader = new FileDownloader.Downloader();
            m_cabInstaller = new CABInstallation.CABInstaller();

            m_configurationDependency = new Dependency();
            m_configurationDependency.DependencyId = UIDGenerator.NewId();
            m_configurationDependency.Name = "Configuration";
            m_configurationDependency.Status = DependencyStatus.None;

            m_languageDependency = new Dependency();
            m_languageDependency.DependencyId = UIDGenerator.NewId();
            m_languageDependency.Name = "Installer language";
            m_languageDependency.Status = DependencyStatus.None;

        }


        //Download the XML configuration file from the specified URL
        public void DownloadConfiguration()
        {
            // A new downloader per attempt, so handlers attached to an earlier downloader object
            // are not attached to this one.
            m_configurationDownloader = new FileDownloader.Downloader();
            m_configurationDownloader.DownloadCompleted += new FileDownloader.DownloadCompletedEventHandler(configurationDownloader_DownloadCompleted);
            m_configurationDownloader.DownloadPercentageChanged += new FileDownloader.DownloadPercentageEventHandler(configurationDownloader_DownloadPercentageChanged);
            m_configurationDownloader.DownloadInitializing += new FileDownloader.DownloadInitializationEventHandler(configurationDownloader_DownloadInitializing);
            try
            {
                // Saves next to the running executable: the directory of the first module's full
                // path, plus the separator, plus the file name. For example, \Program
                // Files\Installer\Installer.exe gives \Program Files\Installer\Configuration.xml.
                m_configurationDownloader.DownloadFile(SystemInformation.GetConfigurationURL(), System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + System.IO.Path.DirectorySeparatorChar + "Configuration.xml");
            }
            catch (FileDownloader.DownloadException)
            {
                // Removing with a newly built delegate works because delegates compare equal when
                // they wrap the same method on the same object.
                m_configurationDownloader.DownloadCompleted -= new FileDownloader.DownloadCompletedEventHandler(configurationDownloader_DownloadCompleted);
                m_configurationDownloader.DownloadPercentageChanged -= new FileDownloader.DownloadPercentageEventHandler(configurationDownloader_DownloadPercentageChanged);
                m_configurationDownloader.DownloadInitializing -= new FileDownloader.DownloadInitializationEventHandler(configurationDownloader_DownloadInitializing);
                m_configurationDownloader = null;

                // The language is lowercased before the comparison. A device set to de-DE gets a
                // second try with the default language URL, while EN-US fails at once.
                if (SystemInformation.Language.ToLower() != "en-us")
                {
                    //Try to download en-us configuration
                    DownloadDefaultLanguageConfiguration();
                }
                else
                {
                    // The error and report are set before the Completed event, so its handler sees
                    // the failure through CommandSuccess.
                    SetCommandStatus(ErrorCode.DownloadConfigurationError);
                    m_installationReport = new InstallationReport(InstallationReport.InstallationStep.Initialize, this);


                    DownloadConfigurationCompleted(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Same sequence as DownloadConfiguration, but it uses the default language URL and has no
        /// further fallback. It writes the same Configuration.xml and shares the same completion
        /// handlers, so subscribers cannot tell which URL succeeded.
        /// </summary>
        public void DownloadDefaultLanguageConfiguration()
        {
            m_configurationDownloader = new FileDownloader.Downloader();
            m_configurationDownloader.DownloadCompleted += new FileDownloader.DownloadCompletedEventHandler(configurationDownloader_DownloadCompleted);
            m_configurationDownloader.DownloadPercentageChanged += new FileDownloader.DownloadPercentageEventHandler(configurationDownloader_DownloadPercentageChanged);
            m_configurationDownloader.DownloadInitializing += new FileDownloader.DownloadInitializationEventHandler(configurationDownloader_DownloadInitializing);
            try
            {
                m_configurationDownloader.DownloadFile(SystemInformation.GetDefaultLanguageConfigurationURL(), System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + System.IO.Path.DirectorySeparatorChar + "Configuration.xml");
            }
            catch (FileDownloader.DownloadException)
            {
                m_configurationDownloader.DownloadCompleted -= new FileDownloader.DownloadCompletedEventHandler(configurationDownloader_DownloadCompleted);
                m_configurationDownloader.DownloadPercentageChanged -= new FileDownloader.DownloadPercentageEventHandler(configurationDownloader_DownloadPercentageChanged);
                m_configurationDownloader.DownloadInitializing -= new FileDownloader.DownloadInitializationEventHandler(configurationDownloader_DownloadInitializing);
                m_configurationDownloader = null;

                SetCommandStatus(ErrorCode.DownloadConfigurationError);
                m_installationReport = new InstallationReport(InstallationReport.InstallationStep.Initialize, this);


                DownloadConfigurationCompleted(this, new EventArgs());
            }
        }

        void configurationDownloader_DownloadInitializing(object sender, FileDownloader.DownloadInitializingArgs e)
        {
            // InitializationBegun true shows Connecting and false shows Downloading. Either way
            // the view is told through DownloadConfigurationStatus.
            if (e.InitializationBegun)
            {
                m_configurationDependency.Status = DependencyStatus.Connecting;
            }
            else
            {
                m_configurationDependency.Status = DependencyStatus.Downloading;
            }
            DownloadConfigurationStatus(this, new EventArgs());

        }

        void configurationDownloader_DownloadPercentageChanged(object sender, FileDownloader.DownloadPercentageArgs e)
        {
            // Only relays progress; the percentage is not copied into m_configurationDependency
            // here.
            DownloadConfigurationStatus(this, new EventArgs());
        }

        /// <summary>
        /// Detaches the handlers, marks the configuration placeholder done at 100 percent and
        /// reports success. e is never examined, so any completion the downloader raises counts as
        /// success.
        /// </summary>
        void configurationDownloader_DownloadCompleted(object sender, FileDownloader.DownloadCompletedArgs e)
        {



            m_configurationDownloader.DownloadCompleted -= new FileDownloader.DownloadCompletedEventHandler(configurationDownloader_DownloadCompleted);
            m_configurationDownloader.DownloadPercentageChanged -= new FileDownloader.DownloadPercentageEventHandler(configurationDownloader_DownloadPercentageChanged);
            m_configurationDownloader.DownloadInitializing -= new FileDownloader.DownloadInitializationEventHandler(configurationDownloader_DownloadInitializing);

            m_configurationDependency.Status = DependencyStatus.DownloadCompleted;
            m_configurationDependency.PercentDowloaded = 100;
            m_configurationDownloader = null;

            this.SetCommandStatus();

            DownloadConfigurationCompleted(this, new EventArgs());
        }

        public event EventHandler DownloadConfigurationCompleted;
        public event EventHandler DownloadConfigurationStatus;


        //Download the language
        public void DownloadLanguage()
        {
            // Needs m_currentConfiguration, because the URL comes from its LanguageFileUrl. The
            // file is saved as Language.xml beside the executable.
            m_languageDownloader = new FileDownloader.Downloader();
            m_languageDownloader.DownloadCompleted += new FileDownloader.DownloadCompletedEventHandler(languageDownloader_DownloadCompleted);
            m_languageDownloader.DownloadPercentageChanged += new FileDownloader.DownloadPercentageEventHandler(languageDownloader_DownloadPercentageChanged);
            m_languageDownloader.DownloadInitializing += new FileDownloader.DownloadInitializationEventHandler(languageDownloader_DownloadInitializing);
            try
            {
                m_languageDownloader.DownloadFile(m_currentConfiguration.LanguageFileUrl, System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + System.IO.Path.DirectorySeparatorChar + "Language.xml");
            }
            catch (FileDownloader.DownloadException)
            {
                m_languageDownloader.DownloadCompleted -= new FileDownloader.DownloadCompletedEventHandler(languageDownloader_DownloadCompleted);
                m_languageDownloader.DownloadPercentageChanged -= new FileDownloader.DownloadPercentageEventHandler(languageDownloader_DownloadPercentageChanged);
                m_languageDownloader.DownloadInitializing -= new FileDownloader.DownloadInitializationEventHandler(languageDownloader_DownloadInitializing);
                m_languageDownloader = null;

                // Unlike the configuration download there is no fallback URL, so a failure goes
                // straight to the error and the report.
                SetCommandStatus(ErrorCode.DownloadLanguageError);
                m_installationReport = new InstallationReport(InstallationReport.InstallationStep.Initialize, this);


                DownloadLanguageCompleted(this, new EventArgs());
            }
        }

        void languageDownloader_DownloadInitializing(object sender, FileDownloader.DownloadInitializingArgs e)
        {
            // Same Connecting and Downloading mapping as the configuration download, applied to
            // the language placeholder.
            if (e.InitializationBegun)
            {
                m_languageDependency.Status = DependencyStatus.Connecting;
            }
            else
            {
                m_languageDependency.Status = DependencyStatus.Downloading;
            }
            DownloadLanguageStatus(this, new EventArgs());
        }

        void languageDownloader_DownloadPercentageChanged(object sender, FileDownloader.DownloadPercentageArgs e)
        {
            DownloadLanguageStatus(this, new EventArgs());
        }

        void languageDownloader_DownloadCompleted(object sender, FileDownloader.DownloadCompletedArgs e)
        {
            // Mirrors the configuration completion: detach the handlers, mark 100 percent, drop
            // the downloader, report success.
            m_languageDownloader.DownloadCompleted -= new FileDownloader.DownloadCompletedEventHandler(languageDownloader_DownloadCompleted);
            m_languageDownloader.DownloadPercentageChanged -= new FileDownloader.DownloadPercentageEventHandler(languageDownloader_DownloadPercentageChanged);
            m_languageDownloader.DownloadInitializing -= new FileDownloader.DownloadInitializationEventHandler(languageDownloader_DownloadInitializing);

            m_languageDependency.Status = DependencyStatus.DownloadCompleted;
            m_languageDependency.PercentDowloaded = 100;
            m_languageDownloader = null;

            this.SetCommandStatus();

            DownloadLanguageCompleted(this, new EventArgs());
        }

        public event EventHandler DownloadLanguageCompleted;
        public event EventHandler DownloadLanguageStatus;


        //Load the downloaded XML configuration file
        public void LoadConfiguration()
        {
            ConfigurationLoader cl = new ConfigurationLoader();
            try
            {
                // Any exception from the loader becomes LoadConfigurationError. If Load throws,
                // the assignment never happens, so m_currentConfiguration keeps its previous
                // value.
                m_currentConfiguration = cl.Load();
                SetCommandStatus();

                LoadConfigurationCompleted(this, new EventArgs());
            }
            catch (Exception)
            {
                SetCommandStatus(ErrorCode.LoadConfigurationError);
                this.InstallationReport = new InstallationReport(InstallationReport.InstallationStep.Initialize, this);

                LoadConfigurationCompleted(this, new EventArgs());
            }
        }

        public event EventHandler LoadConfigurationCompleted;

        //Load the downloaded language
        public void LoadLanguage()
        {
            try
            {
                // The bare catch also takes non-CLR exceptions; all of them become
                // LoadLanguageError.
                Language.LoadLanguage();
                SetCommandStatus();
                LoadLanguageCompleted(this, new EventArgs());
            }
            catch
            {
                SetCommandStatus(ErrorCode.LoadLanguageError);
                this.InstallationReport = new InstallationReport(InstallationReport.InstallationStep.Initialize, this);
                LoadLanguageCompleted(this, new EventArgs());
            }

        }

        public event EventHandler LoadLanguageCompleted;


        //Check which dependencies are installed are not. Uses the XML downloaded configuration setting
        public void CheckDependencies()
        {
            CheckDependencies(false);
        }
        /// <summary>
        /// readyForInstall picks the status for dependencies missing from the device. True gives
        /// ReadyToInstall, the status InstallDependencies acts on; false gives ReadyForDownload.
        /// NothingToInstall is reported when every entry was found, including an empty list, where
        /// the loop never runs.
        /// </summary>
        public void CheckDependencies(bool readyForInstall)
        {
            bool allDependenciesInstalled = true;

            foreach (Dependency d in m_currentConfiguration.DependencyList)
            {
                //Update current Dependency
                m_currentDependency = d;



                //Check if this app is avaiable on the device
                d.Status = DependencyStatus.Checking;
                // Two Status events per dependency: one showing Checking, and one after the
                // result. Handlers read the dependency through CurrentDependency.
                CheckDependenciesStatus(this, new EventArgs());
                // Blocks the calling thread for one second per dependency before the check, so ten
                // dependencies take at least ten seconds.
                System.Threading.Thread.Sleep(1000);
                // Availability comes from the registry key, version and version DLL given in the
                // configuration. IsAvaiable set here is what the download loop later uses to skip
                // entries.
                if (SystemInformation.VarifyApplicationOnDevice(d.RegestryCheckKey, d.Version, d.VersionDll))
                {
                    d.IsAvaiable = true;
                    d.Status = DependencyStatus.AvaiableOnDevice;
                }
                else
                {
                    d.IsAvaiable = false;
                    if (readyForInstall)
                    {
                        d.Status = DependencyStatus.ReadyToInstall;
                    }
                    else
                    {
                        d.Status = DependencyStatus.ReadyForDownload;
                    }


                    allDependenciesInstalled = false;
                }

                CheckDependenciesStatus(this, new EventArgs());
            }

            if (allDependenciesInstalled)
            {
                SetCommandStatus(ErrorCode.NothingToInstall);
            }
            else
            {
                SetCommandStatus();
            }

            CheckDependenciesCompleted(this, new EventArgs());
        }

        public event EventHandler CheckDependenciesCompleted;
        public event EventHandler CheckDependenciesStatus;

        /// <summary>
        /// Index into DependencyList of the entry being downloaded. It is only advanced, never
        /// reset. After a failure it still points at the failed entry, so the next
        /// DownloadDependencies call resumes from there.
        /// </summary>
        private int m_activeDependency = 0;

        //Downloas the CAB files listed in the XML configuration that are not 
        //already installed on the device
        public void DownloadDependencies()
        {
            // Attached on every call, and detached only when the whole list finishes or a download
            // fails.
            m_dependencyDownloader.DownloadPercentageChanged += new FileDownloader.DownloadPercentageEventHandler(dependencyDownloader_DownloadPercentageChanged);
            m_dependencyDownloader.DownloadCompleted += new FileDownloader.DownloadCompletedEventHandler(dependencyDownloader_DownloadCompleted);
            m_dependencyDownloader.DownloadInitializing += new FileDownloader.DownloadInitializationEventHandler(dependencyDownloader_DownloadInitializing);

            // Skips entries already on the device. Example: with A available, B missing, C
            // available and D missing, the index stops at 1 (B). After B completes, the handler
            // moves past C to 3 (D). After D it reaches 4, the count, and the step finishes.
            while(m_activeDependency < m_currentConfiguration.DependencyList.Count && m_currentConfiguration.DependencyList[m_activeDependency].IsAvaiable)
            {
                m_activeDependency++;
            }

            StartDownloadDependencies();
        }
        /// <summary>
        /// Starts the download for the entry at m_activeDependency.
        /// dependencyDownloader_DownloadCompleted calls back here for the next entry, so the list
        /// is walked one file at a time.
        /// </summary>
        private void StartDownloadDependencies()
        {
            m_currentDependency = m_currentConfiguration.DependencyList[m_activeDependency];

            try
            {
                string dependencyPath = "";
                // Main memory saves beside the executable; a card saves to \CardPath\NameOnDisk.
                // InstallDependencies builds the same path to find the CAB again.
                if (m_currentInstallLocation.IsMainMemory)
                {
                    dependencyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + System.IO.Path.DirectorySeparatorChar + m_currentDependency.NameOnDisk;
                }
                else
                {
                    dependencyPath = "\\" + m_currentInstallLocation.CardPath + "\\" + m_currentDependency.NameOnDisk;
                }

                // Language-specific packages resolve their URL with the chosen language code, so
                // CurrentLanguageOption must be set for them. Both branches pass the
                // BytesDownloaded value saved from an earlier failed attempt.
                if (m_currentDependency.LanguageSpecific)
                {
                    m_dependencyDownloader.DownloadFile(SystemInformation.GetApplicationPath(m_currentLanguageOption.LanguageCode, m_currentDependency.Url),
                        dependencyPath, 100, m_currentDependency.BytesDownloaded);
                }
                else
                {
                    m_dependencyDownloader.DownloadFile(SystemInformation.GetApplicationPath(m_currentDependency.Url),
                        dependencyPath, 100, m_currentDependency.BytesDownloaded);
                }

            }

            catch (FileDownloader.DownloadException de)
            {
                m_dependencyDownloader.DownloadPercentageChanged -= new FileDownloader.DownloadPercentageEventHandler(dependencyDownloader_DownloadPercentageChanged);
                m_dependencyDownloader.DownloadCompleted -= new FileDownloader.DownloadCompletedEventHandler(dependencyDownloader_DownloadCompleted);
                m_dependencyDownloader.DownloadInitializing -= new FileDownloader.DownloadInitializationEventHandler(dependencyDownloader_DownloadInitializing);

                // Keeps the byte count from the exception so a retry passes it back to
                // DownloadFile. The entry returns to ReadyForDownload and m_activeDependency stays
                // on it.
                m_currentDependency.BytesDownloaded = de.BytesDownloaded;

                m_currentDependency.Status = DependencyStatus.ReadyForDownload;
                SetCommandStatus(ErrorCode.DownloadDependencyError);
                m_installationReport = new InstallationReport(InstallationReport.InstallationStep.DownloadDependencies, this);

                DownloadDependenciesCompleted(this, new EventArgs());
            }

        }

        void dependencyDownloader_DownloadInitializing(object sender, FileDownloader.DownloadInitializingArgs e)
        {
            // Unlike the other initializing handlers, Downloading is set only from Connecting. An
            // entry in any other status keeps it when InitializationBegun is false.
            if (e.InitializationBegun)
            {
                m_currentConfiguration.DependencyList[m_activeDependency].Status = DependencyStatus.Connecting;
            }
            else if (m_currentConfiguration.DependencyList[m_activeDependency].Status == DependencyStatus.Connecting)
            {
                m_currentConfiguration.DependencyList[m_activeDependency].Status = DependencyStatus.Downloading;
            }
            DownloadDependenciesStatus(this, new EventArgs());
        }

        void dependencyDownloader_DownloadPercentageChanged(object sender, FileDownloader.DownloadPercentageArgs e)
        {
            // Copies the downloader's percentage into the current dependency so the view can show
            // it.
            m_currentDependency.PercentDowloaded = e.PercentageCompleted;
            DownloadDependenciesStatus(this, new EventArgs());
        }

        void dependencyDownloader_DownloadCompleted(object sender, FileDownloader.DownloadCompletedArgs e)
        {
            // Marks the finished file ready to install. It then advances past available entries
            // and either starts the next download or detaches the handlers and reports success.
            m_currentDependency.Status = DependencyStatus.ReadyToInstall;
            DownloadDependenciesStatus(this, new EventArgs());
            m_activeDependency++;

            while (m_activeDependency < m_currentConfiguration.DependencyList.Count && m_currentConfiguration.DependencyList[m_activeDependency].IsAvaiable)
            {
                m_activeDependency++;
            }

            if (m_activeDependency < m_currentConfiguration.DependencyList.Count)
            {
                StartDownloadDependencies();
            }
            else
            {
                m_dependencyDownloader.DownloadPercentageChanged -= new FileDownloader.DownloadPercentageEventHandler(dependencyDownloader_DownloadPercentageChanged);
                m_dependencyDownloader.DownloadCompleted -= new FileDownloader.DownloadCompletedEventHandler(dependencyDownloader_DownloadCompleted);
                m_dependencyDownloader.DownloadInitializing -= new FileDownloader.DownloadInitializationEventHandler(dependencyDownloader_DownloadInitializing);


                this.SetCommandStatus();
                DownloadDependenciesCompleted(this, new EventArgs());
            }

        }

        public event EventHandler DownloadDependenciesCompleted;
        public event EventHandler DownloadDependenciesStatus;

        //Installs the previously downloaded CAB files on the device
        public void InstallDependencies()
        {
            try
            {
                // Each call walks the whole list from the start. Entries in any status other than
                // ReadyToInstall or SignalMustReboot are passed over.
                foreach (Dependency d in m_currentConfiguration.DependencyList)
                {
                    m_currentDependency = d;

                    if (d.Status == DependencyStatus.ReadyToInstall
                        || d.Status == DependencyStatus.SignalMustReboot)
                    {
                        // First visit to a reboot-requiring package. It saves the install location
                        // ("Device" for main memory, otherwise the card path), which
                        // ResumeInstallPresenter later reads back. It marks SignalMustReboot and
                        // returns after only a Status event, with no Completed event and no
                        // command status change.
                        if (d.RequiresReboot && d.Status == DependencyStatus.ReadyToInstall)
                        {
                            if (m_currentInstallLocation.IsMainMemory)
                            {
                                SystemInformation.CreateInstallOptionPresistensKey("Device");
                            }
                            else
                            {
                                SystemInformation.CreateInstallOptionPresistensKey(m_currentInstallLocation.CardPath);
                            }

                            d.Status = DependencyStatus.SignalMustReboot;
                            InstallDependenciesStatus(this, new EventArgs());

                            return;
                        }
                        d.Status = DependencyStatus.Installing;
                        InstallDependenciesStatus(this, new EventArgs());
                        string cabPath = "";
                        // Must produce the same path the download step wrote to, or InstallCAB
                        // will not find the file.
                        if (m_currentInstallLocation.IsMainMemory)
                        {
                            cabPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + System.IO.Path.DirectorySeparatorChar + m_currentDependency.NameOnDisk;
                        }
                        else
                        {
                            cabPath = "\\" + m_currentInstallLocation.CardPath + "\\" + m_currentDependency.NameOnDisk;
                        }

                        if (d.RequiresReboot)
                        {
                            // A package at SignalMustReboot is installed with false as the second
                            // argument and marked ReadyForReboot. The method then returns without
                            // a Completed event, so later entries wait for another call.
                            m_cabInstaller.InstallCAB(cabPath, false, !m_currentInstallLocation.IsMainMemory, "\\" + m_currentInstallLocation.CardPath + "\\" + d.Name, d.ShowCabInstallerUI);
                            d.Status = DependencyStatus.ReadyForReboot;
                            InstallDependenciesStatus(this, new EventArgs());

                            return;
                        }
                        else
                        {
                            // Other packages install with true and are then checked again against
                            // the registry. A failed check stops the loop with
                            // InstallDependencyError and raises Completed, leaving later entries
                            // untouched.
                            m_cabInstaller.InstallCAB(cabPath, true, !m_currentInstallLocation.IsMainMemory, "\\" + m_currentInstallLocation.CardPath + "\\" + d.Name, d.ShowCabInstallerUI);
                            d.Status = DependencyStatus.VarifyingInstall;
                            InstallDependenciesStatus(this, new EventArgs());
                            if (SystemInformation.VarifyApplicationOnDevice(d.RegestryCheckKey, d.Version, d.VersionDll))
                            {
                                d.Status = DependencyStatus.InstallationCompleted;
                                InstallDependenciesStatus(this, new EventArgs());
                            }
                            else
                            {
                                d.Status = DependencyStatus.InstallationFailed;
                                InstallDependenciesStatus(this, new EventArgs());
                                SetCommandStatus(ErrorCode.InstallDependencyError);
                                InstallDependenciesCompleted(this, new EventArgs());
                                return;
                            }
                        }
                    }


                }

                // Reached only when every acted-on entry installed and passed verification; the
                // report records the Completed step.
                SetCommandStatus();

                this.InstallationReport = new InstallationReport(InstallationReport.InstallationStep.Completed, this);


                InstallDependenciesCompleted(this, new EventArgs());
            }
            catch (Exception)
            {
                // Any exception from the installer or the location lookup ends the step with
                // InstallDependencyError and a report at the InstallDependencies step. The entry
                // being installed keeps the last status it was given.
                SetCommandStatus(ErrorCode.InstallDependencyError);

                m_installationReport = new InstallationReport(InstallationReport.InstallationStep.InstallDependencies, this);


                InstallDependenciesCompleted(this, new EventArgs());
            }




        }

        public event EventHandler InstallDependenciesCompleted;
        public event EventHandler InstallDependenciesStatus;

        /// <summary>
        /// Opens HKLM\SOFTWARE\APPS\ plus ApplicationRegistryKey and launches only when its instl
        /// value is 1; a missing value reads as 0. The launch path is InstlDir, a backslash, then
        /// ApplicationLaunchPath. Any error is swallowed, the key is closed if it was opened, and
        /// LaunchApplicationCompleted is always raised, with a fresh object as sender.
        /// </summary>
        public void LaunchApplication()
        {
            try
            {
                //We should launch the programm here
                RegistryKey rk = null;
                try
                {
                    rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\APPS\\" + m_currentConfiguration.ApplicationRegistryKey);
                    int instl = (int)rk.GetValue("instl", 0);
                    if (instl == 1)
                    {
                        string launchLocation = rk.GetValue("InstlDir") + "\\" + m_currentConfiguration.ApplicationLaunchPath;
                        ApplicationLauncher.LaunchApplication(launchLocation);
                    }
                }
                catch
                {
                }
                finally
                {
                    if (rk != null)
                    {
                        rk.Close();
                    }
                }
            }
            finally
            {
                LaunchApplicationCompleted(new object(), new EventArgs());
            }
        }

        public event EventHandler LaunchApplicationCompleted;


        /// <summary>
        /// Sends one tab-separated line: device id, email, the contact flag as True or False, the
        /// report's step and its message. Any failure in the call is ignored, and the Completed
        /// event is raised only when something is subscribed.
        /// </summary>
        public void UploadInstallationReport(string email, bool userAcceptsContact)
        { 
        
            try
            {
                try
                {
                    Installer.InstallationReportService.Service webService = new Installer.InstallationReportService.Service();
                    webService.Url = GlobalSettings.InstallationReportWebserviceUrl;
                    webService.Log(SystemInformation.GetDeviceID() + "\t" + email + "\t" + userAcceptsContact.ToString() + "\t" + m_installationReport.ActiveInstallationStep + "\t" + m_installationReport.Message);
                }
                catch
                { 
                
                }
            }
            finally
            {
                if (UploadInstallationReportCompleted != null)
                {
                    UploadInstallationReportCompleted(this, new EventArgs());
                }
            }

        }

        public event EventHandler UploadInstallationReportCompleted;
        public event EventHandler UploadInstallationReportStatus;


        #region Private methods

        //Sets the status so that the controller knows if a command was successfull or not
        private void SetCommandStatus()
        {
            m_commandStatus = true;
            m_commandErrorCode = ErrorCode.None;
        }

        //Sets the status so that the controller knows if a command was successfull or not
        private void SetCommandStatus(ErrorCode errorCode)
        {
            m_commandStatus = false;
            m_commandErrorCode = errorCode;
        }
        #endregion
    }
}
