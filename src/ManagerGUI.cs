/*
 * Runs the match HUD: team names and flags, per-set scores, the serve marker, a screen fade value,
 * pause and resume, and the players' power bars. Start picks the power-bar panel from the saved
 * control type and finds the intro camera. Configure must then run before Update does anything,
 * because it is the first place managerGame is set. DrawPoint rebuilds the score labels from
 * ManagerScore each time it is called. Outside multiplayer, pausing sets Time.timeScale to 0, and
 * resuming restores it after a countdown timed in real seconds by CoroutineUtil.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class ManagerGUI : MonoBehaviour {

    public enum State
    {
        INTRO,
        GAME
    }

    protected float introTimer, gameTimer;
    protected int scoreA1, scoreA2, scoreA3, scoreB1, scoreB2, scoreB3;
    protected ManagerGame managerGame;
    protected ManagerScore managerScore;
    /// <summary>
    /// fadeDir is -1, 0 or 1 for in, idle or out; fadeValue stays within 0 to 1.
    /// </summary>
    protected float fadeDir, fadeValue;
    protected string szTeamA, szTeamB, szTeamNameA, szTeamNameB;
    protected Texture flagTeamA, flagTeamB;

    // Unity front-end
    public Image teamAFlag, teamBFlag;
    public Text txtTeamA, txtTeamB, txtTeamANameShort, txtTeamBNameShort;
    public RawImage teamASmallFlag, teamBSmallFlag;
    public Text txtScoreA1, txtScoreB1;
    public GameObject imgBallA, imgBallB;
    public GameObject pnlScore;
    public GameObject btnSkip;
    public bool gamePaused;
    public GameObject pnlPause;
    public Text txtCountdowns;
    public Image imgGreyBackground;
    public Text pnlUnderText;
    public Text[] txtSmashRefs;
    public Text txtSmash;
    public GameObject[] pnlPowerBarRefs;
    public GameObject pnlPowerBar;
    public GameObject pnlMenu;
    public PowerBar powerBarA;
    public PowerBar powerBarB;

    ManagerCameraIntro camIntro;

    public void SkipIntro()
    {
        camIntro.SkipIntro();
    }

    public void FadeIn() { fadeDir = -1; }
    public void FadeOut() { fadeDir = 1; }

    public bool FadeOutEnded()
    {
        // Exact equality works because UpdateFade clamps the value to exactly 1 when a fade-out
        // ends.
        return fadeValue == 1f;
    }
     
    public bool IsFading()
    {
        // This is also true while the screen sits fully faded out, not only while a fade is
        // moving.
        return fadeValue != 0;
    }

    public void UpdateFade()
    {
        if (fadeDir == 0)
        {
            return;
        }
        // The value moves 2 units per second, so a full fade takes about half a second; at 60 fps
        // each frame adds about 0.033.
        fadeValue += fadeDir * Time.deltaTime * 2;
        if (fadeDir < 0 && fadeValue < 0)
        {
            fadeDir = 0;
            fadeValue = 0;
        }
        if (fadeDir > 0 && fadeValue > 1)
        {
            fadeDir = 0;
            fadeValue = 1;
        }
    }

    void Start()
    {
        // PlayerPrefs.GetInt returns 0 when the key is missing. The stored value must be a valid
        // index into both pnlPowerBarRefs and txtSmashRefs.
        int powerBarControlType = PlayerPrefs.GetInt("ControlType");
        pnlPowerBar = pnlPowerBarRefs[powerBarControlType];
        txtSmash = txtSmashRefs[powerBarControlType];
        // Both players' bars get the same panel, so they drive one shared fill image.
        powerBarA.powerBall = pnlPowerBar;
        powerBarB.powerBall = pnlPowerBar;
        camIntro = GameObject.Find("Intro_CamerasMobile").GetComponent<ManagerCameraIntro>();
    }

    public void Configure()
    {
        // The managers are cached on the first call only; later calls reuse them.
        if (managerGame == null)
        {
            managerGame = ManagerGame.instance;
            managerScore = ManagerGame.instance.managerScore;
        }

        szTeamA = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamA].m_Code;
        szTeamB = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamB].m_Code;
        szTeamNameA = ManagerLanguages.instance.L_Squad(managerGame.squadIdTeamA);
        szTeamNameB = ManagerLanguages.instance.L_Squad(managerGame.squadIdTeamB);
        flagTeamA = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamA].m_Flag;
        flagTeamB = ManagerTournament.singleton.m_Squads[managerGame.squadIdTeamB].m_Flag;

        introTimer = 0;
        gameTimer = 0;

        // The cast requires each flag to be a Texture2D. The sprite covers the whole texture with
        // a centred pivot.
        teamAFlag.sprite = Sprite.Create((Texture2D)flagTeamA, new Rect(0, 0, flagTeamA.width, flagTeamA.height), new Vector2(0.5f, 0.5f));
        teamBFlag.sprite = Sprite.Create((Texture2D)flagTeamB, new Rect(0, 0, flagTeamB.width, flagTeamB.height), new Vector2(0.5f, 0.5f));
        txtTeamA.text = szTeamNameA;
        txtTeamB.text = szTeamNameB;

        SetScorePanel();
    }

    /// <summary>
    /// _set is zero-based. An index past the finished matches gets -1 for "not played", an index
    /// equal to their count reads the live match, and earlier ones read a finished match. Only
    /// finished matches write _winner, so for the others the caller's value stays. For example,
    /// with two finished matches, _set 2 reads the current match and _set 3 gives -1.
    /// </summary>
    void GetScore(int _set, ref int _scoreA, ref int _scoreB, ref PlayerTeam _winner)
    {
        int countMatch = managerScore.matches.Count;
        if (_set > countMatch)
        {
            _scoreA = -1;
            _scoreB = -1;
        }
        else if (_set == countMatch)
        {
            _scoreA = managerScore.currentMatch.scoreTeamA;
            _scoreB = managerScore.currentMatch.scoreTeamB;
        }
        else
        {
            _winner = managerScore.matches[_set].winner;
            _scoreA = managerScore.matches[_set].scoreTeamA;
            _scoreB = managerScore.matches[_set].scoreTeamB;
        }
    }

    /// <summary>
    /// Appends one score to the label. A negative score is shown as a plain 0 and turns the whole
    /// label grey. Other scores are wrapped in a rich-text colour tag, yellow for the set winner.
    /// The first entry gets no leading space.
    /// </summary>
    void DrawScore(Text label, int score, bool bWin)
    {
        if (score < 0)
        {
            // not played;
            score = 0;
            label.text += " " + score.ToString();
            label.color = Color.grey;
        }
        else {
            string sWin = bWin ? "yellow" : "white";
            if (label.text == string.Empty)
            {
                label.text = "<color=" + sWin + ">" + score.ToString() + "</color>";
            }
            else {
                label.text += " <color=" + sWin + ">" + score.ToString() + "</color>";
            }
        }
    }

	void SetScorePanel()
    {
        txtTeamANameShort.text = szTeamA;
        txtTeamBNameShort.text = szTeamB;
        teamASmallFlag.texture = flagTeamA;
        teamBSmallFlag.texture = flagTeamB;
    }

    void Update()
    {
        // The Unity object test stays false until Configure has set managerGame.
        if (!managerGame)
        {
            return;
        }

        switch (managerGame.stateCurrent)
        {
            case ManagerGame.GameState.STATE_INTRO:
                introTimer += Time.deltaTime;
                break;
            case ManagerGame.GameState.STATE_GAME:
                gameTimer += Time.deltaTime;
                break;
        }

        UpdateFade();
    }

    /// <summary>
    /// For example, with countSet 3, one finished set won by A 25-20, and the current set at 10-12,
    /// A's label becomes the yellow 25, then the white 10, then a grey 0 for the unplayed third
    /// set.
    /// </summary>
    public void DrawPoint()
    {
        PlayerTeam winner1=PlayerTeam.TEAM_NONE, winner2 = PlayerTeam.TEAM_NONE, winner3 = PlayerTeam.TEAM_NONE;
        GetScore(0, ref scoreA1, ref scoreB1, ref winner1);
        GetScore(1, ref scoreA2, ref scoreB2, ref winner2);
        GetScore(2, ref scoreA3, ref scoreB3, ref winner3);

        // Both labels are cleared first because DrawScore only appends.
        txtScoreA1.text = string.Empty;
        txtScoreB1.text = string.Empty;
        DrawScore(txtScoreA1, scoreA1, winner1 == PlayerTeam.TEAM_A);
        if (managerGame.managerScore.countSet >= 2)
        {
            DrawScore(txtScoreA1, scoreA2, winner2 == PlayerTeam.TEAM_A);
        }
        if (managerGame.managerScore.countSet >= 3)
        {
            DrawScore(txtScoreA1, scoreA3, winner3 == PlayerTeam.TEAM_A);
        }
        // A serveTeam other than 0 or 1 leaves both serve indicators as they were.
        if (managerGame.serveTeam == 0)
        {
            imgBallA.SetActive(true);
            imgBallB.SetActive(false);
        }

        DrawScore(txtScoreB1, scoreB1, winner1 == PlayerTeam.TEAM_B);
        if (managerGame.managerScore.countSet >= 2)
        {
            DrawScore(txtScoreB1, scoreB2, winner2 == PlayerTeam.TEAM_B);
        }
        if (managerGame.managerScore.countSet >= 3)
        {
            DrawScore(txtScoreB1, scoreB3, winner3 == PlayerTeam.TEAM_B);
        }
        if (managerGame.serveTeam == 1)
        {
            imgBallA.SetActive(false);
            imgBallB.SetActive(true);
        }

    }

    public void PauseGame()
    {
        pnlPause.SetActive(true);
        // In multiplayer only the pause panel appears; time keeps running.
        if (!ManagerVolleyGame.instance().isMultiplayer)
        {
            gamePaused = true;
            Time.timeScale = 0;
        }
        pnlMenu.SetActive(false);
    }

    public void ResumeGame()
    {
        txtCountdowns.gameObject.SetActive(true);
        txtCountdowns.gameObject.GetComponent<Shadow>().enabled = false;
        imgGreyBackground.gameObject.SetActive(true);
        pnlPause.SetActive(false);
        StartCoroutine(ResumeCountdown());
    }

    /// <summary>
    /// Counts down 3, 2, 1 on the label, one second per step. The wait uses unscaled time because
    /// timeScale is still 0 here. In multiplayer the loop is skipped at once.
    /// </summary>
    IEnumerator ResumeCountdown()
    {
        int timer = 3;
        while (timer > 0 && !ManagerVolleyGame.instance().isMultiplayer)
        {
            txtCountdowns.text = timer.ToString();
            yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1));
            timer--;
        }

        if (!ManagerVolleyGame.instance().isMultiplayer)
        {
            gamePaused = false;
            // Restores the game-speed factor rather than a plain 1.
            Time.timeScale = 1 * ManagerVolleyGame.instance().GetGameSpeed();
        }
        txtCountdowns.gameObject.SetActive(false);
        imgGreyBackground.gameObject.SetActive(false);
        pnlMenu.SetActive(true);
    }

    public void ExitGame()
    {
        // The time scale is reset before leaving, so exiting from pause does not leave time
        // frozen.
        Time.timeScale = 1 * ManagerVolleyGame.instance().GetGameSpeed();
        managerGame.ExitGame();
    }
}

/// <summary>
/// PowerBar.
/// Contains the current state of a PowerBar for one player.
/// </summary>
[System.Serializable]
public class PowerBar
{
    public Texture barFill1, barFill2;
    public float percValue;
    public float percMaxValue;
    public GameObject powerBall;
    public bool startedFlash;

    /// <summary>
    /// Coroutine that pulses the fill image's alpha between 0 and 1 with a sine of real time while
    /// the bar is full. When the bar is no longer full, it sets the image back to opaque.
    /// startedFlash is true only while the coroutine runs.
    /// </summary>
    public IEnumerator filledBarFlash()
    {
        startedFlash = true;
        Debug.Log("Started");
        while (IsFilled())
        {
            powerBall.transform.GetChild(0).GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f + 0.5f * Mathf.Sin(Time.realtimeSinceStartup * 10f));
            yield return new WaitForEndOfFrame();
        }

        powerBall.transform.GetChild(0).GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
        startedFlash = false;
    }

    public void AddEnergy()
    {
        // Each call adds 2 energy. The shown fill is capped at 1, but percValue keeps growing;
        // with percMaxValue 20, ten calls fill the bar.
        percValue += 2;
        float f = percValue / percMaxValue;
        if (f >= 1)
        {
            f = 1;
        }
        powerBall.transform.GetChild(0).GetComponent<Image>().fillAmount = f;
    }

    public void Reset()
    {
        percValue = 0;
        // Empties both the stored energy and the shown fill.
        powerBall.transform.GetChild(0).GetComponent<Image>().fillAmount = percValue;
    }

    public bool IsFilled()
    {
        return percValue >= percMaxValue;
    }
}

public static class CoroutineUtil
{
    /// <summary>
    /// Checks the unscaled clock once per frame, so it still finishes when timeScale is 0. It may
    /// run up to one frame past the requested time.
    /// </summary>
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
