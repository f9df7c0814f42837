/*
 * Runs the dependency-check step. It lists the configuration's dependencies in the view, starts
 * the model's check and updates one row per status event. On completion, either nothing needs
 * installing and the user may launch or close, or the view gets the install locations and space
 * needed and offers Download and Install. Button events end the step through the controller.
 */
using System;

namespace Installer
{
    internal class CheckDependenciesPresenter : IPresenter
    {
        IMainView m_view;
        IModel m_model;
        IController m_controller;

        public CheckDependenciesPresenter(IMainView view, IModel model, IController controller)
        {
            m_view = view;
            m_model = model;
            m_controller = controller;

            // Handlers are attached before Initialize starts the check, so a status or completed
            // event raised while CheckDependencies is still running is not lost.
            WireEvents();
            Initialize();
        }

        private void WireEvents()
        {
            m_view.DownloadAndInstall += new EventHandler(view_DownloadAndInstall);
            m_view.Cancel += new EventHandler(view_Cancel);
            m_view.Launch += new EventHandler(view_Launch);
            m_view.CloseApplication += new EventHandler(view_CloseApplication);
            m_view.SelectedInstallLocationChanged += new EventHandler(view_SelectedInstallLocationChanged);

            m_model.CheckDependenciesStatus += new EventHandler(model_CheckDependenciesStatus);
            m_model.CheckDependenciesCompleted += new EventHandler(model_CheckDependenciesCompleted);
        }

        private void Initialize()
        {
            m_view.StatusText = Language.TextCheckingDependencies;
            m_view.ClearList();
            // Each dependency becomes a row keyed by its DependencyId, and the status handler
            // later finds its row by the same id.
            foreach (Dependency d in m_model.CurrentConfiguration.DependencyList)
            {
                m_view.AddItem(d.DependencyId, d.Name);
            }

            m_model.CheckDependencies();
        }

        private void model_CheckDependenciesStatus(object sender, EventArgs e)
        {
            // The model exposes only the dependency being checked now, so each status event
            // updates exactly one row, read from CurrentDependency when the event fires.
            m_view.UpdateItemStatus(m_model.CurrentDependency.DependencyId, StatusMapper.Translate(m_model.CurrentDependency.Status));
        }

        private void model_CheckDependenciesCompleted(object sender, EventArgs e)
        {
            // NothingToInstall is the only error code handled here; any other result leads to the
            // location choice and Download and Install.
            if (m_model.CommandErrorCode == ErrorCode.NothingToInstall)
            {
                m_view.StatusText = Language.ErrorNothingToInstall;
                // A report at the CheckDependencies step is recorded before the user picks Launch
                // or Close.
                m_model.InstallationReport = new InstallationReport(InstallationReport.InstallationStep.CheckDependencies, m_model);

                m_view.LaunchText = Language.ButtonLaunch;
                m_view.CloseApplicationText = Language.ButtonCloseApplication;
                m_view.EnableLaunch();
                m_view.EnableCloseApplication();
            }
            else
            {
                m_view.StatusText = Language.TextReadyToDownload;
                m_view.SnippetFree = Language.SnippetFree;
                m_view.SnippetInstallOn = Language.SnippetInstallOn;
                m_view.SnippetTotalSpaceNeeded = Language.SnippetTotalSpaceNeeded;

                m_view.ClearInstallLocationList();
                foreach (StorageCard card in m_model.CurrentStorageCardList)
                {
                    string name = card.CardName;
                    // Main memory is shown under a fixed label instead of its card name; on WM5
                    // every other card gets an extra suffix.
                    if (card.IsMainMemory)
                    {
                        name = Language.SnippetDeviceInstallOption;
                    }
                    else if (Installer.SystemInformation.OperatingSystem == SystemProperties.OperatingSystemType.WM5)
                    {
                        name += Language.SnippetAdvanced;
                    }
                    // Free space is passed in whole kilobytes: the division and int cast drop the
                    // remainder, so 2,500 bytes shows as 2.
                    m_view.AddInstallLocation(card.CardId, name, (int)(card.FreeBytesAvailable / 1024));
                }
                // kB rounded up to the MB the view shows
                m_view.TotalSpaceNeeded = (m_model.CurrentConfiguration.TotalInstallationSize + 1023) / 1024;
                m_view.EnableSelectInstallLocation();
                // Called right after the list is filled, so the model's CurrentInstallLocation
                // matches the view's selection before the user changes anything.
                SelectInstallLocation();

                m_view.DownloadAndInstallText = Language.ButtonDownloadAndInstall;
                m_view.CancelText = Language.ButtonCancel;
                m_view.EnableDownloadAndInstall();
                m_view.EnableCancel();
            }
        }

        /// <summary>
        /// Copies the card whose CardId equals the view's selection into the model. With no match,
        /// the model keeps its previous location; if two cards shared an id, the later one would
        /// win.
        /// </summary>
        private void SelectInstallLocation()
        {
            foreach (StorageCard card in m_model.CurrentStorageCardList)
            {
                if (card.CardId == m_view.SelectedInstallLocationId)
                {
                    m_model.CurrentInstallLocation = card;
                }
            }
        }

        private void view_SelectedInstallLocationChanged(object sender, EventArgs e)
        {
            SelectInstallLocation();
        }

        private void view_DownloadAndInstall(object sender, EventArgs e)
        {
            // Location and buttons are disabled before control passes to the controller, so the
            // selection no longer changes.
            m_view.DisableSelectInstallLocation();
            m_view.DisableDownloadAndInstall();
            m_view.DisableCancel();

            m_controller.CheckDependenciesCompleted();
        }

        private void view_Cancel(object sender, EventArgs e)
        {
            // Cancelling records a report at the CheckDependencies step before shutdown.
            m_model.InstallationReport = new InstallationReport(InstallationReport.InstallationStep.CheckDependencies, m_model);
            m_controller.Shutdown();
        }

        private void view_Launch(object sender, EventArgs e)
        {
            // Launch differs from Close Application only by setting LaunchBeforeShutdown before
            // the same Shutdown call.
            m_model.LaunchBeforeShutdown = true;
            m_controller.Shutdown();
        }

        private void view_CloseApplication(object sender, EventArgs e)
        {
            m_controller.Shutdown();
        }

        public void UnWireEvents()
        {
            // Removes every handler WireEvents added; each -= matches because delegates for the
            // same method on the same instance compare equal.
            m_view.DownloadAndInstall -= new EventHandler(view_DownloadAndInstall);
            m_view.Cancel -= new EventHandler(view_Cancel);
            m_view.Launch -= new EventHandler(view_Launch);
            m_view.CloseApplication -= new EventHandler(view_CloseApplication);
            m_view.SelectedInstallLocationChanged -= new EventHandler(view_SelectedInstallLocationChanged);

            m_model.CheckDependenciesStatus -= new EventHandler(model_CheckDependenciesStatus);
            m_model.CheckDependenciesCompleted -= new EventHandler(model_CheckDependenciesCompleted);
        }
    }
}
