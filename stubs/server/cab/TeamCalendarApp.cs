// Demo TeamCalendar.exe packed into each language's TeamCalendar.cab by ../build.sh:
// a small window titled "TeamCalendar", so that a launch by the installer can be seen.
// Built with -d:LANG_DE for de-de.
using System;
using System.Drawing;
using System.Windows.Forms;

[assembly: System.Reflection.AssemblyTitle("TeamCalendar")]
[assembly: System.Reflection.AssemblyVersion("2.1.0.0")]
[assembly: System.Reflection.AssemblyFileVersion("2.1.0.0")]

namespace TeamCalendar
{
	public class MainWindow : Form
	{
#if LANG_DE
		const string Greeting = "TeamCalendar 2.1 ist installiert (Deutsch).";
#else
		const string Greeting = "TeamCalendar 2.1 is installed (English).";
#endif

		public MainWindow()
		{
			Text = "TeamCalendar";
			ClientSize = new Size(240, 120);
			Label label = new Label();
			label.Text = Greeting;
			label.Dock = DockStyle.Fill;
			label.TextAlign = ContentAlignment.MiddleCenter;
			Controls.Add(label);
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new MainWindow());
		}
	}
}
