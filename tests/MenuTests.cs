/*
 * Walks the menu in separate runs of the start and reads the pages that each show command prints;
 * one test also checks a menu button's sprite swap inside this process. Shown cuts a run's output
 * into those pages and is used by MatchTests too. ToTeams reaches the team page from a fresh
 * start, while MainToTeams does the same from the main menu already on screen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// ToTeams uses MainToTeams, declared below it; constants may be declared in any order in C#.
	/// </summary>
	const string ToTeams = "wait 3; " + MainToTeams;
	const string MainToTeams = "click btnSinglePlayer; wait 1; click Quick game; wait 1; click btnSpeed0; wait 1; ";

	/// <summary>What each show printed, in order.</summary>
	internal static string[] Shown(string output)
	{
		// Splitting on the echoed command and dropping the text before the first show gives one
		// entry per show, each holding that page and anything printed up to the next show; a run
		// with no show gives an empty array.
		return output.Split("> show").Skip(1).ToArray();
	}

	[Fact]
	public void QuickGameWalkReachesTheLoadingPage()
	{
		string output = Start.Run(ToTeams + "click Italy; wait 1; click Brazil; wait 1; click Men; wait 1; click btnLevel0; wait 2; show");
		Assert.Contains("txtLoading: Load", Shown(output)[0]);
	}

	[Fact]
	public void BackAndEscapeGoToEachPagesOwnTarget()
	{
		// Once Men is picked, four Escapes step back to the gender, other team, own team and
		// difficulty pages, then two btnBack clicks reach the play mode page and the main menu.
		string output = Start.Run(ToTeams + "click Italy; wait 1; click Brazil; wait 1; click Men; wait 1; "
			+ "key Escape; wait 1; show; key Escape; wait 1; show; key Escape; wait 1; show; key Escape; wait 1; show; "
			+ "click btnBack; wait 1; show; click btnBack; wait 1; show");
		string[] pages = Shown(output);
		string[] expected = { "Title: Men or women?", "Title: Select the other team", "Title: Select your team",
			"Title: Select the difficulty", "Title: Select the play mode", "[btnSinglePlayer]" };
		for (int i = 0; i < expected.Length; i++) Assert.Contains(expected[i], pages[i]);
		// Back on the own-team page no team is marked off, unlike the other-team page, where the
		// first pick is.
		Assert.DoesNotContain("(off)", pages[2]);
	}

	[Fact]
	public void EscapeOnTheMainMenuQuits()
	{
		string output = Start.Run("wait 3; key Escape; show");
		// Exit follows the echoed Escape at once and no page is shown, so the run ends before its
		// show command.
		Assert.Contains("> key Escape\nExit\n", output);
		Assert.Empty(Shown(output));
	}

	[Fact]
	public void TeamAIsPickedFirstAndKeptFromTheSecondPick()
	{
		string[] pages = Shown(Start.Run(ToTeams + "show; click Italy; wait 1; show; click Brazil; wait 1; show"));
		Assert.Contains("Title: Select your team", pages[0]);
		Assert.Contains("Title: Select the other team", pages[1]);
		// An (off) marker on the line before Italy's name shows that the first pick can't be
		// chosen again.
		Assert.Matches(@"\(off\)[^\n]*\n\s*Name: Italy", pages[1]);
		Assert.Contains("Title: Men or women?", pages[2]);
	}

	[Fact]
	public void ControlTypeIsKeptAfterARestart()
	{
		string data = Start.NewDataFolder();
		// Both runs share one data folder, so the second start reads what the first saved.
		Start.Run("wait 3; click btnSettings; wait 1; click tglControlType0; wait 1", data);
		string page = Shown(Start.Run("wait 3; click btnSettings; wait 1; show", data))[0];
		Assert.Contains("[tglControlType0] (on)", page);
		Assert.DoesNotContain("[tglControlType1] (on)", page);
	}

	[Fact]
	public void HelpShowsTheMovesOfTheControlTypeSet()
	{
		string[] pages = Shown(Start.Run("wait 3; click btnSettings; wait 1; click tglControlType0; wait 1; click btnBack; wait 1; "
			+ "click btnHelp; wait 1; show; click btnNext; wait 2; show; click btnBack; wait 1; show"));
		// With control type 0 set, help lists only the type-0 moves, and Back from help returns to
		// the main menu.
		Assert.Contains("Serve0: Press the serve button", pages[0]);
		Assert.DoesNotContain("Serve1", pages[0]);
		Assert.Contains("Spike0:", pages[1]);
		Assert.Contains("[btnSinglePlayer]", pages[2]);
	}

	[Fact]
	public void CreditsScrollThenGoBackToTheGameModePage()
	{
		string[] pages = Shown(Start.Run("wait 3; click btnSinglePlayer; wait 1; click btnCredits; wait 1; show; wait 6; show"));
		Assert.Contains("Thanks for playing!", pages[0]);
		// Six seconds after opening, the credits have given way to the play mode page.
		Assert.Contains("Title: Select the play mode", pages[1]);
	}

	[Fact]
	public void MenuTextIsInTheSystemLanguage()
	{
		string output = Start.Run("wait 3; show; click btnSettings; wait 1; show; key Escape; wait 1; " + MainToTeams + "show",
			null, new Dictionary<string, string> { { "VOLLEY_LANGUAGE", "English" } });
		Assert.Contains("Text: One player", output);
		Assert.Contains("Title: Settings", output);
		Assert.Contains("Name: Italy", output);
		Assert.DoesNotContain("L_", output);
	}
}

/// <summary>The menu's buttons, run in this process on the start's menu scene.</summary>
[Collection("Engine")]
public class MenuRuleTests
{
	public MenuRuleTests()
	{
		InProcess.Open();
	}

	[Fact]
	public void AButtonHoveredThenClickedShowsItsOwnSpriteAgainOnceLeft()
	{
		Engine.LoadScene(1);
		Engine.Step();
		ChangebuttonSprite button = GameObject.Find("btnSinglePlayer").GetComponent<ChangebuttonSprite>();
		Image image = button.GetComponent<Image>();
		// Fresh sprites make Assert.Same a check of identity, not of equal content.
		Sprite normal = image.sprite = new Sprite();
		button.highLightSprite = new Sprite();
		// The handlers get null event data, so this passes only while they don't read it; hover,
		// select, leave and deselect in turn must restore the normal sprite.
		button.OnPointerEnter(null);
		button.OnSelect(null);
		button.OnPointerExit(null);
		button.OnDeselect(null);
		Assert.Same(normal, image.sprite);
	}
}
