using UnityEngine;

/// <summary>
/// One team on the court: its side (teamSign), its defence state, and who of its two players
/// plays the ball that comes over. The game's managerAI holds all four players.
/// </summary>
public class TeamAI : MonoBehaviour
{
    public enum TeamState
    {
        IDLE,
        DEFENCE_3,
        DEFENCE_2
    }

    /// <summary>
    /// A ball landing closer to the net than this leaves no room for a set: it is sent back on
    /// the second touch.
    /// </summary>
    const float DEFENCE_2_DISTANCE = 2.5f;
    /// <summary>
    /// A receiver farther than this from where the ball lands dives for it.
    /// </summary>
    const float DIG_DISTANCE = 3f;

    public PlayerTeam teamId;
    public PlayerAI[] players;
    public TeamAI other;
    public float teamSign = 1f;
    public bool useGestures;
    public TeamState stateCurrent = TeamState.IDLE;
    public TeamState stateNext = TeamState.IDLE;

    void Update()
    {
        if (stateCurrent != stateNext)
            stateCurrent = stateNext;
    }

    public void SetState(TeamState _state)
    {
        stateCurrent = _state;
        stateNext = _state;
    }

    PlayerAI Closest(Vector3 _v)
    {
        _v.y = 0f;
        PlayerAI best = players[0];
        foreach (PlayerAI player in players)
            if (Vector3.Distance(player.GetPositionCurrent(), _v) < Vector3.Distance(best.GetPositionCurrent(), _v))
                best = player;
        return best;
    }

    /// <summary>
    /// The ball is coming down at _v on this team's side: the nearer player takes it, and the
    /// partner waits to set it.
    /// </summary>
    public void NotifyAttack(Vector3 _v)
    {
        _v.y = 0f;
        foreach (PlayerAI player in other.players)
        {
            player.needRegroup = true;
            player.SetState(PlayerAI.PlayerState.IDLE);
        }

        // A ball going out is left to fall.
        if (Mathf.Abs(_v.x) > ManagerGame.COURT_HALF_LENGTH || Mathf.Abs(_v.z) > ManagerGame.COURT_HALF_WIDTH)
        {
            ManagerGame.instance.ballTarget = null;
            return;
        }

        PlayerAI receiver = Closest(_v);
        PlayerAI partner = receiver.other;

        SetState(Mathf.Abs(_v.x) < DEFENCE_2_DISTANCE ? TeamState.DEFENCE_2 : TeamState.DEFENCE_3);
        ManagerGame.instance.ballTarget = receiver;
        ManagerGame.instance.managerGesture.DisableAll();

        if (Vector3.Distance(receiver.GetPositionCurrent(), _v) > DIG_DISTANCE)
        {
            receiver.SetTargetPosition(_v, false, true, false);
            receiver.SetState(PlayerAI.PlayerState.DIG);
        }
        else
        {
            receiver.SetTargetPosition(_v, true, false, true);
            receiver.SetState(PlayerAI.PlayerState.UNDERARM_PASS);
        }
        partner.SetTargetPosition(new Vector3(2f * teamSign, 0f, partner.GetPositionCurrent().z), true, false, false);
        partner.SetState(PlayerAI.PlayerState.OVERHAND);

        if (useGestures)
            ManagerGame.instance.managerGesture.m_Underarm.Enable(receiver);
    }

    /// <summary>
    /// The other team sets an attack toward _vAttack: the player nearer the net goes to block it.
    /// </summary>
    public void PrepareBlock(Vector3 _vAttack)
    {
        PlayerAI blocker = Closest(new Vector3(0f, 0f, _vAttack.z));
        blocker.SetTargetPosition(new Vector3(teamSign * 0.5f, 0f, Mathf.Clamp(_vAttack.z, -ManagerGame.COURT_HALF_WIDTH, ManagerGame.COURT_HALF_WIDTH)), true, false, false);
        blocker.SetState(PlayerAI.PlayerState.BLOCK);
        if (useGestures)
            ManagerGame.instance.managerGesture.m_Block.Enable(blocker);
    }
}
