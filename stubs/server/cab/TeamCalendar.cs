// Demo "TeamCalendar" library packed into each language's TeamCalendar.cab by ../build.sh.
// Its file version is the one configuration.xml gives the application (2.1.0.0).
[assembly: System.Reflection.AssemblyTitle("TeamCalendar")]
[assembly: System.Reflection.AssemblyProduct("TeamCalendar")]
[assembly: System.Reflection.AssemblyVersion("2.1.0.0")]
[assembly: System.Reflection.AssemblyFileVersion("2.1.0.0")]

namespace TeamCalendar
{
	public static class AppInfo
	{
		public const string Version = "2.1.0.0";
	}
}
