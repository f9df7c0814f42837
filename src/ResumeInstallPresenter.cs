/*
 * Resumes an install using work already on the device: it loads the configuration, then the
 * language, lists the dependencies in the view and checks them again with CheckDependencies(true).
 * It then restores the install location that Model.InstallDependencies saved and hands control to
 * the controller. Each model step is started from the previous step's Completed handler, and each
 * handler unsubscribes itself first. A failure at either load shows the translated error and
 * leaves only the close button.
 */
using System;

namespace Installer
{
    internal class ResumeInstallPresenter : IPresenter
    {
        IMainView m_view;
        IModel m_model;
        IController m_controller;

        /// <summary>
        /// Work starts during construction: the close button is wired and LoadConfiguration runs
        /// before the constructor returns.
        /// </summary>
        public ResumeInstallPresenter(IMainView view, IModel model, IController controller)
        {
            m_view = view;
            m_model = model;
            m_controller = controller;

            WireEvents();
            Initialize();
        }



        private void WireEvents()
        {
            m_view.CloseApplication += new EventHandler(view_CloseApplication);
            m_view.CloseApplicationText = Language.ButtonCloseApplication;
        }

        private void Initialize()
        {
            // Subscribes before calling because LoadConfiguration raises its Completed event
            // before it returns.
            m_model.LoadConfigurationCompleted += new EventHandler(model_LoadConfigurationCompleted);
            m_model.LoadConfiguration();
        }

        private void view_CloseApplication(object sender, EventArgs e)
        {
            m_controller.Shutdown();
        }

        private void model_LoadConfigurationCompleted(object sender, EventArgs e)
        {
            // Unsubscribes first so a later run of the same model step does not call back into
            // this presenter.
            m_model.LoadConfigurationCompleted -= new EventHandler(model_LoadConfigurationCompleted);

            if (m_model.CommandSuccess)
            {
                m_model.LoadLanguageCompleted += new EventHandler(model_LoadLanguageCompleted);
                m_model.LoadLanguage();
            }
            else
            {
                // On failure the chain stops here, and the user can only close the application.
                m_view.StatusText = ErrorMapper.Translate(m_model.CommandErrorCode);
                m_view.EnableCloseApplication();
            }
        }

        private void model_LoadLanguageCompleted(object sender, EventArgs e)
        {
            m_model.LoadLanguageCompleted -= new EventHandler(model_LoadLanguageCompleted);
            if (m_model.CommandSuccess)
            {
                m_view.ClearList();
                foreach (Dependency d in m_model.CurrentConfiguration.DependencyList)
                {
                    // Rows are keyed by DependencyId so that model_CheckDependenciesStatus can
                    // update the right one.
                    m_view.AddItem(d.DependencyId, d.Name);
                }

                m_model.CheckDependenciesStatus += new EventHandler(model_CheckDependenciesStatus);
                m_model.CheckDependenciesCompleted += new EventHandler(model_CheckDependenciesCompleted);
                // True sends dependencies missing from the device straight to ReadyToInstall,
                // skipping the download state; that is the status Model.InstallDependencies acts
                // on.
                m_model.CheckDependencies(true);
            }
            else
            {
                m_view.StatusText = ErrorMapper.Translate(m_model.CommandErrorCode);
                m_view.EnableCloseApplication();
            }
        }

        private void model_CheckDependenciesStatus(object sender, EventArgs e)
        {
            m_view.UpdateItemStatus(m_model.CurrentDependency.DependencyId, StatusMapper.Translate(m_model.CurrentDependency.Status));
        }

        private void model_CheckDependenciesCompleted(object sender, EventArgs e)
        {
            m_model.CheckDependenciesStatus -= new EventHandler(model_CheckDependenciesStatus);
            m_model.CheckDependenciesCompleted -= new EventHandler(model_CheckDependenciesCompleted);

            Installer.SystemInformation.RemoveStartMenuRecord();


            //Find out where we are installing the CAB files
            string installOption = Installer.SystemInformation.GetInstallOptionPresistensKey();
            Installer.SystemInformation.RemoveInstallOptionPresistensKey();
            if (installOption == "Device")
            {
                m_model.CurrentInstallLocation = new StorageCard(installOption, "Device");
                // IsMainMemory must be set so the model builds CAB paths in the application folder
                // instead of on a card.
                m_model.CurrentInstallLocation.IsMainMemory = true;
            }
            else
            {

                string isAdvanced = "";
                // On WM5 the label gets " (Advanced) " appended. For example, a stored "Storage
                // Card" gives "Storage Card (Advanced) " as the first argument, while the second
                // argument stays "Storage Card".
                if (Installer.SystemInformation.OperatingSystem == SystemProperties.OperatingSystemType.WM5)
                {
                    isAdvanced = " (Advanced) ";
                }

                m_model.CurrentInstallLocation = new StorageCard(installOption + isAdvanced, installOption);
            }

            // Called only after the check and the location restore, so the model already holds the
            // configuration, the statuses and the install location.
            m_controller.ResumeInstallCompleted();

        }

        /// <summary>
        /// Detaches only the view event; each model handler removed itself when its step completed.
        /// </summary>
        public void UnWireEvents()
        {
            m_view.CloseApplication -= new EventHandler(view_CloseApplication);
        }
    }
}
