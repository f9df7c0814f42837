using System;
using System.Collections;
using System.Diagnostics;

namespace Installer
{
	/// <summary>
	/// Information about a process running on the device.
	/// </summary>
	public class ProcessInfo
	{
		private string m_processName;

		public ProcessInfo(string processName)
		{
			m_processName = processName;
		}

		/// <summary>
		/// The file name of the process's executable, with its extension.
		/// </summary>
		public string ProcessName
		{
			get {return m_processName;}
		}

		/// <summary>
		/// Lists the running processes. The array ends with a null entry.
		/// </summary>
		public static ProcessInfo[] GetProcesses()
		{
			ArrayList processes = new ArrayList();
			foreach(Process process in Process.GetProcesses())
			{
				try
				{
					// Processes whose main module cannot be read are left out of the list.
					processes.Add(new ProcessInfo(process.MainModule.ModuleName));
				}
				catch(Exception)
				{
					// the process has ended while it was listed
				}
			}
			// The trailing null is a sentinel, so the array is one longer than the number of
			// processes listed.
			processes.Add(null);
			return (ProcessInfo[])processes.ToArray(typeof(ProcessInfo));
		}
	}
}
