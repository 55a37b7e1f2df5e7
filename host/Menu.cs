// The Menu scene (build index 1): ManagerMenu with its pages and their buttons, the menu's managers and the prefabs they load.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using L = ManagerLanguages.eLocalizedStrings;

public static partial class Scenes
{
	static void Menu()
	{
		// The squad table is shared by the country list below and the ManagerTournament prefab. If
		// the asset is missing, the text read below throws.
		TextAsset squads = Resources.Load<TextAsset>("Tournament/Squads");
		new GameObject("PlayerPrefsInitializer", typeof(PlayerPrefsInitializer));
		new GameObject("MenuMusic", typeof(MenuMusic));
		new GameObject("InputManager", typeof(InputManager));
		new GameObject("NetworkConstructor", typeof(NetworkConstructor));
		new GameObject("EventSystem", typeof(EventSystem));
		MenuPieces();
		SceneFadeIn fade = new GameObject("SceneFadeIn", typeof(Image)).AddComponent<SceneFadeIn>();
		fade.img = fade.GetComponent<Image>();

		GameObject canvas = new GameObject("Canvas", typeof(Canvas), typeof(CanvasGroup));
		ManagerMenu menu = canvas.AddComponent<ManagerMenu>();
		menu.mainCanvas = canvas;
		menu.wallet = new GameObject("WalletManager").AddComponent<WalletManager>();
		// Each line of the asset, blank ones included, needs at least six ';'-separated fields, or
		// the [5] index throws. For example, "a;b;c;d;e;Brazil" yields "Brazil". Countries keeps
		// the file's line order.
		menu.Countries = squads.text.Split('\n').Select(line => line.Split(';')[5]).ToArray();
		// Both the current and previous page start at the main menu. The global:: prefix reaches
		// the Menu type, because the name Menu inside this class means this method.
		menu.menuPageCurr = menu.menuPagePrev = global::Menu.MenuPageId.MAIN_MENU;

		// Every page is a direct child of the canvas, which the page loop at the end relies on.
		// The main page has no title.
		GameObject main = menu.pnlMainMode = Panel(menu, "pnlMainMode");
		Btn(main, "btnSinglePlayer", menu.StartSinglePlayer, L.L_PLAY_MODE_1);
		Btn(main, "btnMultiplayer", menu.StartMultiPlayer, L.L_TITLE_MULTIPLAYER);
		Btn(main, "btnCustomize", menu.GoToCharacterCustomization);
		Btn(main, "btnSettings", menu.GoToSettings, L.L_SETTINGS);
		Btn(main, "btnHelp", menu.Help, L.L_HELP);
		Btn(main, "btnExit", menu.ExitGame, L.L_EXIT);

		GameObject mode = menu.pnlGameMode = Panel(menu, "pnlGameMode", L.L_TITLE_SELECT_PLAY_MODE);
		Btn(mode, "btnQuickGame", menu.QuickGame, L.L_QUICK_GAME);
		Btn(mode, "btnTournament", menu.TournamentGame, L.L_TOURNAMENT);
		Btn(mode, "btnCredits", menu.LoadCredits, L.L_CREDITS);
		Btn(mode, "btnBack", menu.Back, L.L_BACK);

		GameObject newOrContinue = menu.pnlNewOrContinue = Panel(menu, "pnlNewOrContinue", L.L_TOURNAMENT);
		Btn(newOrContinue, "btnNewTournament", menu.NewTournament, L.L_TOURNAMENT_GAME_NEW);
		Btn(newOrContinue, "btnContinue", menu.LoadTournament, L.L_TOURNAMENT_GAME_LOAD);
		// The saved tournament's next match, drawn by Continue while this page is still shown
		menu.tournamentFlagA = Blank("tournamentFlagA", newOrContinue.transform).AddComponent<Image>();
		// Each flag carries a child Text named Name.
		Blank("Name", menu.tournamentFlagA.transform).AddComponent<Text>();
		menu.tournamentFlagB = Blank("tournamentFlagB", newOrContinue.transform).AddComponent<Image>();
		Blank("Name", menu.tournamentFlagB.transform).AddComponent<Text>();

		// The bracket, read in hierarchy order: flag rows (TeamTournament) of 8, 8, 4, 4, 2, 2, 1, 1 from the first round
		// to the final, and connectors (ArrowTournament) of 4, 4, 2, 2, 1, 1 with the final's dash
		GameObject standings = menu.pnlStandings = Panel(menu, "pnlStandings", L.L_TITLE_TOURNAMENT_PAGE);
		// Rows named and tagged TeamTournament or ArrowTournament go under this one container,
		// flags first.
		menu.pnlStandingsChartContainer = Blank("Chart", standings.transform);
		// The flag counts add up to 30 items, named Flag0 to Flag29. The first row holds Flag0 to
		// Flag7 and the second Flag8 to Flag15.
		Rows(menu.pnlStandingsChartContainer, "TeamTournament", "Flag", typeof(RawImage), 8, 8, 4, 4, 2, 2, 1, 1);
		// The arrow counts add up to 15 items, named Arrow0 to Arrow14. The last row of 1 is the
		// final's dash.
		Rows(menu.pnlStandingsChartContainer, "ArrowTournament", "Arrow", typeof(Image), 4, 4, 2, 2, 1, 1, 1);
		Btn(standings, "btnNextMatch", menu.NewGameTournament, L.L_TOURNAMENT_NEXT_MATCH);
		Btn(standings, "btnBack", menu.Back, L.L_BACK);

		// The champion and knock-out page: the winner's flag, then the headline and the winner line
		GameObject end = menu.pnlTournamentEnd = Panel(menu, "pnlTournamentEnd");
		Blank("Flag", end.transform).AddComponent<Image>();
		Blank("txtHeadline", end.transform).AddComponent<Text>();
		Blank("txtWinner", end.transform).AddComponent<Text>();
		Btn(end, "btnBack", menu.Back, L.L_BACK);

		GameObject speed = menu.pnlDifficulty = Panel(menu, "pnlDifficulty", L.L_TITLE_SELECT_DIFFICULTY);
		// The match-type icon is a RawImage with setMatchTypeIcon, whose fields Fill completes.
		Fill(Blank("imgMatchType", speed.transform).AddComponent<RawImage>().gameObject.AddComponent<setMatchTypeIcon>());
		for (int i = 0; i < 4; i++)
		{
			// The loop variable of a for statement is shared across iterations, so each lambda
			// needs its own copy. Without it, every button would call SelectBallSpeed(4). For
			// example, btnSpeed2 calls SelectBallSpeed(2) and shows the key L_SPEED_NORMAL + 2.
			int index = i;
			Btn(speed, "btnSpeed" + i, () => menu.SelectBallSpeed(index), L.L_SPEED_NORMAL + i);
		}
		Btn(speed, "btnBack", menu.Back, L.L_BACK);

		GameObject teams = menu.pnlTeamSelect = Panel(menu, "pnlTeamSelect", L.L_TITLE_SELECT_TEAM);
		GameObject content = Blank("Content", teams.transform);
		content.AddComponent<HorizontalLayoutGroup>();
		ToggleGroup group = content.AddComponent<ToggleGroup>();
		// allowSwitchOff lets every team toggle be off at once. The same group is handed to the
		// pnlTeam prefab's Toggle further down.
		group.allowSwitchOff = true;
		// The Select button's GameObject is kept on the menu as teamSelectContinueButton.
		menu.teamSelectContinueButton = Btn(teams, "btnSelectTeam", menu.SelectTeam, L.L_SELECT).gameObject;
		Btn(teams, "btnBack", menu.Back, L.L_BACK);

		GameObject gender = menu.pnlGenderSelect = Panel(menu, "pnlGenderSelect", L.L_TITLE_CHOOSE_GENDER);
		// The genders are passed as 0 (male), 1 (female) and 2 (mixed). The mixed button has no
		// localized label.
		Btn(gender, "btnMale", () => menu.SelectGender(0), L.L_PLAYER_MALE);
		Btn(gender, "btnFemale", () => menu.SelectGender(1), L.L_PLAYER_FEMALE);
		Btn(gender, "btnMixed", () => menu.SelectGender(2));
		Btn(gender, "btnBack", menu.Back, L.L_BACK);

		GameObject level = menu.pnlLevelSelect = Panel(menu, "pnlLevelSelect", L.L_TITLE_SELECT_LEVEL);
		for (int i = 0; i < 10; i++)
		{
			// Copied per iteration for the same reason as the speed buttons: ten buttons,
			// btnLevel0 to btnLevel9, calling SelectLevel(0) to SelectLevel(9).
			int id = i;
			Btn(level, "btnLevel" + i, () => menu.SelectLevel(id));
		}
		Btn(level, "btnBack", menu.Back, L.L_BACK);

		GameObject loading = menu.pnlGameLoading = Panel(menu, "pnlGameLoading");
		menu.BackgroundLoading = Blank("BackgroundLoading", loading.transform).AddComponent<RawImage>().gameObject;
		menu.BackgroundLoaded = Blank("BackgroundLoaded", loading.transform).AddComponent<RawImage>().gameObject;
		// Of the two backgrounds, only BackgroundLoading starts visible.
		menu.BackgroundLoaded.SetActive(false);
		menu.txtLoading = Blank("txtLoading", loading.transform).AddComponent<Text>();
		// The same three moves are described on the loading page and on the help pages, each time
		// as a pair from Descriptions.
		menu.loadingServeDesc = Descriptions(loading.transform, "Serve", L.L_SERVE_DESC_1);
		menu.loadingSpikeDesc = Descriptions(loading.transform, "Spike", L.L_SPIKE_DESC_1);
		menu.loadingTimerDesc = Descriptions(loading.transform, "Timer", L.L_TIMER_DESC_1);

		// Credits scroll at a speed relative to the height of the text's parent
		GameObject credits = menu.pnlCredits = Panel(menu, "pnlCredits", L.L_CREDITS);
		// A 1024 by 768 size; per the note above, the 768 height is what the credits' scroll speed
		// is relative to.
		credits.AddComponent<RectTransform>().sizeDelta = new Vector2(1024, 768);
		Btn(credits, "btnBack", menu.Back, L.L_BACK);
		credits.AddComponent<global::Credits>().scrollText = Blank("CreditsText", credits.transform).AddComponent<Text>();

		GameObject help = menu.pnlHelp = Panel(menu, "pnlHelp", L.L_HELP);
		PageScroll scroll = help.AddComponent<PageScroll>();
		// Three help pages, scrolled by PageScroll. Their order matches the indices used for the
		// descriptions and follows the prev and next buttons.
		scroll.page = new[] { "pageServe", "pageSpike", "pageTimer" }.Select(name => Blank(name, help.transform).AddComponent<RectTransform>()).ToArray();
		menu.helpServeDesc = Descriptions(scroll.page[0], "Serve", L.L_SERVE_DESC_1);
		menu.helpSpikeDesc = Descriptions(scroll.page[1], "Spike", L.L_SPIKE_DESC_1);
		menu.helpTimerDesc = Descriptions(scroll.page[2], "Timer", L.L_TIMER_DESC_1);
		scroll.btnPrevious = Btn(help, "btnPrevious", scroll.PreviousPage, L.L_PREV);
		scroll.btnNext = Btn(help, "btnNext", scroll.NextPage, L.L_NEXT);
		Btn(help, "btnBack", menu.Back, L.L_BACK);

		GameObject settings = menu.pnlSettings = Panel(menu, "pnlSettings");
		// These two labels use LocalizedText with string keys, unlike the L enum keys that Label
		// attaches through LocalizeThis.
		Blank("Title", settings.transform).AddComponent<LocalizedText>().localizedKey = "L_SETTINGS";
		Blank("Controls", settings.transform).AddComponent<LocalizedText>().localizedKey = "L_CONTROLS";
		ToggleGroup controls = settings.AddComponent<ToggleGroup>();
		menu.controlTypeToggle = new Toggle[2];
		for (int i = 0; i < 2; i++)
		{
			int type = i;
			Toggle toggle = menu.controlTypeToggle[i] = Blank("tglControlType" + i, settings.transform).AddComponent<Toggle>();
			toggle.group = controls;
			// The listener ignores the toggle's new value, so it also runs when a toggle turns
			// off, not only when it turns on.
			toggle.onValueChanged.AddListener(on => menu.SetControlType(type));
		}
		Btn(settings, "btnBack", menu.Back, L.L_BACK);

		// The coin dialogs, the failed purchase dialog with its ad module, and in the free edition the last court unlocked with coins
		menu.newGameCoinsDialog = Panel(menu, "NewGameCoinsDialog");
		Btn(menu.newGameCoinsDialog, "btnCloseNewGameCoins", menu.BtnClose_NotifyNewCoinRewards);
		menu.firstRunBonusDialog = Panel(menu, "FirstRunBonusDialog");
		Btn(menu.firstRunBonusDialog, "btnCloseFirstRunBonus", menu.BtnClose_FirstRunBonusDialog);
		// The failed-purchase dialog is a canvas page too, so the final page loop hides it.
		FailedPurchaseDialog failed = Panel(menu, "FailedPurchaseDialog").AddComponent<FailedPurchaseDialog>();
		Btn(failed.gameObject, "btnOK", failed.Btn_OK_Pressed);
		Btn(failed.gameObject, "btnEarnCoinsNow", failed.Btn_EarnCoinsNow_Pressed);
		failed.adModule = new GameObject("FreeVersionAdModule").AddComponent<FreeVersionAdModule>();
		// The ad module and the menu share one WalletManager, and the wallet holds the dialog's
		// GameObject so it can reach the dialog.
		failed.adModule.wallet = menu.wallet;
		menu.wallet.failedPurchaseDialog = failed.gameObject;
		// Contains is case-sensitive, so only a product name containing "Free" exactly locks the
		// last court.
		if (Application.productName.Contains("Free"))
		{
			// Found by name among the level buttons made above; btnLevel9 is the tenth, id 9. The
			// unlock button becomes its child.
			PurchaseLock court = level.transform.Find("btnLevel9").gameObject.AddComponent<PurchaseLock>();
			court.key = "UnlockLevel9";
			court.unlockButton = Btn(court.gameObject, "btnUnlock", court.Purchase, L.L_TITLE_BUY).gameObject;
		}
		RateMeModule rateMe = menu.rateMeModule = new GameObject("RateMeModule", typeof(RateMeModuleReset)).AddComponent<RateMeModule>();
		rateMe.ratingDialog = Blank("ratingDialog", rateMe.transform);
		Btn(rateMe.ratingDialog, "btnRateNow", rateMe.OnRateNow);
		Btn(rateMe.ratingDialog, "btnRemindMe", rateMe.OnRemindMe);
		Btn(rateMe.ratingDialog, "btnNoThanks", rateMe.OnNoThanks);
		// The rating dialog belongs to RateMeModule, not to the canvas, so it is hidden here
		// rather than by the page loop.
		rateMe.ratingDialog.SetActive(false);

		GameObject online = menu.pnlMPMain = Panel(menu, "pnlMPMain", L.L_TITLE_MULTIPLAYER);
		Btn(online, "btnHost", menu.SetupHost, L.L_HOST);
		Btn(online, "btnJoin", menu.JoinMultiplayer, L.L_JOIN);
		Btn(online, "btnBack", menu.Back, L.L_BACK);

		GameObject sets = menu.pnlMPMatchType = Panel(menu, "pnlMPMatchType", L.L_TITLE_SETS);
		// A foreach variable is fresh on each iteration, so no copy is needed. This creates
		// btnSets1 and btnSets3, calling SetTotalSets(1) and SetTotalSets(3).
		foreach (int count in new[] { 1, 3 }) Btn(sets, "btnSets" + count, () => menu.SetTotalSets(count));
		Btn(sets, "btnBack", menu.Back, L.L_BACK);

		GameObject length = menu.pnlMPMatchLength = Panel(menu, "pnlMPMatchLength", L.L_TITLE_POINTS_PER_SET);
		// Creates btnPoints7, btnPoints11 and btnPoints15, each passing its own points per set.
		foreach (int points in new[] { 7, 11, 15 }) Btn(length, "btnPoints" + points, () => menu.SetSetLength(points));
		Btn(length, "btnBack", menu.Back, L.L_BACK);

		// The match name is read from the text of the input field; left empty, the game names the match itself
		GameObject matchName = menu.pnlMPMatchName = Panel(menu, "pnlMPMatchName", L.L_TITLE_NAME_YOUR_MATCH);
		menu.InputMatchName = Blank("InputMatchName", matchName.transform);
		menu.InputMatchName.AddComponent<InputField>();
		// The input field's child Text named Text is where the typed match name shows.
		Blank("Text", menu.InputMatchName.transform).AddComponent<Text>();
		Btn(matchName, "btnCreateMatch", menu.CreateMultiplayerMatch, L.L_HOST);
		Btn(matchName, "btnBack", menu.Back, L.L_BACK);

		GameObject hostWaiting = menu.pnlMPHost = Panel(menu, "pnlMPHost", L.L_TITLE_WAITING);
		menu.hostWaitingText = Blank("StatusText", hostWaiting.transform).AddComponent<Text>().gameObject;
		Btn(hostWaiting, "btnBack", menu.Back, L.L_BACK);

		GameObject join = menu.pnlMPJoin = Panel(menu, "pnlMPJoin", L.L_TITLE_JOIN_MATCH);
		menu.MatchListGrid = Blank("MatchListGrid", join.transform);
		Btn(join, "btnRefresh", menu.RefreshMatchList);
		Btn(join, "btnBack", menu.Back, L.L_BACK);

		GameObject joining = menu.pnlMPClientJoining = Panel(menu, "pnlMPClientJoining", L.L_TITLE_JOINING);
		// The joining status is a localized label, and its GameObject is kept on the menu.
		menu.clientJoiningText = Label(joining.transform, "StatusText", L.L_JOINING_THE_MATCH).gameObject;

		menu.nmAlertPanel = Blank("nmAlertPanel");
		menu.nmAlertPanelText = Blank("nmAlertPanelText", menu.nmAlertPanel.transform).AddComponent<Text>();
		Btn(menu.nmAlertPanel, "btnOK", menu.On_NMAlertButtonOK_Pressed);
		// The alert panel starts hidden, and its OK button calls back into the menu.
		menu.nmAlertPanel.SetActive(false);

		Engine.buildingAsset = true;
		GameObject match = menu.MatchListButtonPrefab = new GameObject("MatchListButton", typeof(Image), typeof(Button));
		GameObject matchContent = Blank("Content", match.transform);
		// Each match entry carries two texts and three images under one Content child. It is kept
		// as MatchListButtonPrefab for the join page's MatchListGrid.
		foreach (string text in new[] { "MatchName", "GameLengthText" }) Blank(text, matchContent.transform).AddComponent<Text>();
		foreach (string image in new[] { "CountryFlag", "GenderSymbol", "SpeedIcon" }) Blank(image, matchContent.transform).AddComponent<Image>();
		Engine.buildingAsset = false;
		// Runs after every page field above is assigned, so Fill fills only what is left.
		Fill(menu);

		Engine.buildingAsset = true;
		// Stored in Resources.prefabs under paths, like the tournament manager and the mouse input
		// below.
		GameObject team = Resources.prefabs["Prefabs/pnlTeam"] = new GameObject("pnlTeam", typeof(Button), typeof(Toggle), typeof(TeamNumber));
		Blank("Flag", team.transform).AddComponent<Image>();
		Blank("Name", team.transform).AddComponent<Text>();
		GameObject tournament = Resources.prefabs["Prefabs/ManagerTournament"] = new GameObject("ManagerTournament", typeof(ManagerTournament));
		Resources.prefabs["Input/MouseInputPrefab"] = new GameObject("MouseInputPrefab", typeof(MouseInput));
		Engine.buildingAsset = false;
		// The team toggle joins the team page's group and so follows its switch-off rule.
		team.GetComponent<Toggle>().group = group;
		tournament.GetComponent<ManagerTournament>().m_SquadDesc = squads;
		// The tournament manager gets the same squad table the menu read, plus the flag images'
		// folder path.
		tournament.GetComponent<ManagerTournament>().m_FlagsPath = "GUI/menu_new/Elements/Flags/";

		// ManagerMenu reads the pages' contents when it wakes: the scene wakes with every page shown, then shows only the
		// page it opened (the main page, or the tournament's when a tournament match comes back)
		Engine.EndLoad();
		// Reads ManagerMenu's private menus dictionary by reflection, keyed by page id. The lookup
		// throws if menuPageCurr has no entry.
		GameObject opened = ((Dictionary<Menu.MenuPageId, GameObject>)typeof(ManagerMenu).GetField("menus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu))[menu.menuPageCurr];
		// Only direct children of the canvas are visited. Every one except the opened page,
		// dialogs included, is deactivated.
		foreach (Transform page in canvas.transform) page.gameObject.SetActive(page.gameObject == opened);
		Engine.BeginLoad();
	}

	/// <summary>The standings page's rows of one tag, their items numbered across the rows.</summary>
	static void Rows(GameObject chart, string tag, string item, System.Type image, params int[] counts)
	{
		// n runs across all rows, so item numbers continue from one row to the next instead of
		// restarting at 0.
		int n = 0;
		foreach (int count in counts)
		{
			GameObject row = Blank(tag, chart.transform);
			row.tag = tag;
			// Each item gets the image component type passed in, RawImage for flags and Image for
			// arrows.
			for (int i = 0; i < count; i++) Blank(item + n++, row.transform).AddComponent(image);
		}
	}

	static GameObject Panel(ManagerMenu menu, string name, L title = L.L_NONE)
	{
		GameObject panel = Blank(name, menu.mainCanvas.transform);
		// A page gets a localized child named Title only when a key other than L_NONE is given.
		if (title != L.L_NONE) Label(panel.transform, "Title", title);
		return panel;
	}

	static Button Btn(GameObject page, string name, UnityAction call, L label = L.L_NONE)
	{
		// A button is an Image with ChangebuttonSprite and Button. The action runs on click, and a
		// label, if given, is a child named Text.
		GameObject go = Blank(name, page.transform);
		go.AddComponent<Image>();
		go.AddComponent<ChangebuttonSprite>();
		Button button = go.AddComponent<Button>();
		button.onClick.AddListener(call);
		if (label != L.L_NONE) Label(go.transform, "Text", label);
		return button;
	}

	static Text Label(Transform parent, string name, L key)
	{
		Text text = Blank(name, parent).AddComponent<Text>();
		// LocalizeThis on the text carries the enum key.
		text.gameObject.AddComponent<LocalizeThis>().textLocalized = key;
		return text;
	}

	/// <summary>A move's description for each of the two control types, the first key's and the next one's.</summary>
	static GameObject[] Descriptions(Transform parent, string name, L first)
	{
		// Name0 gets the given key and Name1 the next enum value. For example, Serve0 shows
		// L_SERVE_DESC_1 and Serve1 the key after it.
		return new[] { Label(parent, name + 0, first).gameObject, Label(parent, name + 1, first + 1).gameObject };
	}
}
