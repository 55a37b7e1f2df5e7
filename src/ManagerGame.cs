using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one match on the court: the intro, each serve and rally, the scoring of the point, the
/// court changes, and the end of the match.
/// </summary>
public class ManagerGame : NetworkBehaviour
{
    public enum GameplayDifficulty
    {
        EASY,
        MEDIUM,
        HARD
    }

    public enum GameplayMode
    {
        GAMEPLAY_QUICK_MATCH,
        GAMEPLAY_ARCADE,
        GAMEPLAY_TOURNAMENT
    }

    public enum GameState
    {
        STATE_INTRO,
        STATE_GAME,
        STATE_POINT_MATCH,
        STATE_END_MATCH
    }

    /// <summary>
    /// Half the court's length (x, the net at 0) and half its width (z).
    /// </summary>
    public const float COURT_HALF_LENGTH = 8f;
    public const float COURT_HALF_WIDTH = 4f;
    /// <summary>
    /// Seconds the server has to serve before the serve is lost.
    /// </summary>
    public const float SERVE_TIME = 8f;
    /// <summary>
    /// The ball's speed along its curve in metres a second, before the chosen ball speed.
    /// </summary>
    const float BALL_SPEED = 7f;
    const float SERVE_READY_TIME = 1f;
    const float POINT_TIME = 3f;
    const float END_MATCH_TIME = 5f;

    public static ManagerGame instance = null;

    public GameState stateCurrent = GameState.STATE_INTRO;
    public GameplayDifficulty levelDifficulty = GameplayDifficulty.HARD;
    public Ball ball;
    public PlayerAI ballTarget;
    public ManagerGesture managerGesture;
    public ManagerGUI managerGUI;
    public ManagerScore managerScore = new ManagerScore();
    public ManagerGameEvents managerEvents = new ManagerGameEvents();
    public EZReplayManager replayManager;
    public TeamAI managerAI;
    public TeamAI teamA;
    public TeamAI teamB;
    public Referee referee;
    public GUI_Pause guiPause;
    public AudioSource audioReferee;
    public AudioSource audioPublic;
    public AudioClip[] refereeClips;
    public AudioClip[] publicClips;
    public int squadIdTeamA;
    public int squadIdTeamB;
    public int serveTeam;
    public bool verbose;
    public bool debugDisableGui;

    ManagerCameraIntro camIntro;
    CameraTracker cameraTracker;
    PlayerAI server;
    int[] nextServer = new int[2];
    float stateTimer;
    bool servicePlayed;
    bool paused;
    ManagerScore.ScoredResult lastResult;
    bool changeCourt;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        ManagerVolleyGame settings = ManagerVolleyGame.instance();
        levelDifficulty = settings.levelDifficulty;
        squadIdTeamA = settings.chooseTeamA;
        squadIdTeamB = settings.chooseTeamB;
        ball.ballSpeed = BALL_SPEED;
        Time.timeScale = settings.GetGameSpeed();
        // An online match is played to the sets and lengths its host chose.
        if (settings.isMultiplayer)
        {
            managerScore.countSet = settings.setCount;
            managerScore.scoreToWinSet = settings.setLength;
            managerScore.scoreToWinLastSet = settings.lastSetLength;
        }
        managerScore.Reset();
        managerEvents.Reset();
        foreach (PlayerAI player in managerAI.players)
        {
            player.PlayerCreated(player.transform);
            player.GetComponentInChildren<BlobShadow>().LinkToBone();
        }
        DressTeam(teamA, squadIdTeamA, settings.teamGenderType);
        DressTeam(teamB, squadIdTeamB, settings.teamGenderType);
        // The online match has no replays.
        if (replayManager != null)
        {
            replayManager.markObject(ball.gameObject);
            foreach (PlayerAI player in managerAI.players)
                replayManager.markObject(player.gameObject);
        }

        camIntro = GameObject.Find("Intro_CamerasMobile").GetComponent<ManagerCameraIntro>();
        referee = FindObjectOfType<Referee>();
        cameraTracker = Camera.main.GetComponent<CameraTracker>();
        managerGUI.Configure();
        managerGUI.DrawPoint();
        ManagerVolleyGame.instance().NotifyGameplayCreated();

        foreach (PlayerAI player in managerAI.players)
            player.SetState(PlayerAI.PlayerState.INTRO);
        stateCurrent = GameState.STATE_INTRO;
        Debug.Log("Match: " + ManagerLanguages.instance.L_Squad(squadIdTeamA) + " - " + ManagerLanguages.instance.L_Squad(squadIdTeamB));
    }

    /// <summary>
    /// Each player wears the outfit saved for its team and the match's gender type, as a squad's
    /// configuration string: the character's mesh picks the upper and lower parts.
    /// </summary>
    void DressTeam(TeamAI _team, int _squadId, TeamCustomizationData.TeamGenderType _genderType)
    {
        TeamCustomizationData outfits = GetComponent<TeamCustomizationData>();
        outfits.LoadCharacterDataFromPrefs(_squadId, _genderType);
        foreach (PlayerAI player in _team.players)
        {
            CharacterCustomizationDataContainer c = outfits.teamData[player.teamMember];
            player.GetComponent<PlayerCustomize>().ConfigurePlayer(c.skinIndex + ";" + c.hairIndex + ";" + c.characterIndex + ";" + c.characterIndex
                + ";" + c.hatIndex + ";" + c.glassesIndex + ";" + c.facialHairIndex + ";" + c.facialHairIndex);
        }
    }

    public TeamAI GetTeam(int _team)
    {
        return _team == 0 ? teamA : teamB;
    }

    void Update()
    {
        UpdatePause();
        stateTimer += Time.deltaTime;

        switch (stateCurrent)
        {
            case GameState.STATE_INTRO:
                if (camIntro.introEnded)
                    StartServe();
                break;

            case GameState.STATE_GAME:
                if (server != null && server.playerStateCurrent == PlayerAI.PlayerState.SERVE_READY && stateTimer >= SERVE_READY_TIME)
                    server.SetState(PlayerAI.PlayerState.SERVE_GO);
                break;

            case GameState.STATE_POINT_MATCH:
                if (stateTimer >= POINT_TIME)
                    EndPoint();
                break;

            case GameState.STATE_END_MATCH:
                if (stateTimer >= END_MATCH_TIME)
                    ExitGame();
                break;
        }
    }

    /// <summary>
    /// Both pause screens, the uGUI panel and the IMGUI menu, tell the court's objects when the
    /// game pauses and resumes.
    /// </summary>
    void UpdatePause()
    {
        if (guiPause != null)
        {
            guiPause.updateStatus(guiPause.buttonPausePressed, guiPause.buttonExitPressed, guiPause.buttonResumePressed);
            guiPause.buttonPausePressed = false;
            if (guiPause.getExitRequested())
                ExitGame();
        }

        bool nowPaused = managerGUI.gamePaused || (guiPause != null && guiPause.isPaused);
        if (nowPaused != paused)
        {
            paused = nowPaused;
            foreach (GameObject go in FindObjectsOfType<GameObject>())
                go.SendMessage(paused ? "OnPauseGame" : "OnResumeGame", SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnGUI()
    {
        if (guiPause != null && !debugDisableGui)
            guiPause.doOnGUI();
    }

    /// <summary>
    /// The serving team's members take turns: each time the team wins the serve back, its other
    /// member serves.
    /// </summary>
    protected virtual void StartServe()
    {
        TeamAI serving = GetTeam(serveTeam);
        server = serving.players[nextServer[serveTeam]];
        nextServer[serveTeam] = 1 - nextServer[serveTeam];

        foreach (GameObject go in GameObject.FindGameObjectsWithTag("Pubblico"))
            go.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);

        managerGesture.DisableAll();
        managerGesture.serveButtonPressStart = false;
        teamA.SetState(TeamAI.TeamState.IDLE);
        teamB.SetState(TeamAI.TeamState.IDLE);
        foreach (PlayerAI player in managerAI.players)
        {
            player.ResetDig();
            player.preferredPlayLineX = player.team.teamSign * (player == server.other ? 3f : 5.5f);
            player.preferredPlayLineZ = player.teamMember == 0 ? 2f : -2f;
            player.Teleport();
            player.SetMovementState(PlayerAI.MovementState.IDLE, true);
            player.SetState(player == server ? PlayerAI.PlayerState.SERVE_READY : player.team == serving ? PlayerAI.PlayerState.SERVE_WAIT : PlayerAI.PlayerState.IDLE);
        }

        ball.SetServe();
        ball.SetServePosition(serving);
        cameraTracker.tracking = true;
        cameraTracker.ForceLook();
        ballTarget = server;
        servicePlayed = false;
        RefereeAudio(1);
        managerEvents.Reset();
        if (replayManager != null)
            replayManager.record();
        stateCurrent = GameState.STATE_GAME;
        stateTimer = 0f;
        if (verbose)
            Debug.Log("Serve: team " + (serveTeam == 0 ? "A" : "B") + " player " + server.teamMember);
    }

    public static string GetSkinName(int _skin, int _member, bool _male)
    {
        return "Players/" + (_male ? "M" : "F") + "_skin" + _skin + "_" + _member;
    }

    /// <summary>
    /// Mixed teams have a woman as the first member and a man as the second, as TeamCustomizationData
    /// keeps them.
    /// </summary>
    public bool IsPlayerMale(PlayerTeam _teamId, int _teamMember)
    {
        switch (ManagerVolleyGame.instance().teamGenderType)
        {
            case TeamCustomizationData.TeamGenderType.Male:
                return true;
            case TeamCustomizationData.TeamGenderType.Female:
                return false;
            default:
                return _teamMember == 1;
        }
    }

    /// <summary>
    /// Runs every frame the server holds the ball: before the toss the ball stays in the hand and
    /// the serve clock runs; after it the ball rises with the toss.
    /// </summary>
    public void BallServiceUpdate(int _serveType)
    {
        if (stateCurrent != GameState.STATE_GAME)
            return;

        if (servicePlayed)
        {
            ball.SetPositionDY(Time.deltaTime * (_serveType == 0 ? 1f : 1.5f));
            return;
        }

        ball.SetServePosition(server.team);
        if (stateTimer >= SERVE_READY_TIME + SERVE_TIME)
        {
            Debug.Log("Serve time over");
            ScorePoint(server.team.other, "serve time", PointSignal(server.team.other));
        }
    }

    public void BallPlayService(PlayerAI _player, int _serveType)
    {
        servicePlayed = true;
    }

    public void BallPlayedService(PlayerAI _player, int _serveType)
    {
        ball.SetServe();
    }

    public void SetBallToHand(PlayerAI _player)
    {
        ball.SetServePosition(_player.team);
    }

    public void BallToTarget(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
    {
        ball.HitTarget(_hitter, _vTarget, _hitMode);
        BallPlayed(_hitter);
    }

    public void BallToNet(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
    {
        ball.HitNet(_hitter, _vTarget, _hitMode);
        BallPlayed(_hitter);
    }

    public void BallToTargets(PlayerAI _hitter, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool _bReset)
    {
        ball.HitTargets(_hitter, _vLowTarget, _vHighTarget, _hitMode);
        BallPlayed(_hitter);

        // A set toward the attacker calls the opponents' block at the net.
        if (_hitMode == Ball.BallHitMode.OVERHAND)
            _hitter.team.other.PrepareBlock(_vHighTarget);
    }

    /// <summary>
    /// Every touch charges its team's power bar; a full bar flashes until a super attack uses it.
    /// </summary>
    void BallPlayed(PlayerAI _hitter)
    {
        PowerBar bar = _hitter.teamId == PlayerTeam.TEAM_A ? managerGUI.powerBarA : managerGUI.powerBarB;
        bar.AddEnergy();
        if (bar.IsFilled() && !bar.startedFlash)
            StartCoroutine(bar.filledBarFlash());
    }

    public void SaveEvent(ManagerGameEvents.Events _event)
    {
        managerEvents.Save(_event, Time.time);
    }

    /// <summary>
    /// The first contact of a ball in play decides the rally: the net or the ground outside the
    /// court loses it for the last hitter's team; the ground inside the court loses it for the
    /// team on that side.
    /// </summary>
    public virtual void NotifyBallCollision(PlayerAI _lastHitter, Vector3 _position, string _tag)
    {
        if (stateCurrent != GameState.STATE_GAME || _lastHitter == null)
            return;

        if (_tag == "Net")
        {
            SaveEvent(ManagerGameEvents.Events.NET);
            ScorePoint(_lastHitter.team.other, "net", Referee.RefereeState.NET);
            return;
        }

        bool inCourt = Mathf.Abs(_position.x) <= COURT_HALF_LENGTH && Mathf.Abs(_position.z) <= COURT_HALF_WIDTH;
        if (!inCourt)
        {
            TeamAI scorer = _lastHitter.team.other;
            ScorePoint(scorer, "out", scorer.teamId == PlayerTeam.TEAM_A ? Referee.RefereeState.OUT_POINT_TEAM_A : Referee.RefereeState.OUT_POINT_TEAM_B);
            return;
        }

        TeamAI sideTeam = Mathf.Sign(_position.x) == Mathf.Sign(teamA.teamSign) ? teamA : teamB;
        ScorePoint(sideTeam.other, "in", PointSignal(sideTeam.other));
    }

    protected Referee.RefereeState PointSignal(TeamAI _winner)
    {
        return _winner.teamId == PlayerTeam.TEAM_A ? Referee.RefereeState.POINT_TEAM_A : Referee.RefereeState.POINT_TEAM_B;
    }

    protected virtual void ScorePoint(TeamAI _winner, string _reason, Referee.RefereeState _signal)
    {
        SaveEvent(_winner.teamId == PlayerTeam.TEAM_A ? ManagerGameEvents.Events.POINT_TEAM_A : ManagerGameEvents.Events.POINT_TEAM_B);
        lastResult = managerScore.AddScore(_winner.teamId, _reason, ref changeCourt);
        serveTeam = (int)_winner.teamId;
        managerGesture.DisableAll();
        ballTarget = null;
        referee.ChangeState(_signal);

        foreach (PlayerAI player in managerAI.players)
            player.SetState(player.team == _winner ? PlayerAI.PlayerState.POINT_WIN : PlayerAI.PlayerState.POINT_LOSE);

        managerGUI.DrawPoint();
        // A point that ends a set is printed with that set's score, before the next set's 0-0.
        ManagerScore.Match score = lastResult == ManagerScore.ScoredResult.CONTINUE ? managerScore.currentMatch : managerScore.matches[managerScore.matches.Count - 1];
        Debug.Log("Point to team " + (_winner.teamId == PlayerTeam.TEAM_A ? "A" : "B") + " (" + _reason + "): " + score.scoreTeamA + "-" + score.scoreTeamB + " sets " + managerScore.matches.Count);

        stateCurrent = GameState.STATE_POINT_MATCH;
        stateTimer = 0f;
    }

    /// <summary>
    /// After the point the rally's most interesting moment, if it has one, is played back for as
    /// long again; then live play goes on.
    /// </summary>
    protected void EndPoint()
    {
        int position = 0;
        float time = 0f;
        if (EZReplayManager.getCurrentMode() == EZReplayManager.Mode.RECORD && managerEvents.GetMostInterestingTime(ref position, ref time))
        {
            replayManager.play(position);
            stateTimer = 0f;
            return;
        }
        if (replayManager != null)
            replayManager.stop();
        foreach (Regia regia in FindObjectsOfType<Regia>())
            regia.Disable();

        if (lastResult == ManagerScore.ScoredResult.END_MATCH)
        {
            PlayerTeam winner = managerScore.GetWinner();
            Debug.Log("Match won by team " + (winner == PlayerTeam.TEAM_A ? "A" : "B") + ": " + ManagerLanguages.instance.L_Squad(winner == PlayerTeam.TEAM_A ? squadIdTeamA : squadIdTeamB));
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("Pubblico"))
                go.SendMessage("Applause", SendMessageOptions.DontRequireReceiver);
            stateCurrent = GameState.STATE_END_MATCH;
            stateTimer = 0f;
            return;
        }

        if (lastResult == ManagerScore.ScoredResult.END_SET)
            Debug.Log("Set " + managerScore.matches.Count + " won by team " + (managerScore.matches[managerScore.matches.Count - 1].winner == PlayerTeam.TEAM_A ? "A" : "B"));

        if (changeCourt)
        {
            Debug.Log("Change court");
            teamA.teamSign = -teamA.teamSign;
            teamB.teamSign = -teamB.teamSign;
            foreach (PlayerAI player in managerAI.players)
                player.ChangeCourt();
            changeCourt = false;
        }
        StartServe();
    }

    public void RefereeAudio(int _id)
    {
        audioReferee.PlayOneShot(refereeClips[_id]);
    }

    public void PublicAudio(int _id)
    {
        audioPublic.PlayOneShot(publicClips[_id]);
    }

    /// <summary>
    /// The IMGUI pause button; true on the frame it is pressed.
    /// </summary>
    public bool OnGUI_Menu()
    {
        return GUI.Button(new Rect(Screen.width - 110, 10, 100, 60), ManagerLanguages.instance.L(ManagerLanguages.eLocalizedStrings.L_PAUSE));
    }

    /// <summary>
    /// Back to the menu. A tournament match played to its end goes back to the tournament with its
    /// result: the player's open play gets its winner; a win puts the player's squad in its slot
    /// (-1) of the next stage's play and opens the bracket, or after the final the champion page;
    /// a loss opens the knock-out page. A tournament that is over for the player keeps no team, so
    /// its save is no longer one to continue.
    /// </summary>
    public virtual void ExitGame()
    {
        Time.timeScale = 1f;
        ManagerVolleyGame settings = ManagerVolleyGame.instance();
        settings.currentPage = Menu.MenuPageId.MAIN_MENU;
        if (settings.levelMode == GameplayMode.GAMEPLAY_ARCADE && stateCurrent == GameState.STATE_END_MATCH)
        {
            ManagerTournament tournament = ManagerTournament.singleton;
            bool won = managerScore.GetWinner() == PlayerTeam.TEAM_A;
            List<ManagerTournament.TournamentPlays> open = new List<ManagerTournament.TournamentPlays>();
            foreach (ManagerTournament.TournamentPlays play in tournament.m_Plays)
                if (play.m_PlayerTeam && play.m_Winner == PlayerTeam.TEAM_NONE)
                    open.Add(play);
            open[0].m_Winner = (open[0].m_SquadIdA == squadIdTeamA) == won ? PlayerTeam.TEAM_A : PlayerTeam.TEAM_B;
            settings.wonLastTournamentMatch = won;
            settings.currentPage = won ? Menu.MenuPageId.TOURNAMENT_WIN : Menu.MenuPageId.TOURNAMENT_LOSE;
            if (won && open.Count > 1)
            {
                if (open[1].m_SquadIdA == -1)
                    open[1].m_SquadIdA = squadIdTeamA;
                else
                    open[1].m_SquadIdB = squadIdTeamA;
                settings.currentPage = Menu.MenuPageId.TOURNAMENT_PAGE;
            }
            else
                tournament.m_PlayerTeam = -1;
        }
        SceneManager.LoadScene("Menu");
    }
}
