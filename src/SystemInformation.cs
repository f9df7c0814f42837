using System;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;

namespace Installer
{
	/// <summary>
	/// This class represents all generic information a device. The property OperatingSystem indicates the OS version (WM6, WM5, WM2003 or Other)
	/// </summary>
	public class SystemInformation
	{


		#region Fields

		#region m_fileSystem
		/// <summary>
		/// The file system property object.
		/// </summary>
		private static FileSystem m_fileSystem = new FileSystem();
		#endregion

		#region m_versionTokenizer
		/// <summary>
		/// The versionTokenizer property object.
		/// </summary>
		private static VersionTokenizer m_versionTokenizer = new VersionTokenizer();
		#endregion
		#region m_systemProperties
		/// <summary>
		/// The systemProperties property object.
		/// </summary>
		private static SystemProperties m_systemProperties = new SystemProperties();
		#endregion	

		#region PlatformBufferSize
		/// <summary>
		/// The size of the buffer used when reading the device id.
		/// </summary>
		private const int PlatformBufferSize = 256;
		#endregion

		#region CSIDL
		// Special folder ids
		private const int CSIDL_PROGRAMS = 2;
		/// <summary>
		/// Shell special-folder ids passed to SHGetSpecialFolderPath.
		/// </summary>
		private const int CSIDL_STARTUP = 7;
		private const int CSIDL_WINDOWS = 36;
		#endregion

		#region IOCTL_HAL_GET_DEVICEID
		// For device id
		private static int FILE_DEVICE_HAL = 0x00000101;
		private static int FILE_ANY_ACCESS = 0;
		private static int METHOD_BUFFERED = 0;
		/// <summary>
		/// Device type in bits 16 and up, access at bit 14, function 21 at bit 2, then the method.
		/// 0x101&lt;&lt;16 | 21&lt;&lt;2 gives 0x01010054.
		/// </summary>
		private static int IOCTL_HAL_GET_DEVICEID = ((FILE_DEVICE_HAL)<<16) | ((FILE_ANY_ACCESS)<<14) | ((21)<<2) | (METHOD_BUFFERED);  

		#endregion // IOCTL_HAL_GET_DEVICEID

		#endregion
	
		#region Constructors

		#region SystemInformation
		/// <summary>
		/// Constructor.
		/// </summary>
		public SystemInformation()
		{
		}
		#endregion

		#endregion

		#region Properties

		#region StorageCardList
		/// <summary>
		/// The storage card list.
		/// </summary>
		public static StorageCardList StorageCardList
		{
			// Return the value.
			get{return m_fileSystem.StorageCardList;}
		}
		#endregion

		#region Language
		/// <summary>
		/// The current culture language.
		/// </summary>
		public static string Language
		{
			// Get the language.
			get
			{
                // For example "en-US"; GetConfigurationURL uses the same name as a server folder.
                return System.Globalization.CultureInfo.CurrentUICulture.Name;
			}
		}
		#endregion

		#region OSVersion
		/// <summary>
		/// Property which return information about the operating system
		/// </summary>
		public static SystemProperties.OperatingSystemType OperatingSystem
		{
			// Get the version.
			get
			{
				if (m_systemProperties == null)
				{
					m_systemProperties = new SystemProperties();
				}

				return m_systemProperties.OperatingSystem;
			}
		}
		#endregion
		#endregion
		#region ApplicationsInformationProviderInfo

		#region OwnerEmail
		/// <summary>
		/// Get the device user email.
		/// </summary>
		public static string GetOwnerInformationEmail()
		{
			RegistryKey rKey = null;
			try
			{
				// From the Registry.
				rKey = Registry.CurrentUser.OpenSubKey("ControlPanel\\Owner\\");
				// A missing key makes rKey null, and the exception is caught, so "" is returned. A
				// key without an E-mail value returns null, not "".
				return (string)rKey.GetValue("E-mail");
			}
			catch
			{
			}
			finally
			{
				if (rKey != null)
				{
					rKey.Close();
				}
			}
			// Return the default.
			return "";
		}
		#endregion

		#region DeviceID

		/// <summary>
		/// Get the device ID
		/// </summary>
		public static string GetDeviceID()
		{

			int nBufSize = PlatformBufferSize;  
			int nBytesReturned = 0;
			byte[] outbuff = new byte[PlatformBufferSize];  
  
			StringBuilder s = new StringBuilder();

			// First 2 bytes are preset vars.
			outbuff[0] = 0;
			outbuff[1] = 1;

			// The output buffer is fixed at 256 bytes; any failure returns "".
			bool outcome = SystemInformation.KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0, outbuff, nBufSize, ref nBytesReturned);  
			if (!outcome)
			{
				// No device id to read: the default.
				return "";
			}
    
			// Read the offsets and size of the device id.
			int dwPreset     = BitConverter.ToInt32(outbuff, 4);
			int dwPresetIDOffset = BitConverter.ToInt32(outbuff, 12);
			int dwPresetIDSize   = BitConverter.ToInt32(outbuff, 16);
			// Read in the data
			s.Append(string.Format("{0:X8}-{1:X4}-{2:X4}-{3:X4}-",BitConverter.ToInt32(outbuff, dwPreset),BitConverter.ToInt16(outbuff, dwPreset+4),BitConverter.ToInt16(outbuff, dwPreset+6),BitConverter.ToInt16(outbuff, dwPreset+8)));
			for (int i=dwPresetIDOffset; i< dwPresetIDOffset+dwPresetIDSize; i++)
			{
				s.Append(string.Format("{0:X2}",outbuff[i]));

			}
			
			// Return the deviceid.
			return s.ToString();
		}
		#endregion

		#endregion

		#region Methods

		#region OtherMehtods
		#region CreateSuspendPresistensKey
		#region CheckConfigurationFiles
		public static bool CheckConfigurationFiles()
		{
			// True only when both Configuration.xml and Language.xml sit beside the executing
			// module.
			if ((File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + Path.DirectorySeparatorChar + @"Configuration.xml")) && (File.Exists(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + Path.DirectorySeparatorChar + @"Language.xml")))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Add a record to start the application right after a soft reset
		/// </summary>
		public static void AddStartupRecord()
		{
			// create a variable which will hold the folder path for the start up folder
			StringBuilder startupFolderLocationSB = GetStartupShortcutLocation();

			//  create a variable cotaining the name and folder path to where this executable is located
			StringBuilder startupAppPathSB = new StringBuilder(@"""" + System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName + @"""");
			// This call Creates a shortcut, with name startupFolderLocationSB and path point towards startupAppPathSB. 
			// Note! that there where a start up shortcut had already been created for this location, it will not be overwritten with this call.
			// This is because the folder *could* contain other programs which should be autostarted.
			SHCreateShortcut(startupFolderLocationSB, startupAppPathSB);
		}

		/// <summary>
		/// The target path is quoted so that a path with spaces stays one argument. The shortcut
		/// name comes from Language.SnippetResumeInstallation, so RemoveStartMenuRecord finds it
		/// only while the same language text is loaded.
		/// </summary>
		public static void AddStartMenuRecord()
		{
			// create a variable which will hold the folder path for the start up folder
			StringBuilder startMenuLocationSB = GetStartMenuShortcutLocation();

			//  create a variable cotaining the name and folder path to where this executable is located
			StringBuilder startupAppPathSB = new StringBuilder(@"""" + System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName + @"""");
			// This call Creates a shortcut, with name startMenuLocationSB and path point towards startupAppPathSB. 
			// Note! that there where a start menu shortcut had already been created for this location, it will not be overwritten with this call.
			SHCreateShortcut(startMenuLocationSB, startupAppPathSB);
		}

		public static StringBuilder GetStartMenuShortcutLocation()
		{
			// If the call leaves the builder empty, Path.Combine returns just the file name.
			StringBuilder GetMenu = new StringBuilder(255);

			// where GetMenu will contain the special folder path
			SHGetSpecialFolderPath(IntPtr.Zero, GetMenu, CSIDL_PROGRAMS, 0);

			// return the path where the start menu folder is located including the filename of the file to be created
			return new StringBuilder(Path.Combine(GetMenu.ToString(), Installer.Language.SnippetResumeInstallation + ".lnk"));
		}

		/// <summary>
		/// Check if the installation file for this executable exists in the startup folder
		/// </summary>
		/// <returns>Returns if the file exists</returns>
		public static bool CheckStartupRecord()
		{
			// again, check if the installation file exists in the startup folder
			if (File.Exists((GetStartupShortcutLocation()).ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Removes the instalation file from the startup folder
		/// </summary>
		public static void RemoveStartupRecord()
		{
			// if the installation file exists in the startup folder
			if (File.Exists((GetStartupShortcutLocation()).ToString()))
			{
				// remove it
				File.Delete((GetStartupShortcutLocation()).ToString());
			}
		}

		/// <summary>
		/// Checks the InstallOption registry value, not the shortcut file. A missing key throws
		/// inside the try and returns false.
		/// </summary>
		public static bool CheckStartMenuRecord()
		{
			RegistryKey rKey = null;
			try
			{

				// open the ZenviVel Installer settings
				rKey = Registry.CurrentUser.OpenSubKey(@"Software\ZenviVel\Installer\");
				// check if a install option has been inputted, this is done to make sure that the program is installed in the start menu
				// by the first installation.
				if (((string)rKey.GetValue("InstallOption", "")) != "")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				return false;
			}
			finally
			{
				if (rKey != null)
				{
					rKey.Close();
				}
			}
		}

		/// <summary>
		/// Removes the install file from the start menu folder
		/// </summary>
		public static void RemoveStartMenuRecord()
		{
			// if the installation file exists in the start menu folder
			if (File.Exists((GetStartMenuShortcutLocation()).ToString()))
			{
				// remove it
				File.Delete((GetStartMenuShortcutLocation()).ToString());
			}
		}

		#endregion

		#region CreateInstallOptionPresistensKey
		/// <summary>
		/// Wirtes a registry key with the install option chosen by the user
		/// </summary>
		/// <param name="installOptionName">The kind of install option the user has chosen.(Install, Replace, Remove)</param>
		public static void CreateInstallOptionPresistensKey(string installOptionName)
		{
			// make a key in the ZenviVel Installer registry settings folder
			RegistryKey rKey = Registry.CurrentUser.CreateSubKey(@"Software\ZenviVel\Installer\");

			// save the input argument as a setting there
			rKey.SetValue("InstallOption", installOptionName);
			// CreateSubKey opens or creates the key; SetValue replaces any earlier option.
			rKey.Close();
		}
		#endregion

		#region GetInstallOptionsPresistensKey
		/// <summary>
		/// Returns the choosen install option as a string
		/// </summary>
		/// <returns></returns>
		public static string GetInstallOptionPresistensKey()
		{
			// open the the ZenviVel Installer folder
			RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software\ZenviVel\Installer\");

			// return the value stored 
			string installOption = rKey.GetValue("InstallOption").ToString();
			// Reached only when both the key and the InstallOption value exist; otherwise a
			// NullReferenceException from the line above reaches the caller.
			rKey.Close();
			return installOption;
		}
		#endregion

		#region RemoveInstallOptionPresistensKey
		/// <summary>
		/// Remove the presistens key
		/// </summary>
		public static void RemoveInstallOptionPresistensKey()
		{
			// open the ZenviVel Installer folder
			RegistryKey rKey = Registry.CurrentUser.OpenSubKey(@"Software\ZenviVel\Installer\", true);

			// remove the install option key
			rKey.DeleteValue("InstallOption");
			// DeleteValue needed the key opened writable, and it throws when the key or the value
			// is absent.
			rKey.Close();
		}
		#endregion

		#region GetConfigurationURL
		/// <summary>
		/// Method which return a string containing the url to the correct configuration.xml file
		/// </summary>
		/// <returns>the path to the application configuration file</returns>
		public static string GetConfigurationURL()
		{
			string configUrl = GetBaseUrl();
			// Gives the base, then the UI culture folder, then the file, for example
			// …WM6PPC/en-US/configuration.xml.
			configUrl +=  System.Globalization.CultureInfo.CurrentUICulture.Name + "/configuration.xml";
			return configUrl;
		}
		#endregion

		#region GetDefaultLanguageConfigurationURL
		/// <summary>
		/// Method which return a string containing the url to the configuration.xml file of default language.
		/// </summary>
		/// <returns>the path to the application default configuration file</returns>
		public static string GetDefaultLanguageConfigurationURL()
		{
			string configUrl = GetBaseUrl();
			configUrl +=  GlobalSettings.DefaultLanguage + "/configuration.xml";
			return configUrl;
		}
		#endregion
		
		#region VarifyApplicationOnDevice
		/// <summary>
		/// This method will varify if the application is installed on the device by checking a registry string.
		/// Read more about the registry string in the configuration.xml file on the web server.
		/// </summary>
		/// <param name="dllRegestryCheckString">The Applications verification string (found in configuration.xml filo on the web server)</param>
		/// <param name="configVersion">The version string found in the configuration.xml file on the web server.</param>
		/// <param name="dllName">The filename and extension of the dll to compare on the device.</param>
		/// <returns>If the installed application is at least as new as the application version on the web server the method will return true, else
		/// it will return false.</returns>
		public static bool VarifyApplicationOnDevice(string dllRegestryCheckString, string configVersion, string dllName)
		{
			// Returns true only when HKLM\SOFTWARE\APPS\<check string> has instl = 1 and the
			// device file is at least as new as configVersion.
			RegistryKey rKey = null;
			try{
				// read in the application registry settings
				rKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\APPS\" + @dllRegestryCheckString);
						
				// find if the application allredy has been installed
				if ((int)rKey.GetValue("instl",0) == 1)
				{
					// we have to check if the software on the device matches the one on the update server. So we setup a little tokenizer
					m_versionTokenizer.setData(@configVersion);

					// go check the versions
					return !ShouldOldFileBeUpdated(((string)rKey.GetValue("InstlDir")), dllName, m_versionTokenizer.Major, m_versionTokenizer.Minor, m_versionTokenizer.Build, m_versionTokenizer.Revision);
				}
				else
				{
					// if the application have never been installed return false, should be installed
					return false;
				}
			}
			catch (Exception)
			{
				// Any failure, including a missing key or a non-integer instl, counts as not
				// installed.
				return false;
			}
			finally
			{
				if (rKey != null)
				{
					rKey.Close();
				}
			}
		
		}
		#endregion

		#region GetApplicationPath(s)

		/// <summary>
		/// Returns the path to the requested file
		/// </summary>
		/// <param name="languageCode"></param>
		/// <param name="relativePath"></param>
		/// <returns>absolute path to file being requested, including the load</returns>
		public static string GetApplicationPath(string languageCode, string relativePath)
		{
			// The base already ends with "/", so no separator is added before languageCode.
			// relativePath is appended exactly as given.
			string fileUrl = GetBaseUrl();
			fileUrl += languageCode + "/" + relativePath;
			return fileUrl;
		}

		/// <summary>
		/// Returns the path to the requested file
		/// </summary>
		/// <param name="relativePath"></param>
		/// <returns>absolute path to file being requested</returns>
		public static string GetApplicationPath(string relativePath)
		{
			string fileUrl = GetBaseUrl();
			fileUrl += relativePath;
			return fileUrl;
		}
		#endregion

		#region GetBaseUrl
		/// <summary>
		/// Returns the initial path to the server where the files are stored, this path is based on the Operating System(WM6, WM5 or other)
		/// and also the platform installed (Pocked PC or SmartPhone)
		/// </summary>
		/// <returns></returns>
		private static string GetBaseUrl()
		{
			// GlobalSettings.BaseUrl must end with a separator, because the OS folder is appended
			// directly. The results are WM6PPC/, WM6SP/, WM5PPC/, WM5SP/ or WM2003/. Any other OS
			// maps to WM2003, and any platform other than PocketPC maps to SP.
			string fileUrl = GlobalSettings.BaseUrl;

			// check if we have a Windows mobile 6 device
			if (m_systemProperties.OperatingSystem == SystemProperties.OperatingSystemType.WM6)
			{
				//add WM6 to path
				fileUrl += "WM6";

				// check if we run on a Pocket Pc powered device
				if (m_systemProperties.PlatForm == SystemProperties.PlatformType.PocketPC)
				{
					//add PPC to path
					fileUrl += "PPC/";
				}
				else // we have a Smartphone
				{
					//add SP to path
					fileUrl += "SP/";
				}
			}
			else if (m_systemProperties.OperatingSystem == SystemProperties.OperatingSystemType.WM5)
			{
				//add WM5 to path
				fileUrl += "WM5";

				// check if we run on a Pocket Pc powered device
				if (m_systemProperties.PlatForm == SystemProperties.PlatformType.PocketPC)
				{
					//add PPC to path
					fileUrl += "PPC/";
				}
				else // we have a Smartphone
				{
					//add SP to path
					fileUrl += "SP/";
				}
			}
			else
			{
				//we do not have a WM6 or WM5 device, add WM2003 to path
				fileUrl +=  "WM2003/";
			}
			return fileUrl;
		}

		#endregion

		#region GetWindowsDirectory
		/// <summary>
		/// Get the windows directory.
		/// </summary>
		/// <returns>The windows directory.</returns>
		private static string GetWindowsDirectory()
		{
			// Declare variables.
			StringBuilder GetWinDir = new StringBuilder(255);

			// Get the windows directory.
			SHGetSpecialFolderPath(IntPtr.Zero, GetWinDir,CSIDL_WINDOWS,0);

			// Return the windows directory.
			return GetWinDir.ToString();
		}
		#endregion

		#region GetStartupShortcutLocation
		/// <summary>
		/// Get the startup shortcut location with filename.
		/// </summary>
		/// <returns>The startup shortcut location.</returns>
		private static StringBuilder GetStartupShortcutLocation()
		{
			// Declare variables.
			StringBuilder GetStartupWin = new StringBuilder(255);
			// where GetStartupWin will contain the special folder path
			SHGetSpecialFolderPath(IntPtr.Zero,GetStartupWin,CSIDL_STARTUP,0);
			// return the path to where the startup folder is located, appealed with the filename of the file to be created
			return new StringBuilder(Path.Combine(GetStartupWin.ToString(), "Resume TeamCalendar installation.lnk"));
		}
		#endregion

		#region ShouldOldFileBeUpdated
		/// <summary>
		/// Will check the local loaded file with regards to the newly downloaded file.
		/// </summary>
		/// <param name="oldFileDir">The directory of the file.</param>
		/// <param name="oldFileName">The name of the file.</param>
		/// <param name="newFileMajorPart">The new file Major part.</param>
		/// <param name="newFileMinorPart">The new file Minor part.</param>
		/// <param name="newFileBuildPart">The new file Build part.</param>
		/// <param name="newRevisionPart">The new file Revision part.</param>
		/// <returns>Return true/false depending if it should be updated or not.</returns>
		private static bool ShouldOldFileBeUpdated(string oldFileDir, string oldFileName, int newFileMajorPart , int newFileMinorPart, int newFileBuildPart, int newRevisionPart)
		{
			// Get the file version of the file being loaded.
			FileVersionInfo fileinfo;
			// The Windows directory is tried only on FileNotFoundException. Other errors from the
			// first lookup go up to the caller.
			try
			{
				fileinfo = FileVersionInfo.GetVersionInfo(oldFileDir + Path.DirectorySeparatorChar + oldFileName); 
			}
			catch(FileNotFoundException)
			{
				try
				{
					fileinfo = FileVersionInfo.GetVersionInfo(GetWindowsDirectory() + Path.DirectorySeparatorChar + oldFileName);
				}
				catch
				{
					// A file missing from both places means update.
					return true;
				}
			}

			// First check if the new file major is larger than the old file major.
			if(newFileMajorPart > fileinfo.FileMajorPart )
			{
				// Set to download.
				return true;
			}
			else if(newFileMajorPart == fileinfo.FileMajorPart)
			{
				if(newFileMinorPart > fileinfo.FileMinorPart)
				{
					// Set to download.
					return true;
				}
				else if(newFileMinorPart == fileinfo.FileMinorPart)
				{
					if(newFileBuildPart > fileinfo.FileBuildPart )
					{
						// Set to download.
						return true;
					}
					else if(newFileBuildPart == fileinfo.FileBuildPart )
					{
						// The new revision is compared with FilePrivatePart.
						if(newRevisionPart > fileinfo.FilePrivatePart)
						{
							// Set to download.
							return true;
						}
						else
						{
							// Set to not download.
							return false;						
						}
					}
					else
					{
						// Set to not download.
						return false;						
					}
				}
				else
				{
					// Set to not download.
					return false;					
				}
			}
			else
			{
				// Set to not download.
				return false;
			}
		}
		#endregion

		#endregion

		#endregion

		#region DLLImport
		#region coredll.dll
		[DllImport("coredll.dll")] 
		private static extern int SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, int fCreate); 

		[DllImport("coredll.dll")] 
		private static extern int SHCreateShortcut(StringBuilder szShortcut, StringBuilder szTarget);

		[DllImport("coredll.dll")]
		private static extern bool KernelIoControl(
			int IoControlCode, 
			IntPtr InputBuffer, 
			int InputBufferSize, 
			byte[] OutputBuffer, 
			int OutputBufferSize, 
			ref int BytesReturned);
		#endregion
		#endregion

	}
}
