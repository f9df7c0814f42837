// Stand-in for the Windows Mobile device's CAB installer \Windows\wceload.exe, for running the
// installer on Linux/Mono: unpacks the CAB with cabextract and installs it as _setup.xml says.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;

class WceLoad
{
	static int Main(string[] args)
	{
		// The installer passes one argument: "\"<cab>\" /DELETE 2 [/NOUI] ".
		string[] words = Split(args.Length > 0 ? args[0] : "");
		string cab = null;
		int delete = 1; // the device deletes the CAB unless told /DELETE 0
		for (int i = 0; i < words.Length; i++)
		{
			string w = words[i];
			if (w.ToUpper() == "/DELETE" && i + 1 < words.Length)
				delete = ParseInt(words[++i], 1);
			else if (w.StartsWith("/") && w.Length > 1 && w.IndexOf('/', 1) < 0 && !File.Exists(w))
				continue; // /NOUI, /SILENT, /NOASKDEST, ...
			else if (cab == null)
				cab = w;
		}
		if (cab == null || cab == "")
			return Fail("no CAB file given");
		cab = MapPath(cab);
		if (!File.Exists(cab))
			return Fail("CAB file not found: " + cab);

		string tmp = Path.Combine(Path.GetTempPath(), "wceload-" + Guid.NewGuid().ToString("N"));
		try
		{
			Directory.CreateDirectory(tmp);
			string err;
			if (Run("cabextract", "-q -d \"" + tmp + "\" \"" + cab + "\"", out err) != 0)
				return Fail("cannot read CAB: " + cab + (err != "" ? " (" + err + ")" : ""));
			string setup = Path.Combine(tmp, "_setup.xml");
			if (!File.Exists(setup))
				return Fail("no _setup.xml in CAB: " + cab);

			XmlDocument doc = new XmlDocument();
			doc.Load(setup);
			string appName = Parm(doc, "AppName");
			string installDir = Parm(doc, "InstallDir");
			if (appName == null || appName.Trim() == "" || installDir == null)
				return Fail("no AppName or InstallDir in _setup.xml of " + cab);
			string dir = MapPath(Expand(installDir));

			Directory.CreateDirectory(dir);
			foreach (string file in Directory.GetFiles(tmp))
			{
				string name = Path.GetFileName(file);
				if (name.ToLower() != "_setup.xml")
					File.Copy(file, Path.Combine(dir, name), true);
			}

			// Record the install as the device does (Mono's registry refuses a leading backslash).
			RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Apps\\" + appName);
			key.SetValue("instl", 1, RegistryValueKind.DWord);
			key.SetValue("InstlDir", dir, RegistryValueKind.String);
			key.Close();

			if (delete != 0)
				File.Delete(cab);
			return 0;
		}
		catch (Exception e)
		{
			return Fail(e.Message);
		}
		finally
		{
			try { Directory.Delete(tmp, true); } catch { }
		}
	}

	// A device path ("\...") lies under $DEVICE_ROOT; backslashes read as slashes.
	static string MapPath(string path)
	{
		string host = path.Replace('\\', '/');
		if (path.StartsWith("\\"))
			host = (Environment.GetEnvironmentVariable("DEVICE_ROOT") ?? "").TrimEnd('/') + host;
		return host;
	}

	// %CE1% is \Program Files, %CE2% is \Windows (the result is a device path).
	static string Expand(string dir)
	{
		return dir.Replace("%CE1%", "\\Program Files").Replace("%CE2%", "\\Windows");
	}

	// <parm name="..." value="..."/> of the Install characteristic.
	static string Parm(XmlDocument doc, string name)
	{
		XmlNode n = doc.SelectSingleNode("//characteristic[@type='Install']/parm[@name='" + name + "']");
		if (n == null || n.Attributes["value"] == null)
			return null;
		return n.Attributes["value"].Value;
	}

	// Runs a program, returns its exit code and (on one line) what it said on stderr.
	static int Run(string program, string arguments, out string err)
	{
		ProcessStartInfo psi = new ProcessStartInfo(program, arguments);
		psi.UseShellExecute = false;
		psi.RedirectStandardError = true;
		try
		{
			Process p = Process.Start(psi);
			err = p.StandardError.ReadToEnd().Trim().Replace("\n", " ");
			p.WaitForExit();
			return p.ExitCode;
		}
		catch (Exception e)
		{
			err = "cannot run " + program + ": " + e.Message;
			return -1;
		}
	}

	// Splits a Windows command line: quotes group words and are dropped.
	static string[] Split(string line)
	{
		ArrayList words = new ArrayList();
		string word = null;
		bool quoted = false;
		foreach (char c in line)
		{
			if (c == '"') { quoted = !quoted; if (word == null) word = ""; }
			else if (char.IsWhiteSpace(c) && !quoted) { if (word != null) words.Add(word); word = null; }
			else word = (word ?? "") + c;
		}
		if (word != null) words.Add(word);
		return (string[])words.ToArray(typeof(string));
	}

	static int ParseInt(string s, int fallback)
	{
		try { return int.Parse(s); } catch { return fallback; }
	}

	static int Fail(string message)
	{
		Console.Error.WriteLine("wceload: " + message);
		return 1;
	}
}
