/*
 * Reads Configuration.xml from the executable's directory into a Configuration in one forward pass
 * of an XmlTextReader, and deletes that file on request. Load walks the elements: simple elements
 * take the node right after their start tag. Dependency and Language elements call ReadNoteValue,
 * which moves the same shared reader forward to each named child in turn. A missing node, an early
 * end of file or a bad number ends the load with an exception.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;


namespace Installer
{
	/// <summary>
	/// Summary description for ConfigurationLoader.
	/// </summary>
	public class ConfigurationLoader
	{
		public ConfigurationLoader()
		{
		}
        
		/// <summary>
		/// The reader's position is the only state passed between Load and ReadNoteValue, so
		/// ReadNoteValue works only while Load is reading.
		/// </summary>
		private XmlTextReader m_xmlTextReader;

		/// <summary>
		/// Deletes the configuration file from disk
		/// </summary>
		public static void DeleteConfigurationFile()
		{
			// Uses the same path rule as Load, so it removes exactly the file that Load reads;
			// nothing happens if the file is absent.
			string PATH_TO_EXE = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
			string fileName = PATH_TO_EXE + Path.DirectorySeparatorChar + @"Configuration.xml";

			if(File.Exists(fileName))
			{
				File.Delete(fileName);
			}
		}

		/// <summary>
		/// Loads application configuration from XML file
		/// </summary>
		public Configuration Load()
		{
			// ***** Initialization *****
			Configuration configuration = new Configuration();

			string PATH_TO_EXE = Path.GetDirectoryName( Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName );
			string fileName = PATH_TO_EXE + Path.DirectorySeparatorChar + @"Configuration.xml";

			m_xmlTextReader = new XmlTextReader(fileName);
			// With no resolver, external resources referenced by the file are not fetched.
			m_xmlTextReader.XmlResolver = null;

			// ***** Load *****
			try
			{
				while(m_xmlTextReader.Read())
				{
					if(m_xmlTextReader.NodeType == XmlNodeType.Element)
					{
						switch(m_xmlTextReader.Name)
						{
							case "ApplicationLaunchPath":
								// Read moves to the node after the start tag, and that node's
								// Value is taken, so the value must be the element's own text.
								if(m_xmlTextReader.Read())
								{
									configuration.ApplicationLaunchPath = m_xmlTextReader.Value;
								}
								else
								{
									throw new Exception("Configuration load error");
								}
								break;
							case "ApplicationRegistryKey":
	                            if(m_xmlTextReader.Read())
								{
									configuration.ApplicationRegistryKey = m_xmlTextReader.Value;
								}
								else
								{
									throw new Exception("Configuration load error");
								}
								break;
        
							case "LanguageFileURL":
								if(m_xmlTextReader.Read())
								{
									configuration.LanguageFileUrl = m_xmlTextReader.Value; 
								}
								else
								{
									throw new Exception("Configuration load error");
								}
								break;
							case "Dependency":
								Dependency dependency = new Dependency();
								dependency.DependencyId = UIDGenerator.NewId();
								// Children are found by scanning forward, so they must appear in
								// this order. A missing or misplaced child makes the scan run into
								// later elements, or to the end of the file, which throws.
								dependency.Name = ReadNoteValue("Name");
								dependency.Version = ReadNoteValue("Version");
								dependency.VersionDll = ReadNoteValue("VersionDll");
								dependency.RegestryCheckKey = ReadNoteValue("RegestryCheckKey");
								dependency.Url = ReadNoteValue("Url");
								// Only the exact text True sets the flag; true or TRUE gives
								// false.
								if(ReadNoteValue("RequiresReboot") == "True")
								{
									dependency.RequiresReboot = true;
								}
								else
								{
									dependency.RequiresReboot = false;
								}
								if(ReadNoteValue("ShowCabInstallerUI") == "True")
								{
									dependency.ShowCabInstallerUI = true;
								}
								else
								{
									dependency.ShowCabInstallerUI = false;
								}
								// Int32.Parse throws on empty or non-numeric text, which ends the
								// whole load.
								dependency.InstallationSize = Int32.Parse(ReadNoteValue("InstallationSize"));
								dependency.Size = Int32.Parse(ReadNoteValue("Size"));
								if(ReadNoteValue("LanguageSpecific") == "True")
								{
									dependency.LanguageSpecific = true;
								}
								else
								{
									dependency.LanguageSpecific = false;
								}
            
								if(dependency.Url.LastIndexOf("/") >= 0)
								{
									dependency.NameOnDisk = dependency.Url.Substring(dependency.Url.LastIndexOf("/"));
								}
								else
								{
									dependency.NameOnDisk = dependency.Url;
								}
							
								configuration.DependencyList.Add(dependency);
								break;
							case "Language":
								string displayName = ReadNoteValue("DisplayName");
								string languageCode = ReadNoteValue("LanguageCode");
								configuration.LanguageOptionList.Add(new LanguageOption(UIDGenerator.NewId(), displayName, languageCode));
								break;
						}
					}
				}
			}
			finally
			{
				m_xmlTextReader.Close();
			}

			return configuration;
		}

		private string ReadNoteValue(string noteName)
		{
			// Stops at the first node with a matching name and never moves back.
			while(m_xmlTextReader.Name != noteName)
			{
				if(!m_xmlTextReader.Read())
				{
					throw new Exception("Configuration load error");
				}
			}

			if(m_xmlTextReader.Read())
			{
				return m_xmlTextReader.Value;
			}
			else
			{
				throw new Exception("Configuration load error");
			}
		}
	}
}
