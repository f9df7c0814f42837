/*
 * Shows the installation-report consent screen: a header, a description, and a bottom strip
 * holding an e-mail label and text box, with No and Yes soft-menu items. User actions come out
 * only as the Accept, Decline and EmailTextChanged events. The caller drives the screen through
 * the text setters and the Enable/Disable methods. Layout is recomputed on every resize and
 * whenever the input panel set up by EnableSip is shown or hidden.
 */
using System;
using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.Drawing;

using Microsoft.WindowsCE.Forms;

namespace Installer
{
	public class InstallationReportForm : Form, IInstallationReportView
	{
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.PictureBox pnlAcceptInstallationReport;
		private MenuItem mitYes;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.TextBox txtEmail;
		private MenuItem mitNo;
		private System.Windows.Forms.MainMenu mainMenu1;
		private InputPanel m_sip;
		
		public InstallationReportForm()
		{
			InitializeComponent();
			
			// The strip and the e-mail label are painted white so they stand out from the blue
			// form background set in InitializeComponent.
			pnlAcceptInstallationReport.BackColor = Color.White;
			lblEmail.BackColor = Color.White;
			Resize += new System.EventHandler(InstallationReportForm_Resize);
			txtEmail.TextChanged += new System.EventHandler(txtEmail_TextChanged);
		}
				
		private void txtEmail_TextChanged(object sender, EventArgs e)
		{
			if(EmailTextChanged != null)
			{
				EmailTextChanged(this, new EventArgs());
			}
		}

		private void sip_EnabledChanged(object sender, EventArgs e)
		{
			// Reuses the resize handler so the bottom strip moves above the input panel when it
			// opens and back down when it closes.
			InstallationReportForm_Resize(new object(), new System.EventArgs());
		}

		private void InstallationReportForm_Resize(object sender, System.EventArgs e)
		{
			lblHeader.Width = this.Width - 6;
			lblText.Width = this.Width - 6;
			lblText.Height = this.Height - 100;

			int sipHeight = 0;
			// With the input panel up, VisibleDesktop's height is the space left above it;
			// otherwise the full form height is used. For example, with a height of 268 and the
			// 28-pixel strip, the strip's Top is 268 - 28 - 3 = 237, the label sits at 243 and the
			// text box at 241.
			if(m_sip != null && m_sip.Enabled)
			{
				sipHeight = m_sip.VisibleDesktop.Height;
			}
			else
			{
				sipHeight = this.Height;
			}
			
			pnlAcceptInstallationReport.Top = sipHeight - pnlAcceptInstallationReport.Height - 3;
			pnlAcceptInstallationReport.Width = this.Width - 6;
			lblEmail.Top = pnlAcceptInstallationReport.Top + 6;
			txtEmail.Top = pnlAcceptInstallationReport.Top + 4;
			// The text box fills the rest of the row: at a width of 240, with the 37-pixel label
			// at x 5, the box is 240 - 6 - 37 - 5 = 192 wide.
			txtEmail.Width = this.Width - 6 - lblEmail.Width - lblEmail.Left;
		}

		private void mitYes_Click(object sender, EventArgs e)
		{
			if(Accept != null)
			{
				Accept(this, new EventArgs());
			}
		}

		private void mitNo_Click(object sender, EventArgs e)
		{
			if(Decline != null)
			{
				Decline(this, new EventArgs());
			}
		}

		public string Header
		{
			set
			{
				lblHeader.Text = value;
			}
		}

		public string DecriptionText
		{
			set
			{
				lblText.Text = value;
			}
		}

		public string AcceptText
		{
			set
			{
				mitYes.Text = value;
			}
		}

		public string DeclineText
		{
			set
			{
				mitNo.Text = value;
			}
		}

		public string Email
		{
			get
			{
				return txtEmail.Text;
			}
			set
			{
				txtEmail.Text = value;
			}
		}

		public event EventHandler Accept;
		public event EventHandler Decline;
		public event EventHandler EmailTextChanged;

		/// <summary>
		/// Yes starts disabled in InitializeComponent, so Accept cannot be raised until this is
		/// called.
		/// </summary>
		public void EnableAccept()
		{
			mitYes.Enabled = true;
		}

		public void DisableAccept()
		{
			mitYes.Enabled = false;
		}

		public void ShowUploadStatus()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		public void HideUploadStatus()
		{
			Cursor.Current = Cursors.Default;
		}

		public void UpdateUploadStatus(int percentCompleted)
		{			
		}

		public void EnableSip()
		{
			m_sip = new InputPanel();
			m_sip.EnabledChanged += new EventHandler(sip_EnabledChanged);
		}
		
		public void DisableSip()
		{
			// m_sip itself is kept, so later layouts still take the input panel into account while
			// it is enabled.
			if(m_sip != null)
			{
				m_sip.EnabledChanged -= new EventHandler(sip_EnabledChanged);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mitYes = new System.Windows.Forms.MenuItem();
			this.mitNo = new System.Windows.Forms.MenuItem();
			this.lblText = new System.Windows.Forms.Label();
			this.lblHeader = new System.Windows.Forms.Label();
			this.pnlAcceptInstallationReport = new System.Windows.Forms.PictureBox();
			this.lblEmail = new System.Windows.Forms.Label();
			this.txtEmail = new System.Windows.Forms.TextBox();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mitNo);
			this.mainMenu1.MenuItems.Add(this.mitYes);
			// 
			// mitYes
			// 
			this.mitYes.Enabled = false;
			this.mitYes.Text = "Yes";
			this.mitYes.Click += new System.EventHandler(this.mitYes_Click);
			// 
			// mitNo
			// 
			this.mitNo.Text = "No";
			this.mitNo.Click += new System.EventHandler(this.mitNo_Click);
			// 
			// lblText
			// 
			this.lblText.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblText.ForeColor = System.Drawing.Color.White;
			this.lblText.Location = new System.Drawing.Point(6, 81);
			this.lblText.Size = new System.Drawing.Size(231, 122);
			this.lblText.Text = "To assist ZenviVel in improving the installation process, we ask you to accept sen" +
				"ding data about the installation to ZenviVel.  ";
			// 
			// lblHeader
			// 
			this.lblHeader.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Regular);
			this.lblHeader.ForeColor = System.Drawing.Color.White;
			this.lblHeader.Location = new System.Drawing.Point(5, 4);
			this.lblHeader.Size = new System.Drawing.Size(231, 66);
			this.lblHeader.Text = "ZenviVel would like your help!";
			// 
			// pnlAcceptInstallationReport
			// 
			this.pnlAcceptInstallationReport.Location = new System.Drawing.Point(3, 236);
			this.pnlAcceptInstallationReport.Size = new System.Drawing.Size(233, 28);
			// 
			// lblEmail
			// 
			this.lblEmail.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblEmail.ForeColor = System.Drawing.Color.Black;
			this.lblEmail.Location = new System.Drawing.Point(5, 244);
			this.lblEmail.Size = new System.Drawing.Size(37, 14);
			this.lblEmail.Text = "E-mail:";
			// 
			// txtEmail
			// 
			this.txtEmail.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.txtEmail.Location = new System.Drawing.Point(44, 241);
			this.txtEmail.Size = new System.Drawing.Size(187, 19);
			// 
			// InstallationReportForm
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Int32)(((System.Byte)(45)))), ((System.Int32)(((System.Byte)(99)))), ((System.Int32)(((System.Byte)(139)))));
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.txtEmail);
			this.Controls.Add(this.lblEmail);
			this.Controls.Add(this.pnlAcceptInstallationReport);
			this.Controls.Add(this.lblHeader);
			this.Controls.Add(this.lblText);
			this.Menu = this.mainMenu1;
			this.Text = "InstallationReportForm";

		}

		#endregion
		
		void IInstallationReportView.Show()
		{
			Show();
		}

		void IInstallationReportView.Close()
		{
			Close();
		}
	}
}
