/*
 * Runs the installer's first step as a chain of model calls, each started by the completed handler
 * of the one before: download the configuration, load it, download the language, load it. Two
 * rows, one for the configuration and one for the language, show progress. Any failure shows the
 * error with Retry and Close Application, and Retry restarts from the configuration download.
 * After the language loads, the language options and EULA appear. Continue, enabled only while the
 * EULA is accepted, stores the chosen option and hands on to the controller.
 */
using System;

namespace Installer
{
    internal class IntializePresenter : IPresenter
    {
        IMainView m_view;
        IModel m_model;
        IController m_controller;

        public IntializePresenter(IMainView view, IModel model, IController controller)
        {
            m_view = view;
            m_model = model;
            m_controller = controller;

            WireEvents();
            // Wired before Initialize so that events of the first DownloadConfiguration call reach
            // this presenter.
            Initialize();
        }

        private void WireEvents()
        {
            m_view.Retry += new EventHandler(view_Retry);
            m_view.CloseApplication += new EventHandler(view_CloseApplication);
            m_view.Continue += new EventHandler(view_Continue);

            m_model.DownloadConfigurationStatus += new EventHandler(model_DownloadConfigurationStatus);
            m_model.DownloadConfigurationCompleted += new EventHandler(model_DownloadConfigurationCompleted);
            m_model.LoadConfigurationCompleted += new EventHandler(model_LoadConfigurationCompleted);
            m_model.DownloadLanguageStatus += new EventHandler(model_DownloadLanguageStatus);
            m_model.DownloadLanguageCompleted += new EventHandler(model_DownloadLanguageCompleted);
            m_model.LoadLanguageCompleted += new EventHandler(model_LoadLanguageCompleted);
        }

        private void Initialize()
        {
            m_view.StatusText = Language.TextInitializing;
            m_view.ClearList();
            m_view.AddItem(m_model.ConfigurationDependency.DependencyId, m_model.ConfigurationDependency.Name);
            m_view.AddItem(m_model.LanguageDependency.DependencyId, m_model.LanguageDependency.Name);

            m_model.DownloadConfiguration();
        }

        /// <summary>
        /// Updates both the status text and the percentage of one row; the status and
        /// download-completed handlers pass the dependency their event refers to.
        /// </summary>
        private void UpdateItem(Dependency dependency)
        {
            m_view.UpdateItemStatus(dependency.DependencyId, StatusMapper.Translate(dependency.Status));
            m_view.UpdateItem(dependency.DependencyId, dependency.PercentDowloaded);
        }

        private void ShowError()
        {
            // Shared by all four completed handlers on failure; it enables Retry and Close
            // Application.
            m_view.StatusText = ErrorMapper.Translate(m_model.CommandErrorCode);
            m_view.RetryText = Language.ButtonRetry;
            m_view.CloseApplicationText = Language.ButtonCloseApplication;
            m_view.EnableRetry();
            m_view.EnableCloseApplication();
        }

        private void model_DownloadConfigurationStatus(object sender, EventArgs e)
        {
            UpdateItem(m_model.ConfigurationDependency);
        }

        private void model_DownloadConfigurationCompleted(object sender, EventArgs e)
        {
            // The row is refreshed before the result is checked, so it shows the final state on
            // success and failure alike.
            UpdateItem(m_model.ConfigurationDependency);
            if (m_model.CommandSuccess)
            {
                m_model.LoadConfiguration();
            }
            else
            {
                ShowError();
            }
        }

        private void model_LoadConfigurationCompleted(object sender, EventArgs e)
        {
            if (m_model.CommandSuccess)
            {
                m_model.DownloadLanguage();
            }
            else
            {
                ShowError();
            }
        }

        private void model_DownloadLanguageStatus(object sender, EventArgs e)
        {
            UpdateItem(m_model.LanguageDependency);
        }

        private void model_DownloadLanguageCompleted(object sender, EventArgs e)
        {
            UpdateItem(m_model.LanguageDependency);
            if (m_model.CommandSuccess)
            {
                m_model.LoadLanguage();
            }
            else
            {
                ShowError();
            }
        }

        private void model_LoadLanguageCompleted(object sender, EventArgs e)
        {
            if (m_model.CommandSuccess)
            {
                ShowLanguageOptions();
            }
            else
            {
                ShowError();
            }
        }

        private void ShowLanguageOptions()
        {
            m_view.ClearLanguageOptionList();
            foreach (LanguageOption option in m_model.CurrentConfiguration.LanguageOptionList)
            {
                m_view.AddLanguageOption(option.Id, option.DisplayName);
            }
            // A second pass preselects the option whose LanguageCode matches the system language,
            // ignoring case. If several match, the last one stays selected; with none,
            // SelectedLanguageOptionId is not set here.
            foreach (LanguageOption option in m_model.CurrentConfiguration.LanguageOptionList)
            {
                if (option.LanguageCode.ToLower() == SystemInformation.Language.ToLower())
                {
                    m_view.SelectedLanguageOptionId = option.Id;
                }
            }

            m_view.SelectLanguageText = Language.SnippetSelectLanguage;
            m_view.EULAText = Language.TextEULA;
            m_view.EULAAcceptedText = Language.SnippetAcceptEULA;
            m_view.EnableSelectLanguageOption();

            m_view.CloseApplicationText = Language.ButtonCloseApplication;
            m_view.ContinueText = Language.ButtonContinue;
            // Continue gets its text but is not enabled here; only the EULA handler enables it.
            m_view.EnableCloseApplication();
            // Attached only once the options are shown, not in WireEvents, so EULA changes before
            // this point are not handled; UnWireEvents removes it with the rest.
            m_view.EULAAcceptedStateChanged += new EventHandler(view_EULAAcceptedStateChanged);
        }

        private void view_EULAAcceptedStateChanged(object sender, EventArgs e)
        {
            if (m_view.EULAAccepted)
            {
                m_view.EnableContinue();
            }
            else
            {
                m_view.DisableContinue();
            }
        }

        private void view_Retry(object sender, EventArgs e)
        {
            m_view.DisableRetry();
            m_view.DisableCloseApplication();
            m_view.StatusText = Language.TextInitializing;

            // Retry always restarts from the configuration download, whichever step failed.
            m_model.DownloadConfiguration();
        }

        private void view_Continue(object sender, EventArgs e)
        {
            // The option whose Id matches the view's selection becomes CurrentLanguageOption; if
            // none matches, the model keeps what it held.
            foreach (LanguageOption option in m_model.CurrentConfiguration.LanguageOptionList)
            {
                if (option.Id == m_view.SelectedLanguageOptionId)
                {
                    m_model.CurrentLanguageOption = option;
                }
            }
            m_view.DisableSelectLanguageOption();
            m_view.DisableContinue();
            m_view.DisableCloseApplication();

            m_controller.InitializeCompleted();
        }

        private void view_CloseApplication(object sender, EventArgs e)
        {
            // Close Application is enabled after a failed step, when CommandSuccess is false, and
            // at the language and EULA screen after the language loaded, when it is true; only the
            // second records a report.
            if (m_model.CommandSuccess)
            {
                // Closed at the EULA
                m_model.InstallationReport = new InstallationReport(InstallationReport.InstallationStep.EULA, m_model);
            }
            m_controller.Shutdown();
        }

        public void UnWireEvents()
        {
            m_view.Retry -= new EventHandler(view_Retry);
            m_view.CloseApplication -= new EventHandler(view_CloseApplication);
            m_view.Continue -= new EventHandler(view_Continue);
            m_view.EULAAcceptedStateChanged -= new EventHandler(view_EULAAcceptedStateChanged);

            m_model.DownloadConfigurationStatus -= new EventHandler(model_DownloadConfigurationStatus);
            m_model.DownloadConfigurationCompleted -= new EventHandler(model_DownloadConfigurationCompleted);
            m_model.LoadConfigurationCompleted -= new EventHandler(model_LoadConfigurationCompleted);
            m_model.DownloadLanguageStatus -= new EventHandler(model_DownloadLanguageStatus);
            m_model.DownloadLanguageCompleted -= new EventHandler(model_DownloadLanguageCompleted);
            m_model.LoadLanguageCompleted -= new EventHandler(model_LoadLanguageCompleted);
        }
    }
}
