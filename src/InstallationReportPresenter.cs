/*
 * Asks whether the user may be contacted about the installation report. The e-mail field is
 * prefilled from the device owner information, and Accept is enabled only while the field is
 * non-empty. Either answer stores the choice in the model, hides the soft keyboard and hands back
 * to the controller.
 */
using System;

namespace Installer
{
    internal class InstallationReportPresenter : IPresenter
    {
        IInstallationReportView m_view;
        IModel m_model;
        IController m_controller;

        public InstallationReportPresenter(IInstallationReportView view, IModel model, IController controller)
        {
            m_view = view;
            m_model = model;
            m_controller = controller;

            WireEvents();
            Initialize();
        }

        private void WireEvents()
        {
            m_view.Accept += new EventHandler(view_Accept);
            m_view.Decline += new EventHandler(view_Decline);
            m_view.EmailTextChanged += new EventHandler(view_EmailTextChanged);
        }

        private void Initialize()
        {
            m_view.Header = Language.SnippetInstallationReportHeader;
            m_view.DecriptionText = Language.TextInstallationReportDescription;
            m_view.AcceptText = Language.ButtonAccept;
            m_view.DeclineText = Language.ButtonDecline;
            m_view.Email = SystemInformation.GetOwnerInformationEmail();
            // The soft keyboard is enabled for typing the address; both Accept and Decline disable
            // it again before leaving.
            m_view.EnableSip();
            // Called here and on every text change, so Accept already reflects the prefilled
            // address.
            UpdateAccept();
        }

        private void UpdateAccept()
        {
            // Both null and the empty string count as no address; an address of only spaces still
            // enables Accept.
            if (m_view.Email != null && m_view.Email != "")
            {
                m_view.EnableAccept();
            }
            else
            {
                m_view.DisableAccept();
            }
        }

        private void view_EmailTextChanged(object sender, EventArgs e)
        {
            UpdateAccept();
        }

        private void view_Accept(object sender, EventArgs e)
        {
            m_model.UserEmail = m_view.Email;
            m_model.UserAcceptsContact = true;
            m_view.DisableSip();

            m_controller.InstallationReportCompleted();
        }

        private void view_Decline(object sender, EventArgs e)
        {
            // Declining stores an empty address rather than whatever was typed.
            m_model.UserEmail = "";
            m_model.UserAcceptsContact = false;
            m_view.DisableSip();

            m_controller.InstallationReportCompleted();
        }

        public void UnWireEvents()
        {
            m_view.Accept -= new EventHandler(view_Accept);
            m_view.Decline -= new EventHandler(view_Decline);
            m_view.EmailTextChanged -= new EventHandler(view_EmailTextChanged);
        }
    }
}
