using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

/// <summary>Two starts on this machine, pointed at one matchmaker folder and one port: the first hosts a match, the second joins it.</summary>
public class OnlineTests
{
	const string Pace = "wait 0.1";

	/// <summary>One start, typed to while the test reads what it prints.</summary>
	sealed class Peer : IDisposable
	{
		readonly Process process;
		readonly List<string> lines = new List<string>();
		int typed, done;

		public Peer(int port, string matches)
		{
			process = Process.Start(Start.Info(null, new Dictionary<string, string> { { "VOLLEY_PORT", port.ToString() }, { "VOLLEY_MATCHES", matches } }));
			process.OutputDataReceived += (sender, e) =>
			{
				if (e.Data == null) return;
				lock (lines)
				{
					lines.Add(e.Data);
					if (e.Data == "> " + Pace) done++;
				}
			};
			process.BeginOutputReadLine();
		}

		public string Output { get { lock (lines) return string.Join("\n", lines); } }

		public string First(string text)
		{
			lock (lines) return lines.FirstOrDefault(line => line.Contains(text));
		}

		public void Type(string commands)
		{
			process.StandardInput.WriteLine(commands.Replace("; ", "\n"));
		}

		/// <summary>Keeps the start running frames, a few tenths of a second ahead of what it has run.</summary>
		public void KeepRunning()
		{
			lock (lines)
				if (typed - done >= 3) return;
			Type(Pace);
			typed++;
		}

		public void Dispose()
		{
			if (!process.HasExited) process.Kill();
			process.Dispose();
		}
	}

	/// <summary>Runs both starts until each prints the text, for at most the given seconds.</summary>
	static void Until(string text, int seconds, params Peer[] peers)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (peers.Any(p => p.First(text) == null))
		{
			Assert.True(clock.Elapsed.TotalSeconds < seconds, "no \"" + text + "\" in\n" + string.Join("\n-----\n", peers.Select(p => Tail(p.Output))));
			foreach (Peer peer in peers) peer.KeepRunning();
			Thread.Sleep(5);
		}
	}

	static string Tail(string output)
	{
		return output.Substring(Math.Max(0, output.Length - 3000));
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>
	/// The host walks the menu (multiplayer, host, then the speed, sets, set length, team, gender and court buttons) and
	/// creates the match with its default name; the joining side lists the matches, joins it and picks its team; the test
	/// then goes on with both starts in the match.
	/// </summary>
	static void Joined(string[] hostButtons, string joinTeam, Action<Peer, Peer> test)
	{
		string matches = Start.NewDataFolder();
		int port = FreePort();
		using (Peer host = new Peer(port, matches))
		using (Peer join = new Peer(port, matches))
		{
			host.Type("wait 3; click btnMultiplayer; wait 1; click btnHost; wait 1; " + string.Concat(hostButtons.Select(b => "click " + b + "; wait 1; ")) + "click btnCreateMatch; wait 1");
			Until("CreateMatchCallBack called", 20, host);
			join.Type("wait 3; click btnMultiplayer; wait 1; click btnJoin; wait 1; show; click BeachVolley2016; wait 2; show; click " + joinTeam + "; wait 1");
			Until("Match: ", 30, host, join);
			test(host, join);
		}
	}

	[Fact]
	public void JoinedMatchScoresTheRallyTheSameOnBothSidesAndAQuitBringsTheOtherBackToTheMenu()
	{
		Joined(new[] { "btnSpeed0", "btnSets3", "btnPoints11", "Italy", "Men", "btnLevel0" }, "Brazil", (host, join) =>
		{
			host.Type("send ManagerGUI SkipIntro; wait 2; send btnServe OnPointerDown; send btnServe OnPointerExit");
			Until("Point to team", 30, host, join);
			Assert.Contains("Starting hit", join.Output);
			Assert.DoesNotContain("serve time", host.First("Point to team"));
			Assert.Equal(host.First("Point to team"), join.First("Point to team"));

			host.Type("quit");
			Until("DestroyNetMgr::Start()", 20, join);
			join.Type("wait 0.5; show");
			Until("nmAlertPanelText", 10, join);
			Assert.Contains("nmAlertPanelText: Other player has left the game", join.Output);
		});
	}

	[Fact]
	public void MatchSettingsGoInTheMatchNameAndTheJoiningSideReadsThemBack()
	{
		Joined(new[] { "btnSpeed2", "btnSets1", "btnPoints15", "Brazil", "Women", "btnLevel3" }, "Italy", (host, join) =>
		{
			// name, gender, court, sets, points a set, points in the last set, the host's team, speed
			Assert.Contains("BeachVolley2016|1|3|1|0|15|2|2", join.Output);
			string[] shown = join.Output.Split("> show");
			Assert.Contains("MatchName: BeachVolley2016", shown[1]);
			Assert.Contains("GameLengthText: 1 Set / 15 Points", shown[1]);
			Assert.Matches(@"\(off\)[^\n]*\n\s*Name: Brazil", shown[2]);
			Assert.Contains("Match: Brazil - Italy", join.Output);
		});
	}
}
