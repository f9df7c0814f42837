/*
 * Checks the rules the installer's jobs rest on, calling the program's classes directly instead of
 * driving its forms: when an installed dependency counts as present, what the configuration loader
 * reads and rejects, and that a download resumed from a partial file yields the whole file. Files
 * are placed by hand in the program folder, and Harness.RecordInstalled plays the device's
 * installer. The constructor's Reset clears that state before each test.
 */
using System;
using System.IO;
using Xunit;

namespace Installer.Tests
{
    /// <summary>The rules the jobs rest on: the check of an installed dependency, the configuration, the resumed download.</summary>
    public class RuleTests
    {
        public RuleTests()
        {
            Harness.Reset();
        }

        [Theory]
        [InlineData("1.0.0.0", true)]
        [InlineData("0.9.9.9", true)]
        [InlineData("1.0.0.1", false)]
        [InlineData("1.1.0.0", false)]
        public void An_installed_dependency_counts_when_its_dll_is_at_least_the_configured_version(string configured, bool available)
        {
            Harness.RecordInstalled("TeamCalendar Runtime", Harness.RuntimeDll);

            Assert.Equal(available, SystemInformation.VarifyApplicationOnDevice("TeamCalendar Runtime", configured, "TeamCalendarRuntime.dll"));
        }

        [Fact]
        public void A_dependency_not_recorded_as_installed_or_without_its_dll_is_missing()
        {
            // Without the registry record the dependency is missing; with the record but a DLL
            // name that is not in its folder, it is missing too.
            Assert.False(SystemInformation.VarifyApplicationOnDevice("TeamCalendar Runtime", "1.0.0.0", "TeamCalendarRuntime.dll"));
            Harness.RecordInstalled("TeamCalendar Runtime", Harness.RuntimeDll);
            Assert.False(SystemInformation.VarifyApplicationOnDevice("TeamCalendar Runtime", "1.0.0.0", "Other.dll"));
        }

        [Fact]
        public void The_configuration_loads_dependencies_flags_and_language_options()
        {
            // Configuration.xml in the program folder is the file the loader reads.
            File.Copy(Path.Combine(Harness.Downloads, "en-us/configuration.xml"), Path.Combine(Harness.AppDir, "Configuration.xml"));

            Configuration configuration = new ConfigurationLoader().Load();

            Assert.Equal("TeamCalendar.exe", configuration.ApplicationLaunchPath);
            Assert.EndsWith("/en-us/Language.xml", configuration.LanguageFileUrl);
            Assert.Equal(2, configuration.DependencyList.Count);
            Dependency runtime = configuration.DependencyList[0];
            Dependency application = configuration.DependencyList[1];
            // The runtime needs a reboot and is shared by all languages, while the application is
            // language-specific and is named on disk TeamCalendar.cab.
            Assert.True(runtime.RequiresReboot);
            Assert.False(runtime.LanguageSpecific);
            Assert.False(application.RequiresReboot);
            Assert.True(application.LanguageSpecific);
            Assert.Equal("TeamCalendar.cab", application.NameOnDisk);
            Assert.Equal(24, configuration.TotalInstallationSize);
            Assert.Equal("de-de", configuration.LanguageOptionList[1].LanguageCode);
        }

        [Fact]
        public void A_configuration_missing_an_element_does_not_load()
        {
            string text = File.ReadAllText(Path.Combine(Harness.Downloads, "en-us/configuration.xml"));
            // One Size element is removed; Load must then throw exactly System.Exception, since
            // Assert.Throws does not accept derived types.
            File.WriteAllText(Path.Combine(Harness.AppDir, "Configuration.xml"), text.Replace("<Size>8</Size>", ""));

            Assert.Throws<Exception>(delegate { new ConfigurationLoader().Load(); });
        }

        [Fact]
        public void A_download_resumed_from_the_bytes_it_has_gives_the_whole_file()
        {
            byte[] served = File.ReadAllBytes(Path.Combine(Harness.Downloads, "TeamCalendarRuntime.cab"));
            string local = Path.Combine(Harness.AppDir, "TeamCalendarRuntime.cab");
            // Only the first 1000 bytes of the served CAB are written, which leaves a partial file
            // for the download to continue.
            using (FileStream part = File.Create(local))
            {
                part.Write(served, 0, 1000);
            }

            // The finished local file must equal the served one byte for byte, with no bytes
            // repeated or lost at the join.
            new FileDownloader.Downloader().DownloadFile("http://127.0.0.1:8642/installer/downloads/WM2003/TeamCalendarRuntime.cab", local, 10, 1000);

            Assert.Equal(served, File.ReadAllBytes(local));
        }
    }
}
