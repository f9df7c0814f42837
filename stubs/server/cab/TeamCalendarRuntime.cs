// Demo "TeamCalendar Runtime" library packed into TeamCalendarRuntime.cab by ../build.sh.
// Its file version is the one configuration.xml gives the dependency (1.0.0.0).
[assembly: System.Reflection.AssemblyTitle("TeamCalendar Runtime")]
[assembly: System.Reflection.AssemblyProduct("TeamCalendar")]
[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]
[assembly: System.Reflection.AssemblyFileVersion("1.0.0.0")]

namespace TeamCalendar.Runtime
{
	public static class RuntimeInfo
	{
		public const string Version = "1.0.0.0";
	}
}
