using UnityEngine;

/// <summary>
/// One team's shared state on the court: its side, its defence state and who plays the ball.
/// </summary>
public class TeamAI : MonoBehaviour
{
    public enum TeamState
    {
        IDLE,
        DEFENCE_3,
        DEFENCE_2
    }

    public PlayerTeam teamId;
    public PlayerAI[] players;
    public TeamAI other;
    public float teamSign = 1f;
    public bool useGestures;
    public TeamState stateCurrent = TeamState.IDLE;
    public TeamState stateNext = TeamState.IDLE;

    public void SetState(TeamState _state)
    {
        stateCurrent = _state;
        stateNext = _state;
    }

    public void NotifyAttack(Vector3 _v)
    {
    }
}
