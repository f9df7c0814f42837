using System;
using System.Drawing;
using System.Windows.Forms;
using CABInstallation;

namespace Installer
{
	public class MainForm : System.Windows.Forms.Form, IMainView
	{
		private ApplicationList applicationList1;
		private System.Windows.Forms.ComboBox cmbInstallOptions;
		private System.Windows.Forms.Label lblInstallOptions;
		private System.Windows.Forms.Label lblInstallationSize;
		private System.Windows.Forms.MenuItem mitCommand1;
		private string m_closeApplicationText;
		private string m_downloadAndInstallText;
		private System.Windows.Forms.MenuItem mitCommand2;
		private CommandType m_activeCommand1 = CommandType.None;
		private CommandType m_activeCommand2 = CommandType.None;
		private int m_activeCommandCount = 0;
		private System.Windows.Forms.PictureBox pnlInstallOptionsBg;
		private string m_retryText;
		private string m_cancelText;
		private string m_shutdownWarningText;
		private string m_shutdownWarningHeaderText;
		private string m_snippetFree;
		private string m_snippetInstallOn;
		private System.Windows.Forms.Label lblLanguageOptions;
		private System.Windows.Forms.ComboBox cmbLanguageOptions;
		private System.Windows.Forms.PictureBox pnlLanguageOptions;
		private string m_snippetTotalSpaceNeeded;
		private string m_continueText;
		private System.Windows.Forms.PictureBox pnlAcceptEULA;
		private System.Windows.Forms.CheckBox chkAcceptEula;
		private System.Windows.Forms.PictureBox pnlEULA;
		private System.Windows.Forms.Label lblStatus;
		private ScrollingLabel txtEula;
		private string m_launchText;
		private System.Windows.Forms.MainMenu mainMenu1;

		public MainForm()
		{
			
			InitializeComponent();

			this.Resize += new EventHandler(this.MainForm_Resize);

			// hack to fix transparent backgrounds.
			// inserted some controls that have a white background as placeholders here and use them
			// to change the colors of the transparent controls...
			pnlInstallOptionsBg.BackColor = Color.White;
			lblInstallationSize.BackColor = Color.White;
			lblInstallOptions.BackColor = Color.White;

			pnlLanguageOptions.BackColor = Color.White;
			lblLanguageOptions.BackColor = Color.White;
			
			pnlAcceptEULA.BackColor = Color.White;
			chkAcceptEula.BackColor = Color.White;

			// The application list takes initial focus, and its TransferControl event is the only
			// route from it to the install location combo.
			this.applicationList1.Focus();

			this.applicationList1.TransferControl += new EventHandler(this.applicationList1_TransferControl);

			this.cmbLanguageOptions.KeyDown +=new KeyEventHandler(cmbLanguageOptions_KeyDown);

			this.txtEula.TransferControlDown +=new EventHandler(txtEula_TransferControlDown);
			this.txtEula.TransferControlUp +=new EventHandler(txtEula_TransferControlUp);
			// This handler is attached to the language combo, not to txtEula. When focus leaves
			// the combo for anything other than the EULA text or the checkbox, it is pulled back
			// to the EULA text, keeping focus on the language page.
			this.cmbLanguageOptions.LostFocus +=new EventHandler(txtEula_LostFocus);
		}

		private void txtEula_LostFocus(object sender, EventArgs e)
		{
			if (!this.txtEula.Focused && !this.chkAcceptEula.Focused)
			{
				this.txtEula.Focus();
			}
		}

		/// <summary>
		/// Down on the language combo moves focus to the EULA text, and txtEula hands focus up to
		/// the combo and down to the checkbox, giving a fixed keyboard order on the language page.
		/// </summary>
		private void cmbLanguageOptions_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				this.txtEula.Focus();
			}
		}

		private void txtEula_TransferControlUp(object sender, EventArgs e)
		{
			this.cmbLanguageOptions.Focus();
		}

		private void txtEula_TransferControlDown(object sender, EventArgs e)
		{
			this.chkAcceptEula.Focus();
		}        

		private void applicationList1_TransferControl(object sender, EventArgs e)
		{
			// Focus stays in the list while the install location controls are hidden.
			if (this.cmbInstallOptions.Visible)
			{
				this.cmbInstallOptions.Focus();
			}
		}

		/// <summary>
		/// The bottom controls are laid out up from the form height, so both option panels occupy
		/// the same bottom strip. With Height 294, cmbInstallOptions.Top is 294 - 20 - 5 = 269 and
		/// pnlInstallOptionsBg.Top is 294 - 40 - 3 = 251.
		/// </summary>
		private void MainForm_Resize(object sender, EventArgs e)
		{
			applicationList1.Height = this.Height - 100;
			applicationList1.Width = this.Width - 6;

			lblStatus.Width = this.Width - 6;

			cmbInstallOptions.Width = this.Width - 10;
			cmbInstallOptions.Top = this.Height - cmbInstallOptions.Height - 5;

			lblInstallOptions.Top = this.Height - cmbInstallOptions.Height - 5 - lblInstallOptions.Height - 2;
			lblInstallationSize.Top = this.Height - cmbInstallOptions.Height - 5 - lblInstallationSize.Height - 2;
			lblInstallationSize.Left = this.Width - lblInstallationSize.Width - 5;

			pnlInstallOptionsBg.Top = this.Height - pnlInstallOptionsBg.Height - 3;
			pnlInstallOptionsBg.Width = this.Width - 6;

			cmbLanguageOptions.Width = this.Width - 10;
			cmbLanguageOptions.Top = this.Height - cmbLanguageOptions.Height - 5;

			lblLanguageOptions.Top = this.Height - cmbLanguageOptions.Height - 5 - lblLanguageOptions.Height - 2;

			pnlLanguageOptions.Top = this.Height - pnlLanguageOptions.Height - 3;
			pnlLanguageOptions.Width = this.Width - 6;

			// The EULA area is sized against pnlInstallOptionsBg even when the language panel is
			// the one shown. This lines up only while both panels keep the same height of 40. With
			// Height 294 this gives 294 - 19 - 3 - 40 - 3 = 229.
			pnlAcceptEULA.Top = this.Height - pnlAcceptEULA.Height - 3 - pnlInstallOptionsBg.Height - 3;
			pnlAcceptEULA.Width = this.Width - 6;

			chkAcceptEula.Top = pnlAcceptEULA.Top + 1;
			chkAcceptEula.Width = pnlAcceptEULA.Width - 4;


			// The EULA text fills the space between its own top and the accept panel. With Height
			// 294 and Top 3 this gives 294 - 3 - 19 - 3 - 40 - 3 - 3 = 223.
			txtEula.Height = this.Height - 3 - pnlAcceptEULA.Height - 3 - pnlInstallOptionsBg.Height - 3 - txtEula.Top;
			txtEula.Width = this.Width - 6;
		}

		#region IMainView members

		#region Events

		public event System.EventHandler DownloadAndInstall;

		public event System.EventHandler SelectedInstallLocationChanged;

		public event System.EventHandler CloseApplication;

		public event System.EventHandler Retry;

		public event System.EventHandler Cancel;

		public event System.EventHandler ShutdownAccepted;

		public event System.EventHandler Continue;

		public event System.EventHandler EULAAcceptedStateChanged;

		public event System.EventHandler Launch;
		#endregion

		/// <summary>
		/// Adds an item to the list of objects to be displayed
		/// </summary>
		/// <param name="id">Unique identifier for the item to be displayed</param>
		/// <param name="name">The name that is to be displayed for this item.</param>
		public void AddItem(int id, string name)
		{
			this.applicationList1.AddItem(id, name);
		}

		/// <summary>
		/// Updates the percent completed for an item in the list.
		/// </summary>
		/// <param name="id">Unique identifier for the item to update</param>
		/// <param name="percentCompleted">The percentage completed for this item.</param>
		public void UpdateItem(int id, int percentCompleted)
		{
			this.applicationList1.UpdateItem(id, percentCompleted);
		}

		/// <summary>
		/// Clears the list of all items added to the display
		/// </summary>
		public void ClearList()
		{
			this.applicationList1.ClearList();
		}

		/// <summary>
		/// Updates the status for an item in the list.
		/// </summary>
		/// <param name="id">Unique identifier for the item to update</param>
		/// <param name="status">The status message to display for this item</param>
		public void UpdateItemStatus(int id, string status)
		{
			this.applicationList1.UpdateItemStatus(id, status);
		}

		/// <summary>
		/// Clears the list of install options.
		/// </summary>
		public void ClearInstallLocationList()
		{
			this.cmbInstallOptions.Items.Clear();
			// These strings must match the property names of InstallOptionDisplay. Renaming those
			// properties breaks the displayed text without a compile error.
			this.cmbInstallOptions.DisplayMember = "OptionName";
			this.cmbInstallOptions.ValueMember = "OptionId";
		}

		/// <summary>
		/// Adds an install option to the list of install options.
		/// </summary>
		/// <param name="id">Unique id for the install option</param>
		/// <param name="name">The name of the install option</param>
		/// <param name="freeSpace">The amount of free space at the install option in KB.</param>
		public void AddInstallLocation(int id, string name, int freeSpace)
		{
			// freeSpace arrives in KB and is shown in MB, rounded to one decimal, e.g. 2560 KB
			// gives 2.5 MB and 1000 KB gives 1 MB. m_snippetFree is read here, so SnippetFree must
			// be set before locations are added.
			double freeSpaceInMB = Math.Round((double)freeSpace / 1024, 1);
			this.cmbInstallOptions.Items.Add(new InstallOptionDisplay(id, name + " (" + freeSpaceInMB + " MB " + m_snippetFree + ")"));
			// Every add moves the selection back to the first entry, so after filling the list the
			// first location is selected.
			this.cmbInstallOptions.SelectedIndex = 0;
		}

		/// <summary>
		/// Show warning about application shutdown.
		/// </summary>
		public void ShowShutdownWarning()
		{
			// No is the default button, so only an explicit Yes raises ShutdownAccepted.
			if (MessageBox.Show(m_shutdownWarningText, m_shutdownWarningHeaderText, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
			{
				//inform the controller that the user has accepted this
				if (ShutdownAccepted != null)
					ShutdownAccepted(this, new EventArgs());
			}
		}

		/// <summary>
		/// Clears the list of language options
		/// </summary>
		public void ClearLanguageOptionList()
		{
			this.cmbLanguageOptions.Items.Clear();
			// These strings must match the property names of LanguageOptionDisplay.
			this.cmbLanguageOptions.DisplayMember = "OptionName";
			this.cmbLanguageOptions.ValueMember = "OptionId";
		}

		/// <summary>
		/// Adds a language option to the list of language options
		/// </summary>
		/// <param name="id">unique id for this language option</param>
		/// <param name="name">The name of the language option</param>
		public void AddLanguageOption(int id, string name)
		{
			this.cmbLanguageOptions.Items.Add(new LanguageOptionDisplay(id, name));
			this.cmbLanguageOptions.SelectedIndex = 0;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Sets the displayed text for the Download and Install menu.
		/// </summary>
		public string DownloadAndInstallText
		{
			set { m_downloadAndInstallText = value; }
		}

		/// <summary>
		/// Sets the status text displayed on the screen
		/// </summary>
		public string StatusText
		{
			set { this.lblStatus.Text = value; }
		}

		/// <summary>
		/// Sets the total space this installation will need.
		/// </summary>
		public int TotalSpaceNeeded
		{
			// value is in MB. The snippet is read when this is set, so SnippetTotalSpaceNeeded
			// must be assigned first.
			set { this.lblInstallationSize.Text = this.m_snippetTotalSpaceNeeded + " " + value.ToString() + " MB"; }
		}

		/// <summary>
		/// Retrieves the id for the currently selected install option.  If no install option is
		/// specified, then it returns 0
		/// </summary>
		public int SelectedInstallLocationId
		{
			get
			{
				if (this.cmbInstallOptions.SelectedItem != null)
				{
					// The cast requires the list to hold only InstallOptionDisplay items, as
					// AddInstallLocation adds them.
					return ((InstallOptionDisplay)(this.cmbInstallOptions.SelectedItem)).OptionId;
				}
				else
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Sets the displayed text for the close application menu.
		/// </summary>
		public string CloseApplicationText
		{
			set { m_closeApplicationText = value; }
		}

		/// <summary>
		/// Sets the displayed text for the retry menu.
		/// </summary>
		public string RetryText
		{
			set { m_retryText = value; }
		}

		/// <summary>
		/// Sets the displayed text for the cancel menu.
		/// </summary>
		public string CancelText
		{
			set { this.m_cancelText = value; }
		}

		/// <summary>
		/// Sets the message text for the shutdown warning
		/// </summary>
		public string ShutdownWarningText
		{
			set { this.m_shutdownWarningText = value; }
		}

		/// <summary>
		/// Sets the header text for the shutdown warning
		/// </summary>
		public string ShutdownWarningHeaderText
		{
			set { this.m_shutdownWarningHeaderText = value; }
		}

		/// <summary>
		/// Sets the "Free" snippet
		/// </summary>
		public string SnippetFree
		{
			set { this.m_snippetFree = value; }
		}

		/// <summary>
		/// Sets the "Install On" snippet
		/// </summary>
		public string SnippetInstallOn
		{
			set { this.lblInstallOptions.Text = value; }
		}

		/// <summary>
		/// Sets the "Total Space Needed" snippet
		/// </summary>
		public string SnippetTotalSpaceNeeded
		{
			set { this.m_snippetTotalSpaceNeeded = value; }
		}

		#region Language Options

		/// <summary>
		/// Sets the displayed text for the EULA Accepted option.
		/// </summary>
		public string EULAAcceptedText
		{
			set { chkAcceptEula.Text = value; }
		}

		/// <summary>
		/// Retrieves the id for the currently selected language option.  If no language option is
		/// specified, then it returns 0
		/// </summary>
		public int SelectedLanguageOptionId
		{
			get
			{
				if (this.cmbLanguageOptions.SelectedItem != null)
				{
					return ((LanguageOptionDisplay)(this.cmbLanguageOptions.SelectedItem)).OptionId;
				}
				else
				{
					return 0;
				}
			}
			set
			{
				int index = 0;
				// Every item is cast to LanguageOptionDisplay, so the list may only hold those.
				// With no match the selection is unchanged. With duplicate ids the last match
				// wins.
				foreach (object item in this.cmbLanguageOptions.Items)
				{
					if (((LanguageOptionDisplay)item).OptionId == value)
					{
						this.cmbLanguageOptions.SelectedIndex = index;
					}
					index++;
				}
			}
		}

		/// <summary>
		/// Sets the displayed text for the Continue menu.
		/// </summary>
		public string ContinueText
		{
			set { m_continueText = value; }
		}

		/// <summary>
		/// Checks whether or not the EULA had been accepted
		/// </summary>
		public bool EULAAccepted
		{
			get { return chkAcceptEula.Checked; }
		}

		/// <summary>
		/// Contains the EULA text string
		/// </summary>
		public string EULAText
		{
			set { txtEula.DisplayText = value; }
		}

		/// <summary>
		/// Sets the text for the description of the language selection input box
		/// </summary>
		public string SelectLanguageText
		{
			set { lblLanguageOptions.Text = value; }
		}
		#endregion

		/// <summary>
		/// Sets the displayed text for the launch commandbar
		/// </summary>
		public string LaunchText
		{
			set { m_launchText = value; }
		}

		#endregion

		#region IActivatable members
		/// <summary>
		/// Makes the lower part of the control visible, allowing the user to select install options.
		/// </summary>
		public void EnableSelectInstallLocation()
		{
			pnlInstallOptionsBg.Visible = true;
			this.cmbInstallOptions.Visible = true;
			this.lblInstallOptions.Visible = true;
			this.lblInstallationSize.Visible = true;
			// Focus moves to the combo so the user can change the location straight away.
			this.cmbInstallOptions.Focus();
		}

		/// <summary>
		/// Makes the lower part of the control invisible, hiding the install options.
		/// </summary>
		public void DisableSelectInstallLocation()
		{
			pnlInstallOptionsBg.Visible = false;
			this.cmbInstallOptions.Visible = false;
			this.lblInstallOptions.Visible = false;
			this.lblInstallationSize.Visible = false;
		}

		/// <summary>
		/// Makes the lower part of the control visible, allowing the user to select language options.
		/// </summary>
		public void EnableSelectLanguageOption()
		{
			this.pnlLanguageOptions.Visible = true;
			this.cmbLanguageOptions.Visible = true;
			this.lblLanguageOptions.Visible = true;
			this.pnlAcceptEULA.Visible = true;
			this.chkAcceptEula.Visible = true;
			this.pnlEULA.Visible = true;
			this.txtEula.Visible = true;
			// The status label shares the top area with the EULA text, so it is hidden while the
			// EULA is shown and restored in DisableSelectLanguageOption.
			this.lblStatus.Visible = false;
			this.txtEula.Focus();
		}

		/// <summary>
		/// Makes the lower part of the control invisible, hiding the language options.
		/// </summary>
		public void DisableSelectLanguageOption()
		{
			this.pnlLanguageOptions.Visible = false;
			this.cmbLanguageOptions.Visible = false;
			this.lblLanguageOptions.Visible = false;
			this.pnlAcceptEULA.Visible = false;
			this.chkAcceptEula.Visible = false;
			this.pnlEULA.Visible = false;
			this.txtEula.Visible = false;
			this.lblStatus.Visible = true;
		}

		/// <summary>
		/// Enables the Download and Install command bar
		/// </summary>
		public void EnableDownloadAndInstall()
		{
			this.EnableCommand(CommandType.DownloadAndInstall);
		}

		/// <summary>
		/// Disables the Download and Install commandbar
		/// </summary>
		public void DisableDownloadAndInstall()
		{
			this.DisableCommand(CommandType.DownloadAndInstall);
		}

		/// <summary>
		/// Enables the close application command bar
		/// </summary>
		public void EnableCloseApplication()
		{
			this.EnableCommand(CommandType.CloseApplication);
		}

		/// <summary>
		/// Disables the close application command bar
		/// </summary>
		public void DisableCloseApplication()
		{
			this.DisableCommand(CommandType.CloseApplication);
		}

		/// <summary>
		/// Enables the retry command bar
		/// </summary>
		public void EnableRetry()
		{
			this.EnableCommand(CommandType.Retry);
		}

		/// <summary>
		/// Disables the retry command bar
		/// </summary>
		public void DisableRetry()
		{
			this.DisableCommand(CommandType.Retry);
		}

		/// <summary>
		/// Enables the cancel command bar
		/// </summary>
		public void EnableCancel()
		{
			this.EnableCommand(CommandType.Cancel);
		}

		/// <summary>
		/// Disables the cancel command bar
		/// </summary>
		public void DisableCancel()
		{
			this.DisableCommand(CommandType.Cancel);
		}

		/// <summary>
		/// Enables the continue command bar
		/// </summary>
		public void EnableContinue()
		{
			this.EnableCommand(CommandType.Continue);
		}

		/// <summary>
		/// Disables the continue command bar
		/// </summary>
		public void DisableContinue()
		{
			this.DisableCommand(CommandType.Continue);
		}

		/// <summary>
		/// Enables the launch command bar
		/// </summary>
		public void EnableLaunch()
		{
			this.EnableCommand(CommandType.Launch);
		}

		/// <summary>
		/// Disables the launch command bar
		/// </summary>
		public void DisableLaunch()
		{
			this.DisableCommand(CommandType.Launch);
		}

		/// <summary>
		/// Sets the mouse cursor to be the wait cursor 
		/// </summary>
		public void EnableWaitCursor()
		{
			Cursor.Current = Cursors.WaitCursor;
		}

		/// <summary>
		/// Returns the mouse cursor to the standard arrow.
		/// </summary>
		public void DisableWaitCursor()
		{
			Cursor.Current = Cursors.Default;
		}
		#endregion

		/// <summary>
		/// Enables the passed in menu command and sets its text label to be the text that corresponds
		/// to this menu item.
		/// </summary>
		/// <param name="command">The command to make visible</param>
		private void EnableCommand(CommandType command)
		{
			// Only two menu slots exist. Each enable fills the first free slot, so a third enable
			// without a disable in between throws. Enabling a command that is already shown takes
			// a second slot rather than being ignored.
			if (m_activeCommandCount >= 2)
				throw new Exception("Too many active command - only two command can be active at the same time");

			if (m_activeCommandCount == 0)
			{
				m_activeCommand1 = command;
				// The text is read from the stored field at this moment. Setting the matching text
				// property later does not relabel a command that is already enabled, so set all
				// command texts before enabling.
				mitCommand1.Text = GetCommandText(command);
				mitCommand1.Enabled = true;
			}
			else
			{
				m_activeCommand2 = command;
				mitCommand2.Text = GetCommandText(command);
				mitCommand2.Enabled = true;
			}
			m_activeCommandCount++;

		}

		/// <summary>
		/// Gets the display text for the passed in command
		/// </summary>
		/// <param name="command">The command to retrieve the display text for</param>
		/// <returns>The display text for the passed in command</returns>
		private string GetCommandText(CommandType command)
		{
			switch (command)
			{
				case CommandType.DownloadAndInstall:
					return m_downloadAndInstallText;
				case CommandType.Retry:
					return m_retryText;
				case CommandType.CloseApplication:
					return m_closeApplicationText;
				case CommandType.Cancel:
					return this.m_cancelText;
				case CommandType.Continue:
					return this.m_continueText;
				case CommandType.Launch:
					return this.m_launchText;
			}
			return "Unknown command";
		}

		/// <summary>
		/// Disables the passed in menu command and makes its placeholder disappear.  The other command or blank command
		/// has its label adjusted to reflect this change.
		/// </summary>
		/// <param name="command">The command to disable.</param>
		private void DisableCommand(CommandType command)
		{
			// Disabling a command that is not in either slot does nothing and leaves the count
			// unchanged.
			if ((m_activeCommand1 == command) || (m_activeCommand2 == command))
			{
				if (m_activeCommand1 == command)
				{
					// With both slots filled, the second command moves into the first slot and the
					// second slot is cleared. mitCommand1 stays enabled and only its text changes.
					if (m_activeCommandCount == 2)
					{
						mitCommand2.Text = "";
						mitCommand2.Enabled = false;
						m_activeCommand1 = m_activeCommand2;
						mitCommand1.Text = GetCommandText(m_activeCommand2);
						m_activeCommand2 = CommandType.None;
					}
					else
					{
						mitCommand1.Text = "";
						mitCommand1.Enabled = false;
						m_activeCommand1 = CommandType.None;
					}
				}

				// After a shift, m_activeCommand2 is None, so this branch does not clear the slot
				// that was just emptied.
				if (m_activeCommand2 == command)
				{
					mitCommand2.Text = "";
					mitCommand2.Enabled = false;
					m_activeCommand2 = CommandType.None;
				}

				m_activeCommandCount--;
			}
		}

		/// <summary>
		/// Raises the appropriate event for the executed command.
		/// </summary>
		/// <param name="command"></param>
		private void ExecuteCommand(CommandType command)
		{
			switch (command)
			{
				case CommandType.DownloadAndInstall:
					if (this.DownloadAndInstall != null)
						this.DownloadAndInstall(this, new System.EventArgs());

					break;

				case CommandType.Retry:
					if (this.Retry != null)
						this.Retry(this, new System.EventArgs());

					break;

				case CommandType.CloseApplication:
					if (this.CloseApplication != null)
						this.CloseApplication(this, new System.EventArgs());

					break;

				case CommandType.Cancel:
					if (this.Cancel != null)
						this.Cancel(this, new System.EventArgs());

					break;

				case CommandType.Continue:
					if (this.Continue != null)
						this.Continue(this, new System.EventArgs());

					break;

				case CommandType.Launch:
					if (this.Launch != null)
						this.Launch(this, new System.EventArgs());
					break;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Contains required default initialization for this form.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.mitCommand1 = new System.Windows.Forms.MenuItem();
			this.mitCommand2 = new System.Windows.Forms.MenuItem();
			this.cmbInstallOptions = new System.Windows.Forms.ComboBox();
			this.lblInstallOptions = new System.Windows.Forms.Label();
			this.lblInstallationSize = new System.Windows.Forms.Label();
			this.pnlInstallOptionsBg = new System.Windows.Forms.PictureBox();
			this.lblLanguageOptions = new System.Windows.Forms.Label();
			this.cmbLanguageOptions = new System.Windows.Forms.ComboBox();
			this.pnlLanguageOptions = new System.Windows.Forms.PictureBox();
			this.pnlAcceptEULA = new System.Windows.Forms.PictureBox();
			this.chkAcceptEula = new System.Windows.Forms.CheckBox();
			this.pnlEULA = new System.Windows.Forms.PictureBox();
			this.applicationList1 = new Installer.ApplicationList();
			this.lblStatus = new System.Windows.Forms.Label();
			this.txtEula = new Installer.ScrollingLabel();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.mitCommand1);
			this.mainMenu1.MenuItems.Add(this.mitCommand2);
			// 
			// mitCommand1
			// 
			this.mitCommand1.Enabled = false;
			this.mitCommand1.Text = "";
			this.mitCommand1.Click += new System.EventHandler(this.mitCommand1_Click);
			// 
			// mitCommand2
			// 
			this.mitCommand2.Enabled = false;
			this.mitCommand2.Text = "";
			this.mitCommand2.Click += new System.EventHandler(this.mitCommand2_Click);
			// 
			// cmbInstallOptions
			// 
			this.cmbInstallOptions.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.cmbInstallOptions.Location = new System.Drawing.Point(5, 244);
			this.cmbInstallOptions.Size = new System.Drawing.Size(231, 20);
			this.cmbInstallOptions.Visible = false;
			this.cmbInstallOptions.SelectedIndexChanged += new System.EventHandler(this.cmbInstallOptions_SelectedIndexChanged);
			// 
			// lblInstallOptions
			// 
			this.lblInstallOptions.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.lblInstallOptions.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblInstallOptions.ForeColor = System.Drawing.Color.Black;
			this.lblInstallOptions.Location = new System.Drawing.Point(5, 228);
			this.lblInstallOptions.Size = new System.Drawing.Size(100, 13);
			this.lblInstallOptions.Text = "Install on:";
			this.lblInstallOptions.Visible = false;
			// 
			// lblInstallationSize
			// 
			this.lblInstallationSize.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.lblInstallationSize.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblInstallationSize.ForeColor = System.Drawing.Color.Black;
			this.lblInstallationSize.Location = new System.Drawing.Point(75, 228);
			this.lblInstallationSize.Size = new System.Drawing.Size(162, 13);
			this.lblInstallationSize.Text = "Free space needed:";
			this.lblInstallationSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lblInstallationSize.Visible = false;
			// 
			// pnlInstallOptionsBg
			// 
			this.pnlInstallOptionsBg.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.pnlInstallOptionsBg.Location = new System.Drawing.Point(3, 224);
			this.pnlInstallOptionsBg.Size = new System.Drawing.Size(234, 40);
			this.pnlInstallOptionsBg.Visible = false;
			// 
			// lblLanguageOptions
			// 
			this.lblLanguageOptions.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.lblLanguageOptions.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblLanguageOptions.ForeColor = System.Drawing.Color.Black;
			this.lblLanguageOptions.Location = new System.Drawing.Point(5, 182);
			this.lblLanguageOptions.Size = new System.Drawing.Size(209, 13);
			this.lblLanguageOptions.Text = "Select language:";
			this.lblLanguageOptions.Visible = false;
			// 
			// cmbLanguageOptions
			// 
			this.cmbLanguageOptions.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.cmbLanguageOptions.Location = new System.Drawing.Point(5, 198);
			this.cmbLanguageOptions.Size = new System.Drawing.Size(231, 20);
			this.cmbLanguageOptions.Visible = false;
			// 
			// pnlLanguageOptions
			// 
			this.pnlLanguageOptions.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.pnlLanguageOptions.Location = new System.Drawing.Point(3, 178);
			this.pnlLanguageOptions.Size = new System.Drawing.Size(234, 40);
			this.pnlLanguageOptions.Visible = false;
			// 
			// pnlAcceptEULA
			// 
			this.pnlAcceptEULA.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.pnlAcceptEULA.Location = new System.Drawing.Point(3, 129);
			this.pnlAcceptEULA.Size = new System.Drawing.Size(233, 19);
			this.pnlAcceptEULA.Visible = false;
			// 
			// chkAcceptEula
			// 
			this.chkAcceptEula.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.chkAcceptEula.ForeColor = System.Drawing.Color.Black;
			this.chkAcceptEula.Location = new System.Drawing.Point(5, 130);
			this.chkAcceptEula.Size = new System.Drawing.Size(200, 18);
			this.chkAcceptEula.Text = "I accept the EULA";
			this.chkAcceptEula.Visible = false;
			this.chkAcceptEula.CheckStateChanged += new System.EventHandler(this.chkAcceptEula_CheckStateChanged);
			// 
			// pnlEULA
			// 
			this.pnlEULA.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.pnlEULA.Location = new System.Drawing.Point(3, 3);
			this.pnlEULA.Size = new System.Drawing.Size(234, 40);
			this.pnlEULA.Visible = false;
			// 
			// applicationList1
			// 
			this.applicationList1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.applicationList1.Location = new System.Drawing.Point(3, 53);
			this.applicationList1.Size = new System.Drawing.Size(234, 119);
			this.applicationList1.Text = "applicationList1";
			// 
			// lblStatus
			// 
			this.lblStatus.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.lblStatus.ForeColor = System.Drawing.Color.White;
			this.lblStatus.Location = new System.Drawing.Point(4, 4);
			this.lblStatus.Size = new System.Drawing.Size(232, 45);
			// 
			// txtEula
			// 
			this.txtEula.DisplayText = "";
			this.txtEula.Location = new System.Drawing.Point(3, 3);
			this.txtEula.Size = new System.Drawing.Size(233, 29);
			this.txtEula.Text = "scrollingLabel21";
			this.txtEula.Visible = false;
			// 
			// MainForm
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(45)), ((System.Byte)(99)), ((System.Byte)(139)));
			this.ClientSize = new System.Drawing.Size(240, 294);
			this.Controls.Add(this.txtEula);
			this.Controls.Add(this.chkAcceptEula);
			this.Controls.Add(this.pnlAcceptEULA);
			this.Controls.Add(this.lblLanguageOptions);
			this.Controls.Add(this.cmbLanguageOptions);
			this.Controls.Add(this.pnlLanguageOptions);
			this.Controls.Add(this.lblInstallationSize);
			this.Controls.Add(this.lblInstallOptions);
			this.Controls.Add(this.cmbInstallOptions);
			this.Controls.Add(this.applicationList1);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.pnlInstallOptionsBg);
			this.Controls.Add(this.pnlEULA);
			this.Location = new System.Drawing.Point(0, 0);
			this.Menu = this.mainMenu1;
			this.Text = "TeamCalendar Installation";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
		}

		static void Main()
		{
            // If a wceload process is still running, startup blocks until it exits before the
            // controller and its form are created.
            if (CABInstaller.IsWceLoadRunning)
            {
                Cursor.Current = Cursors.Default;
                CABInstaller.WaitForWceLoadToShutDown();
            }
            // The controller supplies the form that the message loop runs, and Run returns when
            // that form closes.
            IController controller = new Controller();
			System.Windows.Forms.Application.Run(controller.MainDisplay());
		}

		public class InstallOptionDisplay
		{
			private int m_id;
			private string m_name;

			/// <summary>
			/// Gets and sets the option id.
			/// </summary>
			public int OptionId
			{
				get { return m_id; }
				set { m_id = value; }
			}

			/// <summary>
			/// Gets and sets the option name
			/// </summary>
			public string OptionName
			{
				get { return m_name; }
				set { m_name = value; }
			}

			public InstallOptionDisplay(int id, string name)
			{
				m_id = id;
				m_name = name;
			}
		}

		public class LanguageOptionDisplay
		{
			private int m_id;
			private string m_name;

			/// <summary>
			/// Gets and sets the option id.
			/// </summary>
			public int OptionId
			{
				get { return m_id; }
				set { m_id = value; }
			}

			/// <summary>
			/// Gets and sets the option name
			/// </summary>
			public string OptionName
			{
				get { return m_name; }
				set { m_name = value; }
			}

			public LanguageOptionDisplay(int id, string name)
			{
				m_id = id;
				m_name = name;
			}
		}

		/// <summary>
		/// None marks an empty menu slot. ExecuteCommand raises no event for it.
		/// </summary>
		private enum CommandType
		{
			None,
			DownloadAndInstall,
			CloseApplication,
			Retry,
			Cancel,
			Continue,
			Launch
		}

		/// <summary>
		/// Fires for every index change, including the selection reset after each
		/// AddInstallLocation.
		/// </summary>
		private void cmbInstallOptions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.SelectedInstallLocationChanged != null)
				this.SelectedInstallLocationChanged(this, new System.EventArgs());
		}

		/// <summary>
		/// Dispatches whatever command occupies the slot now. After a shift in DisableCommand, the
		/// first menu item runs the command that used to be on the second.
		/// </summary>
		private void mitCommand1_Click(object sender, System.EventArgs e)
		{
			this.ExecuteCommand(m_activeCommand1);
		}

		private void mitCommand2_Click(object sender, System.EventArgs e)
		{
			this.ExecuteCommand(m_activeCommand2);
		}

		private void chkAcceptEula_CheckStateChanged(object sender, System.EventArgs e)
		{
			if (EULAAcceptedStateChanged != null)
				EULAAcceptedStateChanged(this, new System.EventArgs());
		}

	}
}
