/*
 * Drives the installer as a chain of presenters that share one main view and one model. Each
 * ...Completed method unwires the current presenter's events and creates the next, in the order
 * initialize, installation report form, dependency check, download and install. MainDisplay must
 * run first because it creates the view and picks the starting presenter. When a resume record and
 * the configuration files exist, it picks a resume presenter that leads straight to installing.
 * Shutdown removes files and records, uploads a report and exits once the model signals
 * completion.
 */
using System;
using System.Windows.Forms;

namespace Installer
{
	/// <summary>
	/// Summary description for Controller.
	/// </summary>
	internal class Controller : IController
	{
		private IMainView m_mainView;
		private IPresenter m_mainPresenter;

		private IInstallationReportView m_installationReportView;
		private IPresenter m_installationPresenter;
		
		
		private IModel m_model;

		public Controller()
		{
			GlobalSettings.LoadGlobalSettings();
			m_model = new ModelThreaded();
		}

		private bool ShouldResume()
		{
			// The startup record is checked first; if it exists but the configuration files are
			// gone, the start menu record is never examined. The record is removed on resume so
			// the next launch does not resume again.
			if(SystemInformation.CheckStartupRecord())
			{
                if(SystemInformation.CheckConfigurationFiles())
				{
                    m_mainPresenter = new ResumeInstallPresenter(m_mainView, m_model, this);
                    SystemInformation.RemoveStartupRecord();
                    return true;
				}
			}
			else if(SystemInformation.CheckStartMenuRecord())
			{
                if(SystemInformation.CheckConfigurationFiles())
				{
                    m_mainPresenter = new ResumeInstallPresenter(m_mainView, m_model, this);
                    SystemInformation.RemoveStartMenuRecord();
                    return true;
				}
			}
            return false;
		}

		public Form MainDisplay()
		{
			m_mainView = new MainForm();
			if(!ShouldResume())
			{
				m_mainPresenter = new IntializePresenter(m_mainView, m_model, this);
			}
			return (Form)m_mainView;
		}

		public void ResumeInstallCompleted()
		{
			m_mainPresenter.UnWireEvents();

			m_mainPresenter = new InstallDependenciesPresenter(m_mainView, m_model, this);
		}

		public void InitializeCompleted()
		{
			m_mainPresenter.UnWireEvents();
			DisplayInstallationReport();
		}

		public void CheckDependenciesCompleted()
		{
			m_mainPresenter.UnWireEvents();

			m_mainPresenter = new DownloadDependenciesPresenter(m_mainView, m_model, this);
		}

		public void DownloadDependenciesCompleted()
		{
			m_mainPresenter.UnWireEvents();

            m_mainPresenter = new InstallDependenciesPresenter(m_mainView, m_model, this);
		}

		// Shuts down application to install dependencies requiring reboot
		public void ShutdownForSpecialInstall()
		{
			// WM5 gets a startup record and other systems a start menu record; ShouldResume looks
			// for either one on the next launch.
			if(SystemInformation.OperatingSystem == SystemProperties.OperatingSystemType.WM5)
			{
				SystemInformation.AddStartupRecord();
			}
			else
			{
				SystemInformation.AddStartMenuRecord();
			}

			Application.Exit();
		}
		
		// Shuts down the application
		public void Shutdown()
		{
			// ***** Cleanup *****
			ConfigurationLoader.DeleteConfigurationFile();
			Language.DeleteLanguageFile();

			if(SystemInformation.CheckStartupRecord())
			{
				SystemInformation.RemoveStartupRecord();
			}

			if(SystemInformation.CheckStartMenuRecord())
			{
				SystemInformation.RemoveStartMenuRecord();
			}

			// ***** Send installation report *****
			SendInstallationReport();

			// cleaning up
			m_mainPresenter.UnWireEvents();
		}

		public void DisplayInstallationReport()
		{
			m_installationReportView = new InstallationReportForm();
			m_installationPresenter = new InstallationReportPresenter(m_installationReportView, m_model, this);
			m_installationReportView.Show();
		}

		public void InstallationReportCompleted()
		{
			m_installationReportView.Close();
			// The main view moves on to the dependency check only after the report form is closed.
			m_mainPresenter = new CheckDependenciesPresenter(m_mainView, m_model, this);
		}

		private void SendInstallationReport()
		{
            // The cursor stays busy until one of the completion handlers below turns it off just
            // before exiting.
            m_mainView.EnableWaitCursor();

			m_model.UploadInstallationReportCompleted += new EventHandler(m_model_UploadInstallationReportCompleted);
			m_model.UploadInstallationReport(m_model.UserEmail, m_model.UserAcceptsContact);

		}

		private void m_model_UploadInstallationReportCompleted(object sender, EventArgs e)
		{
			// When the model asks for a launch before shutdown, exit waits until LaunchApplication
			// reports completion.
			if(m_model.LaunchBeforeShutdown)
			{
				m_model.LaunchApplicationCompleted += new EventHandler(m_model_LaunchApplicationCompleted);
				m_model.LaunchApplication();
			}
			else
			{
                m_mainView.DisableWaitCursor();
				Application.Exit();
			}
		}

		private void m_model_LaunchApplicationCompleted(object sender, EventArgs e)
		{
			m_mainView.DisableWaitCursor();
			Application.Exit();
		}

	}
}
