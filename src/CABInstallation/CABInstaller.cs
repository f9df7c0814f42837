using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using Installer;

namespace CABInstallation
{
	public class CABInstaller
	{
		/// <summary>
		/// Ten minutes, in milliseconds.
		/// </summary>
		private const int WAIT_FOR_PROCESS = 600000;

		/// <summary>
		/// 
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class ProcessInfo
		{
			/// <summary>
			/// Filled by CreateProcess in this order, so the field order must not change.
			/// </summary>
			public int Process,Thread,ProcessID,ThreadID;
			public ProcessInfo()
			{
			}
		};

		[DllImport("coredll.Dll", EntryPoint = "CreateProcess", SetLastError = true)]
		static extern int CreateProcess(string strImageName, string strCmdLine,
						IntPtr pProcessAttributes, IntPtr pThreadAttributes,
						int bInheritsHandle, int dwCreationFlags,
						IntPtr pEnvironment, IntPtr pCurrentDir,
						byte[] bArray, ProcessInfo oProc );
		

		[DllImport("coredll.Dll", EntryPoint = "WaitForSingleObject", SetLastError = true)]
		static extern int WaitForSingleObject(IntPtr handle, int Wait);

		[DllImport("coredll.Dll", EntryPoint = "CloseHandle", SetLastError = true)]
		static extern int CloseHandle(IntPtr handle);
		

		/// <summary>
		/// Polls every 2 seconds until no WCELOAD.EXE process is found. There is no time limit.
		/// </summary>
		public static void WaitForWceLoadToShutDown()
		{
			Installer.ProcessInfo wceLoad = FindWceLoadProcess();
			while(wceLoad != null)
			{
				System.Threading.Thread.Sleep(2000);
				wceLoad = FindWceLoadProcess();
			}
		}

		public static bool IsWceLoadRunning
		{
			get 
			{
				if(FindWceLoadProcess() != null)
				{
					return true;
				}
				else return false;
			}

		}


		/// <summary>
		/// Scans up to the first null entry, so the array from GetProcesses needs one after the
		/// last process. Names are compared upper-cased, so any casing matches. Returns null when
		/// nothing matches.
		/// </summary>
		private static Installer.ProcessInfo FindWceLoadProcess()
		{
			Installer.ProcessInfo[] processes = Installer.ProcessInfo.GetProcesses(); 
			int index = 0; 
			Installer.ProcessInfo pi = processes[index];
			 
			while(pi != null) 
			{
				if(pi.ProcessName.ToUpper()=="WCELOAD.EXE")
				{
					return pi;
				}
				index++;
				pi = processes[index];
			} 
			return pi;
		}

		/// <summary>
		/// Installs CAB file using WinCE 4 WCELOAD.EXE
		/// </summary>
		/// <param name="showCabInstallerUI">should we show the Cabinet Installed Ui on the device</param>
		public void InstallCAB(string filename,bool WaitForProcess,bool installOnCard,string installPath, bool showCabInstallerUI)
		{
			string str = "";
			// On a card and not on WM5, the destination goes through the Application Installer
			// registry key. Every old value is removed so that only this CAB's entry remains, and
			// wceload then gets an empty quoted file name.
			if (installOnCard && SystemInformation.OperatingSystem != SystemProperties.OperatingSystemType.WM5)
			{
				// Manage the WCELoad kludge:
				//	first add the install information to an extensibility area registry key that's read by Microsoft Application Installer
				Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Apps\Microsoft Application Installer\Install");
				string[] keyNames = key.GetValueNames();
				for (int i = 0; i < keyNames.Length; i++)
					key.DeleteValue(keyNames[i]);
				key.SetValue(filename, installPath);
				key.Close();

				//	to enable the passing of no-prompt install location to Microsoft Application Installer, the following commnd-line parameter is required
				str += "/NOASKDEST ";
				//	now clear the file name (to be used by wceload.exe) as it'll be picked up (in it's quiet form) by Application Installer
				filename = "";
			}

			// always delete the CABs after installing them:
			str += "/DELETE 2 ";
			if (WaitForProcess && !showCabInstallerUI)
			{
				// On WM5 a card install keeps its UI even when waiting.
				if (SystemInformation.OperatingSystem != SystemProperties.OperatingSystemType.WM5 || !installOnCard)
				{
					str += "/NOUI ";  // to run silently (e.g., in a total background mode) so that no interface will be seen
				}
			}
			// Example command line for a.cab when waiting, not on a card and with no UI: "a.cab"
			// /DELETE 2 /NOUI
			ProcessInfo procInfo = new ProcessInfo();

			// original command to setup the installer:
			CreateProcess( "\\Windows\\wceload.exe", "\"" + filename + "\" " + str, System.IntPtr.Zero, System.IntPtr.Zero, 0, 0, System.IntPtr.Zero, System.IntPtr.Zero, new byte[128], procInfo );

			// if continued install (e.g., not asynchronous) then wait for process
			if (WaitForProcess)
			{
				// Waits at most WAIT_FOR_PROCESS. The handles are closed either way.
				WaitForSingleObject( new System.IntPtr( procInfo.Process ), WAIT_FOR_PROCESS);
			}

			// the handles that CreateProcess returned are no longer needed
			CloseHandle( new System.IntPtr( procInfo.Process ) );
			CloseHandle( new System.IntPtr( procInfo.Thread ) );
		}
	}
}
