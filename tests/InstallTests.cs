using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Installer.Tests
{
    /// <summary>Jobs 4 to 11: report consent, check, install location, download, install, reboot and resume, launch, close.</summary>
    public class InstallTests
    {
        public InstallTests()
        {
            Harness.Reset();
        }

        static string AppFile(string name)
        {
            return Path.Combine(Harness.AppDir, name);
        }

        [Fact]
        public void Report_consent_hands_the_email_to_the_model_and_the_check_begins()
        {
            // An owner e-mail in the registry is what the report form offers in its e-mail box.
            RegistryKey owner = Registry.CurrentUser.CreateSubKey(@"ControlPanel\Owner");
            owner.SetValue("E-mail", "owner@example.org");
            owner.Close();
            Controller controller;
            MainForm form = Harness.ToInstallationReport(out controller);
            InstallationReportForm report = Harness.ReportForm();
            TextBox email = Harness.Field<TextBox>(report, "txtEmail");
            MenuItem yes = Harness.Field<MenuItem>(report, "mitYes");

            Assert.Equal("owner@example.org", email.Text);
            Assert.True(yes.Enabled);
            // Yes is enabled only while the e-mail box is not empty.
            email.Text = "";
            Assert.False(yes.Enabled);
            email.Text = "user@example.org";
            // Yes closes the report form and hands the typed e-mail and the consent to the model;
            // the dependency check status shows at once.
            yes.PerformClick();

            Assert.Null(Harness.ReportForm());
            Assert.Equal("user@example.org", Harness.Model(controller).UserEmail);
            Assert.True(Harness.Model(controller).UserAcceptsContact);
            Assert.Equal(Language.TextCheckingDependencies, Harness.Status(form));
            Harness.Pump(delegate { return Harness.Commands(form) != ""; }, "the check of dependencies");
        }

        [Fact]
        public void Check_shows_what_the_device_has_and_hands_on_with_main_memory()
        {
            // With the runtime recorded as installed, only the application is left to download.
            Harness.RecordInstalled("TeamCalendar Runtime", Harness.RuntimeDll);
            Controller controller;
            MainForm form = Harness.ToCheckedDependencies(out controller);

            Assert.Equal("Install|Cancel", Harness.Commands(form));
            Assert.Equal("Available on device", Harness.ItemStatus(form, "TeamCalendar Runtime"));
            Assert.Equal("Ready for download", Harness.ItemStatus(form, "TeamCalendar"));
            ComboBox locations = Harness.Field<ComboBox>(form, "cmbInstallOptions");
            // Only the device's main memory is offered, with its free space in MB.
            Assert.Equal(1, locations.Items.Count);
            Assert.Matches(@"^Device \([0-9.]+ MB free\)$", locations.Text);
            Assert.Equal("Space needed: 1 MB", Harness.Field<Label>(form, "lblInstallationSize").Text);

            // Install hands main memory to the model as the location and hides the list. The
            // runtime is not installed again, so no reboot warning appears.
            Harness.Click(form, "Install");
            Assert.True(Harness.Model(controller).CurrentInstallLocation.IsMainMemory);
            Assert.False(locations.Visible);
            Harness.Pump(delegate { return Harness.Commands(form) != ""; }, "the install");
            Assert.Equal(Language.TextInstallationCompleted, Harness.Status(form));
        }

        [Fact]
        public void Check_says_nothing_to_install_when_everything_is_on_the_device()
        {
            // With both dependencies recorded as installed, nothing is left to install, so the
            // program offers only Launch and Close.
            Harness.RecordInstalled("TeamCalendar Runtime", Harness.RuntimeDll);
            Harness.RecordInstalled("TeamCalendar", Harness.ApplicationDll);
            Controller controller;
            MainForm form = Harness.ToCheckedDependencies(out controller);

            Assert.Equal(Language.ErrorNothingToInstall, Harness.Status(form));
            Assert.Equal("Launch|Close", Harness.Commands(form));
            Harness.Click(form, "Close");
            Harness.Pump(delegate { return File.Exists(Harness.ReportLog) && form.IsDisposed; }, "the report and the exit");
            // Close sends a report that records the CheckDependencies step.
            Assert.Contains("\tFalse\tCheckDependencies\tDependency check - Everything allready installed.", File.ReadAllText(Harness.ReportLog));
        }

        [Fact]
        public void Download_brings_the_CABs_as_served_and_Retry_fetches_one_that_was_missing()
        {
            // With the language-specific CAB missing on the server, the runtime download still
            // succeeds and waits as "Ready to install" while the application's download fails.
            string served = Path.Combine(Harness.Downloads, "en-us/TeamCalendar.cab");
            File.Move(served, served + ".away");
            Controller controller;
            MainForm form = Harness.ToCheckedDependencies(out controller);
            Harness.Click(form, "Install");
            Harness.Pump(delegate { return Harness.Commands(form) != ""; }, "the failed download");
            File.Move(served + ".away", served);

            Assert.Equal(Language.ErrorDownloadDependency, Harness.Status(form));
            Assert.Equal("Retry|Cancel", Harness.Commands(form));
            Assert.Equal("Ready to install", Harness.ItemStatus(form, "TeamCalendar Runtime"));

            // The shutdown warning appears only after both CABs are downloaded, so the callback
            // can compare them byte for byte with the served files.
            bool warned = false;
            Harness.AnswerWarning(false, delegate
            {
                Assert.Equal(File.ReadAllBytes(Path.Combine(Harness.Downloads, "TeamCalendarRuntime.cab")), File.ReadAllBytes(AppFile("TeamCalendarRuntime.cab")));
                Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(AppFile("TeamCalendar.cab")));
                warned = true;
            });
            // Retry fetches the missing CAB. Answering No to the warning leaves the install step
            // offering Continue and Cancel, and Cancel ends the program.
            Harness.Click(form, "Retry");
            Harness.Pump(delegate { return warned && Harness.Commands(form) != ""; }, "the install after the download");
            Assert.Equal(Language.TextInstalling, Harness.Status(form));
            Assert.Equal("Continue|Cancel", Harness.Commands(form));
            Harness.Click(form, "Cancel");
            Harness.Pump(delegate { return form.IsDisposed; }, "the exit");
        }

        [Fact]
        public void Install_puts_the_application_on_the_device_and_Launch_starts_it_and_reports()
        {
            Harness.RecordInstalled("TeamCalendar Runtime", Harness.RuntimeDll);
            Controller controller;
            MainForm form = Harness.ToInstallationReport(out controller);
            InstallationReportForm report = Harness.ReportForm();
            // Typing an e-mail and pressing Yes is the consent path that the report asserted below
            // depends on.
            Harness.Field<TextBox>(report, "txtEmail").Text = "user@example.org";
            Harness.Field<MenuItem>(report, "mitYes").PerformClick();
            Harness.Pump(delegate { return Harness.Commands(form) != ""; }, "the check of dependencies");
            Harness.Click(form, "Install");
            Harness.Pump(delegate { return Harness.Commands(form) != ""; }, "the install");

            Assert.Equal(Language.TextInstallationCompleted, Harness.Status(form));
            Assert.Equal("Installed", Harness.ItemStatus(form, "TeamCalendar"));
            // A completed install is recorded with instl = 1 and the folder holding
            // TeamCalendar.exe; the downloaded CAB is removed afterwards.
            RegistryKey installed = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Apps\TeamCalendar");
            Assert.Equal(1, installed.GetValue("instl"));
            string application = Path.Combine((string)installed.GetValue("InstlDir"), "TeamCalendar.exe");
            Assert.True(File.Exists(application));
            Assert.False(File.Exists(AppFile("TeamCalendar.cab")));

            // Launch starts the installed application and ends the installer.
            Harness.Click(form, "Launch");
            Harness.Pump(delegate { return form.IsDisposed; }, "the exit");
            // pkill exits with 0 only when it matched a process, so this both proves that the
            // application was started and stops its window.
            Process launched = Process.Start("pkill", "-f \"" + application + "\"");
            launched.WaitForExit();
            Assert.Equal(0, launched.ExitCode);
            // The report holds the e-mail, the consent and the Completed step, and the downloaded
            // configuration and language files are gone.
            Assert.Contains("\tuser@example.org\tTrue\tCompleted\tInstallation completed succesfully!", File.ReadAllText(Harness.ReportLog));
            Assert.False(File.Exists(AppFile("Configuration.xml")));
            Assert.False(File.Exists(AppFile("Language.xml")));
        }

        [Fact]
        public void A_dependency_needing_a_reboot_ends_the_program_and_the_next_start_resumes()
        {
            // Nothing is recorded as installed, so the runtime, which needs a reboot, is installed
            // first.
            Controller controller;
            MainForm form = Harness.ToCheckedDependencies(out controller);
            Harness.AnswerWarning(true, delegate { });
            Harness.Click(form, "Install");
            // Yes to the warning ends the program so the device can reboot. It leaves a resume
            // shortcut in the Start Menu and remembers "Device" as the chosen install location.
            Harness.Pump(delegate { return form.IsDisposed; }, "the exit for the reboot");

            Assert.True(File.Exists(Path.Combine(Harness.DeviceRoot, "Windows/Start Menu/Programs/Resume TeamCalendar installation.lnk")));
            Assert.Equal("Device", SystemInformation.GetInstallOptionPresistensKey());

            // Started again, as MainForm.Main does: first wait for the device's CAB installer.
            if (CABInstallation.CABInstaller.IsWceLoadRunning)
            {
                CABInstallation.CABInstaller.WaitForWceLoadToShutDown();
            }

            // The next start finds that saved state and resumes with the application without
            // asking for consent or a location again. Once the install is done, the shortcut is
            // removed.
            form = Harness.Start(out controller);
            Harness.Pump(delegate { return Harness.Commands(form) != ""; }, "the resumed install");
            Assert.Equal(Language.TextInstallationCompleted, Harness.Status(form));
            Assert.Equal("Available on device", Harness.ItemStatus(form, "TeamCalendar Runtime"));
            Assert.Equal("Installed", Harness.ItemStatus(form, "TeamCalendar"));
            Assert.False(File.Exists(Path.Combine(Harness.DeviceRoot, "Windows/Start Menu/Programs/Resume TeamCalendar installation.lnk")));

            Harness.Click(form, "Close");
            Harness.Pump(delegate { return form.IsDisposed; }, "the exit");
            // After Close, no Start Menu record is left for a later start to find.
            Assert.False(SystemInformation.CheckStartMenuRecord());
        }
    }
}
