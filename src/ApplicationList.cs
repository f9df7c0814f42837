using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Microsoft.WindowsCE.Forms;
namespace Installer
{
	/// <summary>
	/// Summary description for ApplicationList.
	/// </summary>
	public class ApplicationList : System.Windows.Forms.Control
	{
		#region Fields
		#region m_applicationDataItemList
		/// <summary>
		/// The application data item list.
		/// </summary>
		private System.Collections.ArrayList m_applicationDataItemList = new System.Collections.ArrayList();
		#endregion

		#region m_applicationDisplayItemList
		/// <summary>
		/// The application display item list.
		/// </summary>
		private ApplicationListItemList m_applicationDisplayItemList = new ApplicationListItemList();
		#endregion

		#region m_scrollOffset
		/// <summary>
		/// The scroll offset.
		/// </summary>
		int m_scrollOffset = 0;
		#endregion

		private System.Windows.Forms.VScrollBar vsbScrollBar;
		/// <summary>
		/// m_visibleElements counts the whole 42-pixel rows that fit the height. m_halfElement is
		/// set when a partly visible row remains below them.
		/// </summary>
		private int m_visibleElements;
		private bool m_halfElement;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region Delegates
		#region TransferControl (EventHandler)
		/// <summary>
		/// The TransferControl delegate, this gets raised when the user
		/// scrolls beyond the last item in the list, if the handler is
		/// implemented more items gets added to the list.
		/// </summary>
		public event EventHandler TransferControl;
		#endregion
		#endregion
		#region Constructors

		#region ApplicationList
		/// <summary>
		/// Constructor.
		/// </summary>
		public ApplicationList()
		{ 
			// Add element.
			this.InitializeComponent();

			// Subscribe to the events.
			this.Resize += new EventHandler(ApplicationList_Resize);
			this.KeyDown += new KeyEventHandler(ApplicationList_KeyDown);

			// Set the background color.
			this.BackColor = Color.FromArgb(45,99,139);
		}

		private void ApplicationList_KeyDown(object sender, KeyEventArgs e)
		{
			// Up and Down move the scroll position one row. At either end, or when the scroll bar
			// is hidden, TransferControl is raised instead so the host can act.
			if (e.KeyCode == Keys.Down)
			{
				if (vsbScrollBar.Value < vsbScrollBar.Maximum && vsbScrollBar.Visible)
				{
					// If we have not scrolled down fully yet we scroll by 1 positions per click
					vsbScrollBar.Value += 1;
				}
				else if (TransferControl != null)
				{
					// if we are at the bottom of the list raiese a event to tell host to add more items to the list
					TransferControl(this, new EventArgs());
				}
			}

			if (e.KeyCode == Keys.Up)
			{
				if (vsbScrollBar.Value > vsbScrollBar.Minimum && vsbScrollBar.Visible)
				{
					// If we have not scrolled to top yet we scroll up 1 positions per click
					vsbScrollBar.Value -= 1;
				}
				else if (TransferControl != null)
				{
					// if we are at the top of the list raiese a event to tell host to add more items to the list
					TransferControl(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Resize the custom controls which paints the arrow, and the scrollbar.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ApplicationList_Resize(object sender, EventArgs e)
		{
			// Rows leave room for the scroll bar only while it is shown.
			int scrollBarWidth = 0;
			if (vsbScrollBar.Visible)
			{
				scrollBarWidth = vsbScrollBar.Width;
			}

			foreach (ApplicationListItem applicationListItem in m_applicationDisplayItemList)
			{
				applicationListItem.Width = this.Width - scrollBarWidth;
			}

			// set the size of the custom scrollbar
			vsbScrollBar.Left = this.Width - vsbScrollBar.Width;
			vsbScrollBar.Height = this.Height;
			// The row count depends on the height, so the rows and the scroll bar range are
			// rebuilt after every resize.
			CalculateVisibleItems();
		}
		#endregion

		#endregion

		#region Methods

		#region UpdateList
		/// <summary>
		/// Updates the list.
		/// </summary>
		private void UpdateList()
		{
			// update the content of the visible controls
			for (int i = 0; i < m_applicationDisplayItemList.Count; i ++)
			{
				// Row i shows data item i + m_scrollOffset when that item exists and the row is a
				// whole row or the one partial row. All other rows are hidden. Example: a height
				// of 100 gives 2 whole rows plus a partial one, so with offset 1 and 5 items the
				// rows show items 1, 2 and 3.
				if ((m_applicationDataItemList.Count > i + m_scrollOffset) && ((m_visibleElements > i) || (m_visibleElements == i && m_halfElement)))
				{
					UpdateListItem(m_applicationDisplayItemList[i], (ApplicationDataItem)(m_applicationDataItemList[i + m_scrollOffset]));					
				}
				else
				{
					m_applicationDisplayItemList[i].Visible = false;
				}
			}
		}
		#endregion

		#region UpdateApplication
		/// <summary>
		/// Will update the applications data.
		/// </summary>
		/// <param name="applicationListItem">The list to update.</param>
		/// <param name="applicationDataItem">The data to update with.</param>
		private void UpdateListItem(ApplicationListItem applicationListItem, ApplicationDataItem applicationDataItem)
		{
			// Update with the new data.
			applicationListItem.ApplicationName  = applicationDataItem.Name;
			applicationListItem.Progress = applicationDataItem.PercentCompleted;
			applicationListItem.Status = applicationDataItem.Status;
			applicationListItem.Visible = true;
		}
		#endregion

		#region CalculateVisibleItems
		/// <summary>
		/// Rows are 42 pixels apart. Example: a height of 130 gives 3 whole rows and 4 spare
		/// pixels, so m_halfElement is true and 4 rows are created. With 10 items the scroll bar
		/// maximum is 10 - 3 = 7, where items 7 to 9 fill the whole rows. That maximum can be
		/// reached because LargeChange is 1.
		/// </summary>
		private void CalculateVisibleItems()
		{
			m_visibleElements = this.Height / 42;

			if (this.Height % 42 > 0)
				m_halfElement = true;
			else
				m_halfElement = false;

			// if we have more items than can be visibile at once, make scroll bar visibile
			if ((m_visibleElements < m_applicationDataItemList.Count))
			{
				vsbScrollBar.Maximum = m_applicationDataItemList.Count - m_visibleElements;
				vsbScrollBar.Visible = true;
			}
			else
			{
				// below minimum, hide scrollbar
				vsbScrollBar.Visible = false;
			}
			
			// Runs after the scroll bar's visibility is decided, since the new rows are narrowed
			// by its width.
			CreateItems();
		}
		#endregion

		#region CreateItems
		/// <summary>
		/// Disposes every row control and builds new ones. They start hidden and UpdateList fills
		/// them.
		/// </summary>
		private void CreateItems()
		{
			// clear out the previously loaded applications controls
			foreach (ApplicationListItem application in m_applicationDisplayItemList)
			{
				this.Controls.Remove(application);
				application.Dispose();
			}			

			m_applicationDisplayItemList.Clear();
			// check if the scrollbar should be included when making the user controls
			int scrollBarWidth = 0;
			if (vsbScrollBar.Visible)
			{
				scrollBarWidth = vsbScrollBar.Width;
			}
			
			// the last row, when only part of it fits, is shown too
			for (int i = 0; i < m_visibleElements + (m_halfElement ? 1 : 0); i++)
			{	
				ApplicationListItem item = new ApplicationListItem();
				item.Size = new Size(this.Width - scrollBarWidth, 40);
				// Each row is 40 pixels high and starts 2 pixels into its 42-pixel slot: row 0 at
				// y 2, row 1 at y 44.
				item.Location = new Point(0, (i)*42 + 2);
				item.Visible = false;
				item.BackColor = Color.WhiteSmoke;
				
				// add the control to the list of applications
				m_applicationDisplayItemList.Add(item);

				// and to the application
				this.Controls.Add(item);
				item.BringToFront();
			}
		}
		#endregion

		#region ScrollToVisible
		/// <summary>
		/// Scroll the list to make the item visible
		/// </summary>
		/// <param name="dataItemIndex">The index of the item</param>
		private void ScrollToVisible(int dataItemIndex)
		{
			//calculate how close the item is to the bottom
			if ((m_applicationDataItemList.Count - dataItemIndex) > m_visibleElements)
			{
				//the offset is high enough to make the item appear at the bottom
				m_scrollOffset = dataItemIndex;
			}
			else
			{
				// the item will end up in the middle somewhere, so scroll to the bottom instead
				m_scrollOffset = m_applicationDataItemList.Count - m_visibleElements;
			}

			// all items fit, so stay at the top
			if (m_scrollOffset < 0)
			{
				m_scrollOffset = 0;
			}

			// The item goes to the top row when enough items follow it; otherwise the end of the
			// list is shown. Example: with 10 items and 3 whole rows, index 2 gives offset 2 and
			// index 8 gives offset 7. The scroll bar's handler copies the value back and redraws
			// only when the value changes.
			vsbScrollBar.Value = m_scrollOffset;
		}
		#endregion

		#region AddItem
		/// <summary>
		/// Include a resource in the loaded resource list
		/// </summary>
		/// <param name="id">The if of the item in database</param>
		/// <param name="name">The name of the resource to be included in the loaded recource list</param>
		public void AddItem(int id, string name)
		{
			//add the loaded resource to our storage
			m_applicationDataItemList.Add(new ApplicationDataItem(id, name));
			// The item count changed, so the row count and scroll bar range are recalculated
			// before the rows are refilled.
			CalculateVisibleItems();
			UpdateList();
		}
		#endregion

		#region UpdateItem
		/// <summary>
		/// Update a resource item in the list which controls the resources.
		/// </summary>
		/// <param name="id">The id which shall be updated</param>
		/// <param name="percentCompleted">The percent which have been loaded</param>
		public void UpdateItem(int id, int percentCompleted)
		{
			// We use this variable to get the index of the modifyed piece of data
			int indx = 0;

			// loop through all loaded and search for the requested item
			foreach (object dataItem in m_applicationDataItemList)
			{
				// assume that the item is found and cast it into an application data type
				ApplicationDataItem applicationData = (ApplicationDataItem)dataItem;
				// Only the first item with this id is changed.
				if (applicationData.Id == id)
				{
					// if the item is founde, update it
					applicationData.PercentCompleted = percentCompleted;
					break;
				}
				else 
				{
					// if the item is not found, increment the index
					indx++;
				}
			}
			
			// An id not in the list leaves indx equal to the item count, which scrolls to the end
			// of the list. UpdateList runs here because an unchanged scroll value raises no event.
			ScrollToVisible(indx);
			UpdateList();
		}
		#endregion

		#region UpdateItemStatus
		/// <summary>
		/// Update the status of a single item.
		/// </summary>
		/// <param name="id">The id of the item which message shall be updated</param>
		/// <param name="status">The message, a short description of where in the process the installator is.</param>
		public void UpdateItemStatus(int id, String status)
		{
			// We use this variable to get the index of the modifyed piece of data
			int indx = 0;

			// loop through all loaded and search for the requested item
			foreach (object dataItem in m_applicationDataItemList)
			{
				// assume that the item is found and cast it into an application data type
				ApplicationDataItem applicationData = (ApplicationDataItem)dataItem;
				// Only the first match is changed. An unknown id scrolls to the end, as in
				// UpdateItem.
				if (applicationData.Id == id)
				{
					// if the item is founde, update it
					applicationData.Status = status;
					break;
				}
				else 
				{
					// if the item is not found, increment the index
					indx++;
				}
			}

			// Scroll to the visible.
			ScrollToVisible(indx);

			// Update the list with the data.
			UpdateList();
		}
		#endregion

		#region ClearList
		/// <summary>
		/// Clear the list
		/// </summary>
		public void ClearList()
		{
			m_applicationDataItemList.Clear();
			// back to the top, for the items that come next (the scroll bar's handler sets the offset)
			vsbScrollBar.Value = 0;
			// With no data left, every row is hidden.
			UpdateList();
		}
		#endregion

		#region Displose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region InitializeComponent
		/// <summary>
		/// Initialize the component.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			// add the scrollbar
			this.vsbScrollBar = new System.Windows.Forms.VScrollBar();
			this.vsbScrollBar.Size = new Size(10, this.Height);
			this.vsbScrollBar.Location = new Point(this.Width - 10, 0);
			this.vsbScrollBar.ValueChanged += new EventHandler(vsbScrollBar_ValueChanged);
			this.vsbScrollBar.SmallChange = 1;
			this.vsbScrollBar.LargeChange = 1;
			this.Controls.Add(this.vsbScrollBar);

			// set the background color of the wall
			this.BackColor = Color.FromArgb(164,181,190);
		}
		#endregion

		#region vsbScrollBar_ValueChanged
		/// <summary>
		/// The event listener for then the scrollbar value is changed
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void vsbScrollBar_ValueChanged(object sender, EventArgs e)
		{
			// set the scrolloffset to the value of the scrollbar and update list to reflect the offsetvalue
			m_scrollOffset = vsbScrollBar.Value;
			UpdateList();
		}
		#endregion

		#region OnPaint
		/// <summary>
		/// The paint, this shall have been used to draw the arrow
		/// this functionality moved to the host class and the 
		/// animation is placed in the control instead. The list redraw
		/// is implemented for backward compatibility of the supplied
		/// control for use on the CF 2.0
		/// </summary>
		/// <param name="pe"></param>
		protected override void OnPaint(PaintEventArgs pe) 
		{
			base.OnPaint(pe);
			UpdateList();
		}
		#endregion
		#endregion
		#region Classes

		#region Class ApplicationDataItem
		/// <summary>
		/// Holds the state of one listed item. Progress starts at 0 and the status stays null until
		/// it is set.
		/// </summary>
		private class ApplicationDataItem
		{
			#region Fields
			private int m_id;
			private string m_name;
			private int m_percentCompleted;
			private string m_status;
			private bool m_visible;
			#endregion

			#region Properties
			public int Id
			{
				get { return m_id; }
				set { m_id = value; }
			}

			public string Name
			{
				get { return m_name; }
				set { m_name = value; }
			}

			public int PercentCompleted
			{
				get { return m_percentCompleted; }
				set { m_percentCompleted = value; }
			}

			public string Status
			{
				get { return m_status; }
				set { m_status = value; }
			}

			public bool Visible
			{
				get { return m_visible; }
				set { m_visible = value; }
			}
			#endregion

			#region Constructors
			public ApplicationDataItem(int id, string name)
			{
				this.m_id = id;
				this.m_name = name;
				this.m_percentCompleted = 0;
			}
			#endregion
		}
		#endregion
		#endregion
	}
}
