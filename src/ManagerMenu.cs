/*
 * Runs the front-end menu as a set of UI panels keyed by page id, with one panel shown at a time.
 * Every transition follows the same path: a handler records the player's choice in the shared game
 * manager, sets menuPageNext (and often menuPagePrev), and starts FadeOutCanvas. When the fade-out
 * ends, LoadPage swaps panels, runs that page's setup and fades back in. Initialize, run from
 * Awake, builds the page table and the team-selection grid, then opens the page stored in the game
 * manager. Tournament pages read bracket data from the tournament manager and save progress
 * through PlayersDb. Multiplayer handlers work through MatchmakingInterface callbacks for
 * creating, finding and joining matches.
 */
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ManagerMenu : MonoBehaviour
{
    public float LoadingDelay = 0.1f;

    private const float RefDimX = 1024;
    private const float RefDimY = 768;
    public float AdjustScaleFactor = 1;
    /// <summary>
    /// When true, a quick-match speed button writes gameSpeedIndex; when false, it writes
    /// ballSpeedIndex. Only SelectBallSpeed reads this flag.
    /// </summary>
    public bool useTimeScale = false;

    /// <summary>
    /// Controls the alpha and raycast blocking of the main canvas. The fade coroutines change alpha
    /// in steps of 0.05 per fixed update, and input is let through again only once alpha reaches 1.
    /// </summary>
    private CanvasGroup _mainCanvasGroup;
    /// <summary>
    /// Maps each page id to its panel. It is filled once in Initialize, and LoadPage indexes it
    /// with both the current and the next page, so every page that is navigated to needs an entry.
    /// TOURNAMENT_WIN and TOURNAMENT_LOSE map to the same panel.
    /// </summary>
    private Dictionary<Menu.MenuPageId, GameObject> menus = new Dictionary<Menu.MenuPageId, GameObject>();
    /// <summary>
    /// Prefab for one team tile. Initialize loads it from Resources at Prefabs/pnlTeam, which
    /// replaces any value assigned in the inspector.
    /// </summary>
    public GameObject _squadSelectPrefab;
    /// <summary>
    /// Object with the HorizontalLayoutGroup under the team-select panel. Its children are the
    /// four-tile grids built in Initialize, and LoadPage and Back walk them to lock or unlock
    /// tiles. Its ToggleGroup gives the active pick to the toggle-based SelectTeam.
    /// </summary>
    private GameObject _content;

    #region Inspector Controlled Public Fields

    /// <summary>
    /// Initialize registers each panel under its page id. pnlStandingsChartContainer is not a page:
    /// SetupStandingsPage scans its tagged children to find the bracket slots.
    /// </summary>
    [Header("UI Screens (Panels)")]
    public GameObject mainCanvas;
    public GameObject pnlMainMode;
    public GameObject pnlGameMode;
    public GameObject pnlDifficulty;
    /// <summary>
    /// The first Text found under this panel is the page title, which LoadPage rewrites for each
    /// pick phase. Its HorizontalLayoutGroup child becomes _content.
    /// </summary>
    public GameObject pnlTeamSelect;
    public GameObject pnlGenderSelect;
    public GameObject pnlLevelSelect;
    public GameObject pnlGameLoading;
    /// <summary>
    /// The second Button under this panel, in hierarchy order, becomes _loadGameButton. LoadPage
    /// enables it only when a save exists.
    /// </summary>
    public GameObject pnlNewOrContinue;
    public GameObject pnlCredits;
    public GameObject pnlHelp;
    public GameObject pnlTournamentPage;
    public GameObject pnlTournamentEnd;
    public GameObject pnlStandings;
    public GameObject pnlStandingsChartContainer;
    public GameObject pnlSettings;

    /// <summary>
    /// Multiplayer panels, also registered in menus by Initialize.
    /// </summary>
    [Space(10)]
    public GameObject pnlMPMain;
    public GameObject pnlMPHost;
    public GameObject pnlMPJoin;
    public GameObject pnlMPMatchType;
    public GameObject pnlMPMatchLength;
    public GameObject pnlMPMatchName;
    public GameObject pnlMPClientJoining;

    #endregion Inspector Controlled Public Fields

    [Header("Multiplayer")]
    public bool isHost = false;
    /// <summary>
    /// Status line on the host-waiting page. OnClientConnected replaces this reference with a scene
    /// lookup of StatusText before writing to it.
    /// </summary>
    public GameObject hostWaitingText;
    /// <summary>
    /// Instantiated once for each found match, under MatchListGrid, by CreateButtonForMPMatch.
    /// </summary>
    public GameObject MatchListButtonPrefab;
    public GameObject MatchListGrid;
    /// <summary>
    /// Shown by SearchMatchesCallback when a search returns no matches, and hidden again at the
    /// start of every RefreshMatchList.
    /// </summary>
    public GameObject MatchListNoMatchFound;
    /// <summary>
    /// Its child named Text holds the match name typed by the host. An empty name falls back to a
    /// fixed default in CreateMultiplayerMatch.
    /// </summary>
    public GameObject InputMatchName;
    /// <summary>
    /// Raised over the match list after a successful join and lowered again by
    /// GoToSelectClientTeam.
    /// </summary>
    public GameObject MatchListBlocker;
    public GameObject clientJoiningText;

    [Header("Nations", order = 0)]
    [Tooltip("Order is important!", order = 1)]
    public string[] Countries;

    /// <summary>
    /// Prefix for flag sprites in Resources. CreateButtonForMPMatch appends the country name and
    /// "_1" to it.
    /// </summary>
    private string flagsPath = "GUI/menu_new/Elements/Flags/";

    [Header("Others")]
    public Image tournamentFlagA;
    public Image tournamentFlagB;
    /// <summary>
    /// SetupStandingsPage puts emptyFlag into every bracket slot before drawing real flags.
    /// emptyFlag2 is the faded picture on the padding tiles of the team grid.
    /// </summary>
    public Texture2D emptyFlag;
    public Texture2D emptyFlag2;
    public GameObject teamSelectContinueButton;
    /// <summary>
    /// When the loading page opens, LoadPage gives both of these a texture. BackgroundLoaded is
    /// activated once the scene load reaches 0.9.
    /// </summary>
    public GameObject BackgroundLoading;
    public GameObject BackgroundLoaded;
    /// <summary>
    /// DisplayDifficultyHelp shows or hides all of these together.
    /// </summary>
    public GameObject[] difficultyHelpMessages;
    bool isDifficultyHelpActive;
    GameObject _loadGameButton;

    /// <summary>
    /// Becomes true once WaitBeforeLoadLevel sees load progress reach 0.9. From then on, a left
    /// click in Update lets the scene activate.
    /// </summary>
    bool _levelLoaded = false;
    /// <summary>
    /// The pending async scene load. Its allowSceneActivation stays false until Update switches it
    /// on.
    /// </summary>
    AsyncOperation _loadOperation;
    public Text txtLoading;

    /// <summary>
    /// Alert panel for network errors. ShowNetworkError opens it and sets nmAlertPanelText, and
    /// On_NMAlertButtonOK_Pressed closes it.
    /// </summary>
    public GameObject nmAlertPanel;
    public Text nmAlertPanelText;

    /// <summary>
    /// Started from Initialize after a tournament page opens. It is passed ContainsAds().
    /// </summary>
    public RateMeModule rateMeModule;

    /// <summary>
    /// The toggle that the toggle-based SelectTeam last read as active.
    /// </summary>
    Toggle teamActiveToggle;

    /// <summary>
    /// The help and loading arrays below are indexed by control type. SetHelpDescriptions and
    /// SetLoadingDescriptions loop over the length of the Serve array and index the Spike and Timer
    /// arrays with the same counter, so each group of three needs matching lengths.
    /// </summary>
    public RawImage helpImage;                  //image displayed with help in game for tapping instructions
    public GameObject[] helpServeDesc;          //description for how to Serve
    public GameObject[] helpSpikeDesc;          //description for how to spike
    public GameObject[] helpTimerDesc;          //description for clicking the timer button for slowmotion
    public GameObject[] loadingServeDesc;       //description for how to Serve
    public GameObject[] loadingSpikeDesc;       //description for how to spike
    public GameObject[] loadingTimerDesc;       //description for clicking the timer button for slowmotion

    // Network error flag
    static bool showNetworkError = false;
    /// <summary>
    /// This field and the flag above it are static, so a message recorded by SetNetworkError while
    /// another scene runs is still there when the menu loads. The next LoadPage shows it.
    /// </summary>
    static string networkErrorMessage = "Other player has left the game";
    public static bool cameBackFromGameWithNetworkError = false;

    // Singleton Pattern
    public static ManagerMenu instance = null;
///////////////////////////////////NEW//////////////////////////////////////
    public Menu.MenuPageId menuPageCurr;
    /// <summary>
    /// The page a transition is heading to. Navigation sets this and then starts FadeOutCanvas,
    /// whose end calls LoadPage to make it the current page.
    /// </summary>
    public Menu.MenuPageId menuPageNext;
    /// <summary>
    /// Target page of Back. Many handlers set it in advance, but Back assigns it from a fixed
    /// per-page map for most pages before using it. Pages with an empty case in Back keep whatever
    /// value was already here.
    /// </summary>
    public Menu.MenuPageId menuPagePrev;
    protected MenuManagerItem lastHover = null;
    public float scrollSmooth = 5;
    protected MenuManagerPage menuPageCurrent = null;
    private float scrollRemain;
    private bool scrolling;
    private int scrollPos;
    private int scrollDir = 1;
    private Vector2 scrollOffset = Vector2.zero;


    public enum YAlignementType
    {
        MIDDLE,
        UPPER_BORDER,
        LOWER_BORDER,
    }
    public enum XAlignementType
    {
        CENTER,
        LEFT_BORDER,
        RIGHT_BORDER,
    }

    [System.Serializable]
    public class MenuManagerItem
    {
        public Menu.ItemId buttonId;
        public Rect virtualPosition;
        public XAlignementType xAlignement = XAlignementType.CENTER;
        public YAlignementType yAlignement = YAlignementType.MIDDLE;
        public float scale = 1.0f;
        public Texture2D normalImage;
        public Texture2D selectImage;
        public Texture2D disabledImage;

        [HideInInspector]
        public Rect position;
        public bool isButton = false;
        public bool isButtonActive;
        [HideInInspector]
        public bool onHover = false;
        [HideInInspector]
        public float onHoverTime = 0.0f;

        public Texture resource;
        public Texture resourceBack;
        public string text;

        public ManagerLanguages.eLocalizedStrings textLocalized;
        public Vector2 textOffset;
        [HideInInspector]
        public Menu.MenuPageId menuPage;
        [HideInInspector]
        public Rect hitTesting;

        [HideInInspector]
        public bool isVisible = true;
        [HideInInspector]
        public bool scrollable = false;
    }
    [System.Serializable]
    public class MenuManagerPage
    {
        public Menu.MenuPageId menuPage;
        public Texture background;
        public List<MenuManagerItem> buttons;

    }
    /////////////////////////////////////////////////////////////////////  

    [Header("Legacy variables")]
    public Texture backgroundWin;
    public Texture backgroundLose;
    public Texture backgroundGameOverArcade;
    public Texture2D backgroundLogin;

    public GUIStyle menuItem;
    public GUIStyle menuItemSelected;
    public GUIStyle menuItemDisabled;
    public GUIStyle menuItemShadow;
    public GUIStyle menuItemTitle;
    public GUIStyle menuTitleShadow;
    public GUIStyle menuItemLower;

    public List<MenuManagerPage> pages;

    private Texture2D fadingTexture;
    protected bool fade;
    protected float fadeAlpha;
    protected float fadeDir;
    protected bool changeLevelRequested;
    /// <summary>
    /// Set by LoadLevel. While it is true, WaitBeforeLoadLevel does not start its own scene load.
    /// </summary>
    protected bool changeLevelStreaming;
    /// <summary>
    /// Written each frame by LoadLevelAsync with the streaming progress, from 0 to 1.
    /// </summary>
    protected float changeLevelProgress;
    protected Vector2 pointer;
    protected bool clickOld;
    protected bool clickNew;

    public AudioClip audioMenuMusic;
    public AudioClip audioMenuMusicWin;
    public AudioClip audioMenuMusicLose;
    public AudioClip audioMenuMusicWinner;
    public AudioClip audioMenuMusicCredits;
    public GameObject soundClick;
    public GameObject soundOnHover;
    public GameObject menuMusic;
    public List<string> loadingTips;

    protected float menuTimer;
    protected int scoreStep;
    protected float scoreTime;

    /// <summary>
    /// Cached in Initialize from ManagerVolleyGame.instance(). Most handlers write the player's
    /// choices through this field, while some call ManagerVolleyGame.instance() directly.
    /// </summary>
    protected ManagerVolleyGame gameManager;
    protected ManagerTournament managerTournament;
    /// <summary>
    /// Phase of the team page. It is 0 while the player picks their own team. It is 1 while the
    /// player picks the opponent in single-player quick match, and 1 for a joining client after
    /// JoinOnlineMatch succeeds. SelectDifficulty and Back reset it to 0.
    /// </summary>
    private int curSelectPhase;

  
    /// <summary>
    /// Scene names indexed by level id, from 0 to 9. GetLevelNameById returns the first entry for
    /// any id outside that range.
    /// </summary>
    static string[] LevelNames = new string[]
    {
		"scene_Manhatten",
		"scene_RosaritoBeach",
		"scene_SorentoBeach",
		"scene_FortLauderdaleBeach",
		"scene_NorthPole",
		"scene_VirginiaBeach",
		"scene_Brazil",
		"scene_Jamaica",
		"scene_Spain",
		"scene_Japan"
	};
    
    
    /// <summary>
    /// Only records the message. The alert appears on the next LoadPage, that is, after the next
    /// fade-out finishes. Because the method and its fields are static, it can be called before
    /// this menu object exists.
    /// </summary>
    public static void SetNetworkError(string Error = "Other player has left the game")
    {
        showNetworkError = true;
        networkErrorMessage = Error;
    }
    /// <summary>
    /// Raises alpha by 0.05 per fixed update, about twenty steps from 0 to 1. Raycasts are turned
    /// back on only after that, so buttons cannot be pressed while the page is still fading in.
    /// </summary>
    public IEnumerator FadeInCanvas()
    {
        while (_mainCanvasGroup.alpha < 1)
        {
            _mainCanvasGroup.alpha += 0.05f;
            yield return new WaitForFixedUpdate();
        }
        _mainCanvasGroup.blocksRaycasts = true;

        // The scene load starts only after the loading page is fully visible, so its progress text
        // shows from the first percent.
        if(menuPageCurr == Menu.MenuPageId.GAME_LOADING)
        {
            StartCoroutine(WaitBeforeLoadLevel());
        }
    }
    /// <summary>
    /// Blocks raycasts first, so no UI click can start another transition during the fade. It then
    /// lowers alpha in steps of 0.05 and finally calls LoadPage, which swaps panels and starts the
    /// fade-in. Callers must set menuPageNext before starting this coroutine.
    /// </summary>
    public IEnumerator FadeOutCanvas()
    {
        _mainCanvasGroup.blocksRaycasts = false;
        while (_mainCanvasGroup.alpha > 0)
        {
            _mainCanvasGroup.alpha -= 0.05f;
            yield return new WaitForFixedUpdate();
        }

        LoadPage();
    }
    /// <summary>
    /// Hides the current panel, shows the next one, makes it current, then runs any page-specific
    /// setup and starts the fade-in. Both menuPageCurr and menuPageNext must be keys of menus, or
    /// the dictionary indexer throws.
    /// </summary>
    private void LoadPage()
    {
        menus[menuPageCurr].SetActive(false);
        menus[menuPageNext].SetActive(true);
        menuPageCurr = menuPageNext;

        // A pending network error is shown over whatever page has just opened. ShowNetworkError
        // clears the flag, so the message appears once.
        if (showNetworkError)
        {
            ShowNetworkError(networkErrorMessage);
        }

        switch (menuPageCurr)
        {
            case Menu.MenuPageId.INTRO_MOVIE:
                break;
            case Menu.MenuPageId.GAME_MODE:
                break;
            case Menu.MenuPageId.NEW_OR_CONTINUE:
                // The continue button is interactable only when ExistSave finds a current player
                // in PlayersDb with a non-negative playerTeam.
                if (ExistSave())
                {
                    _loadGameButton.GetComponent<Button>().interactable = true;
                }
                else
                {
                    _loadGameButton.GetComponent<Button>().interactable = false;
                }
                break;
            case Menu.MenuPageId.SELECT_LEVEL:
                break;
            case Menu.MenuPageId.GAME_LOADING:

                string mono = "GUI/menu_new/Backgrounds/NewVolleyBackground_Mono";
                string stereo = "GUI/menu_new/Backgrounds/NewVolleyBackground_Mono";
                BackgroundLoading.GetComponent<RawImage>().texture = Resources.Load(mono) as Texture;
                BackgroundLoaded.GetComponent<RawImage>().texture = Resources.Load(stereo) as Texture;

                // Shows the instructions for the stored control type while the level loads. The
                // value comes from PlayerPrefs in Initialize, or from SetControlType.
                SetLoadingDescriptions(settings_controlType);

                break;
            case Menu.MenuPageId.DIFFICULTY:
                break;
            case Menu.MenuPageId.GAME_OVER_WIN:
                break;
            case Menu.MenuPageId.GAME_OVER_LOSE:
                break;
            case Menu.MenuPageId.GAME_OVER_ARCADE:
                break;
            case Menu.MenuPageId.CREDITS:
                break;
            case Menu.MenuPageId.HIGH_SCORE:
                break;
            case Menu.MenuPageId.LOGIN:
                break;
            case Menu.MenuPageId.HELP:
                break;
            case Menu.MenuPageId.ENDING_MOVIE:
                break;
            case Menu.MenuPageId.SELECT_TEAM:

                // In phase 0 the title asks for the player's own team. In phase 1, multiplayer
                // keeps the same title, and for a joining client it disables the tile of the
                // host's team (chooseTeamA), so that team cannot be picked. Single player shows
                // the opponent title instead.
                if (curSelectPhase == 0)
                {
                    pnlTeamSelect.GetComponentInChildren<Text>().text = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_TITLE_SELECT_TEAM);
                }
                else
                {
                    if (ManagerVolleyGame.instance().isMultiplayer)
                    {
                        pnlTeamSelect.GetComponentInChildren<Text>().text = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_TITLE_SELECT_TEAM);
                        if (!isHost)
                        {
                            // Each child of _content is a grid of up to four tiles, so the nested
                            // loop reaches every tile. Padding tiles carry number -1 and match no
                            // real squad index.
                            foreach (Transform child in _content.transform)
                            {
                                foreach (Transform teams in child)
                                {
                                    if (ManagerVolleyGame.instance().chooseTeamA == teams.GetComponentInChildren<TeamNumber>().number)
                                    {
                                        teams.GetComponentInChildren<Button>().interactable = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                        pnlTeamSelect.GetComponentInChildren<Text>().text = ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_TITLE_SELECT_TEAM_OTHER);
                }
                break;

            case Menu.MenuPageId.MAIN_MENU:
                break;
            case Menu.MenuPageId.SELECT_GENDER:
                break;
            case Menu.MenuPageId.NONE:
                break;
            case Menu.MenuPageId.TOURNAMENT_PAGE:
                // The bracket is redrawn from the tournament manager every time this page opens.
                SetupStandingsPage();
                break;
            case Menu.MenuPageId.TOURNAMENT_WIN:
                List<ManagerTournament.TournamentPlays> _plays = new List<ManagerTournament.TournamentPlays>(managerTournament.m_Plays);
                Texture2D tex1;
                // The winning side is mapped to a squad index through the chosen teams. If
                // GetWinner returns neither TEAM_A nor TEAM_B, squad 0 is shown. Example: TEAM_B
                // wins with chooseTeamB = 5, so squad 5's flag and name are shown.
                PlayerTeam winner = ManagerGame.instance.managerScore.GetWinner();
                int winnerSquad = 0;
                if (winner == PlayerTeam.TEAM_A)
                {
                    winnerSquad = ManagerVolleyGame.instance().chooseTeamA;
                }
                if (winner == PlayerTeam.TEAM_B)
                {
                    winnerSquad = ManagerVolleyGame.instance().chooseTeamB;
                }
                tex1 = managerTournament.m_Squads[winnerSquad].m_Flag;
                pnlTournamentEnd.GetComponentInChildren<Image>().sprite = Sprite.Create(tex1, new Rect(0, 0, tex1.width, tex1.height), new Vector2(0.5f, 0.5f));
                // Texts are taken in hierarchy order. The first is the headline and the second is
                // the line that names the winner.
                Text[] winTexts = pnlTournamentEnd.GetComponentsInChildren<Text>();
                winTexts[0].text = ManagerLanguages.instance.L("L_YOU_ARE_THE_CHAMPION");
                winTexts[1].text = ManagerLanguages.instance.L_Squad(winnerSquad) + " WON";
                break;
            case Menu.MenuPageId.TOURNAMENT_LOSE:
                List<ManagerTournament.TournamentPlays> _plays_ = new List<ManagerTournament.TournamentPlays>(managerTournament.m_Plays);
                Texture2D tex2;
                // Same layout on the same panel as the win case. Only the localized headline
                // differs, and the second line again names the squad that GetWinner reports.
                PlayerTeam loseWinner = ManagerGame.instance.managerScore.GetWinner();
                int loseWinnerSquad = 0;
                if (loseWinner == PlayerTeam.TEAM_A)
                {
                    loseWinnerSquad = ManagerVolleyGame.instance().chooseTeamA;
                }
                if (loseWinner == PlayerTeam.TEAM_B)
                {
                    loseWinnerSquad = ManagerVolleyGame.instance().chooseTeamB;
                }
                tex2 = managerTournament.m_Squads[loseWinnerSquad].m_Flag;
                pnlTournamentEnd.GetComponentInChildren<Image>().sprite = Sprite.Create(tex2, new Rect(0, 0, tex2.width, tex2.height), new Vector2(0.5f, 0.5f));
                Text[] loseTexts = pnlTournamentEnd.GetComponentsInChildren<Text>();
                loseTexts[0].text = ManagerLanguages.instance.L("L_YOU_WERE_KNOCKED_OUT");
                loseTexts[1].text = ManagerLanguages.instance.L_Squad(loseWinnerSquad) + " WON";
                break;
            case Menu.MenuPageId.SELECT_INPUT:
                break;
            case Menu.MenuPageId.BUY_FULL:
                break;
            case Menu.MenuPageId.CALIBRATION:
                break;
            case Menu.MenuPageId.TUTORIAL:
                break;
            case Menu.MenuPageId.HELP_TUTORIAL:
                break;
            case Menu.MenuPageId.SETTINGS:
                break;
            default:
                break;
        }

        StartCoroutine(FadeInCanvas());
    }

    /// <summary>
    /// Must run before any navigation. It sets the static instance, caches the managers, fills
    /// menus, finds the continue button and the team container, opens the starting page, builds the
    /// team tiles and reads the control type. Awake calls it. Calling it a second time on the same
    /// object would throw, because Dictionary.Add rejects keys that are already present.
    /// </summary>
    public void Initialize()
    {
        Debug.Log("Manager Menu - Awake");

        //Reset Ball and Game Speeds
        ManagerVolleyGame.instance().ballSpeedIndex = 0;
        ManagerVolleyGame.instance().gameSpeedIndex = 0;
        Time.timeScale = 1.0f;
        // Keeps the device screen from dimming or sleeping while the game runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Singleton Pattern
        instance = this;

        managerTournament = ManagerTournament.singleton;
        gameManager = ManagerVolleyGame.instance();

        menus.Add(Menu.MenuPageId.MAIN_MENU, pnlMainMode);
        menus.Add(Menu.MenuPageId.GAME_MODE, pnlGameMode);
        menus.Add(Menu.MenuPageId.DIFFICULTY, pnlDifficulty);
        menus.Add(Menu.MenuPageId.SELECT_TEAM, pnlTeamSelect);
        menus.Add(Menu.MenuPageId.SELECT_GENDER, pnlGenderSelect);
        menus.Add(Menu.MenuPageId.SELECT_LEVEL, pnlLevelSelect);
        menus.Add(Menu.MenuPageId.GAME_LOADING, pnlGameLoading);
        menus.Add(Menu.MenuPageId.NEW_OR_CONTINUE, pnlNewOrContinue);
        menus.Add(Menu.MenuPageId.CREDITS, pnlCredits);
        menus.Add(Menu.MenuPageId.HELP, pnlHelp);
        menus.Add(Menu.MenuPageId.TOURNAMENT_PAGE, pnlStandings);
        menus.Add(Menu.MenuPageId.TOURNAMENT_WIN, pnlTournamentEnd);
        menus.Add(Menu.MenuPageId.TOURNAMENT_LOSE, pnlTournamentEnd);
        menus.Add(Menu.MenuPageId.MP_MAINMENU, pnlMPMain);
        menus.Add(Menu.MenuPageId.MP_MATCHTYPE, pnlMPMatchType);
        menus.Add(Menu.MenuPageId.MP_MATCHLENGTH, pnlMPMatchLength);
        menus.Add(Menu.MenuPageId.MP_MATCHNAME, pnlMPMatchName);
        menus.Add(Menu.MenuPageId.MP_HOSTWAITING, pnlMPHost);
        menus.Add(Menu.MenuPageId.MP_JOIN, pnlMPJoin);
        menus.Add(Menu.MenuPageId.MP_CLIENTJOINING, pnlMPClientJoining);
        menus.Add(Menu.MenuPageId.SETTINGS, pnlSettings);

        _squadSelectPrefab = Resources.Load("Prefabs/pnlTeam") as GameObject;
        // Index 1 takes the second Button found under the new-or-continue panel, in hierarchy
        // order.
        _loadGameButton = pnlNewOrContinue.GetComponentsInChildren<Button>()[1].gameObject;
        _content = pnlTeamSelect.GetComponentInChildren<HorizontalLayoutGroup>().gameObject;
        // The container width is half the squad count (integer division) times 760, plus 400.
        // Example: 16 squads give 8 * 760 + 400 = 6480; 10 squads give 5 * 760 + 400 = 4200.
        _content.GetComponent<RectTransform>().sizeDelta = new Vector2((managerTournament.m_Squads.Count / 2) * 760 + 400, _content.GetComponent<RectTransform>().sizeDelta.y);
        _mainCanvasGroup = mainCanvas.GetComponent<CanvasGroup>();
        // The canvas starts hidden and ignores input. The LoadPage call below ends by starting
        // FadeInCanvas.
        _mainCanvasGroup.alpha = 0;
        _mainCanvasGroup.blocksRaycasts = false;
        // The first page comes from the game manager's currentPage. GoToCharacterCustomization
        // sets it to MAIN_MENU before leaving this scene.
        menuPageNext = gameManager.currentPage;
        LoadPage();
        // Only a tournament match opens the menu on a tournament page: its result is saved, and a
        // won match may ask for a rating.
        if (menuPageCurr == Menu.MenuPageId.TOURNAMENT_PAGE || menuPageCurr == Menu.MenuPageId.TOURNAMENT_WIN || menuPageCurr == Menu.MenuPageId.TOURNAMENT_LOSE)
        {
            SaveStatus();
            rateMeModule.OnStart(ContainsAds());
        }

        // Tiles are grouped four per grid. A new GridLayoutGroup object is made when i is 0, 4, 8
        // and so on. Each has two fixed columns, so every grid is a 2x2 block laid side by side in
        // the horizontal container. Example: 10 squads give grids for tiles 0-3, 4-7 and 8-9.
        GameObject grid = null;
        Debug.Log("Squads Count: " + managerTournament.m_Squads.Count.ToString());
        for (int i = 0; i < managerTournament.m_Squads.Count; i++)
        {
            Debug.Log("Generating a new Squad Button");
            if (i % 4 == 0)
            {
                Debug.Log("Generating a new grid");
                grid = new GameObject("Grid");
                grid.AddComponent<GridLayoutGroup>();
                grid.GetComponent<GridLayoutGroup>().cellSize = new Vector2(400, 380);
                grid.GetComponent<GridLayoutGroup>().spacing = new Vector2(190, 20);
                grid.GetComponent<GridLayoutGroup>().padding = new RectOffset(400, 0, 100, 0);
                grid.GetComponent<GridLayoutGroup>().constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                grid.GetComponent<GridLayoutGroup>().constraintCount = 2;
                grid.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                grid.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
                // Parenting to _content lets its horizontal layout place the grid. SetParent keeps
                // the world scale by default, so the local scale is set back to 1 afterwards; the
                // tile code below does the same.
                grid.transform.SetParent(_content.transform);
                grid.transform.localScale = new Vector3(1, 1, 1);
            }

            var teamItem = Instantiate(_squadSelectPrefab);
            Debug.Log(teamItem.name);
            // TeamNumber stores the squad index. The SelectTeam handlers read it back and the
            // locking loops compare it.
            teamItem.GetComponentInChildren<TeamNumber>().number = i;
            teamItem.transform.SetParent(grid.transform);
            teamItem.transform.localScale = new Vector3(1, 1, 1);
            GameObject textObj = teamItem.transform.GetChild(1).gameObject;

            Texture2D tex = managerTournament.m_Squads[i].m_Flag;
            teamItem.GetComponentInChildren<Image>().sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            Debug.Log("Sprite created");

            Button updateButton = teamItem.GetComponentInChildren<Button>();
            // SpriteState is a struct, so the copy is edited here and then assigned back to the
            // button further down.
            SpriteState st = teamItem.GetComponentInChildren<Button>().spriteState;

            // Highlighted and pressed states both use the selected flag, and the disabled state
            // uses the disabled flag, so a tile locked in LoadPage looks different from an open
            // one.
            Texture2D tex1 = managerTournament.m_Squads[i].m_FlagSelected;
            st.highlightedSprite = Sprite.Create(tex1, new Rect(0, 0, tex1.width, tex1.height), new Vector2(0.5f, 0.5f));
            Texture2D tex2 = managerTournament.m_Squads[i].m_FlagSelected;
            st.pressedSprite = Sprite.Create(tex2, new Rect(0, 0, tex2.width, tex2.height), new Vector2(0.5f, 0.5f));
            Texture2D tex3 = managerTournament.m_Squads[i].m_FlagDisabled;
            st.disabledSprite = Sprite.Create(tex3, new Rect(0, 0, tex3.width, tex3.height), new Vector2(0.5f, 0.5f));

            updateButton.spriteState = st;
            // Squad i's name is read from localized entry L_TEAM_UNITED_STATES + i, so squad order
            // in m_Squads must match the order of those entries.
            teamItem.GetComponentInChildren<Text>().text = ManagerLanguages.instance.L((ManagerLanguages.eLocalizedStrings)((int)ManagerLanguages.eLocalizedStrings.L_TEAM_UNITED_STATES + i), ManagerLanguages.instance.currentLanguage);
        }

        // Add extra items to complete grids
        int extraItemsToComplex = 4 - (managerTournament.m_Squads.Count % 4);
        // Padding is added only when the squad count is not a multiple of 4. Example: 10 squads
        // give 10 % 4 = 2 and 4 - 2 = 2, so two blank tiles fill the last grid. With 16 squads the
        // computed 4 is never used.
        if (managerTournament.m_Squads.Count % 4 != 0)
        {
            for (int i = 0; i < extraItemsToComplex; i++)
            {
                var teamItem = Instantiate(_squadSelectPrefab);
                // Number -1 marks a padding tile. Its Button component is disabled, its text is
                // emptied and its picture alpha is set to 92 of 255, so it cannot be picked.
                teamItem.GetComponentInChildren<TeamNumber>().number = -1;
                teamItem.transform.SetParent(grid.transform);
                teamItem.transform.localScale = new Vector3(1, 1, 1);

                Texture2D tex = emptyFlag2;
                Image teamPicture = teamItem.GetComponentInChildren<Image>();
                teamPicture.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                Color32 color = teamPicture.color;
                color.a = 92;
                teamPicture.color = color;

                teamItem.GetComponentInChildren<Button>().enabled = false;
                teamItem.GetComponentInChildren<Text>().text = string.Empty;
            }
        }
        // Control type stored in PlayerPrefs. It is 0 when the key has never been saved.
        settings_controlType = PlayerPrefs.GetInt("ControlType");
    }

    public void Awake()
    {
        Initialize();
    }

     /// <summary>
     /// Quick match goes straight to the difficulty page. menuPagePrev is set to GAME_MODE, which
     /// is also where Back from DIFFICULTY leads.
     /// </summary>
     public void QuickGame()
    {
        gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH;
        menuPageNext = Menu.MenuPageId.DIFFICULTY;
        menuPagePrev = Menu.MenuPageId.GAME_MODE;
        StartCoroutine(FadeOutCanvas());
    }
    /// <summary>
    /// Tournament mode first asks whether to start a new tournament or continue a saved one.
    /// </summary>
    public void TournamentGame()
    {
        gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
        menuPageNext = Menu.MenuPageId.NEW_OR_CONTINUE;
        menuPagePrev = Menu.MenuPageId.GAME_MODE;
        StartCoroutine(FadeOutCanvas());
    }
    /// <summary>
    /// Casts i directly to the difficulty enum. It resets the phase to 0, so the team page opens on
    /// the player's own pick.
    /// </summary>
    public void SelectDifficulty(int i)
    {
        gameManager.levelDifficulty = (ManagerGame.GameplayDifficulty)i;
        menuPageNext = Menu.MenuPageId.SELECT_TEAM;
        curSelectPhase = 0;
        StartCoroutine(FadeOutCanvas());
    }
    /// <summary>
    /// Routes a speed button by context. Multiplayer stores the speed and goes to match type. Quick
    /// match stores it, then forces HARD through SelectDifficulty, which also moves to team select.
    /// Tournament mode stores and saves it. Any other single-player mode does nothing.
    /// </summary>
    public void SelectBallSpeed(int i)
    {
        if (ManagerVolleyGame.instance().isMultiplayer)
            SelectMultiplayerSpeed(i);
        else
        {
            switch (gameManager.levelMode)
            {
                case ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH:
                    if (useTimeScale)
                        SelectGameSpeed(i);
                    else
                        ManagerVolleyGame.instance().ballSpeedIndex = i;

                    SelectDifficulty((int)ManagerGame.GameplayDifficulty.HARD); //gameplay is always hard in quick game
                    break;

                case ManagerGame.GameplayMode.GAMEPLAY_ARCADE:
                    SelectTournamentSpeed(i);
                    break;
            }
        }
    }
    /// <summary>
    /// Only stores the index. It does not navigate.
    /// </summary>
    public void SelectGameSpeed(int i)
    {
        Debug.Log("SelectGameSpeed(" + i.ToString() + ")");

        ManagerVolleyGame.instance().gameSpeedIndex = i;
    }
    /// <summary>
    /// Saves the speed under TournamentSpeed, so LoadTournamentSpeed can restore it when a
    /// tournament game is started later.
    /// </summary>
    public void SelectTournamentSpeed(int i)
    {
        Debug.Log("SelectTournamentSpeed(" + i.ToString() + ")");

        ManagerVolleyGame.instance().gameSpeedIndex = i;
        PlayerPrefs.SetInt("TournamentSpeed", i);
        PlayerPrefs.Save();

        menuPageNext = Menu.MenuPageId.SELECT_TEAM;
        menuPagePrev = Menu.MenuPageId.DIFFICULTY;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Stores the speed for the match being hosted and moves on to the match-type page.
    /// </summary>
    public void SelectMultiplayerSpeed(int i)
    {
        Debug.Log("SelectMultiplayerSpeed(" + i.ToString() + ")");

        ManagerVolleyGame.instance().gameSpeedIndex = i;
        menuPageNext = Menu.MenuPageId.MP_MATCHTYPE;
        menuPagePrev = Menu.MenuPageId.DIFFICULTY;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Sets the speed to 0 when no tournament speed has ever been saved.
    /// </summary>
    public void LoadTournamentSpeed()
    {
        if (PlayerPrefs.HasKey("TournamentSpeed"))
            ManagerVolleyGame.instance().gameSpeedIndex = PlayerPrefs.GetInt("TournamentSpeed");
        else
            ManagerVolleyGame.instance().gameSpeedIndex = 0;
    }

    /// <summary>
    /// Flips one shared flag and applies it to every message, so they show or hide together. The
    /// flag starts false, so the first call shows them all.
    /// </summary>
    public void DisplayDifficultyHelp()
    {
        isDifficultyHelpActive = !isDifficultyHelpActive;
        for (int i = 0; i < difficultyHelpMessages.Length; i++)
        {
            difficultyHelpMessages[i].SetActive(isDifficultyHelpActive);
        }
        
    }

    /// <summary>
    /// Toggle-based pick. It reads the first active toggle in the container's ToggleGroup and turns
    /// it off, so the group is clear for the next pick. It expects a toggle to be on when called.
    /// </summary>
    public void SelectTeam()
    {
        teamActiveToggle = _content.GetComponent<ToggleGroup>().ActiveToggles().FirstOrDefault();
        Debug.Log("A team select button was pressed" + teamActiveToggle);
        teamActiveToggle.isOn = false;

        // Single player uses phases: phase 0 picks team A and phase 1 picks team B. Multiplayer
        // uses the host role instead of a phase.
        if (!ManagerVolleyGame.instance().isMultiplayer)
        {
            if (curSelectPhase == 0)
            {
                gameManager.chooseTeamA = teamActiveToggle.GetComponentInChildren<TeamNumber>().number;

                if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
                {
                    curSelectPhase = 1;
                    menuPageNext = Menu.MenuPageId.SELECT_TEAM;
                    menuPagePrev = Menu.MenuPageId.SELECT_TEAM;
                    // In quick match the tile just picked is made non-interactable, so the
                    // opponent pick on the same page cannot choose the same team. Back in phase 1
                    // reopens it.
                    teamActiveToggle.GetComponentInChildren<Toggle>().interactable = false;
                    StartCoroutine(FadeOutCanvas());
                }
                else //GAMEPLAY_ARCADE
                {
                    // If chooseTeamB still holds the new pick, it is reset to squad 0.
                    if (gameManager.chooseTeamA == gameManager.chooseTeamB)
                        gameManager.chooseTeamB = 0;

                    menuPageNext = Menu.MenuPageId.SELECT_GENDER;
                    menuPagePrev = Menu.MenuPageId.NEW_OR_CONTINUE;
                    StartCoroutine(FadeOutCanvas());
                }
            }
            else if (curSelectPhase == 1)
            {
                gameManager.chooseTeamB = teamActiveToggle.GetComponentInChildren<TeamNumber>().number;

                menuPageNext = Menu.MenuPageId.SELECT_GENDER;
                // In phase 1 the current page is SELECT_TEAM, so Back from gender returns to team
                // select.
                menuPagePrev = menuPageCurr;
                StartCoroutine(FadeOutCanvas());
            }
        }
        else
        {
            // The host's pick becomes team A and the host continues to gender. A client's pick
            // becomes team B, is handed to MatchmakingInterface, and the client moves to the
            // joining page.
            if (isHost)
            {
                ManagerVolleyGame.instance().chooseTeamA = teamActiveToggle.GetComponentInChildren<TeamNumber>().number;
                menuPageNext = Menu.MenuPageId.SELECT_GENDER;
                menuPagePrev = Menu.MenuPageId.MP_MATCHTYPE;
                StartCoroutine(FadeOutCanvas());
            }
            else
            {
                ManagerVolleyGame.instance().chooseTeamB = teamActiveToggle.GetComponentInChildren<TeamNumber>().number;
                MatchmakingInterface.instance.SetJoiningTeamStartGame(ManagerVolleyGame.instance().chooseTeamB);
                menuPageNext = Menu.MenuPageId.MP_CLIENTJOINING;
                menuPagePrev = Menu.MenuPageId.SELECT_TEAM;
                StartCoroutine(FadeOutCanvas());
            }
        }
    }

    /// <summary>
    /// Same flow as the toggle-based overload, but the team number is read from the pressed button
    /// object. In quick match the lock disables that object's Button.
    /// </summary>
    public void SelectTeam(GameObject button)
    {
        Debug.Log("A team select button was pressed");

        if (!ManagerVolleyGame.instance().isMultiplayer)
        {
            if (curSelectPhase == 0)
            {
                gameManager.chooseTeamA = button.GetComponentInChildren<TeamNumber>().number;

                if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
                {
                    curSelectPhase = 1;
                    menuPageNext = Menu.MenuPageId.SELECT_TEAM;
                    menuPagePrev = Menu.MenuPageId.SELECT_TEAM;
                    button.GetComponentInChildren<Button>().interactable = false;
                    StartCoroutine(FadeOutCanvas());
                }
                else //GAMEPLAY_ARCADE
                {
                    if (gameManager.chooseTeamA == gameManager.chooseTeamB)
                        gameManager.chooseTeamB = 0;

                    menuPageNext = Menu.MenuPageId.SELECT_GENDER;
                    menuPagePrev = Menu.MenuPageId.NEW_OR_CONTINUE;
                    StartCoroutine(FadeOutCanvas());
                }
            }
            else if (curSelectPhase == 1)
            {
                gameManager.chooseTeamB = button.GetComponentInChildren<TeamNumber>().number;

                menuPageNext = Menu.MenuPageId.SELECT_GENDER;
                menuPagePrev = menuPageCurr;
                StartCoroutine(FadeOutCanvas());
            }
        }
        else
        {
            if (isHost)
            {
                ManagerVolleyGame.instance().chooseTeamA = button.GetComponentInChildren<TeamNumber>().number;
                menuPageNext = Menu.MenuPageId.SELECT_GENDER;
                menuPagePrev = Menu.MenuPageId.MP_MATCHTYPE;
                StartCoroutine(FadeOutCanvas());
            }
            else
            {
                ManagerVolleyGame.instance().chooseTeamB = button.GetComponentInChildren<TeamNumber>().number;
                MatchmakingInterface.instance.SetJoiningTeamStartGame(ManagerVolleyGame.instance().chooseTeamB);
                menuPageNext = Menu.MenuPageId.MP_CLIENTJOINING;
                menuPagePrev = Menu.MenuPageId.SELECT_TEAM;
                StartCoroutine(FadeOutCanvas());
            }
        }
    }

    /// <summary>
    /// 0 is male, 1 female and 2 mixed. Any other value keeps the previous gender type but still
    /// moves to level select.
    /// </summary>
    public void SelectGender(int i)
    {
        switch (i)
        {
            case 0: //Male
                gameManager.teamGenderType = TeamCustomizationData.TeamGenderType.Male;
                break;
            case 1: //Female
                gameManager.teamGenderType = TeamCustomizationData.TeamGenderType.Female;
                break;
            case 2: //Mixed
                gameManager.teamGenderType = TeamCustomizationData.TeamGenderType.Mixed;
                break;
        }

        menuPageNext = Menu.MenuPageId.SELECT_LEVEL;
        menuPagePrev = menuPageCurr;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Negative ids are ignored and do not navigate. Ids past the table get the first scene name
    /// through GetLevelNameById, while levelId keeps the raw value.
    /// </summary>
    public void SelectLevel(int i)
    {
        if(i < 0)
            return;

        gameManager.levelName = GetLevelNameById(i);
        gameManager.levelId = i;

        if(!ManagerVolleyGame.instance().isMultiplayer)
        {
            // In arcade mode NewGame resets the game and generates the tournament; in quick match
            // it starts the loading transition itself. That is why only the tournament path
            // navigates here.
            NewGame();

            if (gameManager.levelMode != ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
            {
                menuPageNext = Menu.MenuPageId.TOURNAMENT_PAGE;
                menuPagePrev = menuPageCurr;
                StartCoroutine(FadeOutCanvas());
            }
        }
        else
        {    
            menuPageNext = Menu.MenuPageId.MP_MATCHNAME;
            menuPagePrev = menuPageCurr;
            StartCoroutine(FadeOutCanvas());
        }
    }

    /// <summary>
    /// Initializes the matchmaker, shows the creating-match text, and creates the match with the
    /// settings gathered on earlier pages. It moves to the host-waiting page right away;
    /// CreateMatchCallBack reports the result later.
    /// </summary>
    public void CreateMultiplayerMatch()
    {
        MatchmakingInterface.instance.InitMatchMaker();
        hostWaitingText.GetComponent<Text>().text = ManagerLanguages.instance.L("L_CREATING_MATCH");

        //input field name reading
        string matchName = InputMatchName.transform.Find("Text").GetComponent<Text>().text;
        if (matchName == string.Empty)
            matchName = "BeachVolley2016";

        // The values passed here have the same names as the fields that CreateButtonForMPMatch
        // shows in the match list: gender, level, set count and lengths, host team and speed.
        MatchmakingInterface.instance.CreateMatch(matchName, (int)gameManager.teamGenderType,
            gameManager.levelId, gameManager.setCount, gameManager.setLength, gameManager.lastSetLength,
            gameManager.chooseTeamA, ManagerVolleyGame.instance().gameSpeedIndex,
            new MatchmakingInterface.CreateMatchCallback(CreateMatchCallBack));

        menuPageNext = Menu.MenuPageId.MP_HOSTWAITING;
        menuPagePrev = menuPageCurr;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Unless LoadLevel has already started streaming, it starts an async load of levelName with
    /// activation held back. It then shows the percentage each frame until progress reaches 0.9,
    /// where Unity stops a load whose activation is not allowed. Example: progress 0.456 shows the
    /// L_LOADING text followed by 45%.
    /// </summary>
    public IEnumerator WaitBeforeLoadLevel()
    {
        if (!changeLevelStreaming)
        {
            _loadOperation = SceneManager.LoadSceneAsync(gameManager.levelName);
            _loadOperation.allowSceneActivation = false;
        }
        
        while (_loadOperation.progress < 0.9f)
        {
            txtLoading.text = ManagerLanguages.instance.L("L_LOADING") + ((int)(_loadOperation.progress * 100)).ToString() + "%";
            yield return null;
        }
        // From here Update activates the scene on the next left click.
        _levelLoaded = true;
        BackgroundLoaded.SetActive(true);
        txtLoading.text = ManagerLanguages.instance.L("L_FULLY_LOADED");
    }

    /// <summary>
    /// Starts a fresh tournament: arcade mode, then difficulty. Back from DIFFICULTY leads to
    /// GAME_MODE.
    /// </summary>
    public void NewTournament()
    {
        gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
        menuPageNext = Menu.MenuPageId.DIFFICULTY;
        menuPagePrev = Menu.MenuPageId.GAME_MODE;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Restores the saved state before the fade, so the standings page built in LoadPage uses the
    /// loaded teams and stage.
    /// </summary>
    public void LoadTournament()
    {
        ContinueGame();
        menuPageNext = Menu.MenuPageId.TOURNAMENT_PAGE;
        StartCoroutine(FadeOutCanvas());
    }

    public void LoadCredits()
    {
        menuPageNext = Menu.MenuPageId.CREDITS;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// The instructions for the stored control type are chosen before the page fades in.
    /// </summary>
    public void Help()
    {
        SetHelpDescriptions(settings_controlType);
        menuPageNext = Menu.MenuPageId.HELP;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Shows only the entries at index in the three help arrays and hides the rest. An index
    /// outside the range hides them all. Example: with three entries, index 1 shows entry 1 of each
    /// array and hides entries 0 and 2.
    /// </summary>
    public void SetHelpDescriptions(int index)
    {
        for (int i = 0; i < helpServeDesc.Length; i++)
        {
            if (i == index)
            {
                helpServeDesc[i].SetActive(true);
                helpSpikeDesc[i].SetActive(true);
                helpTimerDesc[i].SetActive(true);
            }
            else
            {
                helpServeDesc[i].SetActive(false);
                helpSpikeDesc[i].SetActive(false);
                helpTimerDesc[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same selection as SetHelpDescriptions, applied to the three loading arrays.
    /// </summary>
    public void SetLoadingDescriptions(int index)
    {
        for (int i = 0; i < loadingServeDesc.Length; i++)
        {
            if (i == index)
            {
                loadingServeDesc[i].SetActive(true);
                loadingSpikeDesc[i].SetActive(true);
                loadingTimerDesc[i].SetActive(true);
            }
            else
            {
                loadingServeDesc[i].SetActive(false);
                loadingSpikeDesc[i].SetActive(false);
                loadingTimerDesc[i].SetActive(false);
            }
        }
    }


    public void ExitGame()
    {
        Debug.Log("Exit");
        Application.Quit();
    }

    /// <summary>
    /// Chooses menuPagePrev from the current page, replacing any earlier value for most pages,
    /// undoes page state where needed, then fades to that page. Pages with an empty case keep the
    /// menuPagePrev they already had.
    /// </summary>
    public void Back()
    {   
        switch (menuPageCurr)
        {
            case Menu.MenuPageId.INTRO_MOVIE:
                break;
            case Menu.MenuPageId.GAME_MODE:
                menuPagePrev = Menu.MenuPageId.MAIN_MENU;
                break;
            case Menu.MenuPageId.NEW_OR_CONTINUE:
                menuPagePrev = Menu.MenuPageId.GAME_MODE;
                break;
            case Menu.MenuPageId.SELECT_LEVEL:
                menuPagePrev = Menu.MenuPageId.SELECT_GENDER;
                break;
            case Menu.MenuPageId.GAME_LOADING:
                break;
            case Menu.MenuPageId.DIFFICULTY:
                menuPagePrev = Menu.MenuPageId.GAME_MODE;
                break;
            case Menu.MenuPageId.GAME_OVER_WIN:
                break;
            case Menu.MenuPageId.GAME_OVER_LOSE:
                break;
            case Menu.MenuPageId.GAME_OVER_ARCADE:
                break;
            case Menu.MenuPageId.CREDITS:
                menuPagePrev = Menu.MenuPageId.GAME_MODE;
                break;
            case Menu.MenuPageId.HIGH_SCORE:
                break;
            case Menu.MenuPageId.LOGIN:
                break;
            case Menu.MenuPageId.HELP:
                menuPagePrev = Menu.MenuPageId.MAIN_MENU;
                break;
            case Menu.MenuPageId.ENDING_MOVIE:
                break;
            case Menu.MenuPageId.SELECT_TEAM:
                 
                // In single player, phase 0 goes back to where the pick began: DIFFICULTY for
                // quick match and NEW_OR_CONTINUE for tournament. Phase 1 reopens the tile locked
                // as team A, sets chooseTeamA to 0 and reloads the same page in phase 0.
                if (!ManagerVolleyGame.instance().isMultiplayer)
                {
                    if (curSelectPhase == 0)
                    {
                        if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
                        {
                            menuPagePrev = Menu.MenuPageId.DIFFICULTY;
                        }
                        else
                        {
                            if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
                                menuPagePrev = Menu.MenuPageId.NEW_OR_CONTINUE;
                        }

                    }
                    else
                    {
                        // GetComponentInChildren<Transform>() returns the object's own Transform,
                        // so these loops enumerate direct children, in the same way as the loops
                        // in LoadPage.
                        foreach (Transform child in _content.GetComponentInChildren<Transform>())
                        {
                            foreach (Transform teams in child.GetComponentInChildren<Transform>())
                            {
                                if (teams.GetComponentInChildren<TeamNumber>().number == gameManager.chooseTeamA)
                                    teams.GetComponentInChildren<Button>().interactable = true;
                            }
                        }

                        gameManager.chooseTeamA = 0;
                        menuPagePrev = Menu.MenuPageId.SELECT_TEAM;
                        curSelectPhase = 0;
                    }
                }
                else
                {
                    if (isHost)
                    {
                        // The host returns to the match-length page.
                        menuPagePrev = Menu.MenuPageId.MP_MATCHLENGTH;
                    }
                    else
                    {
                        // The host's team, locked for this pick, is open again and the next join
                        // starts its own pick.
                        foreach (Transform child in _content.transform)
                        {
                            foreach (Transform teams in child)
                            {
                                if (teams.GetComponentInChildren<TeamNumber>().number == gameManager.chooseTeamA)
                                    teams.GetComponentInChildren<Button>().interactable = true;
                            }
                        }
                        curSelectPhase = 0;
                        // The match list is searched again so the join page shows fresh results.
                        RefreshMatchList();
                        menuPagePrev = Menu.MenuPageId.MP_JOIN;
                    }
                }
                break;
            case Menu.MenuPageId.MAIN_MENU:
                break;
            case Menu.MenuPageId.SELECT_GENDER:
                menuPagePrev = Menu.MenuPageId.SELECT_TEAM;
                break;
            case Menu.MenuPageId.NONE:
                break;
            case Menu.MenuPageId.TOURNAMENT_PAGE:
                menuPagePrev = Menu.MenuPageId.NEW_OR_CONTINUE;
                break;
            case Menu.MenuPageId.TOURNAMENT_WIN:
                break;
            case Menu.MenuPageId.TOURNAMENT_LOSE:
                break;
            case Menu.MenuPageId.SELECT_INPUT:
                break;
            case Menu.MenuPageId.BUY_FULL:
                break;
            case Menu.MenuPageId.CALIBRATION:
                break;
            case Menu.MenuPageId.TUTORIAL:
                break;
            case Menu.MenuPageId.HELP_TUTORIAL:
                break;
            case Menu.MenuPageId.MP_MAINMENU:
                menuPagePrev = Menu.MenuPageId.MAIN_MENU;
                break;
            case Menu.MenuPageId.MP_MATCHTYPE:
                // Leaving match type drops the host role. SetupHost sets it again if the player
                // hosts.
                isHost = false;
                menuPagePrev = Menu.MenuPageId.MP_MAINMENU;
                break;
            case Menu.MenuPageId.MP_MATCHLENGTH:
                menuPagePrev = Menu.MenuPageId.MP_MATCHTYPE;
                break;
            case Menu.MenuPageId.MP_MATCHNAME:
                menuPagePrev = Menu.MenuPageId.SELECT_LEVEL;
                break;
            case Menu.MenuPageId.MP_HOSTWAITING:
                // Leaving the waiting page removes the host's registration from Unity's legacy
                // master server and drops the host role.
                UnityEngine.MasterServer.UnregisterHost();
                isHost = false;
                menuPagePrev = Menu.MenuPageId.MP_MAINMENU;
                break;
            case Menu.MenuPageId.MP_JOIN:
                menuPagePrev = Menu.MenuPageId.MP_MAINMENU;
                break;
            case Menu.MenuPageId.MP_CLIENTJOINING:
                menuPagePrev = Menu.MenuPageId.MP_MAINMENU;
                break;

            default:
                break;
        }

        // Back always navigates, even from pages whose case left menuPagePrev unchanged.
        menuPageNext = menuPagePrev;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// True while either mouse button is held, or on a frame where any key is pressed. It is
    /// static, so it can be polled without a menu instance.
    /// </summary>
    public static bool HasSkipped()
    {
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.anyKeyDown)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Formats time as minutes and two-digit seconds, both truncated. Example: 125.7 gives 2
    /// minutes and 125.7 - 120 = 5.7 seconds, truncated to 5, so the result is "2:05". 59.9 gives
    /// "0:59".
    /// </summary>
    public static string FormatTime(float time)
    {
        int minutes = (int)(time / 60.0f);
        int seconds = (int)(time - (minutes * 60.0f));
        string text = minutes.ToString();

        if (seconds < 10)
            text = text + ":0" + seconds;
        else
            text = text + ":" + seconds;

        return text;
    }

    /// <summary>
    /// Marks streaming as started, so WaitBeforeLoadLevel does not start a second load. It uses the
    /// legacy async load, which activates the scene as soon as loading finishes.
    /// </summary>
    public void LoadLevel(string name)
    {
        changeLevelStreaming = true;
        changeLevelProgress = 0.0f;

        var load = Application.LoadLevelAsync(name);
        StartCoroutine(LoadLevelAsync(load));
    }

    /// <summary>
    /// Copies progress each frame into changeLevelProgress and the loading text. The percentage is
    /// not rounded, so fractional digits can appear. The loop ends when the load is done.
    /// </summary>
    private IEnumerator LoadLevelAsync(AsyncOperation async)
    {
        while (!async.isDone)
        {
            changeLevelProgress = async.progress;
            txtLoading.text = ManagerLanguages.instance.L("L_LOADING") + (changeLevelProgress*100).ToString() + "%";
            yield return null;
        }
    }

    /// <summary>
    /// Clears the pending flag first, so the same error is shown only once.
    /// </summary>
    private void ShowNetworkError(string message = "A player has left the network game")
    {
        showNetworkError = false;
        nmAlertPanel.SetActive(true);
        nmAlertPanelText.text = message;
    }

    public void On_NMAlertButtonOK_Pressed()
    {
        Debug.Log("ManagerMenu - NM Alert Button OK Pressed");
        nmAlertPanel.SetActive(false);
    }

    /// <summary>
    /// Runs after Awake, so Initialize has already run. It shows the coin intro on the first run of
    /// a Free build, builds a 1x1 white texture and resets the loading and score counters.
    /// </summary>
    void Start()
    {
        NotifyNewCoinRewards();
        fadingTexture = new Texture2D(1, 1);
        fadingTexture.SetPixel(0, 0, Color.white);
        fadingTexture.Apply();

        changeLevelStreaming = false;
        changeLevelProgress = 0.0f;
        menuTimer = 0.0f;
        scoreStep = -1;
        scoreTime = 0.0f;
    }

    void Fade()
    {
        fade = true;
        fadeDir = 1.0f;
    }

    // Callbacks
    public void SaveStatus()
    {
        // Saves progress only in arcade mode. It selects the fixed player profile, stores the
        // current stage, copies difficulty, arcade level and score into the profile, and writes
        // the database. A profile with negative playerTeam is marked non-arcade, and ExistSave
        // reports it as no save.
        Debug.Log("Saving...");

        if (gameManager.levelMode != ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
            return;

        PlayersDb.setPlayer("player");

        managerTournament.m_Stage = managerTournament.GetCurrentStage();
        PlayerData data = PlayersDb.getCurPlayer();

        if (data != null)
        {
            data.difficulty = (int)gameManager.levelDifficulty;
            data.arcadeLevel = gameManager.levelArcadeCount;
            data.score = gameManager.score_total;

            // A negative arcade level unlocks nothing. Otherwise that index in the profile's
            // unlocked array is marked true.
            if(gameManager.levelArcadeCount >= 0)
                data.unlocked[gameManager.levelArcadeCount] = true;
            

            data.updateFromManager();
            if (data.playerTeam < 0)
                data.isArcade = false;
            else
                data.isArcade = true;

            PlayersDb.save();
        }
    }
    /// <summary>
    /// Reloads PlayersDb from storage on every call. A save counts only when a current player
    /// exists and its playerTeam is 0 or more.
    /// </summary>
    bool ExistSave()
    {
        PlayersDb.load();
        PlayerData data = PlayersDb.getCurPlayer();

        if (data != null)
            return (data.playerTeam >= 0);

        else
            return false;
    }

    /// <summary>
    /// Restores a saved tournament into the game manager as a single-player arcade game and reads
    /// the location from PlayerPrefs. It finds the next pairing and shows both squads' flags and
    /// names on the tournament page. Nothing changes when there is no current player.
    /// </summary>
    void ContinueGame()
    {
        PlayersDb.load();
        PlayerData data = PlayersDb.getCurPlayer();

        if (data != null)
        {
            gameManager.levelDifficulty = (ManagerGame.GameplayDifficulty)data.difficulty;
            gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_ARCADE;
            gameManager.levelArcadeCount = data.arcadeLevel;
            gameManager.playMode = ManagerGesture.GestureMode.MODE_SINGLE;
            gameManager.requiredPlayersNum = 1;
            gameManager.score_total = data.score;
            gameManager.loadedFromMenu = true;
            gameManager.levelName = PlayerPrefs.GetString("Tournament_LocationName"); ;
            data.updateToManager();

            // The two chosen-team fields are filled by reference with the next pairing, and the
            // flag lookups below index m_Squads with them.
            managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);

            Texture2D tex = managerTournament.m_Squads[gameManager.chooseTeamA].m_Flag;
            tournamentFlagA.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            tournamentFlagA.GetComponentInChildren<Text>().text = ManagerLanguages.instance.L_Squad(gameManager.chooseTeamA);

            Texture2D tex2 = managerTournament.m_Squads[gameManager.chooseTeamB].m_Flag;
            tournamentFlagB.sprite = Sprite.Create(tex2, new Rect(0, 0, tex2.width, tex2.height), new Vector2(0.5f, 0.5f));
            tournamentFlagB.GetComponentInChildren<Text>().text = ManagerLanguages.instance.L_Squad(gameManager.chooseTeamB);
        }
    }

    /// <summary>
    /// Opens the loading page. FadeInCanvas then starts the scene load.
    /// </summary>
    public void ContinueTournament()
    {
        menuPageNext = Menu.MenuPageId.GAME_LOADING;
        StartCoroutine(FadeOutCanvas());
    }

    void PrepareNextTournamentGame()
    {
        managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB); //calculate teams
    }

    /// <summary>
    /// Maps the current stage to an arcade level and forces HARD difficulty: stage 8 gives level 0,
    /// 4 gives 1, 2 gives 2 and 1 gives 3. Any other stage leaves the level at 0 and the difficulty
    /// unchanged.
    /// </summary>
    void GoNextTournamentGame()
    {
        gameManager.levelArcadeCount = 0;
        managerTournament.m_Stage = managerTournament.GetCurrentStage();
        
        if (managerTournament.m_Stage == 8)
        {
            gameManager.levelArcadeCount = 0;
            gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
        }

        if (managerTournament.m_Stage == 4)
        {
            gameManager.levelArcadeCount = 1;
            gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
        }

        if (managerTournament.m_Stage == 2)
        {
            gameManager.levelArcadeCount = 2;
            gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
        }

        if (managerTournament.m_Stage == 1)
        {
            gameManager.levelArcadeCount = 3;
            gameManager.levelDifficulty = ManagerGame.GameplayDifficulty.HARD;
        }

        gameManager.levelName = PlayerPrefs.GetString("Tournament_LocationName");//Force next level, tournament has a fix schedule of game locations
    }

    /// <summary>
    /// Redraws the bracket. It finds the next pairing, collects slot objects from the chart
    /// container by tag and order, and resets them. It then fills flags for each round and updates
    /// the arrows of plays with a decided winner, only for rounds the tournament has reached.
    /// </summary>
    void SetupStandingsPage()
    {
        managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);

        // The first to fourth lists hold team flag slots for the rounds played at stages 8, 4, 2
        // and 1. The fifth to seventh lists hold arrow images between rounds, and dashObj is the
        // last connector.
        List<GameObject> firstStage = new List<GameObject>();
        List<GameObject> secondStage = new List<GameObject>();
        List<GameObject> thirdStage = new List<GameObject>();
        List<GameObject> fourthStage = new List<GameObject>();
        List<GameObject> fifthStage = new List<GameObject>();
        List<GameObject> sixStage = new List<GameObject>();
        List<GameObject> seventhStage = new List<GameObject>();
        GameObject dashObj = null;
        // These counters number the tagged children in hierarchy order, so the child order in the
        // chart container decides which list each group joins.
        int _Team = 0;
        int _Arrow = 0;

        Sprite arrowGreen = Resources.Load<Sprite>("GUI/menu_new/Elements/TournamentGridSmall");
        Sprite arrowGreenX2 = Resources.Load<Sprite>("GUI/menu_new/Elements/TournamentGridMedium");
        Sprite arrowGreenX4 = Resources.Load<Sprite>("GUI/menu_new/Elements/TournamentGridLarge");
        Sprite arrowDash = Resources.Load<Sprite>("GUI/menu_new/Elements/TournamentGridDash");

        Sprite arrowGrey = Resources.Load<Sprite>("GUI/menu_new/Elements/TournamentGridSmallGrey");
        Sprite arrowGreyX2 = Resources.Load<Sprite>("GUI/menu_new/Elements/TournamentGridMediumGrey");
        Sprite arrowGreyX4 = Resources.Load<Sprite>("GUI/menu_new/Elements/TournamentGridLargeGrey");

        // Passing true includes inactive children. This call returns the container's own
        // Transform, so foreach walks its direct children; the inner loops over each group work
        // the same way.
        foreach (Transform child in pnlStandingsChartContainer.GetComponentInChildren<Transform>(true))
        {
            // Const Values
            if (child.CompareTag("ArrowTournament"))
            {
                // Arrow groups 0-1 go to seventhStage with the small sprite, groups 2-3 to
                // sixStage with the medium sprite, and groups 4-5 to fifthStage with the large
                // sprite. Group 6 becomes the dash connector.
                switch (_Arrow)
                {
                    case 0:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            seventhStage.Add(item.gameObject);
                            item.GetComponent<Image>().sprite = arrowGreen;
                        }
                        break;
                    case 1:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            seventhStage.Add(item.gameObject);
                            item.GetComponent<Image>().sprite = arrowGreen;
                        }
                        break;
                    case 2:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            sixStage.Add(item.gameObject);
                            item.GetComponent<Image>().sprite = arrowGreenX2;
                        }
                        break;
                    case 3:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            sixStage.Add(item.gameObject);
                            item.GetComponent<Image>().sprite = arrowGreenX2;
                        }
                        break;
                    case 4:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            fifthStage.Add(item.gameObject);
                            item.GetComponent<Image>().sprite = arrowGreenX4;
                        }
                        break;
                    case 5:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            fifthStage.Add(item.gameObject);
                            item.GetComponent<Image>().sprite = arrowGreenX4;
                        }
                        break;
                    case 6:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            dashObj = item.gameObject;
                            item.GetComponent<Image>().sprite = arrowDash;
                        }
                        break;
                }

                _Arrow++;
            }
            if (child.CompareTag("TeamTournament"))
            {
                // Team groups 0-1 fill firstStage, 2-3 secondStage, 4-5 thirdStage and 6-7
                // fourthStage. Every slot starts with the empty flag.
                switch (_Team)
                {
                    case 0:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            firstStage.Add(item.gameObject);
                        }
                       break;
                    case 1:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            firstStage.Add(item.gameObject);
                        }
                        break;
                    case 2:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            secondStage.Add(item.gameObject);
                        }
                        break;
                    case 3:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            secondStage.Add(item.gameObject);
                        }
                        break;
                    case 4:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            thirdStage.Add(item.gameObject);
                        }
                        break;
                    case 5:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            thirdStage.Add(item.gameObject);
                        }
                        break;
                    case 6:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            fourthStage.Add(item.gameObject);
                        }
                        break;
                    case 7:
                        foreach (Transform item in child.GetComponentInChildren<Transform>(true))
                        {
                            item.GetComponent<RawImage>().texture = emptyFlag;
                            fourthStage.Add(item.gameObject);
                        }
                        break;
                }

                _Team++;
            }
        }

        // First Chart
        int managerStage = managerTournament.GetCurrentStage();
        // Lower stage values come later: a round's flags are drawn only once the current stage is
        // at or below that round's value. Example: stage 2 draws the rounds for 8, 4 and 2, but
        // not the final.
        if(managerStage <= 8)
            for (int i = 0; i < managerTournament.m_Plays.Count; i++)
            {
                // The first round uses the loop index i directly for slot positions, so the
                // stage-8 plays must be the first entries of m_Plays. Example: play 3 fills slots
                // 6 and 7.
                if (managerTournament.m_Plays[i].m_Stage == 8)
                {
                    // Team A
                    if (managerTournament.m_Plays[i].m_SquadIdA == gameManager.chooseTeamA)
                    {
                        // The squad equal to chooseTeamA gets its selected flag, and every other
                        // squad gets its plain flag.
                        firstStage[i * 2].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_FlagSelected;
                    }
                    else
                    {
                        firstStage[i * 2].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_Flag;
                    }
                    // Team B
                    if (managerTournament.m_Plays[i].m_SquadIdB == gameManager.chooseTeamA)
                    {
                        firstStage[(i * 2) + 1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_FlagSelected;
                    }
                    else
                    {
                        firstStage[(i * 2) + 1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_Flag;
                    }
                }
            }

        // Second Chart
        if (managerStage <= 4)
        {
            // Later rounds use their own counter, _Index, because their plays are not at the start
            // of the list. _IndexArrow counts the earlier round's plays to pick the matching
            // arrow.
            int _Index = 0;
            int _IndexArrow = 0;
            for (int i = 0; i < managerTournament.m_Plays.Count; i++)
            {
                if (managerTournament.m_Plays[i].m_Stage == 4)
                {
                    // Team A
                    if (managerTournament.m_Plays[i].m_SquadIdA == gameManager.chooseTeamA)
                    {
                        secondStage[_Index * 2].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_FlagSelected;
                    }
                    else
                    {
                        secondStage[_Index * 2].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_Flag;
                    }
                    // Team B
                    if (managerTournament.m_Plays[i].m_SquadIdB == gameManager.chooseTeamA)
                    {
                        secondStage[(_Index * 2) + 1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_FlagSelected;
                    }
                    else
                    {
                        secondStage[(_Index * 2) + 1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_Flag;
                    }

                    _Index++;
                }
                else if (managerTournament.m_Plays[i].m_Stage == 8)
                {
                    // The arrow of a decided first-round play turns grey and is flipped vertically
                    // when team B won. The upper half (index below 4) and the lower half test the
                    // winner from opposite sides but reach the same result.
                    if (managerTournament.m_Plays[i].m_Winner != PlayerTeam.TEAM_NONE)
                    {
                        if (_IndexArrow < 4)
                        {
                            if (managerTournament.m_Plays[i].m_Winner == PlayerTeam.TEAM_A)
                            {
                                seventhStage[_IndexArrow].GetComponent<Image>().sprite = arrowGrey;
                            }
                            else
                            {
                                seventhStage[_IndexArrow].GetComponent<Image>().sprite = arrowGrey;
                                // Sets the y scale to -1 instead of negating it, so redrawing the
                                // page leaves the arrow flipped rather than toggling it back.
                                seventhStage[_IndexArrow].transform.localScale = new Vector3(seventhStage[_IndexArrow].transform.localScale.x, -1f, seventhStage[_IndexArrow].transform.localScale.z);
                            }
                        }
                        else
                        {
                            if (managerTournament.m_Plays[i].m_Winner != PlayerTeam.TEAM_A)
                            {
                                seventhStage[_IndexArrow].GetComponent<Image>().sprite = arrowGrey;
                                seventhStage[_IndexArrow].transform.localScale = new Vector3(seventhStage[_IndexArrow].transform.localScale.x, -1f, seventhStage[_IndexArrow].transform.localScale.z);
                            }
                            else
                            {
                                seventhStage[_IndexArrow].GetComponent<Image>().sprite = arrowGrey;
                            }
                        }
                    }
                    else
                    {
                        // A first-round play without a winner sets arrowGreenX2 on its arrow.
                        seventhStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreenX2;
                    }

                    _IndexArrow++;
                }
            }
        }

        // Third Chart
        if (managerStage <= 2)
        {
            // The same scheme one round later: stage-2 plays fill thirdStage, and the medium
            // arrows of decided stage-4 plays are updated, with the split at 2.
            int _Index = 0;
            int _IndexArrow = 0;
            for (int i = 0; i < managerTournament.m_Plays.Count; i++)
            {
                if (managerTournament.m_Plays[i].m_Stage == 2)
                {
                    // Team A
                    if (managerTournament.m_Plays[i].m_SquadIdA == gameManager.chooseTeamA)
                    {
                        thirdStage[_Index * 2].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_FlagSelected;
                    }
                    else
                    {
                        thirdStage[_Index * 2].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_Flag;
                    }
                    // Team B
                    if (managerTournament.m_Plays[i].m_SquadIdB == gameManager.chooseTeamA)
                    {
                        thirdStage[(_Index * 2) + 1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_FlagSelected;
                    }
                    else
                    {
                        thirdStage[(_Index * 2) + 1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_Flag;
                    }

                    _Index++;
                }
                else if (managerTournament.m_Plays[i].m_Stage == 4)
                {
                    if (managerTournament.m_Plays[i].m_Winner != PlayerTeam.TEAM_NONE)
                    {
                        if (_IndexArrow < 2)
                        {
                            if (managerTournament.m_Plays[i].m_Winner == PlayerTeam.TEAM_A)
                            {
                                sixStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX2;
                            }
                            else
                            {
                                sixStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX2;
                                sixStage[_IndexArrow].transform.localScale = new Vector3(sixStage[_IndexArrow].transform.localScale.x, -1f, sixStage[_IndexArrow].transform.localScale.z);
                            }
                        }
                        else
                        {
                            if (managerTournament.m_Plays[i].m_Winner != PlayerTeam.TEAM_A)
                            {
                                sixStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX2;
                                sixStage[_IndexArrow].transform.localScale = new Vector3(sixStage[_IndexArrow].transform.localScale.x, -1f, sixStage[_IndexArrow].transform.localScale.z);
                            }
                            else
                            {

                                sixStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX2;
                            }
                        }
                    }
                    else
                    {
                        sixStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreenX2;
                    }

                    _IndexArrow++;
                }
            }
        }

        // last Chart
        if (managerStage <= 1)
        {
            // A stage-1 play fills fourthStage slots 0 and 1 and sets the dash connector. The
            // large arrows of decided stage-2 plays are updated, with the split at 1.
            int _IndexArrow = 0;
            for (int i = 0; i < managerTournament.m_Plays.Count; i++)
            {
                if (managerTournament.m_Plays[i].m_Stage == 1)
                {
                    // Team A
                    if (managerTournament.m_Plays[i].m_SquadIdA == gameManager.chooseTeamA)
                    {
                        fourthStage[0].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_FlagSelected;
                    }
                    else
                    {
                        fourthStage[0].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdA].m_Flag;
                    }
                    // Team B
                    if (managerTournament.m_Plays[i].m_SquadIdB == gameManager.chooseTeamA)
                    {
                        fourthStage[1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_FlagSelected;
                    }
                    else
                    {
                        fourthStage[1].GetComponent<RawImage>().texture = managerTournament.m_Squads[managerTournament.m_Plays[i].m_SquadIdB].m_Flag;
                    }
                    dashObj.GetComponent<Image>().sprite = arrowDash;
                }
                else if (managerTournament.m_Plays[i].m_Stage == 2)
                {
                    if (managerTournament.m_Plays[i].m_Winner != PlayerTeam.TEAM_NONE)
                    {
                        if (_IndexArrow < 1)
                        {
                            if (managerTournament.m_Plays[i].m_Winner == PlayerTeam.TEAM_A)
                            {
                                fifthStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX4;
                            }
                            else
                            {
                                fifthStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX4;
                                fifthStage[_IndexArrow].transform.localScale = new Vector3(fifthStage[_IndexArrow].transform.localScale.x, -1f, fifthStage[_IndexArrow].transform.localScale.z);
                            }
                        }
                        else
                        {
                            if (managerTournament.m_Plays[i].m_Winner != PlayerTeam.TEAM_A)
                            {
                                fifthStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX4;
                                fifthStage[_IndexArrow].transform.localScale = new Vector3(fifthStage[_IndexArrow].transform.localScale.x, -1f, fifthStage[_IndexArrow].transform.localScale.z);
                            }
                            else
                            {

                                fifthStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreyX4;
                            }
                        }
                    }
                    else
                    {
                        fifthStage[_IndexArrow].GetComponent<Image>().sprite = arrowGreenX4;
                    }

                    _IndexArrow++;
                }
            }
        }
    }

    void Update()
    {
        if (cameBackFromGameWithNetworkError)
        {
            cameBackFromGameWithNetworkError = false;
        }

        //Left click
        if (_levelLoaded && Input.GetMouseButtonDown(0))
        {
            // The scene switches only on a left click after the load has reached 0.9. A click
            // anywhere counts.
            _loadOperation.allowSceneActivation = true;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape on the main menu quits the application. Everywhere else it acts as Back.
            if (menuPageCurr != Menu.MenuPageId.MAIN_MENU)
                Back();
            else
                ExitGame();
        }
    }

    /// <summary>
    /// Example: 3 gives scene_FortLauderdaleBeach, while -1 or 10 give scene_Manhatten.
    /// </summary>
    public string GetLevelNameById(int i)
    {
        if (i < 0 || i >= LevelNames.Length)
            return "scene_Manhatten";

        return LevelNames[i];
    }

    /// <summary>
    /// In arcade mode it resets the game manager, starts at arcade level 0 and generates a
    /// tournament from the chosen team and location. In quick match it starts loading. Other modes
    /// do nothing.
    /// </summary>
    public void NewGame()
    {
        if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_ARCADE)
        {
            gameManager.ResetAll();
            gameManager.levelArcadeCount = 0; //Force first game
            Debug.Log("ManagerMenu::NewGame() - levelId = " + gameManager.levelId.ToString() + " - levelName = " + gameManager.levelName);

            managerTournament.GenerateTournament(gameManager.chooseTeamA, gameManager.levelId, gameManager.levelName);
        }
        else
        {
            // QUICK GAME
            if (gameManager.levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH)
                NewGameQuick();
        }
    }

    /// <summary>
    /// Order matters. The speed is restored and the location read, the next pairing is found, then
    /// GoNextTournamentGame derives the arcade level and difficulty from the stage. Only after that
    /// does SaveStatus store them and the loading page open.
    /// </summary>
    public void NewGameTournament()
    {
        //Set ball/game speed
        LoadTournamentSpeed();

        changeLevelRequested = true;
        gameManager.loadedFromMenu = true;

        gameManager.levelName = PlayerPrefs.GetString("Tournament_LocationName");
        managerTournament.GetNextMatchToBePlayed(ref gameManager.chooseTeamA, ref gameManager.chooseTeamB);
        GoNextTournamentGame();
        SaveStatus();
        menuPageNext = Menu.MenuPageId.GAME_LOADING;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Quick matches skip the tournament page and go straight to loading.
    /// </summary>
    void NewGameQuick()
    {
        changeLevelRequested = true;
        gameManager.loadedFromMenu = true;
        menuPageNext = Menu.MenuPageId.GAME_LOADING;
        StartCoroutine(FadeOutCanvas());

    }

    // Multiplayer
    public void StartSinglePlayer()
    {
        // Single player starts with three sets and the 11-point choice. With three sets,
        // SetSetLength turns that into setLength 11 and lastSetLength 7.
        ManagerVolleyGame.instance().isMultiplayer = false;
        ManagerVolleyGame.instance().playMode = ManagerGesture.GestureMode.MODE_SINGLE;
        SetTotalSets(3);
        //Set the last/default set to use the faster set length 11
        SetSetLength(((int)VolleyPlayerPgSettings.SET_LENGTH.SET_LENGTH_11));
        menuPageNext = Menu.MenuPageId.GAME_MODE;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// The multiplayer flag routes later speed buttons, team picks and level picks down their
    /// multiplayer branches.
    /// </summary>
    public void StartMultiPlayer()
    {
        ManagerVolleyGame.instance().isMultiplayer = true;
        menuPageNext = Menu.MenuPageId.MP_MAINMENU;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Hosted games are always quick matches. The host goes through the difficulty page, where
    /// speed buttons lead to SelectMultiplayerSpeed and then to match type.
    /// </summary>
    public void SetupHost()
    {   
        isHost = true;

        gameManager.levelMode = ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH;
        menuPagePrev = Menu.MenuPageId.MP_MAINMENU;
        menuPageNext = Menu.MenuPageId.DIFFICULTY;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// The matchmaker is initialized before the search starts. The list fills later through
    /// SearchMatchesCallback, possibly while the page is fading.
    /// </summary>
    public void JoinMultiplayer()
    {
        MatchmakingInterface.instance.InitMatchMaker();
        RefreshMatchList();

        menuPagePrev = Menu.MenuPageId.MP_MAINMENU;
        menuPageNext = Menu.MenuPageId.MP_JOIN;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Stores the set count and moves to the length page. SetSetLength reads this count, so this
    /// has to run first.
    /// </summary>
    public void SetTotalSets(int value)
    {
        if (ManagerVolleyGame.instance().isMultiplayer)
        {
            ManagerVolleyGame.instance().setCount = value;
            menuPagePrev = Menu.MenuPageId.MP_HOSTWAITING;
        }
        else
            ManagerVolleyGame.instance().setCount = value;


        menuPageNext = Menu.MenuPageId.MP_MATCHLENGTH;
        StartCoroutine(FadeOutCanvas());
    }

    public void SetSetLength(int mode)
    {
        // With one set, only the last-set length is stored (7, 11 or 15). With three sets, normal
        // sets get the chosen length and the deciding set the next shorter one: 7 gives 5, 11
        // gives 7 and 15 gives 11. Other counts or modes change nothing but still move to team
        // select.
        if(ManagerVolleyGame.instance().setCount == 1)
        {
            switch (mode)
            {
                case (int)VolleyPlayerPgSettings.SET_LENGTH.SET_LENGTH_7:
                    ManagerVolleyGame.instance().lastSetLength = 7;
                    break;
                case (int)VolleyPlayerPgSettings.SET_LENGTH.SET_LENGTH_11:
                    ManagerVolleyGame.instance().lastSetLength = 11;
                    break;
                case (int)VolleyPlayerPgSettings.SET_LENGTH.SET_LENGTH_15:
                    ManagerVolleyGame.instance().lastSetLength = 15;
                    break;
                default:
                    break;
            }
        }
        else if(ManagerVolleyGame.instance().setCount == 3)
        {
            switch (mode)
            {
                case (int)VolleyPlayerPgSettings.SET_LENGTH.SET_LENGTH_7:
                    ManagerVolleyGame.instance().setLength = 7;
                    ManagerVolleyGame.instance().lastSetLength = 5;
                    break;
                case (int)VolleyPlayerPgSettings.SET_LENGTH.SET_LENGTH_11:
                    ManagerVolleyGame.instance().setLength = 11;
                    ManagerVolleyGame.instance().lastSetLength = 7;
                    break;
                case (int)VolleyPlayerPgSettings.SET_LENGTH.SET_LENGTH_15:
                    ManagerVolleyGame.instance().setLength = 15;
                    ManagerVolleyGame.instance().lastSetLength = 11;
                    break;
                default:
                    break;
            }
        }
        
        menuPageNext = Menu.MenuPageId.SELECT_TEAM;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// On success it registers OnClientConnected and shows the waiting text. On failure it queues
    /// an error message and returns to the multiplayer main page, whose LoadPage shows the message.
    /// </summary>
    public void CreateMatchCallBack(bool success)
    {
        Debug.Log("CreateMatchCallBack called");
        if (success)
        {
            MatchmakingInterface.instance.RegisterClientJoinedHandler(new VolleyNetworkManager.OnClientConnected(OnClientConnected));
            hostWaitingText.GetComponent<Text>().text = ManagerLanguages.instance.L("L_WAITING_FOR_PLAYER");
        }
        else
        {
            Debug.LogError("Could not create Online-Match");
            SetNetworkError("Create Match Failed");
            menuPageNext = Menu.MenuPageId.MP_MAINMENU;
            StartCoroutine(FadeOutCanvas());
            
        }
    }
    
    /// <summary>
    /// Looks up StatusText by name in the scene and writes the status line to it, replacing the
    /// stored reference.
    /// </summary>
    public void OnClientConnected()
    {
        Debug.Log("Second player has joined and is currently selecting a team.");
        hostWaitingText = GameObject.Find("StatusText");
        hostWaitingText.GetComponent<Text>().text = ManagerLanguages.instance.L("L_SECOND_PLAYER_IS_SELECTING_A_TEAM");
    }

    /// <summary>
    /// Clears the old entries, then builds one button per match, or shows the no-match notice when
    /// the list is empty. Destroy takes effect at the end of the frame, so the old children still
    /// exist while the new ones are added.
    /// </summary>
    private void SearchMatchesCallback(List<MatchmakingInterface.VBMatchInfo> matches)
    {
        foreach (Transform item in MatchListGrid.transform)
                Destroy(item.gameObject);

        if (matches.Count > 0)
        {
            foreach (var item in matches)
                CreateButtonForMPMatch(item);
        }
        else
            MatchListNoMatchFound.SetActive(true);
    }

    /// <summary>
    /// Example: host team 2 loads the sprite at flagsPath + Countries[2] + "_1". A one-set match
    /// shows "1 Set" and the last-set points; otherwise the text is "N Sets" with the per-set
    /// points, such as "3 Sets\n11 Points".
    /// </summary>
    private void CreateButtonForMPMatch(MatchmakingInterface.VBMatchInfo info)
    {
        GameObject matchListItem = Instantiate(MatchListButtonPrefab);
        Transform t = matchListItem.transform;
        t.SetParent(MatchListGrid.transform, false);
        t.Find("Content/MatchName").GetComponent<Text>().text = info.matchName;
        t.Find("Content/CountryFlag").GetComponent<Image>().sprite = Resources.Load<Sprite>(flagsPath + Countries[info.hostTeam] + "_" + 1);
        t.Find("Content/GameLengthText").GetComponent<Text>().text = (info.numSets == 1) ? info.numSets + " Set\n" + info.pointsLastSet + " Points" : info.numSets + " Sets\n" + info.pointsPerSet + " Points";
        string matchType = string.Empty;
        switch(info.teamGenderType) {
            case (int)TeamCustomizationData.TeamGenderType.Male:
                matchType = "GUI/menu_new/Elements/ManSymbol";
                break;
            case (int)TeamCustomizationData.TeamGenderType.Female:
                matchType = "GUI/menu_new/Elements/WomanSymbol";
                break;
            case (int)TeamCustomizationData.TeamGenderType.Mixed:
                matchType = "GUI/menu_new/Elements/MixedSymbol";
                break;
         }

        t.Find("Content/GenderSymbol").GetComponent<Image>().sprite = Resources.Load<Sprite>(matchType);
        t.Find("Content/SpeedIcon").GetComponent<Image>().sprite = Resources.Load<Sprite>("GUI/menu_new/Elements/SpeedIcon" + info.speedIndex.ToString());
        // The listener captures this match's info, so each button joins its own match and reports
        // the result to JoinOnlineMatch.
        matchListItem.GetComponent<Button>().onClick.AddListener(
            delegate { MatchmakingInterface.instance.JoinMatch(info, new MatchmakingInterface.JoinMatchesCallback(JoinOnlineMatch)); }
        );
    }

    /// <summary>
    /// Hides the no-match notice before the search, so it reappears only if the new result is
    /// empty.
    /// </summary>
    public void RefreshMatchList()
    {
        MatchListNoMatchFound.SetActive(false);
        MatchmakingInterface.instance.FindMatches(new MatchmakingInterface.SearchMatchesCallback(SearchMatchesCallback));
    }

    /// <summary>
    /// On success it sets phase 1, so the team page locks the host's team when it next opens, and
    /// raises the blocker over the list. On failure it queues an error and returns to the
    /// multiplayer main page.
    /// </summary>
    public void JoinOnlineMatch(bool success)
    {
        if (success)
        {
            curSelectPhase = 1;
            MatchListBlocker.SetActive(true);
        }
        else
        {
            SetNetworkError("Join Match Failed");
            menuPageNext = Menu.MenuPageId.MP_MAINMENU;
            StartCoroutine(FadeOutCanvas());

            Debug.Log("The match join was NOT successful");
        }
    }

    public void GoToSelectClientTeam()
    {
        menuPagePrev = Menu.MenuPageId.MP_JOIN;
        menuPageNext = Menu.MenuPageId.SELECT_TEAM;
        StartCoroutine(FadeOutCanvas());
        MatchListBlocker.SetActive(false);
    }

    #region Character Customization

    /// <summary>
    /// Stores MAIN_MENU as the page the menu opens on when Initialize runs again, then loads the
    /// customization scene.
    /// </summary>
    public void GoToCharacterCustomization()
    {       
        gameManager.currentPage = Menu.MenuPageId.MAIN_MENU;
        SceneManager.LoadScene("CharacterCustomization");
    }

    #endregion

    #region Settings
    /// <summary>
    /// Index of the chosen control scheme. It indexes controlTypeToggle and the help and loading
    /// description arrays.
    /// </summary>
    int settings_controlType;
    [SerializeField]
    public Toggle[] controlTypeToggle;
    /// <summary>
    /// Turns on the toggle for the stored type before the settings page fades in.
    /// </summary>
    public void GoToSettings()
    {
        controlTypeToggle[settings_controlType].isOn = true;
        menuPagePrev = Menu.MenuPageId.MAIN_MENU;
        menuPageNext = Menu.MenuPageId.SETTINGS;
        StartCoroutine(FadeOutCanvas());
    }

    /// <summary>
    /// Acts only when the toggle at type is on, so a call for a toggle that is off changes nothing.
    /// Otherwise the type is kept and saved to PlayerPrefs at once.
    /// </summary>
    public void SetControlType(int type)
    {
        if (controlTypeToggle[type].isOn)
        {
            settings_controlType = type;
            PlayerPrefs.SetInt("ControlType", type);
            PlayerPrefs.Save();
        }
            
    }
    #endregion


    #region Coin Rewards
    public WalletManager wallet;
    public GameObject gameCoinsHighlightArrow;
    public GameObject newGameCoinsDialog;
    public GameObject firstRunBonusDialog;

    /// <summary>
    /// Decided from the product name: any name that contains "Free" (case-sensitive) counts as
    /// containing ads.
    /// </summary>
    bool ContainsAds()
    {
        if(Application.productName.Contains("Free"))
            return true;

        else return false;
    }

    /// <summary>
    /// Runs only in a Free build and only while the NewCoinRewardsIntroShown key is absent. It
    /// shows the dialog and arrow and then writes the key; only whether the key exists is checked,
    /// not its value.
    /// </summary>
    public void NotifyNewCoinRewards()
    {
        if (!ContainsAds())
            return;


         if (!PlayerPrefs.HasKey("NewCoinRewardsIntroShown"))
        {
            newGameCoinsDialog.SetActive(true);
            gameCoinsHighlightArrow.SetActive(true);
            PlayerPrefs.SetInt("NewCoinRewardsIntroShown", 0);
        }
    }

    /// <summary>
    /// Closing the coin intro hides it and its arrow and opens the first-run bonus dialog.
    /// </summary>
    public void BtnClose_NotifyNewCoinRewards()
    {
        newGameCoinsDialog.SetActive(false);
        gameCoinsHighlightArrow.SetActive(false);
        firstRunBonusDialog.SetActive(true);
    }

    /// <summary>
    /// Closing the bonus dialog adds 5 coins to the wallet.
    /// </summary>
    public void BtnClose_FirstRunBonusDialog()
    {
        wallet.EarnCoins(5);
        firstRunBonusDialog.SetActive(false);
    }
    #endregion
}
