/*
 * Checks outfits and the coin wallet two ways. OutfitCoinTests scripts the host process through
 * Start.Run and reads its printed log. OutfitCoinRuleTests opens the engine in this process and
 * calls the wallet, the outfit loader and ConfigurePlayer directly. In the expected
 * ConfigurePlayer lines, the first field picks the skin, a -1 field leaves its part hidden, and
 * each other field is the index of its part.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class OutfitCoinTests
{
	[Fact]
	public void MatchPlayersWearTheirTeamsSavedOutfitsAndCustomizationShowsTheTeamsCharacters()
	{
		string match = Start.Run(MatchTests.ToMatch);
		Assert.Contains("ConfigurePlayer PlayerA0 (2;3;0;0;0;1;-1;-1): HAIR3 UPPER0 LOWER0 HAT0 GLASSES1\n", match);
		Assert.Contains("ConfigurePlayer PlayerB1 (3;-1;0;0;-1;0;2;2): UPPER0 LOWER0 GLASSES0 FACIAL_HAIR_TOP2 FACIAL_HAIR_BOTTOM2\n", match);
		string customization = Start.Run("wait 3; click btnCustomize; wait 1; show");
		Assert.Contains("ConfigurePlayer Character1 (3;4;1;1;0;-1): HAIR4 UPPER1 LOWER1 HAT0\n", customization);
		Assert.Contains("scene: CharacterCustomization (12)", customization);
	}

	[Fact]
	public void FreeEditionsBonusIsKeptAndALockedCourtIsUnlockedWithCoinsFromARewardedVideo()
	{
		var free = new Dictionary<string, string> { { "VOLLEY_PRODUCT", "Volley Free" } };
		string data = Start.NewDataFolder();
		// This run only closes the two start-up bonus popups. The same data folder is passed to
		// the next run, so btnCloseNewGameCoins must be absent from that run's first page.
		Assert.Contains("Wallet: 5 game coins", Start.Run("wait 3; click btnCloseNewGameCoins; wait 1; click btnCloseFirstRunBonus; wait 1", data, free));
		string[] pages = MenuTests.Shown(Start.Run("wait 3; show; click btnSinglePlayer; wait 1; click Quick game; wait 1; click btnSpeed0; wait 1; "
			+ "click Italy; wait 1; click Brazil; wait 1; click Men; wait 1; show; click btnUnlock; wait 1; show; "
			+ "click btnEarnCoinsNow; wait 1; click btnUnlock; wait 1; show", data, free));
		Assert.DoesNotContain("btnCloseNewGameCoins", pages[0]);
		Assert.Contains("[btnLevel9] (off)", pages[1]);
		Assert.Contains("[btnLevel9] (off)", pages[2]);
		Assert.Contains("[btnEarnCoinsNow]", pages[2]);
		Assert.Contains("Wallet: 30 game coins", pages[2]);
		Assert.DoesNotContain("(off)", pages[3]);
		Assert.DoesNotContain("btnUnlock", pages[3]);
	}
}

/// <summary>The wallet's rule and the outfit strings, run in this process on the start's own scenes.</summary>
[Collection("Engine")]
public class OutfitCoinRuleTests
{
	/// <summary>
	/// Tests in the Engine collection never run in parallel, and they all share the engine opened
	/// here.
	/// </summary>
	public OutfitCoinRuleTests()
	{
		InProcess.Open();
	}

	[Theory]
	[InlineData(5, 25, false, 5)]
	[InlineData(25, 25, true, 0)]
	public void WalletSpendsOnlyTheCoinsItHolds(int coins, int price, bool bought, int left)
	{
		Engine.LoadScene(1);
		Engine.Step();
		WalletManager wallet = GameObject.Find("WalletManager").GetComponent<WalletManager>();
		// The saved balance is cleared first, so the wallet holds exactly the coins earned.
		// Earning 5 against a price of 25 fails and leaves 5; earning 25 against 25 succeeds and
		// leaves 0.
		PlayerPrefs.DeleteKey("GameCoins");
		wallet.EarnCoins(coins);
		Assert.Equal(bought, wallet.PurchaseItem(price));
		Assert.Equal(left, wallet.GetCoins());
	}

	[Fact]
	public void AMemberWhoseOutfitWasNeverSavedWearsTheDefaultOne()
	{
		// With its saved key removed, the loader has to fall back to defaults: skin 2 for member
		// 0, and glasses -1 (none) for member 1.
		PlayerPrefs.DeleteKey("TeamCustomizationData_28-1-F");
		TeamCustomizationData outfits = new GameObject("Outfits").AddComponent<TeamCustomizationData>();
		outfits.LoadCharacterDataFromPrefs(28, TeamCustomizationData.TeamGenderType.Female);
		Assert.Equal(2, outfits.teamData[0].skinIndex);
		Assert.Equal(-1, outfits.teamData[1].glassesIndex);
	}

	[Theory]
	[InlineData("2;1;0;2;-1;0;1;-1", "Skin2", "HAIR1 UPPER0 LOWER2 GLASSES0 FACIAL_HAIR_TOP1")]
	[InlineData("1;3;1;1;0;-1", "Skin1", "HAIR3 UPPER1 LOWER1 HAT0")]
	public void ConfigurePlayerShowsTheSquadStringsPartsAndSkinOnly(string configuration, string skin, string shown)
	{
		Engine.LoadScene(12);
		Engine.Step();
		PlayerCustomize outfit = GameObject.Find("Character0").GetComponent<PlayerCustomize>();
		outfit.ConfigurePlayer(configuration);
		// Only parts whose renderer is still enabled are named, in m_Parts order. The skin is read
		// from the name of the body material's main texture.
		Assert.Equal(shown, string.Join(" ", outfit.m_Parts.Where(p => p.part.GetComponent<Renderer>().enabled).Select(p => p.name)));
		Assert.Equal(skin, outfit.m_BodyMaterial.GetTexture("_MainTex").name);
	}
}
