using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;

namespace Installer
{
	/// <summary>
	/// Class which determine generic information about the device such as Operating system and platform type (Pocket PC or SmartPhone)
	/// </summary>
	public class SystemProperties
	{
		private OperatingSystemType m_operatingSystem;
		private PlatformType m_platform;
		private string m_cultureInfo;
		/// <summary>
		/// Action code passed to SystemParametersInfo to ask for the platform type as a string.
		/// </summary>
		private const uint SPI_GETPLATFORMTYPE = 0x101;
		private const uint PlatformBufferSize = 256;

		#region Constructors
		/// <summary>
		/// Contructor
		/// </summary>
		public SystemProperties()
		{
			// Init platform verify
			m_operatingSystem = OperatingSystemType.WM6;
			// Every path of PopulateOsAndPlatformType sets both fields, so these defaults never
			// survive a completed construction.
			m_platform = PlatformType.PocketPC;
			// The culture name is taken once here, so later changes to CurrentCulture are not
			// seen.
			m_cultureInfo = CultureInfo.CurrentCulture.Name;

			// Init with correct values.
			PopulateOsAndPlatformType();
		}
		#endregion

		#region DllImports

		#region SystemParametersInfo

		/// <summary>
		/// coredll.dll exists only on Windows CE, so this call resolves only on the device.
		/// </summary>
		[DllImport("coredll.dll")]
		private static extern bool SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);

		#endregion

		#endregion
		
		#region Properties

		#region OperatingSystem
		/// <summary>
		/// Property which determine what kind of operating system the Devdice runs, current values are OperatingSystemType.WM6, OperatingSystemType.WM5, OperatingSystemType.WM2003 or OperatingSystemType.Unknown
		/// </summary>
		public OperatingSystemType OperatingSystem
		{
			// Return the value.
			get {return m_operatingSystem;}
		}
		#endregion

		#region PlatForm
		/// <summary>
		/// Property which determine the platform type of the Device, for now are PlatformType.PocketPC and PlatformType.SmartPhone.
		/// </summary>
		public PlatformType PlatForm
		{
			// Return the value.
			get {return m_platform;}
		}
		#endregion

		#region Language
		/// <summary>
		/// Get the language from the culture info.
		/// </summary>
		private string Language
		{
			// Return the value.
			get {return m_cultureInfo;}
		}
		#endregion
		#endregion

		#region Methods
		#region PopulateOsAndPlatformType
		/// <summary>
		/// This method calculates what kind of OS and platform the device runs.
		/// </summary>
		private void PopulateOsAndPlatformType()
		{
			// Get the platform using an API call.
			StringBuilder lszValue = new StringBuilder((int)PlatformBufferSize);
			// uiParam must match the StringBuilder capacity. The return value is ignored, so a
			// failed call leaves the buffer empty and the switch below gives Unknown.
			SystemParametersInfo(SPI_GETPLATFORMTYPE,PlatformBufferSize,lszValue,0); 
                
			// Performa a switch for the platform type.
			switch(lszValue.ToString())
			{
				// We have a pocket PC device.
				case "PocketPC":
					m_platform = PlatformType.PocketPC;
					break;
				// We have a smartphone powered device.
				case "SmartPhone":
					m_platform = PlatformType.SmartPhone;
					break;
				// Otherwise unknown.
				default:
					// The match is exact and case-sensitive, so any other spelling counts as
					// Unknown.
					m_platform = PlatformType.Unknown;
					break;			
			}
			// Check the major version of the operating system
			if (Environment.OSVersion.Version.Major == 5)
			{
				// WM5 or higher, check if we have WM6
				if (Environment.OSVersion.Version.Minor == 2)
				{
					// Only 5.2 counts as WM6; for example 5.1 gives WM5.
					m_operatingSystem = OperatingSystemType.WM6;
				}
				else
				{
					m_operatingSystem = OperatingSystemType.WM5;
				}
			}
			else if (Environment.OSVersion.Version.Major == 4)
			{
				// Any minor version under major 4 counts as WM2003.
				m_operatingSystem = OperatingSystemType.WM2003;
			}
			else
			{
				// any other version is unknown
				m_operatingSystem = OperatingSystemType.Unknown;
			}
		}
		#endregion
		#endregion

		#region Enumerations
		/// <summary>
		/// Enum which defines the OperationSystem in a text string
		/// </summary>
		public enum OperatingSystemType
		{
			/// <summary>
			/// Windows Mobile 6
			/// </summary>
			WM6,
			/// <summary>
			/// Windows Mobile 5
			/// </summary>
			WM5,
			/// <summary>
			/// Version less than Windows Mobile 5.0
			/// </summary>
			WM2003,
			/// <summary>
			/// Any other version
			/// </summary>
			Unknown
		}

		/// <summary>
		/// Enum which defines the platform type in a text string
		/// </summary>
		public enum PlatformType 
		{
			/// <summary>
			/// Pocket PC
			/// </summary>
			PocketPC,
			/// <summary>
			/// Smart Phone
			/// </summary>
			SmartPhone,
			/// <summary>
			/// Anything else
			/// </summary>
			Unknown
		}
		#endregion
	}
}
