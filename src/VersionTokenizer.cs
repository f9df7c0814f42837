using System;

namespace Installer
{
	/// <summary>
	/// Summary description for VersionTokenizer.
	/// </summary>
	public class VersionTokenizer
	{
		#region Constructors

		#region VersionTokenizer
		/// <summary>
		/// Constructor.
		/// </summary>
		public VersionTokenizer()
		{
		}
		#endregion

		#endregion

		#region Fields

		#region m_data
		/// <summary>
		/// The data (string version x.x.x) being tokenized.
		/// </summary>
		private string m_data;
		#endregion

		#region m_delimeter
		/// <summary>
		/// The data (string version x.x.x) delimeter.
		/// </summary>
		private string m_delimeter;
		#endregion

		#region m_tokens
		/// <summary>
		/// The data (string version x.x.x) tokens.
		/// </summary>
		private string[] m_tokens;
		#endregion

		#region m_major
		/// <summary>
		/// The data (string version x.x.x) major.
		/// </summary>
		private int m_major;
		#endregion

		#region m_minor
		/// <summary>
		/// The data (string version x.x.x) minor.
		/// </summary>
		private int m_minor;
		#endregion

		#region m_build
		/// <summary>
		/// The data (string version x.x.x) bulid.
		/// </summary>
		private int m_build;
		#endregion

		#region m_revision
		/// <summary>
		/// The data (string version x.x.x) revision.
		/// </summary>
		private int m_revision;
		#endregion

		#endregion

		#region Properties

		#region Major
		/// <summary>
		/// The data (string version x.x.x) major.
		/// </summary>
		public int Major
		{
			// Perform action.
			get {return m_major;}
		}
		#endregion

		#region Minor
		/// <summary>
		/// The data (string version x.x.x) minor.
		/// </summary>
		public int Minor
		{
			// Perform action.
			get {return m_minor;}
		}
		#endregion

		#region Build
		/// <summary>
		/// The data (string version x.x.x) build.
		/// </summary>
		public int Build
		{
			// Perform action.
			get {return m_build;}
		}
		#endregion

		#region Revision
		/// <summary>
		/// The data (string version x.x.x) revision.
		/// </summary>
		public int Revision
		{
			// Perform action.
			get {return m_revision;}
		}
		#endregion

		#endregion

		#region Methods

		#region setData
		/// <summary>
		/// The the data (string version x.x.x).
		/// </summary>
		public void setData(string strdata)
		{

			#region Setup Vars

			// Set the data.
			init(strdata, ".");

			#endregion
		}
		#endregion

		#region init
		/// <summary>
		/// The the data (string version x.x.x).
		/// </summary>
		private void init(string strdata, string delim)
		{

			#region Setup Vars

			// Set the data.
			m_data = strdata;

			// Set the delimeter.
			m_delimeter = delim;

			// Set the tokens.
			m_tokens = m_data.Split(m_delimeter.ToCharArray());

			// Set the major.
			m_major = Int32.Parse(m_tokens[0]);

			// Set the minor.
			m_minor = Int32.Parse(m_tokens[1]);

			// Set the build.
			m_build = Int32.Parse(m_tokens[2]);

			// Determine what to do
			if(m_tokens.Length > 3)
			{
				// Set the revision.
				m_revision = Int32.Parse(m_tokens[3]);
			}
			else
			{
				// Set the revision.
				m_revision = 0;
			}



			#endregion
		}
		#endregion

		#endregion
	}
}
