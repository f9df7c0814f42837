/*
 * Runs the install step: it starts the model's InstallDependencies and reacts to each dependency's
 * status. A SignalMustReboot status shows a shutdown warning, at first with Continue and Cancel.
 * Once the view raises ShutdownAccepted, m_shutdownAccepted is set and the install starts again,
 * so later warnings come without those buttons. A ReadyForReboot status hands over to the
 * controller's special-install shutdown. On completion the user may launch or close after success,
 * or only close after failure.
 */
using System;

namespace Installer
{
    internal class InstallDependenciesPresenter : IPresenter
    {
        IMainView m_view;
        IModel m_model;
        IController m_controller;
        /// <summary>
        /// Set only by view_ShutdownAccepted and never cleared; it decides whether
        /// ShowShutdownWarning offers Continue and Cancel.
        /// </summary>
        bool m_shutdownAccepted = false;

        public InstallDependenciesPresenter(IMainView view, IModel model, IController controller)
        {
            m_view = view;
            m_model = model;
            m_controller = controller;

            WireEvents();
            Initialize();
        }

        private void WireEvents()
        {
            m_view.ShutdownAccepted += new EventHandler(view_ShutdownAccepted);
            m_view.Continue += new EventHandler(view_Continue);
            m_view.Cancel += new EventHandler(view_Cancel);
            m_view.Launch += new EventHandler(view_Launch);
            m_view.CloseApplication += new EventHandler(view_CloseApplication);

            m_model.InstallDependenciesStatus += new EventHandler(model_InstallDependenciesStatus);
            m_model.InstallDependenciesCompleted += new EventHandler(model_InstallDependenciesCompleted);
        }

        private void Initialize()
        {
            m_view.StatusText = Language.TextInstalling;
            m_model.InstallDependencies();
        }

        private void model_InstallDependenciesStatus(object sender, EventArgs e)
        {
            m_view.UpdateItemStatus(m_model.CurrentDependency.DependencyId, StatusMapper.Translate(m_model.CurrentDependency.Status));

            // Statuses are checked after the row update, so the row already shows the reboot
            // status when the warning or shutdown follows.
            if (m_model.CurrentDependency.Status == DependencyStatus.SignalMustReboot)
            {
                ShowShutdownWarning();
            }
            else if (m_model.CurrentDependency.Status == DependencyStatus.ReadyForReboot)
            {
                m_controller.ShutdownForSpecialInstall();
            }
        }

        private void ShowShutdownWarning()
        {
            m_view.ShutdownWarningHeaderText = Language.StatusSignalMustReboot;
            // Only the message depends on the operating system: WM5 gets one text, every other
            // system the WM2003 text.
            if (Installer.SystemInformation.OperatingSystem == SystemProperties.OperatingSystemType.WM5)
            {
                m_view.ShutdownWarningText = Language.MessageMustShutDownWM5;
            }
            else
            {
                m_view.ShutdownWarningText = Language.MessageMustShutDownWM2003;
            }
            m_view.ShowShutdownWarning();

            if (!m_shutdownAccepted)
            {
                m_view.ContinueText = Language.ButtonContinue;
                m_view.CancelText = Language.ButtonCancel;
                m_view.EnableContinue();
                m_view.EnableCancel();
            }
        }

        private void view_ShutdownAccepted(object sender, EventArgs e)
        {
            m_shutdownAccepted = true;
            // Restarts InstallDependencies with the flag already set, so a repeated
            // SignalMustReboot warning shows no buttons.
            m_model.InstallDependencies();
        }

        private void view_Continue(object sender, EventArgs e)
        {
            m_view.DisableContinue();
            m_view.DisableCancel();
            // Before ShutdownAccepted has fired, ShowShutdownWarning enables Continue and Cancel
            // again right after these two calls disable them.
            ShowShutdownWarning();
        }

        private void view_Cancel(object sender, EventArgs e)
        {
            m_controller.Shutdown();
        }

        private void model_InstallDependenciesCompleted(object sender, EventArgs e)
        {
            if (m_model.CommandSuccess)
            {
                m_view.StatusText = Language.TextInstallationCompleted;
                m_view.LaunchText = Language.ButtonLaunch;
                m_view.CloseApplicationText = Language.ButtonCloseApplication;
                m_view.EnableLaunch();
                m_view.EnableCloseApplication();
            }
            else
            {
                m_view.StatusText = ErrorMapper.Translate(m_model.CommandErrorCode);
                // A new report is made only when none exists or the existing one is for another
                // step, so one already taken at InstallDependencies is kept.
                // ActiveInstallationStep is compared with the enum value's name as a string.
                if (m_model.InstallationReport == null || m_model.InstallationReport.ActiveInstallationStep != InstallationReport.InstallationStep.InstallDependencies.ToString())
                {
                    m_model.InstallationReport = new InstallationReport(InstallationReport.InstallationStep.InstallDependencies, m_model);
                }
                m_view.CloseApplicationText = Language.ButtonCloseApplication;
                m_view.EnableCloseApplication();
            }
        }

        private void view_Launch(object sender, EventArgs e)
        {
            // Same as Close Application, except that LaunchBeforeShutdown is set first.
            m_model.LaunchBeforeShutdown = true;
            m_controller.Shutdown();
        }

        private void view_CloseApplication(object sender, EventArgs e)
        {
            m_controller.Shutdown();
        }

        public void UnWireEvents()
        {
            // Detaches all seven handlers WireEvents added, so later events of the view or model
            // no longer reach this presenter.
            m_view.ShutdownAccepted -= new EventHandler(view_ShutdownAccepted);
            m_view.Continue -= new EventHandler(view_Continue);
            m_view.Cancel -= new EventHandler(view_Cancel);
            m_view.Launch -= new EventHandler(view_Launch);
            m_view.CloseApplication -= new EventHandler(view_CloseApplication);

            m_model.InstallDependenciesStatus -= new EventHandler(model_InstallDependenciesStatus);
            m_model.InstallDependenciesCompleted -= new EventHandler(model_InstallDependenciesCompleted);
        }
    }
}
