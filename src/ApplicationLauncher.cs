/*
 * Starts a program through the native CreateProcess of coredll, the device's core system library,
 * and releases the returned handles without waiting for the program to finish.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Installer
{
	public class ApplicationLauncher
	{
		[DllImport("coredll.Dll",SetLastError=true)]
		private static extern int CreateProcess(string strImageName,string strCmdLine,IntPtr pProcessAttributes,IntPtr pThreadAttributes,int bInheritsHandle,int dwCreationFlags,IntPtr pEnvironment,IntPtr pCurrentDir,byte[] bArray,ProcessInfo oProc);

		[DllImport("coredll.Dll",SetLastError=true)]
		private static extern int CloseHandle(IntPtr hObject);

		public static void LaunchApplication(string path)
		{
            ProcessInfo pi = new ProcessInfo();
            // CreateProcess fills pi with the new process and thread handles and ids, which is why
            // ProcessInfo holds exactly four ints in sequential order.
            CreateProcess(path, "", IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, new byte[128], pi);
            CloseHandle(new IntPtr(pi.Process));
            CloseHandle(new IntPtr(pi.Thread));
		}

		[StructLayout(LayoutKind.Sequential)]
		private class ProcessInfo
		{
			public int Process;
			public int Thread;
			public int ProcessID;
			public int ThreadID;

			public ProcessInfo() {}
		}
	}
}
