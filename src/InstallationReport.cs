/*
 * Builds a plain-English summary of where the installation stopped. The text depends on the step
 * passed in and, for some steps, on the model's CommandErrorCode, current dependency or dependency
 * list. The parameterless constructor leaves the step at Initialize and the message null.
 */
namespace Installer
{
	/// <summary>
	/// Summary description for InstallationReport.
	/// </summary>
	public class InstallationReport
	{
		private string m_message;
		
		public string Message
		{
			get {return m_message;}
			set {m_message = value;}
		}

		public enum InstallationStep
		{
			Initialize,
			EULA,
			CheckDependencies,
			DownloadDependencies,
			InstallDependencies,
			ResumeInstallation,
			Completed
		}

		private InstallationStep m_installationStep;

		/// <summary>
		/// Gives the enum member's name, such as DownloadDependencies.
		/// </summary>
		public string ActiveInstallationStep
		{
			get {return m_installationStep.ToString();}
		}

		private string m_userComment;

		public string UserComment
		{
			get {return m_userComment;}
			set {m_userComment = value;}
		}
		
		private int m_percentUploaded = 0;

		public int PercentUploaded
		{
			get {return m_percentUploaded;}
			set {m_percentUploaded = value;}
		}


		public InstallationReport()
		{}

		public InstallationReport(InstallationStep installationStep, IModel model)
		{
			m_installationStep = installationStep;
			GenerateReport(model);
		}

		private void GenerateReport(IModel model)
		{
			switch(m_installationStep)
			{
				case InstallationStep.Initialize:
					 m_message = "Initialization failed. ";
					// These are separate checks, but one code matches at most one of them; any
					// other code leaves only the prefix Initialization failed.
					if(model.CommandErrorCode == ErrorCode.DownloadConfigurationError)
					{
						m_message += "Could not download configuration";
					}

					if(model.CommandErrorCode == ErrorCode.DownloadLanguageError)
					{
						m_message += "Could not download language file";
					}

					if(model.CommandErrorCode == ErrorCode.LoadConfigurationError)
					{
						m_message += "Could not load configuration";
					}

					if(model.CommandErrorCode == ErrorCode.LoadLanguageError)
					{
						m_message += "Could not load language";
					}
					break;
				case InstallationStep.EULA:
					m_message = "User did not accept the EULA";
					break;
				case InstallationStep.CheckDependencies:
					if(model.CommandErrorCode == ErrorCode.NothingToInstall)
					{
						m_message = "Dependency check - Everything allready installed.";
					}
					else
					{
						m_message = "Dependency check failed / user canceled after dependency check.";
					}
					break;
				case InstallationStep.DownloadDependencies:
					// Requires model.CurrentDependency to be set, as does the install step below.
					m_message = "Download of dependency failed: " + model.CurrentDependency.Name;
					break;
				case InstallationStep.InstallDependencies:
					m_message = "Install failed. Dependency: " + model.CurrentDependency.Name;
					break;
				case InstallationStep.Completed:
					m_message = "Installation completed succesfully! The following dependencies were installed: ";
					// Each dependency adds Name: Status - , so the message ends with a trailing
					// dash; an empty list leaves only the opening sentence.
					foreach(Dependency dependency in model.CurrentConfiguration.DependencyList)
					{
						m_message += dependency.Name + ": " + dependency.Status.ToString() + " - ";
					}
					break;
				case InstallationStep.ResumeInstallation:
					// No message is set for this step, so Message stays null.
					break;
			}
		}
	}


}
