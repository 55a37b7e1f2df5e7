using UnityEngine;

/// <summary>
/// The online match's manager: both peers' game state and the ball's authority.
/// </summary>
public class ManagerNetworkGame : ManagerGame
{
    public static new ManagerNetworkGame instance = null;
    public bool IsGameComplete;

    void Awake()
    {
        ManagerGame.instance = this;
        instance = this;
    }

    public void CleanUp()
    {
    }

    public void SetClientState(int _clientId, ManagerGame.GameState _state)
    {
    }

    public PlayerAI GetPlayerByNetId(uint _netId)
    {
        return null;
    }

    public void SwitchBallAuthority(bool _toHost)
    {
    }

    public void SetBallObject(GameObject _ball)
    {
        ball = _ball.GetComponent<Ball>();
    }

    public void NotifyLocalAuthority()
    {
    }
}
