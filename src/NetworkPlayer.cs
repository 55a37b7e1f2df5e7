/*
 * Extends the player behaviour so each action in a networked match is mirrored on every peer. Each
 * overridden action runs the base logic at once on the acting copy, then sends a command to the
 * server. The server rebroadcasts it as a client RPC, whose handler replays it on the other copies
 * and skips the local player or the copy that already acted. Ball hits also carry the ball
 * position and a shared network time, and a per-object flag lets the sending copy drop its own
 * echo. The lower half serializes each call's arguments in a fixed order, reads them back in that
 * order, and links each numeric id to its reader in the static constructor.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class NetworkPlayer : PlayerAI
{
    /// <summary>
    /// Raised on the copy that sends a hit (BallToTarget, BallToTargets, BallToNet) just before its
    /// command goes out. It is lowered by the first hit RPC that returns to that same copy, which
    /// then returns without replaying the hit it already played locally.
    /// </summary>
    bool ballHitCommand = false;
    /// <summary>
    /// Holds the first player object on this process to start as local player; OnStartLocalPlayer
    /// only assigns it while it is still null, so a later local player does not replace it.
    /// </summary>
    public static NetworkPlayer localPlayer;
    /// <summary>
    /// True from the moment RpcBallToTarget stores a hit in ballToTargetParams until
    /// ProcessBallToTarget applies it; NotifyLocalAuthority reads it to tell whether a stored hit
    /// is still waiting.
    /// </summary>
    bool hitCommandReceived = false;
    // --------------------------- commands -----------------------------------------------
    
    public static int playerCounter = 0;
    /// <summary>
    /// Copy of playerCounter taken in OnStartClient; SetObject derives the team member slot from it
    /// and, in tempTest mode, the team letter as well.
    /// </summary>
    int playerIndex;
    /// <summary>
    /// Cleared by RpcBallToTarget together with the ball's own field of the same name whenever a
    /// BallToTarget hit arrives.
    /// </summary>
    bool updateBallService;
    bool servingPlayer;

    /// <summary>
    /// Holds one received BallToTarget hit so it can be applied later, once this client holds
    /// authority over the ball, together with the sender's network time and ball position.
    /// </summary>
    class BallToTargetParams
    {
        public uint netId;
        public Vector3 _vTarget;
        public Ball.BallHitMode _hitMode;
        public bool _bServe;
        public double networkTime;
        public int hostId;
        public int connId;
        public Vector3 ballPosition;
        public BallToTargetParams()
        {
            
        }
        /// <summary>
        /// Returns each field to an empty value, with netId set to the invalid instance id so a
        /// cleared record holds no valid player id; ProcessBallToTarget calls it right after
        /// applying the hit.
        /// </summary>
        public void Reset()
        {
            ballPosition = Vector3.zero;
            netId = NetworkInstanceId.Invalid.Value;
            networkTime = 0;
            _bServe = false;
            _hitMode = Ball.BallHitMode.SERVE;
            _vTarget = Vector3.zero;
            connId = 0;
            hostId = 0;
        }
    }
    
    /// <summary>
    /// A single instance is reused for every hit, so a second RpcBallToTarget that arrives before
    /// the first is processed overwrites its fields; at most one hit can wait at a time.
    /// </summary>
    BallToTargetParams ballToTargetParams = new BallToTargetParams();

    /// <summary>
    /// Raised in OnStartLocalPlayer and lowered in OnDestroy only for local copies, so it counts
    /// the live local player objects on this process; NumLocalPlayers exposes it read-only.
    /// </summary>
    static int numLocalPlayers;
    static public int NumLocalPlayers
    {
        get { return NetworkPlayer.numLocalPlayers; }
    }


    // Use this for initialization
    void Awake()
    {
        Debug.Log("NetworkPlayer Awake()");
        // in network symetrical mode objects on clients aren't destroyed
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Runs on a client for each player object it starts, remote ones included. The index is read
    /// from the static playerCounter before the increment, so the first player started on this
    /// process gets 0 and the next 1. The index must be set before SetObject, which reads it.
    /// </summary>
    public override void OnStartClient()
    {
        char teamChar;
        // On the hosting process isServer is true, so its player copies start here as team 'B' and
        // those on a pure client as 'A'; for the local player, OnStartLocalPlayer then calls
        // SetObject again with its own mapping.
        if(isServer)
        {
            teamChar = 'B';
        }
        else
        {
            teamChar = 'A';
        }
        playerIndex = playerCounter;
        SetObject(teamChar);
        playerCounter++;
        base.OnStartClient();
    }

    /// <summary>
    /// Only the local player's copy sets its animation speeds; remote copies are driven by
    /// RpcCrossFadeAnim and RpcPlayAnimation instead.
    /// </summary>
    protected override void InitAnimSpeeds()
    {
        if(isLocalPlayer)
            base.InitAnimSpeeds();
    }

    /// <summary>
    /// Names the object, sets teamId and parents it under the scene object called "Players".
    /// teamMember is playerIndex modulo numberOfPlayers: with numberOfPlayers 2 and index 3,
    /// teamMember is 1, and in team 'B' the object is named "BeachPlayerB1".
    /// </summary>
    void SetObject(char teamChar)
    {
        // With tempTest on, the passed letter is ignored and the team follows the index alone:
        // indices 0 and 1 join 'A', 2 and above join 'B'.
        if (VolleyNetworkManager.tempTest)
        {
            if (playerIndex < 2)
                teamChar = 'A';
            else teamChar = 'B';
        }
        teamMember = playerIndex % VolleyNetworkManager.numberOfPlayers;
        this.gameObject.name = "BeachPlayer" + teamChar + teamMember;
        gameObject.GetComponent<PlayerAI>().teamId = PlayerTeam.TEAM_A;
        // The branch decides the final team: 'A' maps to TEAM_A and any other letter to TEAM_B.
        if (teamChar == 'A')
            gameObject.GetComponent<PlayerAI>().teamId = PlayerTeam.TEAM_A;
        else gameObject.GetComponent<PlayerAI>().teamId = PlayerTeam.TEAM_B;

        // GameObject.Find returns null when no active object has this name, and the player then
        // keeps its current parent.
        GameObject playerRoot = GameObject.Find("Players");
        if (playerRoot != null)
        {
            gameObject.transform.parent = playerRoot.transform;
        }
    }

    /// <summary>
    /// Runs only on the copy this process controls. SetObject runs a second time here, so the name
    /// and team from OnStartClient are replaced: the host's own player becomes 'A' and a client's
    /// own player 'B', unless tempTest overrides them.
    /// </summary>
    public override void OnStartLocalPlayer()
    {
        if (localPlayer == null)
            localPlayer = this;
        char teamChar;
        if(isServer)
        {
            teamChar = 'A';           // temp change
        }
        else
        {
            teamChar = 'B';
        }
        SetObject(teamChar);
        numLocalPlayers++;
        base.OnStartLocalPlayer();
    }
    
    /// <summary>
    /// Reports a game state to the server with a client id taken from the team: TEAM_A sends 0 and
    /// any other team 1. On a process with no running client it logs a warning and sends nothing.
    /// </summary>
    [Client]
    public void SendGameState(ManagerGame.GameState gameState)
    {
        if (!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void NetworkPlayer::SendGameState(ManagerGame/GameState)' called on server");
            return;
        }

        CallCmdSetGameState(gameState, ((teamId == PlayerTeam.TEAM_A) ? 0 : 1));
    }

    /// <summary>
    /// Runs on the server's copy of this player and hands the state to ManagerNetworkGame under the
    /// client id chosen by the sender.
    /// </summary>
    [Command]
    void CmdSetGameState(ManagerGame.GameState state, int clientId)
    {
        ManagerNetworkGame.instance.SetClientState(clientId, state);
    }
    


    /// <summary>
    /// Only the local copy runs the base update. Remote copies only call VisualUpdate, and their
    /// movement and animation state arrive through the RPC handlers below.
    /// </summary>
    protected override void Update()
    {
        if (isLocalPlayer)
            base.Update();
        else VisualUpdate();
    }
    
    void VisualUpdate()
    {
        UpdateSfx();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
    }


    // -------------------------------------------------------------------- animation -----------------------------    

    protected override void TeamNotifyAttack(Vector3 v)
    {
        // Applies the attack notice locally first, then sends it through the server so that other
        // copies of this player apply it in RpcTeamNotifyAttack.
        base.TeamNotifyAttack(v);
        CallCmdTeamNotifyAttack(v);
    }


    [Command]
    void CmdTeamNotifyAttack(Vector3 v)
    {
        // Runs on the server and rebroadcasts the vector unchanged to every client, including the
        // one that sent it.
        CallRpcTeamNotifyAttack(v);
    }
    

    [ClientRpc]
    public void RpcTeamNotifyAttack(Vector3 v)
    {
        // The owning client already ran the base call in TeamNotifyAttack, so only non-local
        // copies apply it here.
        if(!isLocalPlayer)
            base.TeamNotifyAttack(v);
    }


    // --------------- animation control ----------------

    public override void CrossFadeAnim(string animName, float time = CROSSFADE_TIME)
    {
        // Starts the crossfade locally, then sends the name, the fade time and the current shared
        // network time, so remote copies can start the clip advanced by the time the message spent
        // in transit.
        base.CrossFadeAnim(animName, time);
        CallCmdCrossFadeAnim(animName, time, VolleyNetworkManager.instance.NetworkTime);
    }

    [Command]
    private void CmdCrossFadeAnim(string animName, float time, double startTime)
    {
        // Relays unchanged; startTime keeps the sender's timestamp rather than the server's, so
        // the offset computed on receipt covers both network hops.
        CallRpcCrossFadeAnim(animName, time, startTime);
    }

    public override void PlayAnimation(string animName)
    {
        // Same pattern as CrossFadeAnim without a fade time: the clip plays locally first, then
        // the name and start time are sent for the other copies.
        base.PlayAnimation(animName);
        CallCmdPlayAnimation(animName, VolleyNetworkManager.instance.NetworkTime);
    }
    
    [Command]
    private void CmdPlayAnimation(string animName, double startTime)
    {
        // Server-side relay; the start time passes through untouched.
        CallRpcPlayAnimation(animName, startTime);
    }
    




    // ---------------------------------- Ball ------------------------



    [Client]
    protected override void BallToTarget(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
    {
        // On a process without an active client this logs a warning and returns, so neither the
        // command nor the local hit happens.
        if (!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void NetworkPlayer::BallToTarget(PlayerAI,UnityEngine.Vector3,Ball/BallHitMode,System.Boolean)' called on server");
            return;
        }

        // The flag is raised before the command is sent, so that RpcBallToTarget recognises the
        // server's echo on this copy as its own hit and drops it. SetLastSendTime marks the ball
        // before sending, and the hit is played locally last through the base class without
        // waiting for the round trip.
        ballHitCommand = true;
        
        ((ManagerNetworkGame.instance.ball) as NetworkBall).SetLastSendTime();
        // The hitter travels as its network instance id because object references cannot cross the
        // network, and receivers map it back with GetPlayerByNetId. The ball's current position
        // goes along so receivers can pass it to the ball's InitRpcHit before replaying the hit.
        CallCmdBallToTarget(_hitter.netId.Value, _vTarget, _hitMode, _bServe, VolleyNetworkManager.instance.NetworkTime, ManagerGame.instance.ball.transform.position);
        base.BallToTarget(_hitter, _vTarget, _hitMode, _bServe);
    }
    

    [Client]
    protected override void BallToTargets(PlayerAI _hitter, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool bReset)
    {
        if (!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void NetworkPlayer::BallToTargets(PlayerAI,UnityEngine.Vector3,UnityEngine.Vector3,Ball/BallHitMode,System.Boolean)' called on server");
            return;
        }

        // Same flow as BallToTarget, with a low and a high target; here the NetworkBall is reached
        // through GetComponent rather than a cast.
        ballHitCommand = true;
        ManagerNetworkGame.instance.ball.GetComponent<NetworkBall>().SetLastSendTime();

        CallCmdBallToTargets(_hitter.netId.Value, _vLowTarget, _vHighTarget, _hitMode, bReset, VolleyNetworkManager.instance.NetworkTime, ManagerGame.instance.ball.transform.position);
        base.BallToTargets(_hitter, _vLowTarget, _vHighTarget, _hitMode, bReset);
    }
    
    
    /// <summary>
    /// Sent on channel index 3, matching the index CallCmdBallToTargets passes to
    /// SendCommandInternal. Unlike CmdBallToTarget, the server relays without changing ball
    /// authority.
    /// </summary>
    [Command(channel = 3)]
    protected void CmdBallToTargets(uint netId, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool bReset, double networkTime, Vector3 ballPosition)
    {
        CallRpcBallToTargets(netId, _vLowTarget, _vHighTarget, _hitMode, bReset, networkTime, ballPosition);
    }
    

    [ClientRpc(channel = 3)]
    protected void RpcBallToTargets(uint netId, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool bReset, double networkTime, Vector3 ballPosition)
    {
        (ManagerNetworkGame.instance.ball as NetworkBall).ballToNet = false;
        // The ballToNet reset just above runs on every copy, sender included. On the sending copy,
        // the flag raised in BallToTargets is consumed here, and the hit, which was already
        // played, is not repeated.
        if (ballHitCommand)
        {
            ballHitCommand = false;
            return;
        }

        // Non-sending copies first initialise the ball from the sent position and hit mode, so the
        // replayed hit starts where the sender's did.
        ManagerNetworkGame.instance.ball.GetComponent<NetworkBall>().InitRpcHit(ballPosition, _hitMode);

        // The base method is called rather than this class's override, so replaying the hit does
        // not send a new command and start another round trip.
        base.BallToTargets(ManagerNetworkGame.instance.GetPlayerByNetId(netId), _vLowTarget, _vHighTarget, _hitMode, bReset);
        
    }
    

    /// <summary>
    /// Before relaying, the server switches ball authority, passing the negation of isLocalPlayer
    /// on its own copy of this player. The value is false when the hitter is the host's own player
    /// and true when the hitter belongs to a remote client.
    /// </summary>
    [Command(channel=3)]
    private void CmdBallToTarget(uint netId, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        ManagerNetworkGame.instance.SwitchBallAuthority(!isLocalPlayer);
        CallRpcBallToTarget(netId, _vTarget, _hitMode, _bServe, networkTime, ballPosition);
    }


    [ClientRpc(channel = 3)]
    private void RpcBallToTarget(uint netId, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        (ManagerNetworkGame.instance.ball as NetworkBall).ballToNet = false;
        // Every copy clears both updateBallService fields when any BallToTarget hit arrives, and
        // this happens before the echo check, so the sender clears them too.
        updateBallService = false;
        ManagerNetworkGame.instance.ball.GetComponent<NetworkBall>().updateBallService = false;
        if (ballHitCommand)
        {
            
            ballHitCommand = false;
             return;
        }
        // Non-sending copies store the hit instead of applying it at once, and hitCommandReceived
        // marks that a stored hit is now waiting.
        hitCommandReceived = true;
        ballToTargetParams.ballPosition = ballPosition;
        ballToTargetParams.netId = netId;
        ballToTargetParams.networkTime = networkTime;
        ballToTargetParams._bServe = _bServe;
        ballToTargetParams._hitMode = _hitMode;
        ballToTargetParams._vTarget = _vTarget;
        // A stored hit is applied at once only if this client already holds authority over the
        // ball; otherwise it waits in ballToTargetParams, and NotifyLocalAuthority plays it once
        // called.
        if ((ManagerNetworkGame.instance.ball as NetworkBall).hasAuthority)
        {
            ProcessBallToTarget(ballToTargetParams);
        }

    }

    /// <summary>
    /// Initialises the ball from the stored position and mode, then replays the hit through the
    /// base class for the player found by net id. Afterwards it clears the record and the pending
    /// flag so the same hit cannot be played twice. Both callers pass the ballToTargetParams field,
    /// so Reset clears that shared record.
    /// </summary>
    [Client]
    void ProcessBallToTarget(BallToTargetParams ballToTargetParams)
    {
        if (!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void NetworkPlayer::ProcessBallToTarget(NetworkPlayer/BallToTargetParams)' called on server");
            return;
        }

        ManagerNetworkGame.instance.ball.GetComponent<NetworkBall>().InitRpcHit(ballToTargetParams.ballPosition, ballToTargetParams._hitMode);
        base.BallToTarget(ManagerNetworkGame.instance.GetPlayerByNetId(ballToTargetParams.netId), ballToTargetParams._vTarget, ballToTargetParams._hitMode, ballToTargetParams._bServe);

        ballToTargetParams.Reset();
        hitCommandReceived = false;
    }
    
    /// <summary>
    /// Second route into ProcessBallToTarget: it plays a hit that RpcBallToTarget stored while this
    /// client lacked ball authority. With nothing pending it does nothing, and without an active
    /// client it logs a warning.
    /// </summary>
    [Client]
    public void NotifyLocalAuthority()
    {
        if (!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void NetworkPlayer::NotifyLocalAuthority()' called on server");
            return;
        }

        if(hitCommandReceived)
        {
            ProcessBallToTarget(ballToTargetParams);
        }
    }

    [ClientRpc]
    void RpcCrossFadeAnim(string animName, float time, double startTime)
    {
        // The owner already started this crossfade. Remote copies set the clip time to how long
        // ago it began: a clip started at network time 12.40 and received at 12.55 begins 0.15 s
        // in, which keeps it in step with the owner.
        if(!isLocalPlayer)
        {
            double offsetTime = VolleyNetworkManager.instance.NetworkTime - startTime;
            animatedObject[animName].time = (float)offsetTime;
            base.CrossFadeAnim(animName, time);
        }
    }

    [ClientRpc]
    void RpcPlayAnimation(string animName, double startTime)
    {
        // Same catch-up as RpcCrossFadeAnim: a clip started at 30.00 and received at 30.08 begins
        // 0.08 s in before PlayAnimation runs on the remote copy.
        if (!isLocalPlayer)
        {
            double offsetTime = VolleyNetworkManager.instance.NetworkTime - startTime;
            animatedObject[animName].time = (float)offsetTime;
            base.PlayAnimation(animName);
        }
    }
    
    /// <summary>
    /// Same send-then-play pattern as BallToTarget, but with no client guard of its own. When no
    /// client is active, CallCmdBallToNet logs an error and sends nothing, while the local base hit
    /// still runs.
    /// </summary>
    protected override void BallToNet(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
    {

        ballHitCommand = true;
        
        ManagerNetworkGame.instance.ball.GetComponent<NetworkBall>().SetLastSendTime();
        
        CallCmdBallToNet(_hitter.netId.Value, _vTarget, _hitMode, _bServe, VolleyNetworkManager.instance.NetworkTime, ManagerGame.instance.ball.transform.position);
        
        base.BallToNet(_hitter, _vTarget, _hitMode, _bServe);
    }
    
    /// <summary>
    /// Server-side relay. As with CmdBallToTargets, it does not change ball authority, and it uses
    /// channel 0 rather than 3.
    /// </summary>
    [Command]
    private void CmdBallToNet(uint _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        CallRpcBallToNet(_hitter, _vTarget, _hitMode, _bServe, networkTime, ballPosition);
    }

    [ClientRpc]
    private void RpcBallToNet(uint _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        (ManagerNetworkGame.instance.ball as NetworkBall).ballToNet = true;
        // The line above marks ballToNet true on every copy before the echo check, the opposite of
        // the two target hits. The sending copy then drops its echo as in RpcBallToTargets.
        if (ballHitCommand)
        {
            ballHitCommand = false;
            return;
        }

        // Other copies set up the ball from the sent position and replay the hit. CompensateLag
        // receives the sender's network time only after the hit, so it acts on the state the hit
        // has just set.
        ManagerNetworkGame.instance.ball.GetComponent<NetworkBall>().InitRpcHit(ballPosition, _hitMode);
        base.BallToNet(ManagerNetworkGame.instance.GetPlayerByNetId(_hitter), _vTarget, _hitMode, _bServe);
        (ManagerNetworkGame.instance.ball as NetworkBall).CompensateLag(networkTime);
    }    

    // ------------------------- /Ball ---------------------

    // ---------------- service -------------------    
    
    protected override void BallPlayService(PlayerAI _player, int _type)
    {
        base.BallPlayService(_player, _type);
    }


    [Command]
    private void CmdBallPlayService(uint _player, int _type, double networkTime)
    {

    }

    [ClientRpc]
    private void RpcBallPlayService(uint _player, int _type, double networkTime)
    {
    }    

    /// <summary>
    /// Puts the ball in hand locally, then asks the server to repeat it on the other copies.
    /// </summary>
    protected override void SetBallToHand()
    {
        base.SetBallToHand();
        CallCmdSetBallToHand();
    }

    [Command]
    private void CmdSetBallToHand()
    {

        // Runs on the server and broadcasts the request to every client.
        CallRpcSetBallToHand();
    }    

    [ClientRpc]
    private void RpcSetBallToHand()
    {
        // Only copies without authority over this player object apply it; the owning client
        // already did so in SetBallToHand.
        if (!hasAuthority)
            base.SetBallToHand();
    }
    

    // ---------------------- /service -------------

    protected override void UpdateServe()
    {
        // The sync follows the base serve step, so SyncPosition works from the ball position that
        // step has just produced.
        base.UpdateServe();
        (ManagerNetworkGame.instance.ball as NetworkBall).SyncPosition();
    }

    /// <summary>
    /// Reverses the counters: numLocalPlayers only for the local copy, and playerCounter for every
    /// copy, so a player started later receives a lower index again. Destroying any player, local
    /// or remote, also calls PrepareToLeaveGame on the network manager.
    /// </summary>
    void OnDestroy()
    {
        Debug.Log("Player destroyed");
        if (isLocalPlayer)
            numLocalPlayers--;
        playerCounter--;
        VolleyNetworkManager.instance.PrepareToLeaveGame();
    }
    



    /// <summary>
    /// Applies the movement state locally, then relays it so that the other copies of this player
    /// match it.
    /// </summary>
    protected override void SetMoveCurrentState(PlayerAI.MovementState state)
    {
        base.SetMoveCurrentState(state);
        CallCmdSetMoveCurrentState(state);
    }

    [Command]
    void CmdSetMoveCurrentState(PlayerAI.MovementState state)
    {
        // Runs on the server and broadcasts the state to all clients.
        CallRpcSetMoveCurrentState(state);
    }

    [ClientRpc]
    void RpcSetMoveCurrentState(PlayerAI.MovementState state)
    {
        // The owner already set this state, so only non-local copies apply it.
        if(!isLocalPlayer)
            base.SetMoveCurrentState(state);
    }

    /// <summary>
    /// Starts the effect locally with the full delay and sends the delay with the current network
    /// time, so receivers can subtract the transit time.
    /// </summary>
    protected override void DoBigDust(float delay)
    {
        base.DoBigDust(delay);

        CallCmdDoBigDust(delay, VolleyNetworkManager.instance.NetworkTime);
    }

    [Command]
    void CmdDoBigDust(float delay, double networkTime)
    {
        // Relays the delay and the sender's timestamp unchanged.
        CallRpcDoBigDust(delay, networkTime);
    }

    [ClientRpc]
    void RpcDoBigDust(float delay, double networkTime)
    {
        // Copies without authority shorten the delay by the transit time: a 0.5 s delay sent at
        // 20.00 and received at 20.12 becomes 0.38 s, so the dust lands close to the sender's
        // moment. A transit longer than the delay passes a negative value.
        if (!hasAuthority)
        {
            double dt = VolleyNetworkManager.instance.NetworkTime - networkTime;
            base.DoBigDust(delay - (float)dt);
        }
    }

    protected override void BallPlayedService(int _type)
    {
        base.BallPlayedService(_type);
    }

    [Command]
    void CmdBallPlayedService(int _type)
    {
    }

    [ClientRpc]
    void RpcBallPlayedService(int _type)
    {
    }
    
    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
    }

    void UNetVersion() { }

    /// <summary>
    /// Server-side entry point for this command message. It refuses on a process without an active
    /// server, casts the target object, and reads the state as Int32 and then the client id as
    /// packed uint, the order CallCmdSetGameState writes them.
    /// </summary>
    protected static void InvokeCmdCmdSetGameState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetGameState called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdSetGameState((ManagerGame.GameState)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the single vector CallCmdTeamNotifyAttack wrote after the header.
    /// </summary>
    protected static void InvokeCmdCmdTeamNotifyAttack(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTeamNotifyAttack called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdTeamNotifyAttack(reader.ReadVector3());
    }

    /// <summary>
    /// Reads the name, the fade time and the start time, in the order CallCmdCrossFadeAnim writes
    /// them.
    /// </summary>
    protected static void InvokeCmdCmdCrossFadeAnim(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdCrossFadeAnim called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdCrossFadeAnim(reader.ReadString(), reader.ReadSingle(), reader.ReadDouble());
    }

    /// <summary>
    /// Reads the name and then the start time as a double.
    /// </summary>
    protected static void InvokeCmdCmdPlayAnimation(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdPlayAnimation called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdPlayAnimation(reader.ReadString(), reader.ReadDouble());
    }

    /// <summary>
    /// Reads seven values: packed hitter id, low target, high target, mode as Int32, reset flag,
    /// network time and ball position. Any reordering must also be made in CallCmdBallToTargets, or
    /// each later field would be misread.
    /// </summary>
    protected static void InvokeCmdCmdBallToTargets(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBallToTargets called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdBallToTargets(reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadVector3(), (Ball.BallHitMode)reader.ReadInt32(), reader.ReadBoolean(), reader.ReadDouble(), reader.ReadVector3());
    }

    /// <summary>
    /// Same layout as the two-target reader with one target, and with the serve flag in place of
    /// the reset flag.
    /// </summary>
    protected static void InvokeCmdCmdBallToTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBallToTarget called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdBallToTarget(reader.ReadPackedUInt32(), reader.ReadVector3(), (Ball.BallHitMode)reader.ReadInt32(), reader.ReadBoolean(), reader.ReadDouble(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the same six-value layout as BallToTarget, matching CallCmdBallToNet.
    /// </summary>
    protected static void InvokeCmdCmdBallToNet(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBallToNet called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdBallToNet(reader.ReadPackedUInt32(), reader.ReadVector3(), (Ball.BallHitMode)reader.ReadInt32(), reader.ReadBoolean(), reader.ReadDouble(), reader.ReadVector3());
    }

    /// <summary>
    /// The type arrives as a packed uint and is cast back to int; unchecked casts keep the bits, so
    /// a negative type survives the round trip.
    /// </summary>
    protected static void InvokeCmdCmdBallPlayService(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBallPlayService called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdBallPlayService(reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadDouble());
    }

    /// <summary>
    /// The message carries no payload beyond the header, so the command runs with no reads.
    /// </summary>
    protected static void InvokeCmdCmdSetBallToHand(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetBallToHand called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdSetBallToHand();
    }

    /// <summary>
    /// The movement state travels as its Int32 value and is cast back to the enum.
    /// </summary>
    protected static void InvokeCmdCmdSetMoveCurrentState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetMoveCurrentState called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdSetMoveCurrentState((PlayerAI.MovementState)reader.ReadInt32());
    }

    /// <summary>
    /// Reads the float delay and then the double timestamp, matching CallCmdDoBigDust.
    /// </summary>
    protected static void InvokeCmdCmdDoBigDust(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDoBigDust called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdDoBigDust(reader.ReadSingle(), reader.ReadDouble());
    }

    /// <summary>
    /// The type is read as a packed uint and cast back to int, mirroring CallCmdBallPlayedService.
    /// </summary>
    protected static void InvokeCmdCmdBallPlayedService(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBallPlayedService called on client.");
            return;
        }
        ((NetworkPlayer)obj).CmdBallPlayedService((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Client-side sender for CmdSetGameState. It logs an error and stops if no client is running.
    /// On a host, isServer is also true, so the command body runs directly with no message;
    /// otherwise a Command message goes out on channel 0.
    /// </summary>
    public void CallCmdSetGameState(ManagerGame.GameState state, int clientId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetGameState called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetGameState(state, clientId);
            return;
        }
        // The message starts with a reserved short, then the message type, the command id from the
        // static constructor (which picks the invoker on the server) and this object's netId
        // (which picks the target object), followed by the arguments.
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdSetGameState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write((int)state);
        writer.WritePackedUInt32((uint)clientId);
        SendCommandInternal(writer, 0, "CmdSetGameState");
    }

    /// <summary>
    /// Same sender shape; the payload is the one attack vector.
    /// </summary>
    public void CallCmdTeamNotifyAttack(Vector3 v)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTeamNotifyAttack called on server.");
            return;
        }
        if (isServer)
        {
            CmdTeamNotifyAttack(v);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdTeamNotifyAttack);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(v);
        SendCommandInternal(writer, 0, "CmdTeamNotifyAttack");
    }

    /// <summary>
    /// Writes the name, the fade time and the start time in the order InvokeCmdCmdCrossFadeAnim
    /// reads them, on channel 0.
    /// </summary>
    public void CallCmdCrossFadeAnim(string animName, float time, double startTime)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdCrossFadeAnim called on server.");
            return;
        }
        if (isServer)
        {
            CmdCrossFadeAnim(animName, time, startTime);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdCrossFadeAnim);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(animName);
        writer.Write(time);
        writer.Write(startTime);
        SendCommandInternal(writer, 0, "CmdCrossFadeAnim");
    }

    /// <summary>
    /// Payload is the name and the start time; on a host the command runs directly.
    /// </summary>
    public void CallCmdPlayAnimation(string animName, double startTime)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdPlayAnimation called on server.");
            return;
        }
        if (isServer)
        {
            CmdPlayAnimation(animName, startTime);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdPlayAnimation);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(animName);
        writer.Write(startTime);
        SendCommandInternal(writer, 0, "CmdPlayAnimation");
    }

    /// <summary>
    /// The second argument to SendCommandInternal is channel index 3, the same one given in
    /// CmdBallToTargets' attribute, so hit messages share a channel apart from the others.
    /// </summary>
    public void CallCmdBallToTargets(uint netId, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool bReset, double networkTime, Vector3 ballPosition)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBallToTargets called on server.");
            return;
        }
        if (isServer)
        {
            CmdBallToTargets(netId, _vLowTarget, _vHighTarget, _hitMode, bReset, networkTime, ballPosition);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdBallToTargets);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(netId);
        writer.Write(_vLowTarget);
        writer.Write(_vHighTarget);
        writer.Write((int)_hitMode);
        writer.Write(bReset);
        writer.Write(networkTime);
        writer.Write(ballPosition);
        SendCommandInternal(writer, 3, "CmdBallToTargets");
    }

    /// <summary>
    /// Also sent on channel 3, and written in the order InvokeCmdCmdBallToTarget reads: packed id,
    /// target, mode, serve flag, time, position.
    /// </summary>
    public void CallCmdBallToTarget(uint netId, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBallToTarget called on server.");
            return;
        }
        if (isServer)
        {
            CmdBallToTarget(netId, _vTarget, _hitMode, _bServe, networkTime, ballPosition);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdBallToTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(netId);
        writer.Write(_vTarget);
        writer.Write((int)_hitMode);
        writer.Write(_bServe);
        writer.Write(networkTime);
        writer.Write(ballPosition);
        SendCommandInternal(writer, 3, "CmdBallToTarget");
    }

    /// <summary>
    /// Same payload as CallCmdBallToTarget, but sent on channel 0, so net hits travel with the
    /// ordinary messages rather than on channel 3.
    /// </summary>
    public void CallCmdBallToNet(uint _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBallToNet called on server.");
            return;
        }
        if (isServer)
        {
            CmdBallToNet(_hitter, _vTarget, _hitMode, _bServe, networkTime, ballPosition);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdBallToNet);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(_hitter);
        writer.Write(_vTarget);
        writer.Write((int)_hitMode);
        writer.Write(_bServe);
        writer.Write(networkTime);
        writer.Write(ballPosition);
        SendCommandInternal(writer, 0, "CmdBallToNet");
    }

    /// <summary>
    /// The int type is cast to uint so it can be written packed; the reader casts it back.
    /// </summary>
    public void CallCmdBallPlayService(uint _player, int _type, double networkTime)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBallPlayService called on server.");
            return;
        }
        if (isServer)
        {
            CmdBallPlayService(_player, _type, networkTime);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdBallPlayService);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(_player);
        writer.WritePackedUInt32((uint)_type);
        writer.Write(networkTime);
        SendCommandInternal(writer, 0, "CmdBallPlayService");
    }

    /// <summary>
    /// Header only: the command id and netId are enough for the server to run CmdSetBallToHand on
    /// this player.
    /// </summary>
    public void CallCmdSetBallToHand()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetBallToHand called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetBallToHand();
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdSetBallToHand);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdSetBallToHand");
    }

    /// <summary>
    /// Writes the movement enum as its int value, matching InvokeCmdCmdSetMoveCurrentState.
    /// </summary>
    public void CallCmdSetMoveCurrentState(PlayerAI.MovementState state)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetMoveCurrentState called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetMoveCurrentState(state);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdSetMoveCurrentState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write((int)state);
        SendCommandInternal(writer, 0, "CmdSetMoveCurrentState");
    }

    /// <summary>
    /// Writes the float delay and then the double timestamp.
    /// </summary>
    public void CallCmdDoBigDust(float delay, double networkTime)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDoBigDust called on server.");
            return;
        }
        if (isServer)
        {
            CmdDoBigDust(delay, networkTime);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdDoBigDust);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(delay);
        writer.Write(networkTime);
        SendCommandInternal(writer, 0, "CmdDoBigDust");
    }

    /// <summary>
    /// Writes the type packed after the header.
    /// </summary>
    public void CallCmdBallPlayedService(int _type)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBallPlayedService called on server.");
            return;
        }
        if (isServer)
        {
            CmdBallPlayedService(_type);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Command);
        writer.WritePackedUInt32((uint)kCmdCmdBallPlayedService);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)_type);
        SendCommandInternal(writer, 0, "CmdBallPlayedService");
    }

    /// <summary>
    /// Client-side entry point for this RPC: it refuses on a process without an active client and
    /// reads the vector written by CallRpcTeamNotifyAttack.
    /// </summary>
    protected static void InvokeRpcRpcTeamNotifyAttack(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTeamNotifyAttack called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcTeamNotifyAttack(reader.ReadVector3());
    }

    /// <summary>
    /// Reads the seven values in CallRpcBallToTargets' order before RpcBallToTargets decides
    /// whether this copy sent the hit.
    /// </summary>
    protected static void InvokeRpcRpcBallToTargets(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBallToTargets called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcBallToTargets(reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadVector3(), (Ball.BallHitMode)reader.ReadInt32(), reader.ReadBoolean(), reader.ReadDouble(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the six values CallRpcBallToTarget writes; the handler may only store them for later.
    /// </summary>
    protected static void InvokeRpcRpcBallToTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBallToTarget called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcBallToTarget(reader.ReadPackedUInt32(), reader.ReadVector3(), (Ball.BallHitMode)reader.ReadInt32(), reader.ReadBoolean(), reader.ReadDouble(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the name, the fade time and the start time for RpcCrossFadeAnim's offset calculation.
    /// </summary>
    protected static void InvokeRpcRpcCrossFadeAnim(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcCrossFadeAnim called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcCrossFadeAnim(reader.ReadString(), reader.ReadSingle(), reader.ReadDouble());
    }

    /// <summary>
    /// Reads the name and start time for RpcPlayAnimation.
    /// </summary>
    protected static void InvokeRpcRpcPlayAnimation(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcPlayAnimation called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcPlayAnimation(reader.ReadString(), reader.ReadDouble());
    }

    /// <summary>
    /// Reads the net hit's six values in CallRpcBallToNet's order.
    /// </summary>
    protected static void InvokeRpcRpcBallToNet(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBallToNet called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcBallToNet(reader.ReadPackedUInt32(), reader.ReadVector3(), (Ball.BallHitMode)reader.ReadInt32(), reader.ReadBoolean(), reader.ReadDouble(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the packed player id, the packed type cast back to int, and the time.
    /// </summary>
    protected static void InvokeRpcRpcBallPlayService(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBallPlayService called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcBallPlayService(reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), reader.ReadDouble());
    }

    /// <summary>
    /// No payload to read; the header alone names the object.
    /// </summary>
    protected static void InvokeRpcRpcSetBallToHand(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetBallToHand called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcSetBallToHand();
    }

    /// <summary>
    /// Reads the Int32 state and casts it back to the enum.
    /// </summary>
    protected static void InvokeRpcRpcSetMoveCurrentState(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetMoveCurrentState called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcSetMoveCurrentState((PlayerAI.MovementState)reader.ReadInt32());
    }

    /// <summary>
    /// Reads the delay and the sender's timestamp that RpcDoBigDust subtracts.
    /// </summary>
    protected static void InvokeRpcRpcDoBigDust(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDoBigDust called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcDoBigDust(reader.ReadSingle(), reader.ReadDouble());
    }

    /// <summary>
    /// Reads the packed type and casts it back to int.
    /// </summary>
    protected static void InvokeRpcRpcBallPlayedService(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBallPlayedService called on server.");
            return;
        }
        ((NetworkPlayer)obj).RpcBallPlayedService((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Runs once before the class is first used. It assigns each message id and registers its
    /// invoker with NetworkBehaviour, so an incoming message with that id reaches the right static
    /// method. The Call methods write these same fields, so changing an id here changes sender and
    /// receiver together. Each id must stay unique within the class.
    /// </summary>
    static NetworkPlayer()
    {
        NetworkPlayer.kCmdCmdSetGameState = -1498305556;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdSetGameState, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdSetGameState));
        NetworkPlayer.kCmdCmdTeamNotifyAttack = 2038531293;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdTeamNotifyAttack, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdTeamNotifyAttack));
        NetworkPlayer.kCmdCmdCrossFadeAnim = -1584779650;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdCrossFadeAnim, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdCrossFadeAnim));
        NetworkPlayer.kCmdCmdPlayAnimation = 561778209;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdPlayAnimation, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdPlayAnimation));
        NetworkPlayer.kCmdCmdBallToTargets = -1102412231;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdBallToTargets, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdBallToTargets));
        NetworkPlayer.kCmdCmdBallToTarget = -1559582342;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdBallToTarget, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdBallToTarget));
        NetworkPlayer.kCmdCmdBallToNet = 1923457620;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdBallToNet, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdBallToNet));
        NetworkPlayer.kCmdCmdBallPlayService = -11159405;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdBallPlayService, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdBallPlayService));
        NetworkPlayer.kCmdCmdSetBallToHand = 1977732572;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdSetBallToHand, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdSetBallToHand));
        NetworkPlayer.kCmdCmdSetMoveCurrentState = -1598169028;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdSetMoveCurrentState, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdSetMoveCurrentState));
        NetworkPlayer.kCmdCmdDoBigDust = -1751942984;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdDoBigDust, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdDoBigDust));
        NetworkPlayer.kCmdCmdBallPlayedService = 22840212;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkPlayer), NetworkPlayer.kCmdCmdBallPlayedService, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeCmdCmdBallPlayedService));
        NetworkPlayer.kRpcRpcTeamNotifyAttack = 1667841203;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcTeamNotifyAttack, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcTeamNotifyAttack));
        NetworkPlayer.kRpcRpcBallToTargets = 1483984419;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcBallToTargets, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcBallToTargets));
        NetworkPlayer.kRpcRpcBallToTarget = -1476150192;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcBallToTarget, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcBallToTarget));
        NetworkPlayer.kRpcRpcCrossFadeAnim = 1001617000;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcCrossFadeAnim, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcCrossFadeAnim));
        NetworkPlayer.kRpcRpcPlayAnimation = -1146792437;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcPlayAnimation, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcPlayAnimation));
        NetworkPlayer.kRpcRpcBallToNet = 330526526;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcBallToNet, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcBallToNet));
        NetworkPlayer.kRpcRpcBallPlayService = -1270043139;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcBallPlayService, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcBallPlayService));
        NetworkPlayer.kRpcRpcSetBallToHand = 269161926;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcSetBallToHand, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcSetBallToHand));
        NetworkPlayer.kRpcRpcSetMoveCurrentState = 1829245094;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcSetMoveCurrentState, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcSetMoveCurrentState));
        NetworkPlayer.kRpcRpcDoBigDust = 950093218;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcDoBigDust, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcDoBigDust));
        NetworkPlayer.kRpcRpcBallPlayedService = 1416349310;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkPlayer), NetworkPlayer.kRpcRpcBallPlayedService, new NetworkBehaviour.CmdDelegate(NetworkPlayer.InvokeRpcRpcBallPlayedService));
        NetworkCRC.RegisterBehaviour("NetworkPlayer", 0);
    }
    

    
	/// <summary>
	/// Server-side sender. It logs an error and stops when no server is active. The header mirrors
	/// the command messages but uses the Rpc message type, and SendRPCInternal delivers it to
	/// clients on channel 0.
	/// </summary>
	public void CallRpcTeamNotifyAttack(UnityEngine.Vector3 v)
	{
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTeamNotifyAttack called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcTeamNotifyAttack);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(v);
        SendRPCInternal(writer, 0, "RpcTeamNotifyAttack");
    }



    /// <summary>
    /// Written in the order InvokeRpcRpcBallToTargets reads and sent on channel 3, matching the
    /// ClientRpc attribute on RpcBallToTargets.
    /// </summary>
    public void CallRpcBallToTargets(uint netId, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool bReset, double networkTime, Vector3 ballPosition)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBallToTargets called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcBallToTargets);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(netId);
        writer.Write(_vLowTarget);
        writer.Write(_vHighTarget);
        writer.Write((int)_hitMode);
        writer.Write(bReset);
        writer.Write(networkTime);
        writer.Write(ballPosition);
        SendRPCInternal(writer, 3, "RpcBallToTargets");
    }



    /// <summary>
    /// Also sent on channel 3; the payload matches the command that triggered it field for field.
    /// </summary>
    public void CallRpcBallToTarget(uint netId, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBallToTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcBallToTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(netId);
        writer.Write(_vTarget);
        writer.Write((int)_hitMode);
        writer.Write(_bServe);
        writer.Write(networkTime);
        writer.Write(ballPosition);
        SendRPCInternal(writer, 3, "RpcBallToTarget");
    }

    /// <summary>
    /// Forwards the sender's start time untouched, so remote copies measure the delay from the
    /// original start.
    /// </summary>
    public void CallRpcCrossFadeAnim(string animName, float time, double startTime)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcCrossFadeAnim called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcCrossFadeAnim);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(animName);
        writer.Write(time);
        writer.Write(startTime);
        SendRPCInternal(writer, 0, "RpcCrossFadeAnim");
    }

    /// <summary>
    /// Payload is the name and the original start time.
    /// </summary>
    public void CallRpcPlayAnimation(string animName, double startTime)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcPlayAnimation called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcPlayAnimation);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(animName);
        writer.Write(startTime);
        SendRPCInternal(writer, 0, "RpcPlayAnimation");
    }

    /// <summary>
    /// Sent on channel 0, unlike the other two hit RPCs, matching CallCmdBallToNet.
    /// </summary>
    public void CallRpcBallToNet(uint _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe, double networkTime, Vector3 ballPosition)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBallToNet called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcBallToNet);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(_hitter);
        writer.Write(_vTarget);
        writer.Write((int)_hitMode);
        writer.Write(_bServe);
        writer.Write(networkTime);
        writer.Write(ballPosition);
        SendRPCInternal(writer, 0, "RpcBallToNet");
    }

    /// <summary>
    /// The type is written packed after a cast to uint, in the order InvokeRpcRpcBallPlayService
    /// reads.
    /// </summary>
    public void CallRpcBallPlayService(uint _player, int _type, double networkTime)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBallPlayService called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcBallPlayService);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(_player);
        writer.WritePackedUInt32((uint)_type);
        writer.Write(networkTime);
        SendRPCInternal(writer, 0, "RpcBallPlayService");
    }

    /// <summary>
    /// Header only, like its command.
    /// </summary>
    public void CallRpcSetBallToHand()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetBallToHand called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcSetBallToHand);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcSetBallToHand");
    }

    /// <summary>
    /// The state goes out as its int value.
    /// </summary>
    public void CallRpcSetMoveCurrentState(PlayerAI.MovementState state)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetMoveCurrentState called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcSetMoveCurrentState);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write((int)state);
        SendRPCInternal(writer, 0, "RpcSetMoveCurrentState");
    }

    /// <summary>
    /// Forwards the original delay and timestamp; each receiver subtracts its own transit time.
    /// </summary>
    public void CallRpcDoBigDust(float delay, double networkTime)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDoBigDust called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcDoBigDust);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(delay);
        writer.Write(networkTime);
        SendRPCInternal(writer, 0, "RpcDoBigDust");
    }

    /// <summary>
    /// The type is written packed after the header.
    /// </summary>
    public void CallRpcBallPlayedService(int _type)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBallPlayedService called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write(MsgType.Rpc);
        writer.WritePackedUInt32((uint)kRpcRpcBallPlayedService);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)_type);
        SendRPCInternal(writer, 0, "RpcBallPlayedService");
    }

    /// <summary>
    /// Writes no fields of its own to the sync stream; serialization and deserialization both defer
    /// to the base class, so the two stay in step.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return base.OnSerialize(writer, forceAll);
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
    
    /// <summary>
    /// Message ids, one per command and per RPC, assigned in the static constructor and written
    /// into each outgoing message.
    /// </summary>
    static int kCmdCmdSetGameState;
    static int kCmdCmdTeamNotifyAttack;
    static int kRpcRpcTeamNotifyAttack;
    static int kCmdCmdCrossFadeAnim;
    static int kCmdCmdPlayAnimation;
    static int kCmdCmdBallToTargets;
    static int kRpcRpcBallToTargets;
    static int kCmdCmdBallToTarget;
    static int kRpcRpcBallToTarget;
    static int kRpcRpcCrossFadeAnim;
    static int kRpcRpcPlayAnimation;
    static int kCmdCmdBallToNet;
    static int kRpcRpcBallToNet;
    static int kCmdCmdBallPlayService;
    static int kRpcRpcBallPlayService;
    static int kCmdCmdSetBallToHand;
    static int kRpcRpcSetBallToHand;
    static int kCmdCmdSetMoveCurrentState;
    static int kRpcRpcSetMoveCurrentState;
    static int kCmdCmdDoBigDust;
    static int kRpcRpcDoBigDust;
    static int kCmdCmdBallPlayedService;
    static int kRpcRpcBallPlayedService;

}
