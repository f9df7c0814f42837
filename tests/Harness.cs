using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Installer.Tests
{
    /// <summary>
    /// The world the program runs in for a test: the device stand-in (DEVICE_ROOT and its registry),
    /// the server stand-in serving a copy of the demo content, GlobalSettings.xml beside the program.
    /// It drives the program as a person does: through MainForm's commands and the report form.
    /// </summary>
    internal static class Harness
    {
        /// <summary>
        /// The folder of the assembly holding Controller, which is the program under test.
        /// GlobalSettings.xml is copied here, and Reset deletes the Configuration.xml, Language.xml
        /// and CAB files the program leaves here.
        /// </summary>
        public static readonly string AppDir = Path.GetDirectoryName(typeof(Controller).Assembly.Location);
        /// <summary>
        /// Computed during static initialisation, before CabBuild, which is declared below and
        /// depends on it.
        /// </summary>
        public static readonly string Root = FindRoot();
        /// <summary>
        /// Everything a run creates lives under this one temp folder, so deleting it in the static
        /// constructor removes whatever an earlier run left behind.
        /// </summary>
        public static readonly string Work = Path.Combine(Path.GetTempPath(), "tc-installer-tests");
        public static readonly string DeviceRoot = Path.Combine(Work, "device");
        public static readonly string Content = Path.Combine(Work, "content");
        public static readonly string Downloads = Path.Combine(Content, "installer/downloads/WM2003");
        public static readonly string ReportLog = Path.Combine(Work, "report.log");
        /// <summary>
        /// The output of the stub build; RuntimeDll and ApplicationDll are taken from here.
        /// </summary>
        public static readonly string CabBuild = Path.Combine(Root, "stubs/server/build");
        static Process s_server;

        static Harness()
        {
            // Clearing the work folder first means the device, registry, content and log all start
            // empty for the run.
            DeleteDirectory(Work);
            Environment.SetEnvironmentVariable("DEVICE_ROOT", DeviceRoot);
            // Mono keeps its emulated registry in files at this path, so the registry keys the
            // tests write and delete stay inside the work folder.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Work, "registry"));
            Directory.CreateDirectory(Path.Combine(DeviceRoot, "Windows"));
            File.Copy(Path.Combine(AppDir, "wceload.exe"), Path.Combine(DeviceRoot, "Windows/wceload.exe"), true);
            // The content is copied so tests can move served files away and back without touching
            // the stubs folder.
            CopyDirectory(Path.Combine(Root, "stubs/server/content"), Content);
            File.Copy(Path.Combine(Root, "stubs/GlobalSettings.xml"), Path.Combine(AppDir, "GlobalSettings.xml"), true);

            // The server stand-in lives as long as this process holds its standard input open.
            s_server = Process.Start(new ProcessStartInfo("sh", "-c 'python3 \"$0\" --content \"$1\" --log \"$2\" & read x; kill $!'"
                + " \"" + Path.Combine(Root, "stubs/server/server.py") + "\" \"" + Content + "\" \"" + ReportLog + "\"")
                { UseShellExecute = false, RedirectStandardInput = true });
            Wait(delegate
            {
                try { new TcpClient("127.0.0.1", 8642).Close(); return true; }
                catch (SocketException) { return false; }
            }, "the server stand-in");
        }

        /// <summary>A device where nothing is installed or downloaded, and a program that has not run.</summary>
        public static void Reset()
        {
            // The open forms are copied first because each disposed form leaves
            // Application.OpenForms, which would change the collection during the loop.
            foreach (Form form in new ArrayList(Application.OpenForms))
            {
                form.Dispose();
            }
            foreach (string file in Directory.GetFiles(AppDir))
            {
                string name = Path.GetFileName(file);
                // Only the files the program downloads are removed; the program's own binaries and
                // GlobalSettings.xml stay in place.
                if (name == "Configuration.xml" || name == "Language.xml" || name.EndsWith(".cab"))
                {
                    File.Delete(file);
                }
            }
            // Passing false makes a missing key no error, so Reset also works when a test never
            // wrote the key.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Apps", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\ZenviVel", false);
            // The report-consent test writes an owner e-mail here, which must not prefill the form
            // in later tests.
            Registry.CurrentUser.DeleteSubKeyTree(@"ControlPanel\Owner", false);
            // Removing installed programs and the Start Menu folder also removes any resume
            // shortcut written by a reboot test.
            DeleteDirectory(Path.Combine(DeviceRoot, "Program Files"));
            DeleteDirectory(Path.Combine(DeviceRoot, "Windows/Start Menu"));
            File.Delete(ReportLog);
        }

        /// <summary>Records a dependency as installed, the way wceload does, with its DLL from the demo build.</summary>
        public static void RecordInstalled(string appName, string dll)
        {
            // Mirrors what an installed dependency looks like to the check: the DLL is placed
            // under Program Files/<appName>, and the registry key under SOFTWARE\Apps holds instl
            // = 1 and InstlDir pointing at that folder.
            string dir = Path.Combine(DeviceRoot, "Program Files/" + appName);
            Directory.CreateDirectory(dir);
            File.Copy(dll, Path.Combine(dir, Path.GetFileName(dll)), true);
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Apps\" + appName);
            key.SetValue("instl", 1);
            key.SetValue("InstlDir", dir);
            key.Close();
        }

        public static string RuntimeDll { get { return Path.Combine(CabBuild, "TeamCalendarRuntime.dll"); } }
        public static string ApplicationDll { get { return Path.Combine(CabBuild, "app-en-us/TeamCalendar.dll"); } }

        /// <summary>Starts the program as MainForm.Main does.</summary>
        public static MainForm Start(out Controller controller)
        {
            controller = new Controller();
            // MainDisplay returns the main form, which is cast to MainForm and shown so that its
            // menu and controls exist as they do at a real start.
            MainForm form = (MainForm)controller.MainDisplay();
            form.Show();
            return form;
        }

        public static IModel Model(Controller controller)
        {
            return Field<IModel>(controller, "m_model");
        }

        /// <summary>Lets the program work (its message loop) until the condition holds.</summary>
        public static void Pump(Func<bool> until, string what)
        {
            // DoEvents on every poll lets the program's queued UI work run on the test thread
            // while it waits; without it, conditions that depend on the UI thread would never
            // become true.
            Wait(delegate { Application.DoEvents(); return until(); }, what);
        }

        static void Wait(Func<bool> until, string what)
        {
            // A single 60 s deadline per wait, with 20 ms pauses between checks. Running out fails
            // the test with "Timed out waiting for" followed by what.
            DateTime deadline = DateTime.Now.AddSeconds(60);
            while (!until())
            {
                Assert.True(DateTime.Now < deadline, "Timed out waiting for " + what);
                Thread.Sleep(20);
            }
        }

        #region What a person sees
        public static string Status(Form form)
        {
            return Field<Label>(form, "lblStatus").Text;
        }

        public static string ItemStatus(Form form, string name)
        {
            // Walks the list control's private item list and returns the Status of the first item
            // whose Name matches, or null if no item has that name.
            foreach (object item in Field<ArrayList>(Field<ApplicationList>(form, "applicationList1"), "m_applicationDataItemList"))
            {
                if ((string)Property(item, "Name") == name)
                {
                    return (string)Property(item, "Status");
                }
            }
            return null;
        }

        /// <summary>The enabled commands of the form's menu, e.g. "Retry|Close".</summary>
        public static string Commands(Form form)
        {
            // Only enabled items are kept, in menu order. An empty string means no command is
            // offered, and tests pump until it changes to detect that the program has reached its
            // next step.
            ArrayList texts = new ArrayList();
            foreach (MenuItem item in form.Menu.MenuItems)
            {
                if (item.Enabled)
                {
                    texts.Add(item.Text);
                }
            }
            return string.Join("|", (string[])texts.ToArray(typeof(string)));
        }

        public static void Click(Form form, string command)
        {
            // The first enabled item with matching text is clicked. A disabled or absent command
            // fails the test and lists the commands that were offered.
            foreach (MenuItem item in form.Menu.MenuItems)
            {
                if (item.Enabled && item.Text == command)
                {
                    item.PerformClick();
                    return;
                }
            }
            Assert.Fail("No command " + command + " in " + Commands(form));
        }

        /// <summary>A click on a control of the form, e.g. the EULA check box.</summary>
        public static void Click(Control control)
        {
            // Invokes the protected OnClick by reflection, raising the same Click a tap would. On
            // a check box this also toggles Checked, as the EULA test's repeated clicks rely on.
            control.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static InstallationReportForm ReportForm()
        {
            // Returns the first visible report form, or null when none shows. The consent test
            // relies on null once Yes has closed the form.
            foreach (Form form in Application.OpenForms)
            {
                if (form is InstallationReportForm && form.Visible)
                {
                    return (InstallationReportForm)form;
                }
            }
            return null;
        }

        /// <summary>Answers the modal shutdown warning once it shows: first calls atWarning, then presses Yes or No.</summary>
        public static void AnswerWarning(bool yes, Action atWarning)
        {
            // A WinForms timer is used because the shutdown warning is modal: the test's own code
            // stays blocked inside the click until the dialog closes, but timer ticks still run in
            // the modal loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    Button button = FindButton(form, yes ? "Yes" : "No");
                    // A form counts only if it is modal and has the wanted button as a direct
                    // child.
                    if (form.Modal && button != null)
                    {
                        // The timer is stopped before the callback so the answer is given exactly
                        // once, even if the callback takes longer than a tick.
                        timer.Stop();
                        atWarning();
                        button.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
        }

        static Button FindButton(Control parent, string text)
        {
            foreach (Control control in parent.Controls)
            {
                // Button text has '&' mnemonic markers removed, so "&Yes" matches "Yes". Only the
                // direct children of the form are searched.
                if (control is Button && control.Text.Replace("&", "") == text)
                {
                    return (Button)control;
                }
            }
            return null;
        }
        #endregion

        #region Drives the program
        /// <summary>From the start to the EULA accepted and Continue pressed: the report form shows.</summary>
        public static MainForm ToInstallationReport(out Controller controller)
        {
            MainForm form = Start(out controller);
            // When the close-application command is the only one enabled, the EULA is shown and
            // Continue waits for acceptance.
            Pump(delegate { return Commands(form) == Language.ButtonCloseApplication; }, "the EULA");
            Click(Field<CheckBox>(form, "chkAcceptEula"));
            Click(form, Language.ButtonContinue);
            // The report form must be visible right after Continue, with no pumping in between.
            Assert.NotNull(ReportForm());
            return form;
        }

        /// <summary>Through the report form (No) to the list of dependencies checked.</summary>
        public static MainForm ToCheckedDependencies(out Controller controller)
        {
            MainForm form = ToInstallationReport(out controller);
            // No declines contact, then the program's dependency check runs until it offers a
            // command.
            Field<MenuItem>(ReportForm(), "mitNo").PerformClick();
            Pump(delegate { return Commands(form) != ""; }, "the check of dependencies");
            return form;
        }
        #endregion

        #region Reflection and files
        public static T Field<T>(object o, string name)
        {
            // Reads a non-public instance field declared on the object's runtime type and casts it
            // to T.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static object Property(object o, string name)
        {
            return o.GetType().GetProperty(name).GetValue(o, null);
        }

        static string FindRoot()
        {
            // Climbs from the test's base directory to the first ancestor that contains a "stubs"
            // folder.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        static void CopyDirectory(string from, string to)
        {
            // Recursive copy that overwrites existing files at each level.
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }

        static void DeleteDirectory(string dir)
        {
            // Checked first because Directory.Delete throws on a missing folder.
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        #endregion
    }
}
