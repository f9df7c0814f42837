/*
 * Holds installer UI strings in static fields that the whole process shares, read and written
 * through static properties, and fills them from a Language.xml file beside the running assembly.
 * A few fields carry built-in English text, so they have a value before or without that file; the
 * rest stay null until LoadLanguage assigns them. LoadLanguage walks the file once and copies the
 * text after each recognised element into its field, overwriting what was there.
 * DeleteLanguageFile removes the same file but leaves the loaded values alone. Because the state
 * is static, a later load replaces only the strings its file names and leaves the others as they
 * were.
 */
using System;
using System.Xml;
using System.Reflection;
using System.IO;
using Microsoft.Win32;

namespace Installer
{
	/// <summary>
	/// All members are static, so every caller sees the same strings and no instance is needed.
	/// </summary>
	public class Language
	{
		// Status
		private static string m_statusChecking;
		private static string m_statusAvaiableOnDevice;
		/// <summary>
		/// A field with an initial value, like this one, keeps it until LoadLanguage finds a
		/// matching element or a setter replaces it; a field without one reads as null until then.
		/// </summary>
		private static string m_statusConnecting = "Connecting";
		private static string m_statusDownloading = "Downloading";
		private static string m_statusDownloadCompleted = "Download completed";
		private static string m_statusReadyForDownload;
		private static string m_statusDownloadFailed;
		private static string m_statusReadyToInstall;
		private static string m_statusInstalling;
		private static string m_statusVarifyingInstall;
		private static string m_statusInstallationCompleted;
		/// <summary>
		/// This built-in value means StatusMapper still returns readable text for a failed install
		/// when no language file has supplied StatusInstallationFailed.
		/// </summary>
		private static string m_statusInstallationFailed = "Installation failed";
		private static string m_statusReadyForReboot;
		private static string m_statusSignalMustReboot;

		// Buttons
		private static string m_buttonDownloadAndInstall;
		/// <summary>
		/// Close, Retry, Yes and No have built-in text, so these buttons can be labelled before any
		/// language file is read; the other button fields start as null.
		/// </summary>
		private static string m_buttonCloseApplication = "Close";
		private static string m_buttonRetry = "Retry";
		private static string m_buttonCancel;
		private static string m_buttonContinue;
		private static string m_buttonLaunch;
		private static string m_buttonAccept = "Yes";
		private static string m_buttonDecline = "No";

		// Text
		private static string m_textInitializing = "Please wait while the installer downloads the correct configuration and language file...";
		private static string m_textCheckingDependencies;
		private static string m_textReadyToDownload;
		private static string m_textDownloading;
		private static string m_textInstalling;
		private static string m_textInstallationCompleted;
		private static string m_textEULA;
		/// <summary>
		/// Unlike most text fields this one starts with built-in English, and a
		/// TextInstallationReportDescription element in the file replaces it.
		/// </summary>
		private static string m_textInstallationReportDescription = "To assist ZenviVel in improving the installation process, we ask you to accept that ZenviVel can contact you.";

		// Errors
		private static string m_errorDownloadConfiguration = "Error downloading configuration. Retry or close installation.";
		/// <summary>
		/// Built-in text like this gives the error a value even when no language file has been
		/// read.
		/// </summary>
		private static string m_errorLoadConfiguration = "Error loading configuration. Retry or close installation.";
		private static string m_errorDownloadLanguage = "Error downloading language. Retry or close installation.";
		private static string m_errorLoadLanguage = "Error loading language. Retry or close installation.";
		private static string m_errorNothingToInstall;
		private static string m_errorDownloadDependency;
		private static string m_errorInstallDependency;

		// Messages
		private static string m_messageMustShutDownWM5;
		private static string m_messageMustShutDownWM2003;

		// Snippets
		private static string m_snippetFree;
		private static string m_snippetInstallOn;
		private static string m_snippetTotalSpaceNeeded;
		private static string m_snippetSelectLanguage;
		private static string m_snippetAcceptEULA;
		private static string m_snippetDeviceInstallOption;
		private static string m_snippetResumeInstallation;
		private static string m_snippetInstallationReportHeader = "ZenviVel would like your help!";
		private static string m_snippetAdvanced;

		#region Properties

		#region Status

		/// <summary>
		/// Returns null until LoadLanguage reads a StatusChecking element or the setter assigns it,
		/// because the field has no initial value.
		/// </summary>
		public static string StatusChecking
		{
			get { return m_statusChecking; }
			set { m_statusChecking = value; }
		}

		/// <summary>
		/// The language file fills this through an element spelled StatusAvailableOnDevice, not
		/// through the property's own spelling.
		/// </summary>
		public static string StatusAvaiableOnDevice
		{
			get { return m_statusAvaiableOnDevice; }
			set { m_statusAvaiableOnDevice = value; }
		}

		public static string StatusReadyForDownload
		{
			get { return m_statusReadyForDownload; }
			set { m_statusReadyForDownload = value; }
		}

		public static string StatusConnecting
		{
			get { return m_statusConnecting; }
			set { m_statusConnecting = value; }
		}

		public static string StatusDownloading
		{
			get { return m_statusDownloading; }
			set { m_statusDownloading = value; }
		}

		public static string StatusDownloadCompleted
		{
			get { return m_statusDownloadCompleted; }
			set { m_statusDownloadCompleted = value; }
		}

		public static string StatusReadyToInstall
		{
			get { return m_statusReadyToInstall; }
			set { m_statusReadyToInstall = value; }
		}

		public static string StatusInstalling
		{
			get { return m_statusInstalling; }
			set { m_statusInstalling = value; }
		}

		public static string StatusVarifyingInstall
		{
			get { return m_statusVarifyingInstall; }
			set { m_statusVarifyingInstall = value; }
		}

		public static string StatusInstallationCompleted
		{
			get { return m_statusInstallationCompleted; }
			set { m_statusInstallationCompleted = value; }
		}

		public static string StatusReadyForReboot
		{
			get { return m_statusReadyForReboot; }
			set { m_statusReadyForReboot = value; }
		}

		public static string StatusSignalMustReboot
		{
			get { return m_statusSignalMustReboot; }
			set { m_statusSignalMustReboot = value; }
		}

		public static string StatusDownloadFailed
		{
			get { return m_statusDownloadFailed; }
			set { m_statusDownloadFailed = value; }
		}

		public static string StatusInstallationFailed
		{
			get { return m_statusInstallationFailed; }
			set { m_statusInstallationFailed = value; }
		}

		#endregion

		#region Buttons

		public static string ButtonDownloadAndInstall
		{
			get { return m_buttonDownloadAndInstall; }
			set { m_buttonDownloadAndInstall = value; }
		}

		public static string ButtonCloseApplication
		{
			get { return m_buttonCloseApplication; }
			set { m_buttonCloseApplication = value; }
		}

		public static string ButtonRetry
		{
			get { return m_buttonRetry; }
			set { m_buttonRetry = value; }
		}

		public static string ButtonCancel
		{
			get { return m_buttonCancel; }
			set { m_buttonCancel = value; }
		}

		public static string ButtonContinue
		{
			get { return m_buttonContinue; }
			set { m_buttonContinue = value; }
		}

		public static string ButtonLaunch
		{
			get { return m_buttonLaunch; }
			set { m_buttonLaunch = value; }
		}

		public static string ButtonAccept
		{
			get { return m_buttonAccept; }
			set { m_buttonAccept = value; }
		}

		public static string ButtonDecline
		{
			get { return m_buttonDecline; }
			set { m_buttonDecline = value; }
		}

		#endregion

		#region Text

		/// <summary>
		/// LoadLanguage has no case for TextInitializing, so this text changes only through the
		/// setter.
		/// </summary>
		public static string TextInitializing
		{
			get { return m_textInitializing; }
			set { m_textInitializing = value; }
		}

		public static string TextCheckingDependencies
		{
			get { return m_textCheckingDependencies; }
			set { m_textCheckingDependencies = value; }
		}

		public static string TextReadyToDownload
		{
			get { return m_textReadyToDownload; }
			set { m_textReadyToDownload = value; }
		}

		public static string TextDownloading
		{
			get { return m_textDownloading; }
			set { m_textDownloading = value; }
		}

		public static string TextInstalling
		{
			get { return m_textInstalling; }
			set { m_textInstalling = value; }
		}

		public static string TextInstallationCompleted
		{
			get { return m_textInstallationCompleted; }
			set { m_textInstallationCompleted = value; }
		}

		public static string TextEULA
		{
			get { return m_textEULA; }
			set { m_textEULA = value; }
		}

		public static string TextInstallationReportDescription
		{
			get { return m_textInstallationReportDescription; }
			set { m_textInstallationReportDescription = value; }
		}

		#endregion

		#region Errors

		/// <summary>
		/// ErrorDownloadConfiguration, ErrorLoadConfiguration, ErrorDownloadLanguage and
		/// ErrorLoadLanguage have no case in LoadLanguage. Their built-in English therefore stays
		/// until one of these setters assigns new text.
		/// </summary>
		public static string ErrorDownloadConfiguration
		{
			get { return m_errorDownloadConfiguration; }
			set { m_errorDownloadConfiguration = value; }
		}

		public static string ErrorLoadConfiguration
		{
			get { return m_errorLoadConfiguration; }
			set { m_errorLoadConfiguration = value; }
		}

		public static string ErrorDownloadLanguage
		{
			get { return m_errorDownloadLanguage; }
			set { m_errorDownloadLanguage = value; }
		}

		public static string ErrorLoadLanguage
		{
			get { return m_errorLoadLanguage; }
			set { m_errorLoadLanguage = value; }
		}

		public static string ErrorNothingToInstall
		{
			get { return m_errorNothingToInstall; }
			set { m_errorNothingToInstall = value; }
		}

		public static string ErrorDownloadDependency
		{
			get { return m_errorDownloadDependency; }
			set { m_errorDownloadDependency = value; }
		}

		public static string ErrorInstallDependency
		{
			get { return m_errorInstallDependency; }
			set { m_errorInstallDependency = value; }
		}

		#endregion

		#region Messages

		public static string MessageMustShutDownWM5
		{
			get { return m_messageMustShutDownWM5; }
			set { m_messageMustShutDownWM5 = value; }
		}

		public static string MessageMustShutDownWM2003
		{
			get { return m_messageMustShutDownWM2003; }
			set { m_messageMustShutDownWM2003 = value; }
		}

		#endregion

		#region Snippets

		/// <summary>
		/// The snippet fields have no built-in text except SnippetInstallationReportHeader, so the
		/// others read as null until loaded or set.
		/// </summary>
		public static string SnippetFree
		{
			get { return m_snippetFree; }
			set { m_snippetFree = value; }
		}

		public static string SnippetInstallOn
		{
			get { return m_snippetInstallOn; }
			set { m_snippetInstallOn = value; }
		}
        
		public static string SnippetTotalSpaceNeeded
		{
			get { return m_snippetTotalSpaceNeeded; }
			set { m_snippetTotalSpaceNeeded = value; }
		}
        
		public static string SnippetSelectLanguage
		{
			get { return m_snippetSelectLanguage; }
			set { m_snippetSelectLanguage = value; }
		}
        
		public static string SnippetAcceptEULA
		{
			get { return m_snippetAcceptEULA; }
			set { m_snippetAcceptEULA = value; }
		}

		public static string SnippetDeviceInstallOption
		{
			get { return m_snippetDeviceInstallOption; }
			set { m_snippetDeviceInstallOption = value; }
		}

		public static string SnippetResumeInstallation
		{
			get { return m_snippetResumeInstallation; }
			set { m_snippetResumeInstallation = value; }
		}

		public static string SnippetInstallationReportHeader
		{
			get { return m_snippetInstallationReportHeader; }
			set { m_snippetInstallationReportHeader = value; }
		}

		public static string SnippetAdvanced
		{
			get { return m_snippetAdvanced; }
			set { m_snippetAdvanced = value; }
		}

		#endregion

		#endregion

		/// <summary>
		/// Removes Language.xml from the folder of the running assembly's first module, which is
		/// the same path LoadLanguage reads. The static fields keep their loaded strings, so
		/// deleting the file does not change the UI text already in memory.
		/// </summary>
		public static void DeleteLanguageFile()
		{
			// Example: a module at \Program Files\Setup\Setup.exe gives \Program
			// Files\Setup\Language.xml, with DirectorySeparatorChar placed between the folder and
			// the file name.
			string Filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + Path.DirectorySeparatorChar + @"Language.xml";
			// Deletes only when the file is present. An in-use or read-only file still makes
			// File.Delete throw, and nothing here catches that.
			if (File.Exists(Filename))
				File.Delete(Filename);
		}

		/// <summary>
		/// Reads Language.xml forward-only. For each start element whose name matches a case below,
		/// it stores the text of the next node in the matching field. Elements with no case,
		/// including the root, are skipped. A repeated element overwrites the earlier value, and
		/// fields whose element is absent keep their current value.
		/// </summary>
		public static void LoadLanguage()
		{       
			// Declared outside the try so the finally block can close it whether parsing finishes
			// or throws.
			XmlTextReader reader = null;
			try
			{
				string Filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + Path.DirectorySeparatorChar + @"Language.xml";
				// Opening and parsing both happen inside the try, so a missing file and malformed
				// XML both end in the catch below.
				reader = new XmlTextReader(Filename);
				// A null resolver stops the reader from fetching external DTDs or entities that
				// the file refers to, so loading touches only this file.
				reader.XmlResolver = null;
            
				// Each Read advances one node. Text, whitespace, comments and end tags fail the
				// NodeType check and are passed over.
				while(reader.Read())
				{
					if (reader.NodeType == XmlNodeType.Element)
					{
						// Matching is exact and case-sensitive, so an element must use the
						// spelling in its case label to fill its field.
						switch (reader.Name)
						{
							case "StatusChecking":
								// The Read inside each case steps onto the node after the start
								// tag, normally its text, and Value gives that text. For
								// <StatusChecking></StatusChecking> the next node is the end tag,
								// so the field becomes an empty string.
								reader.Read();
								m_statusChecking = reader.Value;
								break;
							// The file uses this spelling even though the field and property are
							// spelled differently.
							case "StatusAvailableOnDevice":
								reader.Read();
								m_statusAvaiableOnDevice = reader.Value; 
								break;
							case "StatusReadyForDownload":
								reader.Read();
								m_statusReadyForDownload = reader.Value; 
								break;
							case "StatusConnecting":
								reader.Read();
								m_statusConnecting = reader.Value; 
								break;
							case "StatusDownloading":
								reader.Read();
								m_statusDownloading = reader.Value; 
								break;
							case "StatusDownloadCompleted":
								reader.Read();
								m_statusDownloadCompleted = reader.Value; 
								break;
							case "StatusDownloadFailed":
								reader.Read();
								m_statusDownloadFailed = reader.Value; 
								break;
							case "StatusReadyToInstall":
								reader.Read();
								m_statusReadyToInstall = reader.Value; 
								break;
							case "StatusInstalling":
								reader.Read();
								m_statusInstalling = reader.Value; 
								break;
							case "StatusVarifyingInstall":
								reader.Read();
								m_statusVarifyingInstall = reader.Value; 
								break;
							case "StatusInstallationCompleted":
								reader.Read();
								m_statusInstallationCompleted = reader.Value; 
								break;
							case "StatusInstallationFailed":
								reader.Read();
								m_statusInstallationFailed = reader.Value; 
								break;
							case "StatusReadyForReboot":
								reader.Read();
								m_statusReadyForReboot = reader.Value; 
								break;
							case "StatusSignalMustReboot":
								reader.Read();
								m_statusSignalMustReboot = reader.Value; 
								break;
							case "ButtonDownloadAndInstall":
								reader.Read();
								m_buttonDownloadAndInstall = reader.Value; 
								break;
							case "ButtonCloseApplication":
								reader.Read();
								m_buttonCloseApplication = reader.Value; 
								break;
							case "ButtonRetry":
								reader.Read();
								m_buttonRetry = reader.Value; 
								break;
							case "ButtonCancel":
								reader.Read();
								m_buttonCancel = reader.Value; 
								break;
							case "ButtonContinue":
								reader.Read();
								m_buttonContinue = reader.Value; 
								break;
							case "ButtonLaunch":
								reader.Read();
								m_buttonLaunch = reader.Value; 
								break;
							case "ButtonAccept":
								reader.Read();
								m_buttonAccept = reader.Value; 
								break;
							case "ButtonDecline":
								reader.Read();
								m_buttonDecline = reader.Value; 
								break;
							case "TextCheckingDependencies":
								reader.Read();
								m_textCheckingDependencies = reader.Value; 
								break;
							case "TextReadyToDownload":
								reader.Read();
								m_textReadyToDownload = reader.Value; 
								break;
							case "TextDownloading":
								reader.Read();
								m_textDownloading = reader.Value; 
								break;
							case "TextInstalling":
								reader.Read();
								m_textInstalling = reader.Value; 
								break;
							case "TextInstallationCompleted":
								reader.Read();
								m_textInstallationCompleted = reader.Value; 
								break;
							case "TextEULA":
								reader.Read();
								m_textEULA = reader.Value; 
								break;
							case "TextInstallationReportDescription":
								reader.Read();
								m_textInstallationReportDescription = reader.Value; 
								break;
							case "ErrorNothingToInstall":
								reader.Read();
								m_errorNothingToInstall = reader.Value; 
								break;
							case "ErrorDownloadDependency":
								reader.Read();
								m_errorDownloadDependency = reader.Value; 
								break;
							case "ErrorInstallDependency":
								reader.Read();
								m_errorInstallDependency = reader.Value; 
								break;
							case "MessageMustShutDowmWM5":
								reader.Read();
								m_messageMustShutDownWM5 = reader.Value; 
								break;
							case "MessageMustShutDownWM2003":
								reader.Read();
								m_messageMustShutDownWM2003 = reader.Value; 
								break;
							case "SnippetInstallOn":
								reader.Read();
								m_snippetInstallOn = reader.Value; 
								break;
							case "SnippetTotalSpaceNeeded":
								reader.Read();
								m_snippetTotalSpaceNeeded = reader.Value; 
								break;
							case "SnippetFree":
								reader.Read();
								m_snippetFree = reader.Value; 
								break;
							case "SnippetSelectLanguage":
								reader.Read();
								m_snippetSelectLanguage = reader.Value; 
								break;
							case "SnippetAcceptEULA":
								reader.Read();
								m_snippetAcceptEULA = reader.Value; 
								break;
							case "SnippetDeviceInstallOption":
								reader.Read();
								m_snippetDeviceInstallOption = reader.Value; 
								break;
							case "SnippetResumeInstallation":
								reader.Read();
								m_snippetResumeInstallation = reader.Value; 
								break;
							case "SnippetInstallationReportHeader":
								reader.Read();
								m_snippetInstallationReportHeader = reader.Value; 
								break;
							case "SnippetAdvanced":
								reader.Read();
								m_snippetAdvanced = reader.Value;
								break;
						}
					}
				}
			}
			catch
			{
				// Any failure, from a missing file to malformed XML, becomes this generic
				// exception, and callers do not see the original cause. Fields assigned before the
				// failure keep their new values, which leaves a mix of newly loaded and earlier
				// strings.
				throw new Exception("Configuration load error");
			}
			finally
			{
				// Closing releases the file handle after both success and failure. The null check
				// covers a throw while the path was being built, before the reader existed.
				if (reader != null) reader.Close(); 
			}
		}
	}
}
