using System;
using System.Windows.Forms;

namespace Installer
{
    /// <summary>
    /// View asking whether to send an installation report. Accept and Decline carry the user's
    /// answer.
    /// </summary>
    public interface IInstallationReportView
    {
        #region Methods
        event EventHandler Accept;
        event EventHandler Decline;
        /// <summary>
        /// Raised on each edit of Email so a listener can enable or disable Accept.
        /// </summary>
        event EventHandler EmailTextChanged;
        /// <summary>
        /// Enables Accept button
        /// </summary>
        void EnableAccept();
        /// <summary>
        /// Disables Accept button
        /// </summary>
        void DisableAccept();
        /// <summary>
        /// Shows the InstallationReportView form
        /// </summary>
        void Show();
        /// <summary>
        /// Closes the InstallationReportView form
        /// </summary>
        void Close();
        /// <summary>
        /// Shows an upload status bar
        /// </summary>
        void ShowUploadStatus();
        /// <summary>
        /// Hides the upload status bar
        /// </summary>
        void HideUploadStatus();
        /// <summary>
        /// percentCompleted is a percentage that drives the bar shown by ShowUploadStatus.
        /// </summary>
        void UpdateUploadStatus(int percentCompleted);
        void EnableSip();
        void DisableSip();
        #endregion

        #region Properties
        string Header
        { 
            set; 
        }
        /// <summary>
        /// Implementers must use this exact spelling.
        /// </summary>
        string DecriptionText
        { 
            set; 
        }
        string AcceptText
        { 
            set; 
        }
        string DeclineText
        { 
            set; 
        }
        string Email
        { 
            get; set; 
        }
        #endregion
    }
}
