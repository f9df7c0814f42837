/*
 * Turns a DependencyStatus value into the display text Language currently holds, so the result
 * follows whichever language file was last loaded.
 */
namespace Installer
{
	public class StatusMapper
	{		
		/// <summary>
		/// None gives an empty string, and any value without a case, such as an integer cast to the
		/// enum, gives the literal Unknown. The other results can be null when neither a built-in
		/// default nor the language file has set that status.
		/// </summary>
		public static string Translate(DependencyStatus status)
		{
			switch (status)
			{
				case DependencyStatus.None:
					return "";
				case DependencyStatus.Checking:
					return Language.StatusChecking;
				case DependencyStatus.AvaiableOnDevice:
					return Language.StatusAvaiableOnDevice;
				case DependencyStatus.ReadyForDownload:
					return Language.StatusReadyForDownload;
				case DependencyStatus.Connecting:
					return Language.StatusConnecting;
				case DependencyStatus.Downloading:
					return Language.StatusDownloading;
				case DependencyStatus.DownloadCompleted:
					return Language.StatusDownloadCompleted;
				case DependencyStatus.DownloadFailed:
					return Language.StatusDownloadFailed;
				case DependencyStatus.ReadyToInstall:
					return Language.StatusReadyToInstall;
				case DependencyStatus.Installing:
					return Language.StatusInstalling;
				case DependencyStatus.VarifyingInstall:
					return Language.StatusVarifyingInstall;
				case DependencyStatus.InstallationCompleted:
					return Language.StatusInstallationCompleted;
				case DependencyStatus.InstallationFailed:
					return Language.StatusInstallationFailed;
				case DependencyStatus.ReadyForReboot:
					return Language.StatusReadyForReboot;
				case DependencyStatus.SignalMustReboot:
					return Language.StatusSignalMustReboot;
				default:
					return "Unknown";
			}
		}
	}
}
