/*
 * Holds process-wide settings for the download base URL, the default language and the installation
 * report web service URL, starting from built-in values. LoadGlobalSettings replaces any of them
 * found in GlobalSettings.xml beside the running assembly, so readers see overrides only after it
 * has run. A missing file leaves the built-in values in place.
 */
using System;

namespace Installer
{
	public class GlobalSettings
    {
        #region XML configuration
        private static string m_baseUrl = "https://download.vendor.example/installer/downloads/";

        private static string m_defaultLanguage = "en-us";
        private const string configurationFilePath = "GlobalSettings.xml";

        private static string m_installationReportWebseviceUrl = "https://download.vendor.example/installationreportservice/service.asmx";

        public static string BaseUrl
        {
            get { return GlobalSettings.m_baseUrl; }
        }
        public static string DefaultLanguage
        {
            get { return GlobalSettings.m_defaultLanguage; }
        }
        public static string InstallationReportWebserviceUrl
        {
            get { return GlobalSettings.m_installationReportWebseviceUrl; }
        }


        public static void LoadGlobalSettings()
        {
            System.Xml.XmlTextReader reader = null;
            try
            {
                string appPath;
                System.Reflection.Module module;
                // The first module's full path locates the assembly file, and the settings file
                // must sit in its directory, e.g. a module at \Installer\Setup.exe gives
                // \Installer\GlobalSettings.xml.
                module = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0];
                appPath = System.IO.Path.GetDirectoryName(module.FullyQualifiedName);
                string settingsFilePath = appPath + System.IO.Path.DirectorySeparatorChar + configurationFilePath;

                if (System.IO.File.Exists(settingsFilePath))
                {
                    reader = new System.Xml.XmlTextReader(settingsFilePath);
                    // With no resolver the reader loads no external resources such as a referenced
                    // DTD.
                    reader.XmlResolver = null;
                    //Process each node (element, CDATA section, text node, whitespace, comment)
                    //until there aren't anymore.
                    while (reader.Read())
                    {
                        // Elements are matched by name at any depth, so if a name appears twice
                        // the later value wins.
                        if (reader.NodeType == System.Xml.XmlNodeType.Element)
                        {
                            switch (reader.Name)
                            {
                                case "BaseUrl":
                                    //	advance to text node
                                    reader.Read();
                                    // One Read moves to the node after the start tag; for an empty
                                    // element that next node's Value, possibly empty, is what gets
                                    // stored.
                                    m_baseUrl = reader.Value; 
                                    break;
                                case "DefaultLanguage":
                                    //	advance to text node
                                    reader.Read();
                                    m_defaultLanguage = reader.Value; 
                                    break;
                                case "InstallationReportWebserviceUrl":
                                    //	advance to text node
                                    reader.Read();
                                    m_installationReportWebseviceUrl = reader.Value; 
                                    break;
                            }
                        }
                    }

                }
            }
            catch
            {
                // Any failure, including a malformed file, surfaces as this one message, and
                // settings assigned before the failure keep their new values.
                throw new Exception("Configuration load error");
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        #endregion
    }
}
