/*
 * A list row control that stacks a bold application name, a thin progress bar and a status line at
 * fixed positions set in InitializeComponent. Owners write ApplicationName, Status and Progress.
 * Only the bar's width follows the control, kept six pixels narrower by the constructor and the
 * Resize handler.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Installer
{
	public class ApplicationListItem : System.Windows.Forms.Control
	{

        #region Fields
        private Label lblApplicationName = new Label();
        private Label lblStatus = new Label();
        private ProgressBar pgbProgress = new ProgressBar();
        #endregion
        
        #region Properties
        public string ApplicationName
        {
            get { return lblApplicationName.Text; }
            set { lblApplicationName.Text = value; }
        }
        
        public string Status
        {
            // Write-only; the text is shown after a fixed prefix, so "Installing" displays as
            // "Status: Installing".
            set { lblStatus.Text = "Status: "+value; } 
        }
        
        public int Progress
        {
            // Values above the bar's Maximum are dropped and the bar keeps its last value, which
            // starts at 50 from InitializeComponent.
            set { if(value<=pgbProgress.Maximum) pgbProgress.Value = value; } 
        }
        #endregion

		#region Constructor
		public ApplicationListItem()
		{
			InitializeComponent();
            // Runs after InitializeComponent so the bar already exists; later width changes come
            // through ApplicationListItem_Resize.
            pgbProgress.Width = this.Width-6;
            this.Resize += new EventHandler(ApplicationListItem_Resize);
            lblApplicationName.ForeColor = Color.Black;
            lblStatus.ForeColor = Color.Black;
		}
        #endregion
        
        #region Methods
        private void ApplicationListItem_Resize(object sender, EventArgs e)
        {
            pgbProgress.Width = this.Width-6;
        }
        #endregion

		#region Dispose
		protected override void Dispose( bool disposing ) 
		{
			if( disposing ) 
			{
				if (components != null) 
				{
					components.Dispose();	
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private void InitializeComponent() 
		{
			components = new System.ComponentModel.Container();
			// 
			// lblApplicationName
			//
            lblApplicationName.Location = new System.Drawing.Point(2, 0);
            lblApplicationName.Size = new System.Drawing.Size(236, 14);
            lblApplicationName.BackColor = Color.WhiteSmoke;
            lblApplicationName.Font = new Font("Tahoma",8,FontStyle.Bold);
			Controls.Add(lblApplicationName);
            // 
            // lblStatus
            //
            lblStatus.Location = new System.Drawing.Point(2, 24);
            lblStatus.Size = new System.Drawing.Size(236, 14);
            lblStatus.BackColor = Color.WhiteSmoke;
            lblStatus.Font = new Font("Tahoma",8,FontStyle.Regular);
            Controls.Add(lblStatus);
            //
            // pgbProgress
            //
            pgbProgress.Location = new System.Drawing.Point(2, 16);
            pgbProgress.Size = new System.Drawing.Size(236-2, 8);
            pgbProgress.Value = 50;
            Controls.Add(pgbProgress);
            BackColor = Color.Azure;
		}
		#endregion
        
        #region Paint
        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint (pe);        
        }
        #endregion
	}
}
