/*
 * Shows text that may be taller than the control: an inner label holds the wrapped text, and a
 * vertical scroll bar on the right edge shifts it upward. Setting DisplayText counts wrapped lines
 * by measuring words against the label width, sizes the label at 18 pixels per line and enables
 * the bar only when the label overflows. Up and Down keys page by the control's height and raise
 * TransferControlUp or TransferControlDown at the ends.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace Installer
{
	public class ScrollingLabel : System.Windows.Forms.Control
	{
        #region Fields
        private string m_text="";
        /// <summary>
        /// Width at the last text measurement; resizes within 20 pixels of it skip re-measuring.
        /// </summary>
        private int m_originalSize=0;
        /// <summary>
        /// Bottom value set by the last Down-key clamp, compared on the next clamp.
        /// </summary>
        private int previousValue = 0;
        private Label m_label;        
        private VScrollBar m_scrollBar;
        #endregion        
        
        #region Properties
        public string DisplayText
        {
            get { return m_text; }
            set { 
                m_text = value;
                m_label.Text = m_text;
                UpdateTextSize();
            }
        }
        #endregion
        #region Events
        public event System.EventHandler TransferControlUp;        
        public event System.EventHandler TransferControlDown;        
        #endregion
        
        #region Constructor        
        public ScrollingLabel()
        {
            InitializeComponent();
            
            this.Resize += new EventHandler(ScrollingLabel_Resize);
            //
            // m_label
            //
            m_label = new Label();            
            Controls.Add(m_label);            
            //
            // m_scrollBar
            //
            m_scrollBar = new VScrollBar();
            m_scrollBar.Enabled = false;
            m_scrollBar.LargeChange = 50;
            m_scrollBar.SmallChange = 20;
            Controls.Add(m_scrollBar);
            m_scrollBar.ValueChanged += new EventHandler(m_scrollBar_ValueChanged);
            //
            //this
            //
            this.BackColor = Color.FromArgb(45,99,139);
            //
            // m_label
            //
            m_label.BackColor = Color.FromArgb(45,99,139);
            m_label.ForeColor = Color.White;
            m_label.Font = new System.Drawing.Font("Tahoma",8,FontStyle.Regular);

            this.KeyDown += new KeyEventHandler(ScrollingLabel_KeyDown);
        }

        private void ScrollingLabel_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.KeyCode == Keys.Up)
            {
                if(m_scrollBar.Value > m_scrollBar.Minimum)
                {
                    // With Minimum left at 0 this pages up while more than a page remains, else
                    // clamps: at height 100, value 150 becomes 50 and value 80 becomes 0.
                    if(m_scrollBar.Minimum + m_scrollBar.Value > m_scrollBar.LargeChange)
                        m_scrollBar.Value -=  m_scrollBar.LargeChange;
                    else
                        m_scrollBar.Value = m_scrollBar.Minimum;
                }
                else
                {
                    // Only a press made while already at the top raises TransferControlUp, not the
                    // press that reaches it.
                    if(m_scrollBar.Value == m_scrollBar.Minimum)
                    {
                        //Transfer control
                        TransferControlUp(this,new EventArgs());
                    }
                }               
            }
            if(e.KeyCode == Keys.Down)
            {                
                // the last value that shows the bottom of the text: the range less one page
                int bottom = m_scrollBar.Maximum - m_scrollBar.LargeChange + 1;
                if(m_scrollBar.Value < bottom )
                {                    
                    // Example: a label 300 high gives Maximum 299 and a control 100 high gives
                    // bottom 200; presses from 0 go to 100, then clamp to 200, then the next press
                    // raises TransferControlDown.
                    if(bottom - m_scrollBar.Value > m_scrollBar.LargeChange)
                        m_scrollBar.Value +=  m_scrollBar.LargeChange;
                    else
                    {
                        m_scrollBar.Value = bottom;
                        // previousValue changes only in this branch, so if an earlier clamp
                        // already set the same bottom, this clamp raises TransferControlDown in
                        // the same press.
                        if(previousValue == m_scrollBar.Value)
                        {
                            TransferControlDown(this,new EventArgs());
                        }
                        previousValue = m_scrollBar.Value;
                    }
                }
                else 
                    if(m_scrollBar.Value == bottom)
                    {
                        TransferControlDown(this,new EventArgs());
                    }
            }
        }
        #endregion        
        
        #region Methods
        private void ScrollingLabel_Resize(object sender, EventArgs e)
        {
            m_scrollBar.LargeChange = this.Height;
            //
            // m_scrollBar
            //
            m_scrollBar.Width = 10;
            m_scrollBar.Height = this.Height;
            m_scrollBar.Left = this.Width-10;
            
            // Only width changes of more than 20 pixels from the last measurement re-wrap:
            // measured at 200, a width of 215 keeps the layout and 225 re-measures; height-only
            // changes keep the current bar state.
            if(m_text != "")
            {
                if(this.Size.Width < m_originalSize-20 || this.Size.Width > m_originalSize+20 )
                {
                    UpdateTextSize();
                }
            }
        }
        private void UpdateTextSize()
        {
            m_originalSize = this.Size.Width;                        
            // The width is set before counting because CalculateNumberOfLines wraps against
            // m_label.Width, leaving 10 pixels for the bar.
            m_label.Size = new System.Drawing.Size(this.Width-10, 10);
            int lines = CalculateNumberOfLines(m_label.Text);
            int newHeight = lines*18;
            m_label.Size = new System.Drawing.Size(this.Width-10, newHeight);
            if(newHeight-this.Height > 0)
            {
                // Example: 5 lines give 90 pixels; on a 60-pixel control the bar gets Maximum 89,
                // so with a 60 page the bottom value is 30, the hidden overflow.
                m_scrollBar.Maximum = m_label.Height-1;
                m_scrollBar.Enabled = true;    
            }            
            else
            {
                m_scrollBar.Enabled = false;
            }            
        }
        private void m_scrollBar_ValueChanged(object sender, EventArgs e)
        {
            m_label.Top = -1*m_scrollBar.Value;
        }
        /// <summary>
        /// Measuring surface valid only while CalculateNumberOfLines runs, which creates and
        /// disposes it; MeasureString relies on it.
        /// </summary>
        private Graphics m_g;
        /// <summary>
        /// Greedy word wrap: tokens (a word, one space, text before a CRLF, or a CRLF) join the
        /// current line until it gets wider than the label, which counts a line and retries the
        /// token. Each CRLF counts a line, a trailing partial line one more, and empty text gives
        /// 0.
        /// </summary>
        private int CalculateNumberOfLines(string originalText)
        {
            Bitmap bitmap = new Bitmap(1, 1);
            m_g = Graphics.FromImage(bitmap);
            
            string originalString = originalText;
            string testString = "";            
            
            string newText = "";
            int lines = 0;                       


            int nextIndexOfReturn = 0;
            int nextIndexOfSpace = 0;

            bool ending=false;
            while(originalString != "")
            {
                ending = false;
                
                nextIndexOfReturn = originalString.IndexOf("\r\n");
                nextIndexOfSpace = originalString.IndexOf(' ');
                
                // Takes text up to the next space when it comes before any CRLF or there is no
                // CRLF; a CRLF at the start is taken as a break, otherwise the text before it.
                if((nextIndexOfReturn > nextIndexOfSpace && nextIndexOfSpace != -1) || nextIndexOfReturn == -1)
                {
                    if(nextIndexOfSpace == -1)
                        newText = originalString;
                    else if(nextIndexOfSpace == 0)
                        newText = originalString.Substring(0,1);
                    else
                        newText = originalString.Substring(0,nextIndexOfSpace);
                }
                else if(nextIndexOfReturn == 0)
                {
                    newText = originalString.Substring(0, Math.Min(2, originalString.Length));
                    ending = true;
                }
                else
                    newText = originalString.Substring(0, nextIndexOfReturn);

                if(ending)
                {                    
                    lines ++;
                    testString = "";
                    originalString = originalString.Substring(newText.Length);                    
                }
                else
                {
                    testString += newText;
                    // A token alone never breaks, so an overlong word fills its own line and the
                    // loop advances; if "ab " fits but "ab cd" does not, lines reaches 1 here and
                    // "cd" starts the next line.
                    if(MeasureString(testString) > m_label.Width && testString != newText)
                    {
                        lines ++;
                        testString = "";                                            
                    }
                    else
                    {
                        originalString = originalString.Substring(newText.Length);
                    }
                }                
            }
            if(testString != "")
                lines ++;
            m_g.Dispose();
            bitmap.Dispose();
            return lines;
        }
        private int MeasureString(string text)
        {
            return (int)m_g.MeasureString(text, m_label.Font).Width;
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
