/*
 * Failure codes read through IModel.CommandErrorCode, one per installer stage in steps of 100;
 * None means no failure.
 */
namespace Installer
{
	public enum ErrorCode
	{
		None=0,
		DownloadConfigurationError = 100,
        LoadConfigurationError = 200,
        DownloadLanguageError = 300,
        LoadLanguageError = 400,
        NothingToInstall = 500,
		DownloadDependencyError = 600,
		InstallDependencyError = 700
	}
}
