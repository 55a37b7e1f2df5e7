/*
 * Checks the replay two ways. A whole match runs in the host process, and its log must show a
 * replay after the second point. GetMostInterestingTime is also called in this process, on event
 * lists the test saves itself.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ReplayTests
{
	[Fact]
	public void RallyOfThreePlaysIsReplayedThenTheNextServeComes()
	{
		// No input loses the first serve; then team A receives the CPU's serve and plays it back over.
		string receive = string.Concat(Enumerable.Repeat("key U; wait 0.3; ", 25));
		string output = Start.Run(MatchTests.ToMatch + "send ManagerGUI SkipIntro; wait 10; " + receive + "wait 15");
		// Splitting on the point message and skipping the text before it leaves one segment per
		// point, so points[1] runs from the second point to the next one.
		string[] points = output.Split("Point to team").Skip(1).ToArray();
		Assert.True(points.Length >= 2, output.Substring(Math.Max(0, output.Length - 3000)));
		Assert.StartsWith(" B (serve time)", points[0]);
		Assert.DoesNotContain("Replay mode REPLAY", points[0]);
		string replay = points[1].Substring(points[1].IndexOf("Replay mode REPLAY from position"));
		Assert.Contains("Regia camera: ReplayCamera", replay);
		// Each search starts where the previous text was found, so the camera switch, LIVE and
		// RECORD must appear in that order.
		Assert.Contains("Replay mode LIVE", replay.Substring(replay.IndexOf("Regia camera")));
		Assert.Contains("Replay mode RECORD", replay.Substring(replay.IndexOf("Replay mode LIVE")));
	}
}

/// <summary>The choice of the moment to replay, run in this process on the start's own court scene.</summary>
[Collection("Engine")]
public class ReplayRuleTests
{
	public ReplayRuleTests()
	{
		InProcess.Open();
	}

	[Theory]
	[InlineData("PLAYER_PASS PLAYER_PASS PLAYER_ATTACK POINT_TEAM_B", 0)]
	[InlineData("PLAYER_PASS PLAYER_PASS PLAYER_BLOCK PLAYER_PASS PLAYER_ATTACK POINT_TEAM_A", 2)]
	[InlineData("PLAYER_PASS PLAYER_PASS PLAYER_PASS NET PLAYER_PASS PLAYER_PASS POINT_TEAM_A", 0)]
	[InlineData("PLAYER_PASS PLAYER_PASS POINT_TEAM_A PLAYER_PASS PLAYER_ATTACK POINT_TEAM_B", -1)]
	public void ThirdPlayBackFromTheLastPointOrNetIsChosen(string events, int chosen)
	{
		Engine.LoadScene(2);
		for (int i = 0; i < 3; i++) Engine.Step();
		ManagerGame game = ManagerGame.instance;
		game.replayManager.record();
		foreach (string e in events.Split(' '))
		{
			game.SaveEvent((ManagerGameEvents.Events)Enum.Parse(typeof(ManagerGameEvents.Events), e));
			Engine.Step();
		}
		int position = -1;
		float time = 0f;
		// position starts at -1, so a false return must leave it there. In the second case
		// POINT_TEAM_A is at index 5, and the BLOCK at index 2 is chosen.
		Assert.Equal(chosen >= 0, game.managerEvents.GetMostInterestingTime(ref position, ref time));
		Assert.Equal(chosen, position);
		if (chosen >= 0)
			Assert.Equal(game.managerEvents.m_Events[chosen].m_fEventTime, time);
	}
}
