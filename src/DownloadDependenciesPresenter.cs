/*
 * Runs the download step. It starts the model's DownloadDependencies and mirrors each status event
 * into the current dependency's row. On completion, it either hands on to the controller or shows
 * the error with Retry and Cancel. Retry restarts the same model call with the handlers still
 * attached, so the same completion logic runs again.
 */
using System;

namespace Installer
{
    internal class DownloadDependenciesPresenter : IPresenter
    {
        IMainView m_view;
        IModel m_model;
        IController m_controller;

        public DownloadDependenciesPresenter(IMainView view, IModel model, IController controller)
        {
            m_view = view;
            m_model = model;
            m_controller = controller;

            // Wired before Initialize so that events from the first DownloadDependencies call
            // reach this presenter.
            WireEvents();
            Initialize();
        }

        private void WireEvents()
        {
            m_view.Retry += new EventHandler(view_Retry);
            m_view.Cancel += new EventHandler(view_Cancel);

            m_model.DownloadDependenciesStatus += new EventHandler(model_DownloadDependenciesStatus);
            m_model.DownloadDependenciesCompleted += new EventHandler(model_DownloadDependenciesCompleted);
        }

        private void Initialize()
        {
            m_view.StatusText = Language.TextDownloading;
            m_model.DownloadDependencies();
        }

        private void model_DownloadDependenciesStatus(object sender, EventArgs e)
        {
            UpdateCurrentItem();
        }

        private void UpdateCurrentItem()
        {
            m_view.UpdateItemStatus(m_model.CurrentDependency.DependencyId, StatusMapper.Translate(m_model.CurrentDependency.Status));
            // Both the status text and the download percentage of the row are refreshed, keyed by
            // the current dependency's id.
            m_view.UpdateItem(m_model.CurrentDependency.DependencyId, m_model.CurrentDependency.PercentDowloaded);
        }

        private void model_DownloadDependenciesCompleted(object sender, EventArgs e)
        {
            if (m_model.CommandSuccess)
            {
                m_controller.DownloadDependenciesCompleted();
            }
            else
            {
                // On failure the row is refreshed once more, so it shows the dependency's final
                // status next to the error text.
                UpdateCurrentItem();
                m_view.StatusText = ErrorMapper.Translate(m_model.CommandErrorCode);
                m_view.RetryText = Language.ButtonRetry;
                m_view.CancelText = Language.ButtonCancel;
                m_view.EnableRetry();
                m_view.EnableCancel();
            }
        }

        private void view_Retry(object sender, EventArgs e)
        {
            // Retry and Cancel stay disabled until the next completion enables them again.
            m_view.DisableRetry();
            m_view.DisableCancel();
            m_view.StatusText = Language.TextDownloading;

            m_model.DownloadDependencies();
        }

        private void view_Cancel(object sender, EventArgs e)
        {
            m_controller.Shutdown();
        }

        public void UnWireEvents()
        {
            m_view.Retry -= new EventHandler(view_Retry);
            m_view.Cancel -= new EventHandler(view_Cancel);

            m_model.DownloadDependenciesStatus -= new EventHandler(model_DownloadDependenciesStatus);
            m_model.DownloadDependenciesCompleted -= new EventHandler(model_DownloadDependenciesCompleted);
        }
    }
}
