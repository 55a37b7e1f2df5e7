/*
 * Drives the game two ways and checks what it prints. Start.Run plays command scripts that start
 * with ToMatch, the menu path into a quick match, and reads what show and the game's own logging
 * print. MatchRuleTests instead steps the court scene in this process to check scoring, the
 * referee's rally calls, the crowd, the input type and the pause countdown. It shares the static
 * engine with the other Engine-collection classes, so most tests reload scene 2 first, and
 * NewMatch forces the game state rather than walking the menu.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests
{
	/// <summary>The menu path to a quick match: Italy (team A, the player's) against Brazil on the first court.</summary>
	public const string ToMatch = "wait 3; click btnSinglePlayer; wait 1; click Quick game; wait 1; click btnSpeed0; wait 1; "
		+ "click Italy; wait 1; click Brazil; wait 1; click Men; wait 1; click btnLevel0; wait 2; key Mouse0; wait 1; ";

	[Fact]
	public void QuickMatchIsPlayedToItsEndAndGoesBackToTheMenu()
	{
		// The long wait lets the match play out with no more input; the test expects Brazil, team
		// B, to win it.
		string output = Start.Run(ToMatch + "wait 600; show");
		int end = output.IndexOf("Match won by team B: Brazil");
		// On failure the message carries the last 3000 characters of output; Math.Max keeps
		// Substring valid when the output is shorter than that.
		Assert.True(end > 0, output.Substring(Math.Max(0, output.Length - 3000)));
		Assert.Contains("Set 1 won by team B", output);
		// Searching only after the win line makes sure the menu was loaded after the match ended,
		// not the one shown before it.
		Assert.Contains("scene: Menu (1)", output.Substring(end));
	}

	[Fact]
	public void PlayersServesArePlayedAndTheirRalliesScoredThroughTheButtonBackAfterItsFlicker()
	{
		// A press then a pointer exit, with no pointer up; the test expects this alone to start a
		// serve.
		const string Serve = "send btnServe OnPointerDown; send btnServe OnPointerExit; ";
		// Two seconds after skipping the intro comes the first serve, 14 seconds later the second,
		// then 8 seconds for its rally.
		string output = Start.Run(ToMatch + "send ManagerGUI SkipIntro; wait 2; " + Serve + "wait 14; " + Serve + "wait 8");
		// Splitting on the echoed exit command and skipping the text before the first serve leaves
		// one chunk per serve, each running to the next serve or the end of the output.
		string[] rallies = output.Split("> send btnServe OnPointerExit").Skip(1).ToArray();
		Assert.Equal(2, rallies.Length);
		foreach (string rally in rallies)
		{
			Assert.Contains("Starting hit", rally);
			Assert.Contains("Point to team", rally);
			Assert.DoesNotContain("serve time", rally);
		}
		Assert.DoesNotContain("? ", output);
	}

	[Fact]
	public void PauseStopsTheClockAndResumeCountsDown()
	{
		string output = Start.Run(ToMatch + "send ManagerGUI PauseGame; wait 30; show; send ManagerGUI ResumeGame; wait 0.5; show; wait 20; show");
		string[] shown = MenuTests.Shown(output);
		// After 30 seconds of pause team B is still on 0, half a second after resuming the
		// countdown reads 3, and 20 seconds later team B has its first point.
		Assert.Contains("txtScoreB1: <color=white>0</color>", shown[0]);
		Assert.Contains("txtCountdowns: 3", shown[1]);
		Assert.Contains("txtScoreB1: <color=white>1</color>", shown[2]);
	}
}

/// <summary>The rules that the match rests on, run in this process on the start's own court scene.</summary>
[Collection("Engine")]
public class MatchRuleTests
{
	public MatchRuleTests()
	{
		// InProcess.Open acts only on its first call, so every test here runs on the one engine it
		// started.
		InProcess.Open();
	}

	static ManagerGame NewMatch()
	{
		// Scene 2 is the court; three frames are stepped before ManagerGame.instance is read, and
		// forcing STATE_GAME lets scoring and collisions act without the intro.
		Engine.LoadScene(2);
		for (int i = 0; i < 3; i++) Engine.Step();
		ManagerGame game = ManagerGame.instance;
		game.stateCurrent = ManagerGame.GameState.STATE_GAME;
		return game;
	}

	[Fact]
	public void SetsEndAtElevenWithTwoClearSevenInTheLastAndCourtsChangeEveryThird()
	{
		ManagerScore score = NewMatch().managerScore;
		bool change = false;
		var changes = new System.Collections.Generic.List<int>();
		for (int i = 1; i <= 10; i++)
		{
			Assert.Equal(ManagerScore.ScoredResult.CONTINUE, score.AddScore(PlayerTeam.TEAM_A, "", ref change));
			// change is read only after team A's points. The test expects it set at A's 3rd, 6th
			// and 9th points, when the score stands 3-2, 6-5 and 9-8.
			if (change) changes.Add(i);
			Assert.Equal(ManagerScore.ScoredResult.CONTINUE, score.AddScore(PlayerTeam.TEAM_B, "", ref change));
		}
		Assert.Equal(new[] { 3, 6, 9 }, changes);
		// From 10-10, A's point to 11-10 continues and its point to 12-10 ends the first set,
		// since two clear points are needed.
		Assert.Equal(ManagerScore.ScoredResult.CONTINUE, score.AddScore(PlayerTeam.TEAM_A, "", ref change));
		Assert.Equal(ManagerScore.ScoredResult.END_SET, score.AddScore(PlayerTeam.TEAM_A, "", ref change));
		// In the second set team B scores ten points, then an eleventh that ends the set at 0-11;
		// sets stand 1-1.
		for (int i = 0; i < 10; i++) score.AddScore(PlayerTeam.TEAM_B, "", ref change);
		Assert.Equal(ManagerScore.ScoredResult.END_SET, score.AddScore(PlayerTeam.TEAM_B, "", ref change));
		// The third set is the last and ends at seven: six points continue, the seventh ends the
		// match, and team A, having won two sets, is the winner.
		for (int i = 0; i < 6; i++) Assert.Equal(ManagerScore.ScoredResult.CONTINUE, score.AddScore(PlayerTeam.TEAM_A, "", ref change));
		Assert.Equal(ManagerScore.ScoredResult.END_MATCH, score.AddScore(PlayerTeam.TEAM_A, "", ref change));
		Assert.Equal(PlayerTeam.TEAM_A, score.GetWinner());
	}

	[Theory]
	[InlineData(-4f, 1f, "Untagged", 1, 0, "pointTeamA")]
	[InlineData(-9f, 1f, "Untagged", 0, 1, "pointOut")]
	[InlineData(3f, -2f, "Untagged", 0, 1, "pointTeamB")]
	[InlineData(0f, 0f, "Net", 0, 1, "net")]
	public void RallyGoesByWhereTheBallFirstTouchedAndTheRefereeSignalsItAndTheCrowdReacts(float x, float z, string tag, int pointsA, int pointsB, string signal)
	{
		ManagerGame game = NewMatch();
		game.NotifyBallCollision(game.teamA.players[0], new Vector3(x, 0f, z), tag);
		Assert.Equal(pointsA, game.managerScore.currentMatch.scoreTeamA);
		Assert.Equal(pointsB, game.managerScore.currentMatch.scoreTeamB);
		Assert.Equal(ManagerGame.GameState.STATE_POINT_MATCH, game.stateCurrent);
		Assert.True(UnityEngine.Object.FindObjectOfType<Referee>().GetComponent<Animation>().IsPlaying(signal));
		Assert.True(game.audioReferee.isPlaying && game.audioPublic.isPlaying);
		foreach (Pubblico fan in UnityEngine.Object.FindObjectsOfType<Pubblico>())
		{
			// pointsB is 0 when team A scored and 1 when team B did, so it doubles as the scoring
			// team's id: fans with that teamId exult, all others protest.
			Assert.Equal(fan.teamId == pointsB, fan.needToEsult);
			Assert.Equal(fan.teamId != pointsB, fan.needToProtest);
		}
	}

	[Fact]
	public void IdleBillboardFanStaysOnTheIdleFrame()
	{
		Engine.LoadScene(2);
		for (int i = 0; i < 25; i++) Engine.Step();
		Assert.Equal(8, UnityEngine.Object.FindObjectOfType<PubblicoBillboard>().animationIdx);
	}

	[Fact]
	public void SeatedElfFanShowsOneLowerAndOneUpperBody()
	{
		Engine.LoadScene(2);
		Engine.Step();
		// The copy is made from a scene fan after one frame, and isElf is set before the next step
		// runs.
		Pubblico elf = UnityEngine.Object.Instantiate(UnityEngine.Object.FindObjectOfType<Pubblico>());
		elf.isElf = true;
		Engine.Step();
		// Exactly one of the five lower bodies and one of the two upper bodies may render.
		Assert.Single(new[] { elf.lowerBodySit1, elf.lowerBodySit2, elf.lowerBody1, elf.lowerBody2, elf.lowerBody3 }, b => b.GetComponent<Renderer>().enabled);
		Assert.Single(new[] { elf.upperBody1, elf.upperBody2 }, b => b.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void AnotherInputTypeReplacesEvenAManagerWithNoModuleAndAutoKillShowsItsChildrenForPrimesenseOnly()
	{
		GameObject kill = new GameObject("AutoKill");
		GameObject child = new GameObject("Depth");
		child.transform.parent = kill.transform;
		kill.AddComponent<AutoKill>();
		Engine.Step();
		// With the default input type the AutoKill object hides its child.
		Assert.False(child.activeInHierarchy);
		InputManager.SetInputType(InputManager.InputType.Primesense);
		// Each new InputManager is made after SetInputType; the test expects it to take over from
		// the one before, and Primesense leaves IsOk false while showing the child.
		new GameObject("InputManager", typeof(InputManager));
		Engine.Step();
		Assert.True(child.activeInHierarchy && !InputManager.IsOk());
		InputManager.SetInputType(InputManager.InputType.MouseKeyboard);
		new GameObject("InputManager", typeof(InputManager));
		Engine.Step();
		Assert.True(!child.activeInHierarchy && InputManager.IsOk());
		// Destroyed so the AutoKill object is not left in the shared engine for later tests.
		UnityEngine.Object.Destroy(kill);
	}

	[Fact]
	public void ResumeCountdownDigitStaysVisibleAndAnInvalidatedBallIsOutOfPlay()
	{
		ManagerGame game = NewMatch();
		GUI_Pause pause = game.guiPause;
		pause.useImmediateClick = true;
		pause.buttonPausePressed = true;
		// Fifty frames paused, then resume held for one frame; for the next 200 frames the
		// countdown text must keep an alpha of at least 0.2, and the message names the frame that
		// failed.
		for (int i = 0; i < 50; i++) Engine.Step();
		pause.buttonResumePressed = true;
		Engine.Step();
		pause.buttonResumePressed = false;
		for (int i = 0; i < 200; i++)
		{
			Engine.Step();
			Assert.True(pause.textColor.a >= 0.2f, "frame " + i + ": " + pause.textColor.a);
		}
		// A team B attack aimed at x = teamA.teamSign * 5 puts the ball in play until
		// SetInvalidBall takes it out.
		game.BallToTarget(game.teamB.players[0], new Vector3(game.teamA.teamSign * 5f, 0f, 0f), Ball.BallHitMode.ATTACK, true);
		Assert.True(game.ball.IsInGame());
		game.ball.SetInvalidBall();
		Assert.False(game.ball.IsInGame());
	}
}
