using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The online match's manager: both peers' game state and the ball's authority. It is spawned on
/// both peers once both have loaded the court, takes the court's NetworkGame parts and the four
/// spawned players, and plays ManagerGame's match on each peer; the host spawns the ball, hands
/// its authority between the peers, and starts each serve and scores each point for both.
/// </summary>
public class ManagerNetworkGame : ManagerGame
{
    public static new ManagerNetworkGame instance = null;
    public GameObject networkBallPrefab;
    bool ballOnHost = true;

    public bool IsGameComplete { get { return stateCurrent == GameState.STATE_END_MATCH; } }

    void Awake()
    {
        ManagerGame.instance = this;
        instance = this;
    }

    public override void OnStartServer()
    {
        NetworkServer.Spawn(Instantiate(networkBallPrefab));
    }

    /// <summary>
    /// The team whose players are this peer's own is played with gestures; the other one follows
    /// its owner.
    /// </summary>
    public override void OnStartClient()
    {
        GameObject game = GameObject.Find("NetworkGame");
        managerGesture = game.GetComponent<ManagerGesture>();
        guiPause = game.GetComponent<GUI_Pause>();
        managerGUI = game.GetComponentInChildren<ManagerGUI>();
        TeamAI[] teams = game.GetComponentsInChildren<TeamAI>();
        teamA = teams[0];
        teamB = teams[1];
        managerAI = teams[2];
        managerAI.players = new PlayerAI[4];
        foreach (NetworkPlayer player in FindObjectsOfType<NetworkPlayer>())
            managerAI.players[(int)player.teamId * 2 + player.teamMember] = player;
        foreach (TeamAI team in new[] { teamA, teamB })
        {
            team.players = new PlayerAI[] { managerAI.players[(int)team.teamId * 2], managerAI.players[(int)team.teamId * 2 + 1] };
            team.useGestures = team.players[0].isLocalPlayer;
            foreach (PlayerAI player in team.players)
            {
                player.team = team;
                player.other = team.players[1 - player.teamMember];
                player.type = team.useGestures ? PlayerAI.PlayerType.AI_GESTURE : PlayerAI.PlayerType.AI;
            }
        }
    }

    public void CleanUp()
    {
        Time.timeScale = 1f;
    }

    /// <summary>
    /// A joining side reports the point state when its own server's serve time is over; the host
    /// then scores that point.
    /// </summary>
    public void SetClientState(int _clientId, ManagerGame.GameState _state)
    {
        if (_state == GameState.STATE_POINT_MATCH && stateCurrent == GameState.STATE_GAME && serveTeam == _clientId)
            ScorePoint(GetTeam(1 - _clientId), "serve time", PointSignal(GetTeam(1 - _clientId)));
    }

    /// <summary>
    /// The host scores each point and sends it to both peers. On a joining side only its own
    /// server's serve clock gets here, and it reports that to the host.
    /// </summary>
    protected override void ScorePoint(TeamAI _winner, string _reason, Referee.RefereeState _signal)
    {
        if (isServer)
        {
            base.ScorePoint(_winner, _reason, _signal);
            CallRpcScorePoint((int)_winner.teamId, _reason, (int)_signal);
        }
        else
        {
            NetworkPlayer.localPlayer.SendGameState(GameState.STATE_POINT_MATCH);
        }
    }

    [ClientRpc]
    void RpcScorePoint(int _winner, string _reason, int _signal)
    {
        if (!isServer)
            base.ScorePoint(GetTeam(_winner), _reason, (Referee.RefereeState)_signal);
    }

    /// <summary>
    /// The host starts each serve on both peers; a joining side that has ended its intro or its
    /// point waits for it in the intro state.
    /// </summary>
    protected override void StartServe()
    {
        if (isServer)
        {
            SwitchBallAuthority(serveTeam == 0);
            base.StartServe();
            CallRpcStartServe();
        }
        else
        {
            stateCurrent = GameState.STATE_INTRO;
        }
    }

    [ClientRpc]
    void RpcStartServe()
    {
        if (isServer)
            return;
        if (stateCurrent == GameState.STATE_POINT_MATCH)
            EndPoint();
        base.StartServe();
    }

    public override void ExitGame()
    {
        VolleyNetworkManager.instance.PrepareToLeaveGame();
    }

    public PlayerAI GetPlayerByNetId(uint _netId)
    {
        foreach (PlayerAI player in managerAI.players)
            if (player.netId.Value == _netId)
                return player;
        return null;
    }

    /// <summary>
    /// The ball is simulated on the side that serves it or that it flies to: the joining side holds
    /// its authority, or the host again.
    /// </summary>
    public void SwitchBallAuthority(bool _toHost)
    {
        if (_toHost == ballOnHost)
            return;
        ballOnHost = _toHost;
        NetworkIdentity id = ball.GetComponent<NetworkIdentity>();
        if (_toHost)
            id.RemoveClientAuthority(VolleyNetworkManager.connections[1]);
        else
            id.AssignClientAuthority(VolleyNetworkManager.connections[1]);
    }

    public void SetBallObject(GameObject _ball)
    {
        ball = _ball.GetComponent<Ball>();
    }

    /// <summary>
    /// A hit that came before the ball's authority is played now.
    /// </summary>
    public void NotifyLocalAuthority()
    {
        foreach (PlayerAI player in managerAI.players)
            ((NetworkPlayer)player).NotifyLocalAuthority();
    }

    public void CallRpcScorePoint(int _winner, string _reason, int _signal)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcScorePoint called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcScorePoint);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)_winner);
        writer.Write(_reason);
        writer.WritePackedUInt32((uint)_signal);
        SendRPCInternal(writer, 0, "RpcScorePoint");
    }

    public void CallRpcStartServe()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStartServe called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcStartServe);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcStartServe");
    }

    protected static void InvokeRpcRpcStartServe(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStartServe called on server.");
            return;
        }
        ((ManagerNetworkGame)obj).RpcStartServe();
    }

    protected static void InvokeRpcRpcScorePoint(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcScorePoint called on server.");
            return;
        }
        ((ManagerNetworkGame)obj).RpcScorePoint((int)reader.ReadPackedUInt32(), reader.ReadString(), (int)reader.ReadPackedUInt32());
    }

    static int kRpcRpcScorePoint;
    static int kRpcRpcStartServe;

    static ManagerNetworkGame()
    {
        ManagerNetworkGame.kRpcRpcScorePoint = 1392715436;
        NetworkBehaviour.RegisterRpcDelegate(typeof(ManagerNetworkGame), ManagerNetworkGame.kRpcRpcScorePoint, new NetworkBehaviour.CmdDelegate(ManagerNetworkGame.InvokeRpcRpcScorePoint));
        ManagerNetworkGame.kRpcRpcStartServe = -1206323127;
        NetworkBehaviour.RegisterRpcDelegate(typeof(ManagerNetworkGame), ManagerNetworkGame.kRpcRpcStartServe, new NetworkBehaviour.CmdDelegate(ManagerNetworkGame.InvokeRpcRpcStartServe));
        NetworkCRC.RegisterBehaviour("ManagerNetworkGame", 0);
    }
}
