/*
 * Controller contract: the main form, calls named for each completed installer stage and report
 * step, and two shutdown paths.
 */
using System.Windows.Forms;

namespace Installer
{
	internal interface IController
	{
        Form MainDisplay();
        void ResumeInstallCompleted();
        void InitializeCompleted();
        void CheckDependenciesCompleted();
        void DownloadDependenciesCompleted();
        void ShutdownForSpecialInstall();
        void Shutdown();

        void DisplayInstallationReport();
        void InstallationReportCompleted();
	}
}
