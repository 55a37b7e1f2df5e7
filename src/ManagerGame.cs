using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one match on the court: its states, the ball's flights and the scoring of each rally.
/// </summary>
public class ManagerGame : MonoBehaviour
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
        STATE_POINT_MATCH
    }

    public static ManagerGame instance = null;

    public GameState stateCurrent = GameState.STATE_INTRO;
    public GameplayDifficulty levelDifficulty = GameplayDifficulty.HARD;
    public Ball ball;
    public PlayerAI ballTarget;
    public ManagerGesture managerGesture;
    public ManagerGUI managerGUI;
    public ManagerScore managerScore = new ManagerScore();
    public TeamAI managerAI;
    public int squadIdTeamA;
    public int squadIdTeamB;
    public int serveTeam;
    public bool verbose;
    public bool debugDisableGui;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static string GetSkinName(int _skin, int _member, bool _male)
    {
        return "Players/" + (_male ? "M" : "F") + "_skin" + _skin + "_" + _member;
    }

    /// <summary>
    /// Mixed teams have a man as the first member and a woman as the second.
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
                return _teamMember == 0;
        }
    }

    public void BallServiceUpdate(int _serveType)
    {
    }

    public void BallPlayedService(PlayerAI _player, int _serveType)
    {
    }

    public void SetBallToHand(PlayerAI _player)
    {
    }

    public void BallPlayService(PlayerAI _player, int _serveType)
    {
    }

    public void BallToTarget(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
    {
        ball.HitTarget(_hitter, _vTarget, _hitMode);
    }

    public void BallToNet(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
    {
        ball.HitNet(_hitter, _vTarget, _hitMode);
    }

    public void BallToTargets(PlayerAI _hitter, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool _bReset)
    {
        ball.HitTargets(_hitter, _vLowTarget, _vHighTarget, _hitMode);
    }

    public void SaveEvent(ManagerGameEvents.Events _event)
    {
    }

    public virtual void NotifyBallCollision(PlayerAI _lastHitter, Vector3 _position, string _tag)
    {
    }

    public void RefereeAudio(int _id)
    {
    }

    public void PublicAudio(int _id)
    {
    }

    public bool OnGUI_Menu()
    {
        return false;
    }

    public void ExitGame()
    {
        SceneManager.LoadScene(1);
    }
}
