/*
 * Turns an ErrorCode into the matching message from Language for display; any code not listed gets
 * the fixed English text Unknown error.
 */
namespace Installer
{
	/// <summary>
	/// Summary description for ErrorMapper.
	/// </summary>
	public class ErrorMapper
	{
		public static string Translate(ErrorCode error)
		{
			switch(error)
			{
				case ErrorCode.DownloadConfigurationError:
					return Language.ErrorDownloadConfiguration;
				case ErrorCode.LoadConfigurationError:
					return Language.ErrorLoadConfiguration;
				case ErrorCode.DownloadLanguageError:
					return Language.ErrorDownloadLanguage;
				case ErrorCode.LoadLanguageError:
					return Language.ErrorLoadLanguage;
				case ErrorCode.NothingToInstall:
					return Language.ErrorNothingToInstall;
				case ErrorCode.DownloadDependencyError:
					return Language.ErrorDownloadDependency;
				case ErrorCode.InstallDependencyError:
					return Language.ErrorInstallDependency;
				// Codes without a message of their own end up here instead of throwing.
				default :
					return "Unknown error";
			}
		}
	}
}
