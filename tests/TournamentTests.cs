/*
 * Checks the knock-out tournament from start to end and by its rules. TournamentTests scripts the
 * host process through new tournaments, lost and won matches, and later runs on the same data
 * folder, then reads the bracket flags and opponents from the printed pages. TournamentRuleTests
 * calls ManagerTournament and PlayerData in this process. Both bracket tests call
 * GenerateTournament before reading the shared singleton.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class TournamentTests
{
	const string ToTournament = "wait 3; click btnSinglePlayer; wait 1; click btnTournament; wait 1; ";
	/// <summary>A new tournament for Italy, men, on the fourth court (scene_FortLauderdaleBeach), up to its bracket.</summary>
	const string NewTournament = "click btnNewTournament; wait 1; click btnSpeed0; wait 1; click Italy; wait 1; click Men; wait 1; click btnLevel3; wait 2; ";
	const string PlayNextMatch = "click btnNextMatch; wait 2; key Mouse0; wait 1; ";
	/// <summary>The underarm pose twice a second: with it team A, the player's, wins the match.</summary>
	static readonly string Win = string.Concat(Enumerable.Repeat("key U; wait 0.5; ", 1000));

	/// <summary>The bracket's flags on a shown standings page, by slot: 0-15 the first round, 16-23, 24-27, then the final.</summary>
	static string[] Flags(string page)
	{
		// Only the image names are kept, in page order, so each index matches a bracket slot. A
		// full bracket page gives 30 names: 16, 8, 4 and 2.
		return Regex.Matches(page, @"Flag\d+: image (\w+)").Select(m => m.Groups[1].Value).ToArray();
	}

	static string Opponent(string output)
	{
		return Regex.Match(output, @"Match: Italy - (.+)").Groups[1].Value;
	}

	[Fact]
	public void NewTournamentShowsABracketOfSixteenAndALostMatchEndsOnTheKnockOutPage()
	{
		// With no input for 600 seconds, the player's first match is lost. Going back to the
		// tournament menu then shows Continue switched off.
		string output = Start.Run(ToTournament + NewTournament + "show; " + PlayNextMatch + "wait 600; show; click btnBack; wait 1; "
			+ "click btnSinglePlayer; wait 1; click btnTournament; wait 1; show");
		string[] pages = MenuTests.Shown(output);
		string[] flags = Flags(pages[0]);
		Assert.Equal(30, flags.Length);
		// All sixteen first-round flags differ, Italy_2 is among them, and every later slot is
		// still emptyFlag.
		Assert.Equal(16, flags.Take(16).Distinct().Count());
		Assert.Contains("Italy_2", flags.Take(16));
		Assert.All(flags.Skip(16), flag => Assert.Equal("emptyFlag", flag));
		Assert.Contains("Match won by team B", output);
		Assert.Contains("txtHeadline: You were knocked out", pages[1]);
		Assert.Contains("txtWinner: " + Opponent(output) + " WON", pages[1]);
		Assert.Contains("[btnContinue] (off)", pages[2]);
	}

	[Fact]
	public void ContinueIsOfferedAfterAQuitAndResumesTheSameStageAndCourt()
	{
		string data = Start.NewDataFolder();
		// This run ends while the match is under way, so it leaves a tournament in progress in the
		// shared folder for the second run to continue.
		string first = Start.Run(ToTournament + "show; " + NewTournament + "show; " + PlayNextMatch + "show", data);
		string second = Start.Run(ToTournament + "show; click btnContinue; wait 1; show; " + PlayNextMatch + "show", data);
		Assert.Contains("[btnContinue] (off)", MenuTests.Shown(first)[0]);
		// The trailing newline checks that no (off) follows the button name.
		Assert.Contains("[btnContinue]\n", MenuTests.Shown(second)[0]);
		Assert.Equal(Flags(MenuTests.Shown(first)[1]), Flags(MenuTests.Shown(second)[1]));
		Assert.Contains("scene: scene_FortLauderdaleBeach (5)", MenuTests.Shown(first)[2]);
		Assert.Contains("scene: scene_FortLauderdaleBeach (5)", MenuTests.Shown(second)[2]);
		Assert.Equal(Opponent(first), Opponent(second));
	}

	[Fact]
	public void AWonMatchMovesTheBracketOnAndAsksForARatingOnce()
	{
		string data = Start.NewDataFolder();
		var free = new Dictionary<string, string> { { "VOLLEY_PRODUCT", "Volley Free" } };
		// Win sends 1000 underarm presses half a second apart, about 500 seconds of play. With the
		// free edition setting, the rate link must end in free.
		string first = Start.Run(ToTournament + NewTournament + PlayNextMatch + Win + "show; click btnRateNow; wait 1; show", data, free);
		string second = Start.Run(ToTournament + "click btnContinue; wait 1; " + PlayNextMatch + Win + "show", data, free);
		string[] won = MenuTests.Shown(first);
		Assert.Contains("Match won by team A: Italy", first);
		Assert.Contains("Title: Tournament", won[0]);
		// Slots 16 to 23 hold the second round, so Italy_2 there shows the win advanced the
		// player. The second run checks slots 24 to 27 the same way.
		Assert.Contains("Italy_2", Flags(won[0]).Skip(16).Take(8));
		Assert.Contains("[btnRateNow]", won[0]);
		Assert.Matches(@"OpenURL: market://details\?id=\S+free\n", first);
		Assert.DoesNotContain("[btnRateNow]", won[1]);

		Assert.NotEqual(Opponent(first), Opponent(second));
		Assert.Contains("Match won by team A: Italy", second);
		Assert.Contains("Italy_2", Flags(MenuTests.Shown(second)[0]).Skip(24).Take(4));
		Assert.DoesNotContain("[btnRateNow]", MenuTests.Shown(second)[0]);
	}
}

/// <summary>The tournament's rules and the saved profile, run in this process on the start's menu scene.</summary>
[Collection("Engine")]
public class TournamentRuleTests
{
	public TournamentRuleTests()
	{
		InProcess.Open();
	}

	static int Winner(ManagerTournament.TournamentPlays play)
	{
		return play.m_Winner == PlayerTeam.TEAM_A ? play.m_SquadIdA : play.m_SquadIdB;
	}

	[Fact]
	public void EachStageIsBuiltFromTheWinnersAndThePlayersMatchesAreLeftToThePlayer()
	{
		ManagerTournament tournament = ManagerTournament.singleton;
		const int team = 2;
		// Team 2 at level 3 should give fifteen matches: eight in stage 8, four in stage 4, two in
		// stage 2 and the final. Each stage value equals the number of matches in it.
		tournament.GenerateTournament(team, 3, "scene_FortLauderdaleBeach");
		List<ManagerTournament.TournamentPlays> plays = tournament.m_Plays;
		Assert.Equal(new[] { 8, 4, 2, 1 }, new[] { 8, 4, 2, 1 }.Select(stage => plays.Count(p => p.m_Stage == stage)));
		Assert.Equal(16, plays.Where(p => p.m_Stage == 8).SelectMany(p => new[] { p.m_SquadIdA, p.m_SquadIdB }).Distinct().Count());
		foreach (ManagerTournament.TournamentPlays play in plays)
		{
			// One winner for each match the player is not in; the player's own is left open
			Assert.Equal(play.m_PlayerTeam, play.m_Winner == PlayerTeam.TEAM_NONE);
		}
		foreach (int stage in new[] { 8, 4, 2 })
		{
			var round = plays.Where(p => p.m_Stage == stage).ToList();
			var next = plays.Where(p => p.m_Stage == stage / 2).ToList();
			Assert.Single(round, p => p.m_PlayerTeam);
			// Matches pair in order. Round matches 0 and 1 feed next match 0 as sides A and B,
			// matches 2 and 3 feed next match 1, and so on.
			for (int i = 0; i < next.Count; i++)
			{
				// The player's slot stays open (-1) until the player's match is played
				Assert.Equal(round[2 * i].m_PlayerTeam ? -1 : Winner(round[2 * i]), next[i].m_SquadIdA);
				Assert.Equal(round[2 * i + 1].m_PlayerTeam ? -1 : Winner(round[2 * i + 1]), next[i].m_SquadIdB);
				Assert.Equal(round[2 * i].m_PlayerTeam || round[2 * i + 1].m_PlayerTeam, next[i].m_PlayerTeam);
			}
		}
		int a = -1, b = -1;
		// Before any match is played, the next match is the player's first-round one: a is the
		// player's team and b is the other side.
		Assert.True(tournament.GetNextMatchToBePlayed(ref a, ref b));
		Assert.Equal(team, a);
		ManagerTournament.TournamentPlays own = plays.Single(p => p.m_Stage == 8 && p.m_PlayerTeam);
		Assert.Equal(own.m_SquadIdA == team ? own.m_SquadIdB : own.m_SquadIdA, b);
	}

	[Fact]
	public void ANewTournamentMarksOnlyItsTeamAndIsFinishedOnceThePlayerIsOutOrChampion()
	{
		ManagerTournament tournament = ManagerTournament.singleton;
		tournament.GenerateTournament(5, 3, "scene_FortLauderdaleBeach");
		Assert.False(tournament.IsTournamentFinished());
		// Knocked out: ManagerGame.ExitGame leaves the tournament with no team
		tournament.m_PlayerTeam = -1;
		Assert.True(tournament.IsTournamentFinished());
		tournament.GenerateTournament(2, 3, "scene_FortLauderdaleBeach");
		Assert.Single(tournament.m_Squads, s => s.m_PlayerTeam);
		// Each check comes before that match's winner is set, so the tournament must stay open
		// until every one of the player's matches has a winner.
		foreach (ManagerTournament.TournamentPlays play in tournament.m_Plays.Where(p => p.m_PlayerTeam))
		{
			Assert.False(tournament.IsTournamentFinished());
			play.m_Winner = PlayerTeam.TEAM_A;
		}
		Assert.True(tournament.IsTournamentFinished());
	}

	[Fact]
	public void ProfileLoadReadsTheWholeRecordPastMoreUnlocksThanItKeeps()
	{
		PlayerData saved = new PlayerData("player");
		// The saved unlock array is five longer than MAX_UNLOCK. The fields written after it must
		// still load: stage 4, team 7 and the single play against squad 3.
		saved.unlocked = new bool[PlayerData.MAX_UNLOCK + 5];
		saved.unlocked[1] = true;
		saved.stage = 4;
		saved.playerTeam = 7;
		saved.plays.Add(new PlayerData.PlayData { squadA = 7, squadB = 3, stage = 8, winner = (int)PlayerTeam.TEAM_A, isPlayer = true });
		saved.Save(9);
		PlayerData loaded = new PlayerData(string.Empty);
		loaded.Load(9);
		Assert.True(loaded.unlocked[1]);
		Assert.Equal(4, loaded.stage);
		Assert.Equal(7, loaded.playerTeam);
		Assert.Equal(3, Assert.Single(loaded.plays).squadB);
	}
}
