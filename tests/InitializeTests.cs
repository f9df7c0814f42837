/*
 * Checks the first three jobs of the installer: waiting for a running CAB installer, downloading
 * and loading the configuration and language until the EULA shows, and the EULA's accept and
 * Continue rules. It also covers the error and Retry path when the configuration cannot be
 * downloaded, and what Close at the EULA reports and removes. xUnit builds a new instance for each
 * test, so the constructor's Reset gives every test a fresh device.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Installer.Tests
{
    /// <summary>Jobs 1 to 3: start, download and load configuration and language, language and EULA.</summary>
    public class InitializeTests
    {
        public InitializeTests()
        {
            Harness.Reset();
        }

        [Fact]
        public void Start_waits_while_the_cab_installer_runs()
        {
            string wceload = Path.Combine(Harness.Work, "wceload.exe");
            // Copying sleep under the name wceload.exe gives a real process with that name that
            // lasts 5 seconds.
            File.Copy("/bin/sleep", wceload, true);
            // long enough to be listed: the process list reads every process's modules, which takes a
            // second here while the build's own processes are still about
            Process running = Process.Start(wceload, "5");

            Assert.True(CABInstallation.CABInstaller.IsWceLoadRunning);
            CABInstallation.CABInstaller.WaitForWceLoadToShutDown();
            // WaitForWceLoadToShutDown must return only after the process has ended.
            Assert.True(running.HasExited);
            Assert.False(CABInstallation.CABInstaller.IsWceLoadRunning);
        }

        [Fact]
        public void Initialize_reaches_the_EULA_and_Continue_waits_for_it_to_be_accepted()
        {
            Controller controller;
            MainForm form = Harness.Start(out controller);
            // The EULA step shows only Close until the agreement is accepted.
            Harness.Pump(delegate { return Harness.Commands(form) == "Close"; }, "the EULA");

            Assert.Equal("Download completed", Harness.ItemStatus(form, "Configuration"));
            Assert.Equal("Download completed", Harness.ItemStatus(form, "Installer language"));
            ComboBox languages = Harness.Field<ComboBox>(form, "cmbLanguageOptions");
            // Both language options come from the downloaded configuration, with English selected.
            Assert.Equal(2, languages.Items.Count);
            Assert.Equal("English", languages.Text);
            Assert.StartsWith("End user license agreement", Harness.Field<ScrollingLabel>(form, "txtEula").DisplayText);

            CheckBox accept = Harness.Field<CheckBox>(form, "chkAcceptEula");
            // Each click toggles the box: checked offers Continue, unchecked takes it away again,
            // and the third click checks it before Continue.
            Harness.Click(accept);
            Assert.Equal("Close|Continue", Harness.Commands(form));
            Harness.Click(accept);
            Assert.Equal("Close", Harness.Commands(form));
            Harness.Click(accept);
            // Index 1 is the second option, which the model must then report as de-de.
            languages.SelectedIndex = 1;
            Harness.Click(form, "Continue");

            Assert.Equal("de-de", Harness.Model(controller).CurrentLanguageOption.LanguageCode);
            // While the report form is up, the language list is hidden and no command is offered
            // on the main form.
            Assert.False(languages.Visible);
            Assert.Equal("", Harness.Commands(form));
            Assert.NotNull(Harness.ReportForm());
        }

        [Fact]
        public void A_configuration_that_cannot_be_downloaded_shows_the_error_and_Retry_goes_on()
        {
            string configuration = Path.Combine(Harness.Downloads, "en-us/configuration.xml");
            // Moving the served file away makes its download fail. The finally block restores it
            // even if pumping times out, so later tests and the Retry below find it.
            File.Move(configuration, configuration + ".away");
            Controller controller;
            MainForm form;
            try
            {
                form = Harness.Start(out controller);
                Harness.Pump(delegate { return Harness.Commands(form) != ""; }, "the error");
            }
            finally
            {
                File.Move(configuration + ".away", configuration);
            }
            Assert.Equal(Language.ErrorDownloadConfiguration, Harness.Status(form));
            Assert.Equal("Retry|Close", Harness.Commands(form));

            // Retry repeats the download, which now succeeds and carries on until the EULA, with
            // the language file downloaded.
            Harness.Click(form, "Retry");
            Harness.Pump(delegate { return Harness.Commands(form) == "Close"; }, "the EULA after Retry");
            Assert.Equal("Download completed", Harness.ItemStatus(form, "Installer language"));
        }

        [Fact]
        public void Close_at_the_EULA_reports_the_EULA_step_and_cleans_up()
        {
            Controller controller;
            MainForm form = Harness.Start(out controller);
            Harness.Pump(delegate { return Harness.Commands(form) == "Close"; }, "the EULA");

            // Close at the EULA sends a report naming the EULA step, removes the downloaded
            // configuration and language files, and ends the program.
            Harness.Click(form, "Close");
            Harness.Pump(delegate { return File.Exists(Harness.ReportLog) && form.IsDisposed; }, "the report and the exit");

            Assert.Contains("\tEULA\tUser did not accept the EULA", File.ReadAllText(Harness.ReportLog));
            Assert.False(File.Exists(Path.Combine(Harness.AppDir, "Configuration.xml")));
            Assert.False(File.Exists(Path.Combine(Harness.AppDir, "Language.xml")));
        }
    }
}
