using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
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

		/// <summary>What it has printed so far is left out of Output and First.</summary>
		public void Forget()
		{
			lock (lines) lines.Clear();
		}

		public void Quit()
		{
			Type("quit");
			Assert.True(process.WaitForExit(30000), "no quit");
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

	const string JoinPage = "wait 3; click btnMultiplayer; wait 1; click btnJoin; wait 1; show";
	static readonly string[] HostButtons = { "btnSpeed0", "btnSets3", "btnPoints11", "Italy", "Men", "btnLevel0" };

	static void Pair(Action<Peer, Peer> test)
	{
		string matches = Start.NewDataFolder();
		int port = FreePort();
		using (Peer host = new Peer(port, matches))
		using (Peer join = new Peer(port, matches))
			test(host, join);
	}

	/// <summary>Multiplayer, host, then the speed, sets, set length, team, gender and court buttons; the match takes its default name.</summary>
	static void Host(Peer host, string[] hostButtons)
	{
		host.Type("wait 3; click btnMultiplayer; wait 1; click btnHost; wait 1; " + string.Concat(hostButtons.Select(b => "click " + b + "; wait 1; ")) + "click btnCreateMatch; wait 1");
		Until("CreateMatchCallBack called", 20, host);
	}

	/// <summary>The host creates the match and the joining side lists the matches; the name it reads.</summary>
	static string List(Peer host, Peer join, string[] hostButtons)
	{
		Host(host, hostButtons);
		join.Type(JoinPage);
		Until("MatchName: ", 20, join);
		return join.First("MatchName: ").Trim().Substring("MatchName: ".Length);
	}

	/// <summary>The host creates the match; the joining side lists the matches, joins the one it reads and picks its team; the match's name.</summary>
	static string Play(Peer host, Peer join, string[] hostButtons, string joinTeam)
	{
		string name = List(host, join, hostButtons);
		join.Type("click " + name + "; wait 2; show; click " + joinTeam + "; wait 1");
		Until("Match: ", 30, host, join);
		return name;
	}

	/// <summary>The match is torn down; the first start is back on the menu, which tells that the other player has left.</summary>
	static void Left(params Peer[] peers)
	{
		Until("DestroyNetMgr::Start()", 20, peers);
		peers[0].Type("wait 0.5; show");
		Until("nmAlertPanelText", 10, peers[0]);
		Assert.Contains("nmAlertPanelText: Other player has left the game", peers[0].Output);
	}

	[Fact]
	public void JoinedMatchScoresTheRallyTheSameOnBothSidesAndALeaveInEachMatchBringsTheOtherBackToTheMenu()
	{
		Pair((host, join) =>
		{
			Play(host, join, HostButtons, "Brazil");
			host.Type("send ManagerGUI SkipIntro; wait 2; send btnServe OnPointerDown; send btnServe OnPointerExit");
			Until("Point to team", 30, host, join);
			Assert.Contains("Starting hit", join.Output);
			Assert.DoesNotContain("serve time", host.First("Point to team"));
			Assert.Equal(host.First("Point to team"), join.First("Point to team"));

			join.Type("send ManagerGUI ExitGame");
			Left(host, join);
			Assert.Contains("VolleyNetworkManager::OnStopServer()", host.Output);
			host.Forget();
			join.Forget();
			Play(host, join, HostButtons, "Brazil");
			host.Quit();
			Left(join);
		});
	}

	[Fact]
	public void AQuitHostsMatchIsGoneFromTheListAfterARefresh()
	{
		Pair((host, join) =>
		{
			List(host, join, HostButtons);
			host.Quit();
			join.Forget();
			join.Type("click btnRefresh; wait 1; show; wait 0.2");
			Until("> wait 0.2", 20, join);
			Assert.DoesNotContain("MatchName: ", join.Output);
		});
	}

	[Fact]
	public void AHostThatQuitsWhileTheOtherPicksItsTeamSendsItBackToTheMenu()
	{
		Pair((host, join) =>
		{
			join.Type("click " + List(host, join, HostButtons) + "; wait 1");
			Until("On Client Connect called.", 20, join);
			host.Quit();
			Left(join);
		});
	}

	[Fact]
	public void MatchSettingsGoInTheMatchNameAndTheJoiningSideReadsThemBack()
	{
		Pair((host, join) =>
		{
			string name = Play(host, join, new[] { "btnSpeed2", "btnSets1", "btnPoints15", "Brazil", "Women", "btnLevel3" }, "Italy");
			// name, gender, court, sets, points a set, points in the last set, the host's team, speed
			Assert.Contains(name + "|1|3|1|0|15|2|2", join.Output);
			Assert.DoesNotContain("|", name);
			string[] shown = join.Output.Split("> show");
			Assert.Contains("GameLengthText: 1 Set / 15 Points", shown[1]);
			Assert.Matches(@"\(off\)[^\n]*\n\s*Name: Brazil", shown[2]);
			Assert.Contains("Match: Brazil - Italy", join.Output);
		});
	}
}

/// <summary>The online ball's and the matchmaker's rules, run in this process on the start's own scenes.</summary>
[Collection("Engine")]
public class OnlineRuleTests
{
	public OnlineRuleTests()
	{
		InProcess.Open();
	}

	[Fact]
	public void TheBallsAuthorityEndsItsFlightAtItsFirstTouchWithNoHitter()
	{
		Engine.LoadScene(2);
		Engine.Step();
		UnityEngine.Object.Instantiate(Resources.prefabs["Prefabs/Network/NetworkManager"]);
		GameObject go = UnityEngine.Object.Instantiate(Resources.prefabs["Prefabs/Network/NetworkBall"]);
		// No client owns it, so this side holds its authority.
		NetworkServer.Spawn(go);
		NetworkBall ball = go.GetComponent<NetworkBall>();
		// The serve's reset clears the last hitter.
		ball.SetServePosition(new Vector3(8.1f, 1.1f, 3f), false);
		ball.SetStopPhysics(false);
		for (int i = 0; i < 5; i++) Engine.Step();
		Assert.False(ball.IsInGame());
		// The ball's end leaves the match: the teardown runs back to the menu before the next test.
		UnityEngine.Object.Destroy(go);
		for (int i = 0; i < 5; i++) Engine.Step();
		Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void AFailedMatchListingAnswersTheSearchWithNoMatches()
	{
		Engine.LoadScene(1);
		Engine.Step();
		// A matchmaker folder that is a file can't be read.
		string folder = Path.Combine(Start.NewDataFolder(), "matches");
		File.WriteAllText(folder, "");
		List<MatchmakingInterface.VBMatchInfo> found = null;
		Environment.SetEnvironmentVariable("VOLLEY_MATCHES", folder);
		try
		{
			MatchmakingInterface.instance.InitMatchMaker();
			MatchmakingInterface.instance.FindMatches(matches => found = matches);
		}
		finally
		{
			Environment.SetEnvironmentVariable("VOLLEY_MATCHES", null);
		}
		Assert.Empty(found);
	}
}
