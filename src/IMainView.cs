/*
 * Contract for the main installer screen. Callers fill lists with Clear and Add calls, set
 * captions through write-only text properties, switch each command on or off with an Enable and
 * Disable pair, and learn of user actions through events. The view reports state back only through
 * SelectedInstallLocationId, SelectedLanguageOptionId and EULAAccepted.
 */
using System;

namespace Installer
{
    internal interface IMainView
    {
        #region Methods
        void ClearList();
        /// <summary>
        /// The id given here is the key later passed to UpdateItem and UpdateItemStatus for the
        /// same row.
        /// </summary>
        void AddItem(int id, string name);
        void UpdateItem(int id, int percentCompleted);
        void UpdateItemStatus(int id, string status);
        
        void ClearInstallLocationList();
        void AddInstallLocation(int id, string name, int freeSpace);

        void ShowShutdownWarning();

        void ClearLanguageOptionList();
        void AddLanguageOption(int id, string name);
        
        void EnableDownloadAndInstall();
        void DisableDownloadAndInstall();
        void EnableSelectInstallLocation();
        void DisableSelectInstallLocation();
        void EnableCloseApplication();
        void DisableCloseApplication();
        void EnableRetry();
        void DisableRetry();
        void EnableCancel();
        void DisableCancel();
        void EnableContinue();
        void DisableContinue();
        void EnableSelectLanguageOption();
        void DisableSelectLanguageOption();
        void EnableLaunch();
        void DisableLaunch();

        void EnableWaitCursor();
        void DisableWaitCursor();

        /// <summary>
        /// Events carry plain EventArgs, so a handler reads any choice through the get properties
        /// below, e.g. SelectedInstallLocationId after SelectedInstallLocationChanged.
        /// </summary>
        event EventHandler DownloadAndInstall;
        event EventHandler SelectedInstallLocationChanged;
        event EventHandler CloseApplication;

        event EventHandler Retry;
        event EventHandler Cancel;
        event EventHandler ShutdownAccepted;
        event EventHandler Continue;

        event EventHandler EULAAcceptedStateChanged;

        event EventHandler Launch;
        #endregion
        
        #region Properties
        string DownloadAndInstallText
        { set; }
        
        string StatusText
        { set; }

        int SelectedInstallLocationId
        { get; }

        int TotalSpaceNeeded
        { set; }

        string CloseApplicationText
        { set; }

        string RetryText
        { set; }
        
        string CancelText
        { set; }

        string ShutdownWarningText
        { set; }

        string ShutdownWarningHeaderText
        { set; }

        string SnippetFree
        { set; }

        string SnippetInstallOn
        { set; }

        string SnippetTotalSpaceNeeded
        { set; }

        /// <summary>
        /// Unlike the location id this one can also be set, so the caller can preselect a language.
        /// </summary>
        int SelectedLanguageOptionId
        { get; set; }
        string SelectLanguageText
        { set; }

        string ContinueText
        { set; }

        /// <summary>
        /// Read-only; EULAAcceptedStateChanged signals when its value may have changed.
        /// </summary>
        bool EULAAccepted
        { get; }
                
        string EULAAcceptedText
        { set; }
        
        string EULAText
        { set; }

        string LaunchText
        { set; }
        #endregion
    }
}
