// Runs the start (host) as a user does: typed commands on standard input, what it prints back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

public static class Start
{
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "volley-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>
	/// Each run gets a fresh data folder unless one is passed, so saved state carries over only
	/// when tests share a folder. Settings are applied last and can override the two defaults.
	/// </summary>
	public static ProcessStartInfo Info(string dataFolder = null, Dictionary<string, string> settings = null)
	{
		ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false,
		};
		info.Environment["VOLLEY_DATA"] = dataFolder ?? NewDataFolder();
		info.Environment["VOLLEY_LANGUAGE"] = "English";
		if (settings != null)
			foreach (var pair in settings) info.Environment[pair.Key] = pair.Value;
		return info;
	}

	public static string Run(string commands, string dataFolder = null, Dictionary<string, string> settings = null)
	{
		using (Process p = Process.Start(Info(dataFolder, settings)))
		{
			// Reading standard output starts before any input is written, so a full output pipe
			// cannot stall the host while commands are still being sent.
			var output = p.StandardOutput.ReadToEndAsync();
			// For example, "wait 3; show" is sent as wait 3, show and quit on separate lines.
			p.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
			p.StandardInput.Close();
			if (!p.WaitForExit(300000)) { p.Kill(); throw new TimeoutException(output.IsCompleted ? output.Result : ""); }
			return output.Result;
		}
	}
}
