// Stand-in for the Compact Framework's InputPanel (the device's soft keyboard, the SIP),
// so that the installer's forms run on a desktop. It holds the panel's state; no keyboard is drawn.
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
	/// <summary>
	/// The soft input panel of the device.
	/// </summary>
	public class InputPanel
	{
		#region Fields
		/// <summary>
		/// The height of the soft keyboard on a Pocket PC screen.
		/// </summary>
		private const int PanelHeight = 80;
		private bool m_enabled = false;
		#endregion

		#region Events
		/// <summary>
		/// Raised when the panel is shown or hidden.
		/// </summary>
		public event EventHandler EnabledChanged;
		#endregion

		#region Properties
		/// <summary>
		/// Shows or hides the panel.
		/// </summary>
		public bool Enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled != value)
				{
					m_enabled = value;
					if (EnabledChanged != null)
					{
						EnabledChanged(this, new EventArgs());
					}
				}
			}
		}

		/// <summary>
		/// The part of the screen that the panel leaves free.
		/// </summary>
		public Rectangle VisibleDesktop
		{
			get
			{
				Rectangle desktop = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
				if (m_enabled)
				{
					desktop.Height -= PanelHeight;
				}
				return desktop;
			}
		}
		#endregion
	}
}
