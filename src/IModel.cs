/*
 * Contract for the installer model. Each step is a method paired with a Completed event, and most
 * also with a Status event. Because every event carries plain EventArgs, results are exposed only
 * through properties such as CommandSuccess, CommandErrorCode and the Current ones.
 * DependencyStatus lists the states a dependency moves through.
 */
using System;
using FileDownloader;

namespace Installer
{
	public interface IModel
    {
        #region Properties
        string UserEmail { get; set;}
        bool UserAcceptsContact { get; set; }

        bool CommandSuccess{get;}     
        ErrorCode CommandErrorCode{get;}
        
        Configuration CurrentConfiguration {get;}
        Dependency CurrentDependency {get;}
        
        Dependency ConfigurationDependency {get;}
        Dependency LanguageDependency {get;}
        
        StorageCardList CurrentStorageCardList { get; }
        
        LanguageOption CurrentLanguageOption { get; set; }
        StorageCard CurrentInstallLocation { get; set; }

        InstallationReport InstallationReport { get; set; }
        
        bool LaunchBeforeShutdown {get; set;}
        #endregion

        #region Methods
        
        void DownloadConfiguration();
        event EventHandler DownloadConfigurationCompleted;
        event System.EventHandler DownloadConfigurationStatus;
        
        void DownloadLanguage();
        event EventHandler DownloadLanguageCompleted;
        event System.EventHandler DownloadLanguageStatus;
        
        void LoadConfiguration();
        event EventHandler LoadConfigurationCompleted;
        
        void LoadLanguage();
        event EventHandler LoadLanguageCompleted;

        void CheckDependencies();
        void CheckDependencies(bool readyForInstall);
        event EventHandler CheckDependenciesCompleted;
        event System.EventHandler CheckDependenciesStatus;

        void DownloadDependencies();
        event EventHandler DownloadDependenciesCompleted;
        event System.EventHandler DownloadDependenciesStatus;

        void InstallDependencies();
        event EventHandler InstallDependenciesCompleted;
        event System.EventHandler InstallDependenciesStatus;

        void LaunchApplication();
        event EventHandler LaunchApplicationCompleted;

        /// <summary>
        /// Progress and the end of the upload are signalled by the two events below.
        /// </summary>
        void UploadInstallationReport(string email, bool userAcceptsContact);
        event EventHandler UploadInstallationReportCompleted;
        event EventHandler UploadInstallationReportStatus;
        #endregion
	}
    
    /// <summary>
    /// Values rise in steps of 100 along check, download, install and reboot; the failure states
    /// sit halfway between stages, DownloadFailed 650 after DownloadCompleted 600 and
    /// InstallationFailed 1050 after InstallationCompleted 1000.
    /// </summary>
    public enum DependencyStatus
    {
        None=0,
        Checking=100,
        AvaiableOnDevice=200,
        ReadyForDownload=300,
        Connecting = 400,
        Downloading = 500,
        DownloadCompleted = 600,
        DownloadFailed = 650,
        ReadyToInstall = 700,
        Installing = 800,
        VarifyingInstall = 900,
        InstallationCompleted = 1000,
        InstallationFailed = 1050,
        ReadyForReboot = 1100,
        SignalMustReboot =1200
    }
}
