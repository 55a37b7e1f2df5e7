/*
 * Keeps one volleyball consistent across networked peers: the peer with authority runs the
 * inherited Ball physics and streams its position, while every other peer eases toward the
 * received positions or plays a scripted serve rise. Each state change (valid, stop physics,
 * ignore, last blocked, last hitter, trail removal, serve position) is applied locally first, then
 * sent as a Command to the server, which rebroadcasts it as a ClientRpc that the originating peer
 * skips. A block sends the blocker's post-block position, previous position and speed; the server
 * switches ball authority and rebroadcasts, and the peer holding authority replays the block from
 * those values, either at once or when OnStartAuthority fires. The Call, Invoke and static
 * constructor members at the end carry the wire format: arguments are packed under per-method ids
 * that the static constructor binds to handlers, so each argument list must be written and read in
 * the same order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class NetworkBall : Ball
{
    #region Classes

    /*******************************************************************************************************/
    private volatile NewPositionParams posParams = null;    // client receives these params from server

    /// <summary>
    /// Holds a block received by RpcBlock while this peer may not yet own the ball. ProcessBlock
    /// consumes it, and Reset returns it to the empty state, where networkTime is double.MinValue
    /// and hitter is the no-hitter sentinel.
    /// </summary>
    private class BlockParams
    {
        public Vector3 position;
        public Vector3 positionOld;
        public Vector3 speed;
        public double networkTime;
        public uint hitter;

        public BlockParams()
        {
        }
        public void Reset()
        {
            position = Vector3.zero;
            positionOld = Vector3.zero;
            speed = Vector3.zero;
            networkTime = double.MinValue;
            hitter = NullHitterNetId;
        }
    }

    /// <summary>
    /// One instance is reused: RpcBlock overwrites its fields and ProcessBlock resets it, so only
    /// the most recent unprocessed block is kept.
    /// </summary>
    private BlockParams blockParams = new BlockParams();

    /// <summary>
    /// Minimum gap between position sends in SyncPosition, in the same units as
    /// VolleyNetworkManager.NetworkTime. The check is strictly greater-than, so at 0.1 a send
    /// happens only once more than 0.1 has passed.
    /// </summary>
    public double SendInterval = 0.1;
    /// <summary>
    /// Network time of the last position send, written by SetLastSendTime. It starts at 0, so the
    /// first SyncPosition sends as soon as NetworkTime exceeds SendInterval.
    /// </summary>
    private double lastSendTime;
    /// <summary>
    /// Sentinel for "no last hitter". A null PlayerAI cannot go over the wire, so it is sent as
    /// uint.MaxValue and mapped back to null in RpcSetLastHitter and CmdNotifyBallCollision.
    /// </summary>
    private const uint NullHitterNetId = uint.MaxValue;

    /// <summary>
    /// Set by Block just before CmdBlaock is sent, so this peer ignores the RpcBlock echo of its
    /// own block; RpcBlock clears it when that echo arrives.
    /// </summary>
    private bool blockCommand = false;

    /// <summary>
    /// Snapshot of one RpcSetPositionParams message: the position, the network time and the step,
    /// hit-time and target values, copied through unchanged.
    /// </summary>
    private class NewPositionParams
    {
        public Vector3 position_;
        public double networkTime;
        public float stepH;
        public float hitTimeH;
        public float stepL;
        public float hitTimeL;
        public float targetsPerc;

        public NewPositionParams()
        {
        }

        public void Reset()
        {
            position_ = Vector3.zero;
            networkTime = 0;
            stepH = 0;
            hitTimeH = 0;
            stepL = 0;
            hitTimeL = 0;
            targetsPerc = 0;
        }
    }

    #endregion

    int LerpDelay = 10;                        // Integer Value Delays the update of the balls position to balance lag / forward balls position in time.
    private bool networkDebug = true;                  // Red Sphere at Server Ball Position in Editor View

    /// <summary>
    /// True while a block stored by RpcBlock waits for this peer to gain authority;
    /// OnStartAuthority checks it and ProcessBlock clears it.
    /// </summary>
    private bool blockCommandReceived = false;
    private bool setServePosition = false;
    /// <summary>
    /// Marks that this peer sent CmdSetStopPhysics itself, so RpcSetStopPhysics drops that one echo
    /// and clears the mark instead of applying the value a second time.
    /// </summary>
    private bool setStopPhysics = false;
    /// <summary>
    /// Lets one collision with a Net-tagged collider through OnCollisionEnter. While it is false
    /// such collisions are dropped, and any collision that passes resets it to false.
    /// </summary>
    public bool ballToNet = false;
    public bool updateBallService = false;

    /// <summary>
    /// Set on every authoritative FixedUpdate. After authority is lost it makes LerpPosition run
    /// the extrapolated handoff glide once before ordinary smoothing resumes.
    /// </summary>
    public bool flag_AuthorityHandoff = false;
    /// <summary>
    /// Arms CalculateAuthorityHandoffOvershoot for a single call; that method clears it after
    /// pushing position_NA forward.
    /// </summary>
    public bool flag_AuthorityHandoffCalculatePosition = false;
    /// <summary>
    /// position_NA and positionOld_NA hold the two latest sent or received positions; their
    /// difference is the per-update motion used to extrapolate the overshoot.
    /// </summary>
    Vector3 position_NA = new Vector3();
    Vector3 positionOld_NA = new Vector3();
    /// <summary>
    /// Counts FixedUpdate steps spent in the handoff glide; it is compared against LerpDelay and
    /// reset to 0 when the glide ends.
    /// </summary>
    int lerpDelayCounter = 0;
    Vector3 lerpDelayDirection = new Vector3();
    /// <summary>
    /// The serve rise has two gates: RpcAllowServeMode sets the allowed flag on peers without
    /// authority, and RpcActivateServeLerp needs that flag, consumes it and sets the activated flag
    /// that FixedUpdate checks.
    /// </summary>
    private bool flag_ServeLerpAllowed = false;
    private bool flag_ServeLerpActivated = false;
    /// <summary>
    /// Serve animation phase: 1 rises from servePos1 to servePos2, 2 settles to servePos3, and 0 or
    /// 3 leave the transform untouched in ServeLerp.
    /// </summary>
    int servePhase = 0;
    Vector3 servePos1 = new Vector3();
    Vector3 servePos2 = new Vector3();
    Vector3 servePos3 = new Vector3();
    float serveTimer = 0;
    /// <summary>
    /// Latest serve position from RpcSetServePosition on a peer without authority;
    /// RpcActivateServeLerp builds all three serve points from it.
    /// </summary>
    Vector3 servePosUpdate = new Vector3();
    /// <summary>
    /// Last position received in RpcSetPosition, drawn as a debug gizmo.
    /// </summary>
    Vector3 remotePosition = new Vector3();

    /// <summary>
    /// Message ids for each Command and ClientRpc, set once in the static constructor. Call methods
    /// write them into outgoing messages and registration maps them back to the Invoke handlers, so
    /// the same value must be used in both places.
    /// </summary>
    private static int kCmdCmdAllowServeMode;
    private static int kRpcRpcAllowServeMode;
    private static int kCmdCmdActivateServeLerp;
    private static int kRpcRpcActivateServeLerp;
    private static int kCmdCmdSetPosition;
    private static int kRpcRpcSetPosition;
    private static int kCmdCmdSetPositionParams;
    private static int kRpcRpcSetPositionParams;
    private static int kCmdCmdNotifyBallCollision;
    private static int kCmdCmdSetValid;
    private static int kCmdCmdSetStopPhysics;
    private static int kCmdCmdSetIgnoreBall;
    private static int kCmdCmdSetLastBlocked;
    private static int kCmdCmdSetLastHitter;
    private static int kRpcRpcSetValid;
    private static int kRpcRpcSetStopPhysics;
    private static int kRpcRpcSetIgnoreBall;
    private static int kRpcRpcSetLastBlocked;
    private static int kRpcRpcSetLastHitter;
    private static int kCmdCmdBlaock;
    private static int kRpcRpcBlock;
    private static int kCmdCmdTrailRemove;
    private static int kRpcRpcTrailRemove;
    private static int kCmdCmdSetServePosition;
    private static int kRpcRpcSetServePosition;


    /// <summary>
    /// Inverse of the inherited stopPhysics flag.
    /// </summary>
    public bool doPhysics
    {
        get
        {
            return !stopPhysics;
        }
    }

    void OnDrawGizmos()
    {
        // Draws a red sphere of radius 0.1 at remotePosition, so the last received position can be
        // compared with the smoothed transform in the Scene view.
        if (networkDebug)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(remotePosition, 0.1f);
        }
    }

    void Start()
    {
    }

    public override void OnStartClient()
    {
        Debug.Log("NetworkBall::OnStartClient()");
        // Registers this ball with the game manager before base setup runs, then starts it as not
        // valid; the SetValid override also relays that to other peers if this peer already has
        // authority.
        ManagerNetworkGame.instance.SetBallObject(gameObject);
        base.OnStartClient();
        SetValid(false);
    }

    /// <summary>
    /// Extends position_NA by one more step along its last motion, then disarms itself. Example:
    /// positionOld_NA (0,1,0) and position_NA (0,2,0) give distVector (0,1,0) and a new position_NA
    /// of (0,3,0). It does nothing unless flag_AuthorityHandoffCalculatePosition is set.
    /// </summary>
    public void CalculateAuthorityHandoffOvershoot()
    {
        if (flag_AuthorityHandoffCalculatePosition)
        {
            Vector3 distVector = this.position_NA - this.positionOld_NA;
            this.position_NA += distVector * 1f;
            flag_AuthorityHandoffCalculatePosition = false;
        }
    }

    public void ForceServeModeOff()
    {
        Debug.Log("Force Serve Mode Off");
    }

    /// <summary>
    /// Only the authority peer starts this relay. The server rebroadcasts it, and RpcAllowServeMode
    /// acts only on peers without authority, so the sender itself never sets flag_ServeLerpAllowed.
    /// </summary>
    public void AllowServeMode()
    {
        if (hasAuthority)
        {
            CallCmdAllowServeMode();
        }
    }

    /// <summary>
    /// Server side of the relay: it only rebroadcasts the message to clients on the same channel 0.
    /// </summary>
    [Command(channel = 0)]
    void CmdAllowServeMode()
    {
        CallRpcAllowServeMode();
    }

    [ClientRpc(channel = 0)]
    void RpcAllowServeMode()
    {
        if (hasAuthority == false)
        {
            Debug.Log("Allow Serve Mode");
            flag_ServeLerpAllowed = true;
        }
    }

    /// <summary>
    /// Unlike AllowServeMode, this sends whether or not the peer has authority; the receiving side
    /// decides whether to act.
    /// </summary>
    public void ActivateServeLerp()
    {
        CallCmdActivateServeLerp();
    }

    [Command(channel = 0)]
    void CmdActivateServeLerp()
    {
        CallRpcActivateServeLerp();
    }

    [ClientRpc(channel = 0)]
    void RpcActivateServeLerp()
    {
        // Runs once per allow: the flag set by RpcAllowServeMode is consumed here, so a second
        // activation without a new allow is ignored.
        if (hasAuthority == false && flag_ServeLerpAllowed)
        {
            Debug.Log("Activate Serve");

            // Serve path built from servePosUpdate: servePos2 is 4 units above it and servePos3 2
            // units above. Example: servePosUpdate (1,3,0) gives (1,3,0), (1,7,0) and (1,5,0).
            servePos1 = this.servePosUpdate;
            servePos2 = this.servePosUpdate;
            servePos2.y = servePos2.y + 4f;
            servePos3 = this.servePosUpdate;
            servePos3.y = servePos3.y + 2;

            servePhase = 1;
            flag_ServeLerpActivated = true;
            flag_ServeLerpAllowed = false;
        }
    }

    /// <summary>
    /// The authority peer simulates, publishes its position and arms the handoff flag, so a later
    /// loss of authority starts with the handoff glide; any serve animation left running is
    /// cancelled because physics now drives the ball. Peers without authority never run base
    /// physics and only move the transform, either along the serve animation or by easing toward
    /// the last received position.
    /// </summary>
    public override void FixedUpdate()
    {
        if (hasAuthority)
        {
            base.FixedUpdate();
            SyncPosition();
            flag_AuthorityHandoff = true;
            if (flag_ServeLerpActivated)
            {
                ResetServeLerp();
            }
            return;
        }
        else
        {
            if (flag_ServeLerpActivated)
            {
                ServeLerp();
            }
            else
            {
                LerpPosition();
            }
        }
    }

    /// <summary>
    /// serveTimer advances by Time.deltaTime each fixed step, so each phase lasts a little over one
    /// second of game time; Vector3.Lerp clamps t at 1, so the small overshoot past 1 just holds
    /// the end point. With a 0.02 step, phase 1 ends on the first step where the timer passes 1,
    /// about 50 steps in.
    /// </summary>
    void ServeLerp()
    {
        switch (servePhase)
        {
            case 1:
                serveTimer += Time.deltaTime * 1;
                this.transform.position = Vector3.Lerp(servePos1, servePos2, serveTimer);
                if (serveTimer > 1f)
                {
                    // The timer restarts so phase 2 also interpolates from its start point.
                    servePhase = 2;
                    serveTimer = 0;
                }
                break;
            case 2:
                serveTimer += Time.deltaTime * 1;
                this.transform.position = Vector3.Lerp(servePos2, servePos3, serveTimer);
                if (serveTimer > 1f)
                {
                    // Phase 3 has no case, so the transform stays where phase 2 left it until
                    // ResetServeLerp clears the activated flag.
                    servePhase = 3;
                }
                break;
        }
    }

    /// <summary>
    /// Returns the serve animation to idle; it is called when this peer has authority, from
    /// FixedUpdate or OnStartAuthority.
    /// </summary>
    void ResetServeLerp()
    {
        Debug.Log("ResetServeLerp()");
        servePhase = 0;
        serveTimer = 0;
        flag_ServeLerpActivated = false;
    }

    /// <summary>
    /// Has two modes. Normally it eases the transform toward position by Time.deltaTime * 9 *
    /// inverse game speed each step; with a 0.02 step and an inverse speed of 1 that is 0.18,
    /// closing 18% of the remaining gap per step. Right after a loss of authority it instead glides
    /// toward an extrapolated point for LerpDelay steps.
    /// </summary>
    void LerpPosition()
    {
        if (flag_AuthorityHandoff == false)
        {
            this.transform.position = Vector3.Lerp(this.transform.position, position, Time.deltaTime * 9f * ManagerVolleyGame.instance().GetGameSpeedInverse());
        }
        else
        {
            // Only non-host peers do the glide; the host drops the handoff flag at once and
            // returns to ordinary easing on its next step.
            if (ManagerMenu.instance.isHost == false)
            {
                lerpDelayCounter++;
                if (lerpDelayCounter == 1)
                {
                    // Computed only on the first glide step: the target lies three steps of the
                    // last received motion beyond position. Example: positionOld (0,3,0) and
                    // position (0,2.5,0) give direction (0,-0.5,0) and target (0,1,0). This
                    // overwrites any position_NA set earlier, including by
                    // CalculateAuthorityHandoffOvershoot.
                    lerpDelayDirection = position - positionOld;
                    position_NA = position + (lerpDelayDirection * 3f);
                }
                // Eases much more slowly than normal, 0.5 instead of 9, so with a 0.02 step the
                // ball covers only about 1% of the gap per step during the glide.
                this.transform.position = Vector3.Lerp(this.transform.position, position_NA, Time.deltaTime * .5f * ManagerVolleyGame.instance().GetGameSpeedInverse());
                // With LerpDelay at 10 the glide lasts ten FixedUpdate steps; the counter then
                // resets for the next handoff.
                if (lerpDelayCounter >= LerpDelay)
                {
                    flag_AuthorityHandoff = false;
                    lerpDelayCounter = 0;
                }
            }
            else
            {
                flag_AuthorityHandoff = false;
            }
        }
    }

    protected override void SetPosition()
    {
        base.SetPosition();
    }

    public void SetLastSendTime()
    {
        lastSendTime = VolleyNetworkManager.instance.NetworkTime;
    }

    /// <summary>
    /// Throttles position sends by network time. Example: lastSendTime 5.00 and NetworkTime 5.12
    /// give 0.12 &gt; 0.1, so the position goes out and lastSendTime becomes 5.12; at 5.18 the gap
    /// is 0.06 and nothing is sent. The sender also shifts its own position_NA history to match
    /// what receivers hold.
    /// </summary>
    public void SyncPosition()
    {
        if (VolleyNetworkManager.instance.NetworkTime - lastSendTime > SendInterval)
        {
            CallCmdSetPosition(this.transform.position);
            SetLastSendTime();
            positionOld_NA = position_NA;
            position_NA = this.transform.position;
        }
    }

    /// <summary>
    /// Position traffic uses channel 2, in both the attribute and the Call methods, while most
    /// other messages here use channel 0.
    /// </summary>
    [Command(channel = 2)]
    void CmdSetPosition(Vector3 position_)
    {
        CallRpcSetPosition(position_);
    }

    [ClientRpc(channel = 2)]
    void RpcSetPosition(Vector3 position_)
    {
        // The authority peer already moved the ball itself, so it ignores its own echo.
        if (hasAuthority == false)
        {
            // Both histories shift: the _NA pair feeds overshoot extrapolation, and position and
            // positionOld feed LerpPosition and its handoff direction.
            positionOld_NA = position_NA;
            position_NA = position_;

            positionOld = position;
            position = position_;
            remotePosition = position;
        }
    }

    [Command(channel = 2)]
    void CmdSetPositionParams(Vector3 position_, double networkTime, float stepH, float hitTimeH, float stepL, float hitTimeL, float targetsPerc)
    {
        Debug.Log("CmdSetPositionParams");
        CallRpcSetPositionParams(position_, networkTime, stepH, hitTimeH, stepL, hitTimeL, targetsPerc);
    }

    [ClientRpc(channel = 2)]
    void RpcSetPositionParams(Vector3 position_, double networkTime, float stepH, float hitTimeH, float stepL, float hitTimeL, float targetsPerc)
    {
        Debug.Log("RpcSetPositionParams");
        // Accepted only on peers without authority while the ball is valid; otherwise the message
        // is dropped and posParams keeps its previous reference.
        if (hasAuthority == false && validBall)
        {
            posParams = new NewPositionParams();
            posParams.position_ = position_;
            posParams.networkTime = networkTime;
            posParams.stepH = stepH;
            posParams.hitTimeH = hitTimeH;
            posParams.stepL = stepL;
            posParams.hitTimeL = hitTimeL;
            posParams.targetsPerc = targetsPerc;
        }
    }

    [Client]
    public void CompensateLag(double networkTime)
    {
        // Returns with a warning when this process has no active client, as the [Client] attribute
        // requires.
        if (!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void NetworkBall::CompensateLag(System.Double)' called on server");
            return;
        }
    }

    /// <summary>
    /// Prepares the position history for a hit, and positionOld always becomes balPosition. A serve
    /// takes position from the current transform and calls the base SetServePosition directly, so
    /// nothing is sent over the network; attacks and every other mode set position to balPosition,
    /// and attacks only add log lines.
    /// </summary>
    public void InitRpcHit(Vector3 balPosition, BallHitMode hitMode)
    {
        Debug.Log("InitRpcHit");
        positionOld = balPosition;
        switch (hitMode)
        {
            case BallHitMode.SERVE:
                position = this.transform.position;
                base.SetServePosition(position, true);
                break;
            case BallHitMode.ATTACK:
            case BallHitMode.ATTACK_SUPER:
                Debug.Log("InitRpcHit() - Attack");
                Debug.Log("servePhase = " + servePhase);
                position = balPosition;
                break;
            default:
                position = balPosition;
                break;
        }
    }

    public override void OnStopAuthority()
    {
        Debug.Log("Authority stopped");
    }

    /// <summary>
    /// Gaining authority cancels any serve animation and replays a block that RpcBlock stored while
    /// this peer lacked authority, before telling the game manager.
    /// </summary>
    public override void OnStartAuthority()
    {
        Debug.Log("Authority started");
        if (flag_ServeLerpActivated)
        {
            ResetServeLerp();
        }
        // Covers RpcBlock arriving before authority. When authority comes first, RpcBlock runs
        // ProcessBlock itself, so either arrival order replays the block once.
        if (blockCommandReceived)
        {
            ProcessBlock(blockParams);
        }
        ManagerNetworkGame.instance.NotifyLocalAuthority();
    }

    protected override void NotifyBallCollision(PlayerAI _lastHitter, Vector3 _position, string _tag)
    {
        CallCmdNotifyBallCollision(_lastHitter == null ? NullHitterNetId : _lastHitter.netId.Value, _position, _tag);
    }

    [Command]
    void CmdNotifyBallCollision(uint _netId, Vector3 _position, string _tag)
    {
        // Runs on the server, which resolves the id to a player and passes the collision details
        // to the game manager.
        ManagerNetworkGame.instance.NotifyBallCollision(ManagerNetworkGame.instance.GetPlayerByNetId(_netId), _position, _tag);
    }

    /// <summary>
    /// Same pattern as the other setters below: the value is applied locally through the base class
    /// first, then sent only from the authority peer, whose Rpc handler does not apply it again.
    /// </summary>
    protected override void SetValid(bool valid)
    {
        base.SetValid(valid);
        if (hasAuthority)
        {
            CallCmdSetValid(valid);
        }
    }

    /// <summary>
    /// Unlike the other setters, the echo is recognised by setStopPhysics instead of hasAuthority;
    /// the mark is set before the command is sent, so it is in place when the echo returns.
    /// </summary>
    public override void SetStopPhysics(bool stop)
    {
        base.SetStopPhysics(stop);
        if (hasAuthority)
        {
            setStopPhysics = true;
            CallCmdSetStopPhysics(stop);
        }
    }

    protected override void SetIgnoreBall(bool ignore)
    {
        base.SetIgnoreBall(ignore);
        if (hasAuthority)
        {
            CallCmdSetIgnoreBall(ignore);
        }
    }

    protected override void SetLastBlocked(bool blocked)
    {
        base.SetLastBlocked(blocked);
        if (hasAuthority)
        {
            CallCmdSetLastBlocked(blocked);
        }
    }

    protected override void SetLastHitter(PlayerAI hitter)
    {
        base.SetLastHitter(hitter);
        if (hasAuthority)
        {
            // A null hitter becomes the sentinel; any other hitter sends its netId value.
            if (hitter == null)
            {
                CallCmdSetLastHitter(NullHitterNetId);
            }
            else
            {
                CallCmdSetLastHitter(hitter.netId.Value);
            }
        }
    }

    /// <summary>
    /// Each of these Commands only rebroadcasts its argument to clients; the server adds no checks
    /// of its own.
    /// </summary>
    [Command]
    void CmdSetValid(bool valid)
    {
        CallRpcSetValid(valid);
    }

    [Command]
    void CmdSetStopPhysics(bool stop)
    {
        CallRpcSetStopPhysics(stop);
    }

    [Command]
    void CmdSetIgnoreBall(bool ignore)
    {
        CallRpcSetIgnoreBall(ignore);
    }

    [Command]
    void CmdSetLastBlocked(bool blocked)
    {
        CallRpcSetLastBlocked(blocked);
    }

    [Command]
    void CmdSetLastHitter(uint hitter)
    {
        CallRpcSetLastHitter(hitter);
    }

    [ClientRpc]
    void RpcSetValid(bool valid)
    {
        // The authority peer applied the value before sending, so only the other peers apply it
        // here.
        if (!hasAuthority)
        {
            base.SetValid(valid);
        }
    }

    [ClientRpc]
    void RpcSetStopPhysics(bool stop)
    {
        // The peer that sent the command clears its mark on the echo and keeps its local value;
        // every other peer applies it, with or without authority. Example: the authority calls
        // SetStopPhysics(true), raises the mark and sends; its own echo clears the mark, while the
        // other peer stops its physics.
        if (!setStopPhysics)
        {
            base.SetStopPhysics(stop);
        }
        else
        {
            setStopPhysics = false;
        }
    }

    [ClientRpc]
    void RpcSetIgnoreBall(bool ignore)
    {
        if (!hasAuthority)
        {
            base.SetIgnoreBall(ignore);
        }
    }

    [ClientRpc]
    void RpcSetLastBlocked(bool blocked)
    {
        if (!hasAuthority)
        {
            base.SetLastBlocked(blocked);
        }
    }

    [ClientRpc]
    void RpcSetLastHitter(uint hitter)
    {
        if (!hasAuthority)
        {
            // Any id other than the sentinel is resolved to a player through the game manager.
            if (hitter == NullHitterNetId)
            {
                base.SetLastHitter(null);
            }
            else
            {
                base.SetLastHitter(ManagerNetworkGame.instance.GetPlayerByNetId(hitter));
            }
        }
    }

    /// <summary>
    /// Public entry point to the inherited SetPosition, which is protected.
    /// </summary>
    public void SetPositionToTransform()
    {
        Debug.Log("SetPositionToTransform");
        base.SetPosition();
    }

    /// <summary>
    /// A single Net-tagged contact drops the whole collision while ballToNet is false; otherwise
    /// the collision passes and ballToNet is cleared, so each time it is set it lets one collision
    /// through. The authority peer runs the base collision response and, if physics is still
    /// running afterwards, reports the collision, stops physics and marks the ball not valid, all
    /// sent on to other peers. Other peers only play a sound.
    /// </summary>
    protected override void OnCollisionEnter(Collision collision)
    {
        foreach (ContactPoint contact in collision.contacts)
        {
            if (contact.otherCollider.tag == "Net")
            {
                if (ballToNet == false)
                {
                    return;
                }
            }
        }

        ballToNet = false;
        if (hasAuthority == true)
        {
            base.OnCollisionEnter(collision);
            if (!stopPhysics)
            {
                // The collision is reported before physics stops; once physics is stopped, later
                // contacts fail the stopPhysics check and are not reported again until physics is
                // restarted.
                NotifyBallCollision(lastHitter, position, collision.collider.tag);
                SetStopPhysics(true);
                SetValid(false);
            }
        }
        else
        {
            // A new weak hit sound starts only when none is playing, so rapid contacts do not cut
            // each other off; the chosen clip is also saved to AudioReplay.
            if (!GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().clip = ballSoundsWeak.GetRandomSound();
                GetComponent<AudioSource>().Play();
                gameObject.GetComponent<AudioReplay>().SaveAudio(GetComponent<AudioSource>().clip);
            }
        }
    }

    /// <summary>
    /// Ongoing contact is handled only where physics runs, on the authority peer.
    /// </summary>
    protected override void OnCollisionStay(Collision collision)
    {
        if (hasAuthority == true)
        {
            base.OnCollisionStay(collision);
        }
    }

    /// <summary>
    /// On the server, switches ball authority through the game manager by passing the inverse of
    /// fromHost (the blocker's isServer), then rebroadcasts the block state without fromHost.
    /// Example: a block made on the host sends fromHost true, so SwitchBallAuthority receives
    /// false.
    /// </summary>
    [Command]
    void CmdBlaock(uint _hitter, double networkTime, Vector3 position, Vector3 positionOld, Vector3 speed, bool fromHost)
    {
        Debug.Log("CmdBlock");
        ManagerNetworkGame.instance.SwitchBallAuthority(!fromHost);
        CallRpcBlock(_hitter, networkTime, position, positionOld, speed);
    }

    [ClientRpc]
    void RpcBlock(uint _hitter, double networkTime, Vector3 position, Vector3 positionOld, Vector3 speed)
    {
        Debug.Log("RPCBlock");
        // The blocking peer set blockCommand before sending, so it swallows this echo; its own
        // state already holds the block from base.Block.
        if (blockCommand)
        {
            blockCommand = false;

        }
        else
        {
            // Physics is restarted before the block is stored. The block is then replayed at once
            // if this peer already has authority, or later from OnStartAuthority.
            SetStopPhysics(false);
            blockCommandReceived = true;
            blockParams.hitter = _hitter;
            blockParams.position = position;
            blockParams.positionOld = positionOld;
            blockParams.speed = speed;
            blockParams.networkTime = networkTime;
            if (hasAuthority)
            {
                ProcessBlock(blockParams);
            }
        }
    }

    /// <summary>
    /// Same apply-locally-then-send pattern as the setters; peers without authority clear their
    /// trail in RpcTrailRemove.
    /// </summary>
    public override void TrailRemove()
    {
        base.TrailRemove();
        if (hasAuthority)
        {
            CallCmdTrailRemove();
        }
    }

    [Command]
    void CmdTrailRemove()
    {
        CallRpcTrailRemove();
    }

    [ClientRpc]
    void RpcTrailRemove()
    {
        if (!hasAuthority)
        {
            base.TrailRemove();
        }
    }

    /// <summary>
    /// Restores the blocker's position, previous position and speed before calling the base Block,
    /// so the block response starts from the state the blocker had. The hitter id is resolved
    /// through the game manager, and afterwards the pending flag is cleared and the passed params
    /// are reset.
    /// </summary>
    [Client]
    void ProcessBlock(BlockParams blockParams)
    {
        // Returns with a warning when no client is active, as the [Client] attribute requires.
        if (!NetworkClient.active)
        {
            Debug.LogWarning("[Client] function 'System.Void NetworkBall::ProcessBlock(NetworkBall/BlockParams)' called on server");
            return;
        }

        Debug.Log("Process Block");
        this.positionOld = blockParams.positionOld;
        this.speed = blockParams.speed;
        this.position = blockParams.position;

        PlayerAI hitter = ManagerNetworkGame.instance.GetPlayerByNetId(blockParams.hitter);

        base.Block(hitter);

        blockCommandReceived = false;
        blockParams.Reset();
    }

    /// <summary>
    /// Clears ballToNet on the ball the game manager holds, then runs the local block first, so
    /// position, positionOld and speed already hold post-block values when they are sent.
    /// blockCommand is raised before sending, so the echo is ignored even on the host, where the
    /// command runs immediately. _hitter must not be null, since its netId is read.
    /// </summary>
    public override void Block(PlayerAI _hitter)
    {
        Debug.Log("Block");
        (ManagerNetworkGame.instance.ball as NetworkBall).ballToNet = false;
        #region Code Modified
        base.Block(_hitter);
        blockCommand = true;
        CallCmdBlaock(_hitter.netId.Value, VolleyNetworkManager.instance.NetworkTime, position, positionOld, speed, isServer);
        #endregion
    }

    /// <summary>
    /// Starts the serve relay; peers without authority animate only if an allow arrived before it.
    /// </summary>
    public void ServeButtonPressed()
    {
        Debug.Log("Serve Button Pressed");
        ActivateServeLerp();
    }

    /// <summary>
    /// The command is sent from every peer that calls this, with or without authority. Only the
    /// authority peer moves the ball locally, and the others keep the value as servePosUpdate for
    /// the serve animation once the RPC returns.
    /// </summary>
    public override void SetServePosition(Vector3 _vPos, bool _setTrail)
    {
        Debug.Log("SetServePosition");
        setServePosition = true;
        CallCmdSetServePosition(_vPos, _setTrail);
        if (hasAuthority == true)
        {
            base.SetServePosition(_vPos, _setTrail);
        }
    }

    [Command]
    public void CmdSetServePosition(Vector3 _vPos, bool _setTrail)
    {
        Debug.Log("CmdSetServePosition");
        CallRpcSetServePosition(_vPos, _setTrail);
    }

    [ClientRpc]
    public void RpcSetServePosition(Vector3 _vPos, bool _setTrail)
    {
        Debug.Log("RpcSetServePosition()");
        // Peers without authority only record the position as the base for the serve animation.
        if (hasAuthority == false)
        {
            servePosUpdate = _vPos;
        }
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        Debug.LogWarning("NetworkBall::OnDisconnectedFromServer() - Destroying NetworkBall");
    }

    /// <summary>
    /// Destroying the ball always asks the network manager to prepare to leave the game.
    /// </summary>
    public void OnDestroy()
    {
        Debug.Log("Ball destroyed");
        VolleyNetworkManager.instance.PrepareToLeaveGame();
    }

    #region Unity Network Code

    void UNetVersion()
    {

    }

    /// <summary>
    /// Server-side entry for an incoming CmdAllowServeMode, reached through the id registered in
    /// the static constructor. It refuses to run when no server is active and reads no arguments,
    /// because the command takes none.
    /// </summary>
    static protected void InvokeCmdCmdAllowServeMode(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdAllowServeMode called on client.");
            return;
        }
        ((NetworkBall)obj).CmdAllowServeMode();
    }

    static protected void InvokeCmdCmdActivateServeLerp(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdActivateServeLerp called on client.");
            return;
        }
        ((NetworkBall)obj).CmdActivateServeLerp();
    }

    /// <summary>
    /// Reads the single Vector3 that CallCmdSetPosition wrote.
    /// </summary>
    static protected void InvokeCmdCmdSetPosition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetPosition called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetPosition(reader.ReadVector3());
    }

    /// <summary>
    /// Reads position, then the double network time, then five floats, in the order
    /// CallCmdSetPositionParams writes them; because all five floats share a type, swapping any two
    /// would shift values without any error.
    /// </summary>
    static protected void InvokeCmdCmdSetPositionParams(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetPositionParams called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetPositionParams(reader.ReadVector3(), reader.ReadDouble(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }

    /// <summary>
    /// The player id is read as a packed uint to match WritePackedUInt32 in the Call method; a
    /// plain read would misalign the Vector3 and string that follow.
    /// </summary>
    static protected void InvokeCmdCmdNotifyBallCollision(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdNotifyBallCollision called on client.");
            return;
        }
        ((NetworkBall)obj).CmdNotifyBallCollision(reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadString());
    }

    /// <summary>
    /// Reads one bool; the stop-physics, ignore-ball and last-blocked handlers below have the same
    /// one-argument shape.
    /// </summary>
    static protected void InvokeCmdCmdSetValid(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetValid called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetValid(reader.ReadBoolean());
    }

    static protected void InvokeCmdCmdSetStopPhysics(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetStopPhysics called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetStopPhysics(reader.ReadBoolean());
    }

    static protected void InvokeCmdCmdSetIgnoreBall(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetIgnoreBall called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetIgnoreBall(reader.ReadBoolean());
    }

    static protected void InvokeCmdCmdSetLastBlocked(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetLastBlocked called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetLastBlocked(reader.ReadBoolean());
    }

    /// <summary>
    /// Packed uint, matching CallCmdSetLastHitter, so the NullHitterNetId sentinel arrives
    /// unchanged.
    /// </summary>
    static protected void InvokeCmdCmdSetLastHitter(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetLastHitter called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetLastHitter(reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads hitter id, network time, position, previous position, speed and fromHost in the order
    /// CallCmdBlaock writes them; the three Vector3 values share a type, so their order must be
    /// kept by hand.
    /// </summary>
    static protected void InvokeCmdCmdBlaock(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdBlaock called on client.");
            return;
        }
        ((NetworkBall)obj).CmdBlaock(reader.ReadPackedUInt32(), reader.ReadDouble(), reader.ReadVector3(), reader.ReadVector3(), reader.ReadVector3(), reader.ReadBoolean());
    }

    /// <summary>
    /// No payload to read.
    /// </summary>
    static protected void InvokeCmdCmdTrailRemove(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdTrailRemove called on client.");
            return;
        }
        ((NetworkBall)obj).CmdTrailRemove();
    }

    /// <summary>
    /// Reads the Vector3 and then the bool, matching CallCmdSetServePosition.
    /// </summary>
    static protected void InvokeCmdCmdSetServePosition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetServePosition called on client.");
            return;
        }
        ((NetworkBall)obj).CmdSetServePosition(reader.ReadVector3(), reader.ReadBoolean());
    }

    /// <summary>
    /// Client-side sender for CmdAllowServeMode. It refuses to run without an active client; on a
    /// host, where isServer is true, it calls the command body directly and builds no message, and
    /// otherwise it sends on channel 0 to match the attribute.
    /// </summary>
    public void CallCmdAllowServeMode()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAllowServeMode called on server.");
            return;
        }
        if (isServer)
        {
            CmdAllowServeMode();
            return;
        }
        // Message layout shared by every Call method: a leading short, the message type, the
        // packed method id and this object's netId, followed by the arguments.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAllowServeMode);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdAllowServeMode");
    }

    public void CallCmdActivateServeLerp()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdActivateServeLerp called on server.");
            return;
        }
        if (isServer)
        {
            CmdActivateServeLerp();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdActivateServeLerp);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdActivateServeLerp");
    }

    /// <summary>
    /// Uses channel 2 to match the [Command(channel = 2)] attribute on CmdSetPosition; SyncPosition
    /// calls this at most once per SendInterval.
    /// </summary>
    public void CallCmdSetPosition(Vector3 position_)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetPosition called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetPosition(position_);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetPosition);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(position_);
        SendCommandInternal(networkWriter, 2, "CmdSetPosition");
    }

    /// <summary>
    /// Writes the seven arguments in declaration order on channel 2; InvokeCmdCmdSetPositionParams
    /// depends on that order.
    /// </summary>
    public void CallCmdSetPositionParams(Vector3 position_, double networkTime, float stepH, float hitTimeH, float stepL, float hitTimeL, float targetsPerc)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetPositionParams called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetPositionParams(position_, networkTime, stepH, hitTimeH, stepL, hitTimeL, targetsPerc);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetPositionParams);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(position_);
        networkWriter.Write(networkTime);
        networkWriter.Write(stepH);
        networkWriter.Write(hitTimeH);
        networkWriter.Write(stepL);
        networkWriter.Write(hitTimeL);
        networkWriter.Write(targetsPerc);
        SendCommandInternal(networkWriter, 2, "CmdSetPositionParams");
    }

    /// <summary>
    /// The player id is written packed and the tag as a string, matching the reads in
    /// InvokeCmdCmdNotifyBallCollision.
    /// </summary>
    public void CallCmdNotifyBallCollision(uint _netId, Vector3 _position, string _tag)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdNotifyBallCollision called on server.");
            return;
        }
        if (isServer)
        {
            CmdNotifyBallCollision(_netId, _position, _tag);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdNotifyBallCollision);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(_netId);
        networkWriter.Write(_position);
        networkWriter.Write(_tag);
        SendCommandInternal(networkWriter, 0, "CmdNotifyBallCollision");
    }

    /// <summary>
    /// One bool payload on channel 0; the stop-physics, ignore-ball and last-blocked senders below
    /// follow the same shape.
    /// </summary>
    public void CallCmdSetValid(bool valid)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetValid called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetValid(valid);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetValid);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(valid);
        SendCommandInternal(networkWriter, 0, "CmdSetValid");
    }

    /// <summary>
    /// Sent only from SetStopPhysics on the authority peer, after setStopPhysics has been raised.
    /// </summary>
    public void CallCmdSetStopPhysics(bool stop)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetStopPhysics called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetStopPhysics(stop);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetStopPhysics);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(stop);
        SendCommandInternal(networkWriter, 0, "CmdSetStopPhysics");
    }

    /// <summary>
    /// Sent only from SetIgnoreBall when this peer has authority.
    /// </summary>
    public void CallCmdSetIgnoreBall(bool ignore)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetIgnoreBall called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetIgnoreBall(ignore);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetIgnoreBall);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ignore);
        SendCommandInternal(networkWriter, 0, "CmdSetIgnoreBall");
    }

    public void CallCmdSetLastBlocked(bool blocked)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetLastBlocked called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetLastBlocked(blocked);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetLastBlocked);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(blocked);
        SendCommandInternal(networkWriter, 0, "CmdSetLastBlocked");
    }

    /// <summary>
    /// hitter is either a player's net id or NullHitterNetId, written packed.
    /// </summary>
    public void CallCmdSetLastHitter(uint hitter)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetLastHitter called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetLastHitter(hitter);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetLastHitter);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(hitter);
        SendCommandInternal(networkWriter, 0, "CmdSetLastHitter");
    }

    /// <summary>
    /// On a host the command body runs here directly, so authority switches and RpcBlock is sent
    /// before Block returns; from a remote client the message goes out on channel 0 with fromHost
    /// false.
    /// </summary>
    public void CallCmdBlaock(uint _hitter, double networkTime, Vector3 position, Vector3 positionOld, Vector3 speed, bool fromHost)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdBlaock called on server.");
            return;
        }
        if (isServer)
        {
            CmdBlaock(_hitter, networkTime, position, positionOld, speed, fromHost);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdBlaock);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(_hitter);
        networkWriter.Write(networkTime);
        networkWriter.Write(position);
        networkWriter.Write(positionOld);
        networkWriter.Write(speed);
        networkWriter.Write(fromHost);
        SendCommandInternal(networkWriter, 0, "CmdBlaock");
    }

    /// <summary>
    /// Carries no arguments beyond the header.
    /// </summary>
    public void CallCmdTrailRemove()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTrailRemove called on server.");
            return;
        }
        if (isServer)
        {
            CmdTrailRemove();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdTrailRemove);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdTrailRemove");
    }

    /// <summary>
    /// Called from SetServePosition on any peer, so the serve position reaches the others even when
    /// the caller lacks authority.
    /// </summary>
    public void CallCmdSetServePosition(Vector3 _vPos, bool _setTrail)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetServePosition called on server.");
            return;
        }
        if (isServer)
        {
            CmdSetServePosition(_vPos, _setTrail);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Command);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSetServePosition);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_vPos);
        networkWriter.Write(_setTrail);
        SendCommandInternal(networkWriter, 0, "CmdSetServePosition");
    }

    /// <summary>
    /// Client-side entry for RpcAllowServeMode, which refuses to run when no client is active; the
    /// same guard opens every Rpc handler below.
    /// </summary>
    static protected void InvokeRpcRpcAllowServeMode(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAllowServeMode called on server.");
            return;
        }
        ((NetworkBall)obj).RpcAllowServeMode();
    }

    static protected void InvokeRpcRpcActivateServeLerp(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcActivateServeLerp called on server.");
            return;
        }
        ((NetworkBall)obj).RpcActivateServeLerp();
    }

    /// <summary>
    /// Reads the Vector3 sent by CallRpcSetPosition; RpcSetPosition then ignores it on the
    /// authority peer.
    /// </summary>
    static protected void InvokeRpcRpcSetPosition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetPosition called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetPosition(reader.ReadVector3());
    }

    /// <summary>
    /// Same read order as the matching command: position, double time, then five floats.
    /// </summary>
    static protected void InvokeRpcRpcSetPositionParams(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetPositionParams called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetPositionParams(reader.ReadVector3(), reader.ReadDouble(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
    }

    static protected void InvokeRpcRpcSetValid(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetValid called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetValid(reader.ReadBoolean());
    }

    static protected void InvokeRpcRpcSetStopPhysics(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetStopPhysics called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetStopPhysics(reader.ReadBoolean());
    }

    static protected void InvokeRpcRpcSetIgnoreBall(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetIgnoreBall called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetIgnoreBall(reader.ReadBoolean());
    }

    static protected void InvokeRpcRpcSetLastBlocked(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetLastBlocked called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetLastBlocked(reader.ReadBoolean());
    }

    /// <summary>
    /// The packed read matches the packed write in CallRpcSetLastHitter.
    /// </summary>
    static protected void InvokeRpcRpcSetLastHitter(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetLastHitter called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetLastHitter(reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads five values; RpcBlock receives no fromHost, because CmdBlaock used it on the server.
    /// </summary>
    static protected void InvokeRpcRpcBlock(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcBlock called on server.");
            return;
        }
        ((NetworkBall)obj).RpcBlock(reader.ReadPackedUInt32(), reader.ReadDouble(), reader.ReadVector3(), reader.ReadVector3(), reader.ReadVector3());
    }

    static protected void InvokeRpcRpcTrailRemove(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTrailRemove called on server.");
            return;
        }
        ((NetworkBall)obj).RpcTrailRemove();
    }

    static protected void InvokeRpcRpcSetServePosition(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSetServePosition called on server.");
            return;
        }
        ((NetworkBall)obj).RpcSetServePosition(reader.ReadVector3(), reader.ReadBoolean());
    }

    /// <summary>
    /// Server-only sender: it returns with an error when no server is active, otherwise writes
    /// MsgType.Rpc with the id and netId and hands the message to SendRPCInternal for the clients.
    /// </summary>
    public void CallRpcAllowServeMode()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAllowServeMode called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAllowServeMode);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcAllowServeMode");
    }

    public void CallRpcActivateServeLerp()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcActivateServeLerp called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcActivateServeLerp);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcActivateServeLerp");
    }

    /// <summary>
    /// Channel 2 again, matching the attribute on RpcSetPosition.
    /// </summary>
    public void CallRpcSetPosition(Vector3 position_)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetPosition called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetPosition);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(position_);
        SendRPCInternal(networkWriter, 2, "RpcSetPosition");
    }

    /// <summary>
    /// The argument order must stay identical to the reads in InvokeRpcRpcSetPositionParams.
    /// </summary>
    public void CallRpcSetPositionParams(Vector3 position_, double networkTime, float stepH, float hitTimeH, float stepL, float hitTimeL, float targetsPerc)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetPositionParams called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetPositionParams);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(position_);
        networkWriter.Write(networkTime);
        networkWriter.Write(stepH);
        networkWriter.Write(hitTimeH);
        networkWriter.Write(stepL);
        networkWriter.Write(hitTimeL);
        networkWriter.Write(targetsPerc);
        SendRPCInternal(networkWriter, 2, "RpcSetPositionParams");
    }

    public void CallRpcSetValid(bool valid)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetValid called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetValid);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(valid);
        SendRPCInternal(networkWriter, 0, "RpcSetValid");
    }

    public void CallRpcSetStopPhysics(bool stop)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetStopPhysics called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetStopPhysics);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(stop);
        SendRPCInternal(networkWriter, 0, "RpcSetStopPhysics");
    }

    public void CallRpcSetIgnoreBall(bool ignore)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetIgnoreBall called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetIgnoreBall);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(ignore);
        SendRPCInternal(networkWriter, 0, "RpcSetIgnoreBall");
    }

    public void CallRpcSetLastBlocked(bool blocked)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetLastBlocked called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetLastBlocked);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(blocked);
        SendRPCInternal(networkWriter, 0, "RpcSetLastBlocked");
    }

    /// <summary>
    /// The hitter id is written packed, so the sentinel value passes through unchanged.
    /// </summary>
    public void CallRpcSetLastHitter(uint hitter)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetLastHitter called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetLastHitter);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(hitter);
        SendRPCInternal(networkWriter, 0, "RpcSetLastHitter");
    }

    /// <summary>
    /// Writes the hitter id packed, then time, position, previous position and speed, the order
    /// InvokeRpcRpcBlock reads them.
    /// </summary>
    public void CallRpcBlock(uint _hitter, double networkTime, Vector3 position, Vector3 positionOld, Vector3 speed)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcBlock called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcBlock);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(_hitter);
        networkWriter.Write(networkTime);
        networkWriter.Write(position);
        networkWriter.Write(positionOld);
        networkWriter.Write(speed);
        SendRPCInternal(networkWriter, 0, "RpcBlock");
    }

    public void CallRpcTrailRemove()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTrailRemove called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcTrailRemove);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcTrailRemove");
    }

    /// <summary>
    /// Carries _vPos and _setTrail to every client; the receiving handler keeps only the position,
    /// and only on peers without authority.
    /// </summary>
    public void CallRpcSetServePosition(Vector3 _vPos, bool _setTrail)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSetServePosition called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write(MsgType.Rpc);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSetServePosition);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(_vPos);
        networkWriter.Write(_setTrail);
        SendRPCInternal(networkWriter, 0, "RpcSetServePosition");
    }

    /// <summary>
    /// Runs once for the type, before any instance is used: it stores each method id and registers
    /// the matching Invoke handler with NetworkBehaviour, Commands first and RPCs second. An id
    /// written by a Call method must equal the one registered here, or the receiver cannot route
    /// the message.
    /// </summary>
    static NetworkBall()
    {
        // REGISTER COMMANDS
        kCmdCmdAllowServeMode = 1838735062;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdAllowServeMode, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAllowServeMode));
        kCmdCmdActivateServeLerp = -1057175674;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdActivateServeLerp, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdActivateServeLerp));
        kCmdCmdSetPosition = -188451842;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetPosition, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetPosition));
        kCmdCmdSetPositionParams = -924785884;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetPositionParams, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetPositionParams));
        kCmdCmdNotifyBallCollision = -908369795;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdNotifyBallCollision, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdNotifyBallCollision));
        kCmdCmdSetValid = 527150407;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetValid, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetValid));
        kCmdCmdSetStopPhysics = 1915062512;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetStopPhysics, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetStopPhysics));
        kCmdCmdSetIgnoreBall = -1214596986;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetIgnoreBall, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetIgnoreBall));
        kCmdCmdSetLastBlocked = 1353689985;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetLastBlocked, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetLastBlocked));
        kCmdCmdSetLastHitter = -479899783;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetLastHitter, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetLastHitter));
        kCmdCmdBlaock = 1195751469;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdBlaock, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdBlaock));
        kCmdCmdTrailRemove = 1041167997;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdTrailRemove, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdTrailRemove));
        kCmdCmdSetServePosition = -546352221;
        NetworkBehaviour.RegisterCommandDelegate(typeof(NetworkBall), kCmdCmdSetServePosition, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetServePosition));

        // REGISTER RPCS
        kRpcRpcAllowServeMode = 412652588;
        // RPC ids go through RegisterRpcDelegate, although they use the same CmdDelegate type as
        // the commands.
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcAllowServeMode, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAllowServeMode));
        kRpcRpcActivateServeLerp = 336333424;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcActivateServeLerp, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcActivateServeLerp));
        kRpcRpcSetPosition = -1986875800;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetPosition, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetPosition));
        kRpcRpcSetPositionParams = 468723214;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetPositionParams, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetPositionParams));
        kRpcRpcSetValid = 475765533;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetValid, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetValid));
        kRpcRpcSetStopPhysics = 488980038;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetStopPhysics, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetStopPhysics));
        kRpcRpcSetIgnoreBall = 1371799664;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetIgnoreBall, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetIgnoreBall));
        kRpcRpcSetLastBlocked = -72392489;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetLastBlocked, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetLastBlocked));
        kRpcRpcSetLastHitter = 2106496867;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetLastHitter, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetLastHitter));
        kRpcRpcBlock = 1310739722;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcBlock, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcBlock));
        kRpcRpcTrailRemove = -757255961;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcTrailRemove, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcTrailRemove));
        kRpcRpcSetServePosition = -917042311;
        NetworkBehaviour.RegisterRpcDelegate(typeof(NetworkBall), kRpcRpcSetServePosition, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSetServePosition));
        NetworkCRC.RegisterBehaviour("NetworkBall", 0);
    }

    /// <summary>
    /// Adds nothing to the base state sync; all ball state specific to this class travels through
    /// the Commands and RPCs above.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return base.OnSerialize(writer, forceAll);
    }

    /// <summary>
    /// Counterpart of OnSerialize; it reads only what the base wrote.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }

    #endregion
}
