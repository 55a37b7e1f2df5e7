/*
 * Runs one volleyball player, driven either by random rolls or by gestures, using three layered
 * state machines. PlayerState picks the rally action, MovementState picks the animation clip and
 * how the player moves, and RotationState picks the facing. Each frame Update measures the
 * horizontal distances to the ball, the partner and the target, then calls UpdateState, which in
 * turn calls UpdatePosition. The SetState, SetMovementState and SetRotationState calls only write
 * the "Next" field unless forced, and the "Current" value and its entry work change on a later
 * pass. Hits go to ManagerGame through virtual wrappers, and difficulty-scaled error rolls decide
 * whether AI serves, passes and attacks succeed. PlayerCreated must have set up the Animation,
 * bones and neck helpers before GameplayCreated lets Update and LateUpdate run, because both use
 * them every frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;

/// <summary>
/// Inherits NetworkBehaviour, but the OnSerialize and OnDeserialize overrides at the end write and
/// read nothing. All state below is therefore kept per instance.
/// </summary>
public class PlayerAI : NetworkBehaviour 
{
	/// <summary>
	/// AI acts on distance checks and random error rolls. AI_GESTURE acts only once the matching
	/// ManagerGame gesture (m_Serve, m_Underarm, m_Overhand, m_Attack, m_AttackSuper, m_Block)
	/// reports a match for this player, and takes its success from that gesture.
	/// </summary>
	public enum PlayerType
	{
		AI,
		AI_GESTURE
	}

	/// <summary>
	/// Rally-level state. UpdateState runs the one-time entry work when the next value is taken
	/// over, then calls one Update* handler per frame while the ball is in game. ANIMATION_END_WAIT
	/// holds until the movement state is back at IDLE, and pendingAction then chooses the
	/// follow-up.
	/// </summary>
	public enum PlayerState
	{
		NONE,
		INTRO,
		IDLE,
		SERVE_READY,
		SERVE_GO,
		SERVE_WAIT,
		DIG,
		UNDERARM_TAKE,
		UNDERARM_PASS,
		OVERHAND,
		ATTACK,
		BLOCK,
		ANIMATION_END_WAIT,
		POINT_WIN,
        POINT_LOSE
	};

	/// <summary>
	/// Drives the animation clip and how the player moves, in UpdatePosition. Entering a state
	/// crossfades its clip. While changeAnimTime is above zero, OVERHAND, BAGHER_PASS, BAGHER_TAKE
	/// and DIG refuse any change of state, but ATTACK and MURO do not.
	/// </summary>
	public enum MovementState
	{
		IDLE,
        IDLE_LONG_1,
        IDLE_LONG_2,
        IDLE_LONG_3,
		ALIGN_LEFT,
		ALIGN_RIGHT,
		FORWARD,
		BACKWARD,
		TURN_TO_TARGET,
		FORWARD_TO_TARGET,
		RUN_TO_TARGET,
		SERVICE,
		SERVICE_IDLE,
		BAGHER_TAKE,
		BAGHER_PASS,
		OVERHAND,
		ATTACK,
		MURO,
		DIG_PREPARE,
		DIG_WAIT,
		DIG,
		POINT_WIN,
		POINT_LOSE,
        POINT_WIN_LOOP,
        POINT_LOSE_LOOP,
        INTRO
    };
	
	/// <summary>
	/// Chooses the yaw that UpdatePosition turns toward: the other side of the net, the partner,
	/// positionTarget, the ball, or the current forward direction (NONE).
	/// </summary>
	public enum RotationState
	{
		NONE,
		TO_OTHER_SIDE,
		TO_OTHER_PLAYER,
		TO_TARGET,
		TRACK_BALL
	};
	
	/// <summary>
	/// Arrival radius for the align and run states. It is also the upper bound, in seconds, of the
	/// random start delay that SetDelay draws.
	/// </summary>
	const float ALIGN_DIST_TO_FORWARD = 0.3f;
	/// <summary>
	/// Tighter arrival radius used only by FORWARD_TO_TARGET before returning to IDLE.
	/// </summary>
	const float TO_TARGET_DIST = 0.05f;
	/// <summary>
	/// Units per second for Vector3.MoveTowards in UpdateMove. At 60 fps one frame moves about
	/// 0.137.
	/// </summary>
	const float MOVEMENT_SPEED = 8.2f;
    /// <summary>
    /// Hand-to-ball reach used only by the gesture dig. The AI dig checks BAGHER_DIST instead.
    /// </summary>
    const float DIG_DIST = 1f;
	/// <summary>
	/// Reach limits compared against distanceToBall, which is horizontal because Update flattens
	/// the ball's height. BLOCK_DIST is also the arrival radius that UpdateBlock requires before
	/// blocking.
	/// </summary>
	const float BAGHER_DIST = 0.7f;
	const float OVERHAND_DIST = 0.4f;
	const float ATTACK_DIST = 0.4f;
	const float BLOCK_DIST = 0.6f;
	protected const float ROTATION_SPEED = 200f;
	protected const float CROSSFADE_TIME = 0.2f;

	/// <summary>
	/// Heights written into the y of pass targets. BAGHER_HAND_HEIGHT is the low target, and
	/// OVER_ARM_HEIGHT or ATTACK_HAND_HEIGHT is the high target handed to BallToTargets.
	/// </summary>
	const float OVER_ARM_HEIGHT = 2f;
	const float BAGHER_HAND_HEIGHT = 0.5f;
    const float ATTACK_HAND_HEIGHT = 2.8f;

    /// <summary>
    /// A set makes the partner attack high only when the two players are at least this far apart.
    /// For example 6 gives attackHigh true, and 4 makes UpdateAttack use the underarm path.
    /// </summary>
    const float MIN_ATTACK_DISTANCE = 5f;
    const int ENABLE_BAGHER_PERC = 60;
    public const float BLOCKING_DIST = 3.5f;

    /// <summary>
    /// Dig bookkeeping. SetTargetPosition sets digDirection to -1 (left), 0 (forward) or 1 (right)
    /// when called with _bDig. UpdatePosition rewrites digMove every frame in DIG_PREPARE, and
    /// ResetDig clears all three.
    /// </summary>
    protected bool dig;
    protected bool digMove;
    protected int digDirection;

    /// <summary>
    /// Stays false until GameplayCreated, so Update and LateUpdate do nothing before then.
    /// </summary>
    bool updateAllowed;

    /// <summary>
    /// Prefab that Start instantiates as a hidden child 2.5 units above the player. SetIndicator
    /// shows or hides that copy each frame.
    /// </summary>
    public GameObject pnlIndicator;

    private GameObject pnlInstanceIndicator;


    /// <summary>
    /// Clip name chosen by the eight-way direction search in SetTargetPosition. It is played when
    /// RUN_TO_TARGET is entered.
    /// </summary>
    public string runToAnim;

	/// <summary>
	/// Thresholds for SyncAnimation. A hit animation starts once the ball's time to ground (or its
	/// distance to the midpoint, for MURO) drops below the matching value.
	/// </summary>
	public float AnimSyncBagher = 1.2f;
	public float AnimSyncOverhand = 2.4f;
	public float AnimSyncMuro = 2.4f;
	public float AnimSyncAttack = 5.0f;

	/// <summary>
	/// Toe height threshold. A toe that passes from above it to below it between two frames leaves
	/// a footprint.
	/// </summary>
	public float footDY = 0.05f;

    /// <summary>
    /// team supplies teamSign, the team state and the opposing team. other is the partner, who
    /// receives passes and is moved by this player.
    /// </summary>
    public TeamAI team;
    public PlayerAI other;

    public PlayerTeam teamId;
    public PlayerType type = PlayerType.AI;
    public PlayerState playerStateCurrent = PlayerState.NONE;
    public PlayerState playerStateNext = PlayerState.NONE;
    public MovementState moveStateCurrent = MovementState.IDLE;
    public MovementState moveStateNext = MovementState.IDLE;
    public RotationState rotationStateCurrent = RotationState.NONE;
    public RotationState rotationStateNext = RotationState.NONE;
    /// <summary>
    /// Home spot used by Teleport and by regrouping. Entering SERVE_READY overwrites it with the
    /// serving spot.
    /// </summary>
    public float preferredPlayLineX;
    public float preferredPlayLineZ;
    /// <summary>
    /// Member 0 uses the Vittoria1 and Sconfitta1 clip set; any other value uses set 2.
    /// </summary>
    public int teamMember;
    /// <summary>
    /// Degrees still to turn toward angleTarget, measured at the end of UpdatePosition.
    /// TURN_TO_TARGET reads the value from the previous frame and waits until it is 2 or less.
    /// </summary>
    protected float angleToTarget = 0.0f;
    public Animation animatedObject;
    public AnimationClip animationIdle;
    public AnimationClip animationIdleLong1;
    public AnimationClip animationIdleLong2;
    public AnimationClip animationIdleLong3;
    public AnimationClip animationForward;
    public AnimationClip animationForwardRight;
	public AnimationClip animationRight;
	public AnimationClip animationBackwardRight;
	public AnimationClip animationBackward;
	public AnimationClip animationBackwardLeft;
	public AnimationClip animationLeft;
	public AnimationClip animationForwardLeft;
    public AnimationClip animationStepLeft;
    public AnimationClip animationStepRight;
    public AnimationClip animationService;
    public AnimationClip animationServiceSalto;
    public AnimationClip animationServiceIdle;
    public AnimationClip animationBagher;
    public AnimationClip animationBagherTake;
    public AnimationClip animationAlzata;
    public AnimationClip animationAttacco;
	public AnimationClip animationTuffoFw;
	public AnimationClip animationTuffoSx;
	public AnimationClip animationTuffoDx;
    public AnimationClip animationMuro;
    public AnimationClip animationSconfitta1;
    public AnimationClip animationSconfitta2;
    public AnimationClip animationVittoria1;
    public AnimationClip animationVittoria2;
    public AnimationClip animationSconfittaLoop1;
    public AnimationClip animationSconfittaLoop2;
    public AnimationClip animationVittoriaLoop1;
    public AnimationClip animationVittoriaLoop2;
    public AnimationClip animationCheer;
    public AnimationClip animationTaunt;
    public AnimationClip animationHighFive;
    /// <summary>
    /// Seconds left in the current one-shot clip. It is set when the state is entered and counted
    /// down by the per-state blocks in UpdatePosition.
    /// </summary>
    protected float changeAnimTime;
	public Transform neck;
	protected Transform handLeft;
	protected Transform handRight;
	protected Transform footLeft;
	protected Transform footRight;

    /// <summary>
    /// Helpers created under the neck bone by PlayerCreated. BallTracking is aimed at the ball each
    /// frame, and NeckIK carries the blended head rotation from one frame to the next.
    /// </summary>
    protected GameObject NeckIK;
    protected GameObject BallTracking;

    public GameObject footTrackL;
    public GameObject footTrackR;
    /// <summary>
    /// Toe heights from the previous frame, used to detect the downward crossing of footDY.
    /// </summary>
    float footLeftOldY;
    float footRightOldY;

    public RandomSound sfxHitBallManWeak;
	public RandomSound sfxHitBallManStrong;
	public RandomSound sfxHitBallFemaleWeak;
	public RandomSound sfxHitBallFemaleStrong;

	/// <summary>
	/// Dust instance made in PlayerCreated. UpdateSfx fetches its ParticleSystem on first use.
	/// </summary>
	GameObject particleFoot;
    public GameObject dustSmall;
    public GameObject dustBig;

    protected GameObject feet;
    ParticleSystem particleSystemFoot;

	/// <summary>
	/// Two-entry history of transform positions, used to decide whether the player moved enough
	/// last frame to emit foot dust.
	/// </summary>
	List<Vector3> positions = new List<Vector3>();

    public Vector3 positionCurrent;
    public Vector3 positionTarget;
    protected Vector3 positionAlignTarget;
    /// <summary>
    /// Spot this player moves to after passing; pendingAction 1 consumes it. The partner's overhand
    /// set also reads it as the aim point.
    /// </summary>
    protected Vector3 positionAttack;
    protected float angleTarget = 0.0f;
    /// <summary>
    /// Seconds since the last PlayerState change, reset in UpdateState. It times the AI serve toss
    /// and the DIG_WAIT hold.
    /// </summary>
    protected float timer = 0f;
    /// <summary>
    /// While a long idle clip plays, waitForLongIdle blocks new rolls and regrouping. timerLongIdle
    /// counts down to the next roll.
    /// </summary>
    protected bool waitForLongIdle;
    protected float timerLongIdle;
    protected float distanceToOtherPlayer;
    protected float distanceToTarget;
    protected float distanceToBall;
    /// <summary>
    /// -1 means the gesture serve has not yet matched. Any value of 0 or more is the time since the
    /// gesture serve started.
    /// </summary>
    protected float serveTimer = -1f;
    protected string meshString;
    /// <summary>
    /// Set on this player by the partner's overhand set. UpdateAttack reads it to choose between
    /// the high attack and the underarm shot.
    /// </summary>
    protected bool attackHigh;
    /// <summary>
    /// Set by Block and cleared on entering BLOCK, so each BLOCK state blocks at most once.
    /// </summary>
    protected bool blocked;
    /// <summary>
    /// Rerolled with ErrorCPU at every PlayerState change. It gates the AI dig and underarm touches
    /// for the whole state.
    /// </summary>
    protected bool nextMoveSuccess = true;
    /// <summary>
    /// When true in IDLE (and no long idle is playing) or in SERVE_WAIT, the player walks back to
    /// the play line and the flag is cleared.
    /// </summary>
    [HideInInspector] public bool needRegroup = false;
    /// <summary>
    /// Follow-up run by ANIMATION_END_WAIT once movement is IDLE: 0 does nothing, 1 walks to
    /// positionAttack and enters ATTACK, 2 returns to IDLE and turns toward the target.
    /// </summary>
    protected int pendingAction = 0;
    /// <summary>
    /// 0 tosses at 1.5 s with animationService. 1 tosses at 2.6 s with animationServiceSalto.
    /// </summary>
    [HideInInspector] public int serveType = 0;
    protected bool serveSuccessful;

    /// <summary>
    /// Seconds UpdateMove waits before it starts moving. SetDelay sets it.
    /// </summary>
    private float delay = 0.0f;
    private Vector3 oldPos = Vector3.zero;
    /// <summary>
    /// UnityEngine.Random.Range with integers excludes the upper bound, so this is 1 or 2.
    /// </summary>
    public int rand;
    private bool debugShowStates = true;
    private bool debugShowActions = true;
    public bool debugInfo = true;

    /// <summary>
    /// Clears the dig flags so the next DIG_PREPARE entry starts from no step and the forward
    /// direction.
    /// </summary>
    public void ResetDig()
    {
        dig = false;
        digMove = false;
        digDirection = 0;
    }

    /// <summary>
    /// Hard switch: stops every clip, then plays the named one, with no crossfade as in
    /// CrossFadeAnim.
    /// </summary>
    public virtual void PlayAnimation(string _szName)
    {
        animatedObject.Stop();
        animatedObject.Play(_szName);
    }

    /// <summary>
    /// Plays a hit voice clip only when the roll in 0..99 is above 70, that is 29 times in 100.
    /// ATTACK and ATTACK_SUPER pick the strong pool, every other mode picks the weak one, and
    /// ManagerGame says which gender pool to use.
    /// </summary>
    private void PlayAudio(Ball.BallHitMode _mode)
    {
        if( Random.Range(0,100) > 70 )
        {
            if (ManagerGame.instance.IsPlayerMale(teamId, teamMember))
            {
                if (_mode == Ball.BallHitMode.ATTACK_SUPER)
                    GetComponent<AudioSource>().clip = sfxHitBallManStrong.GetRandomSound();
                else if (_mode == Ball.BallHitMode.ATTACK)
                    GetComponent<AudioSource>().clip = sfxHitBallManStrong.GetRandomSound();
                else
                    GetComponent<AudioSource>().clip = sfxHitBallManWeak.GetRandomSound();
            }
            else
            {
                if (_mode == Ball.BallHitMode.ATTACK_SUPER)
                    GetComponent<AudioSource>().clip = sfxHitBallFemaleStrong.GetRandomSound();
                else if (_mode == Ball.BallHitMode.ATTACK)
                    GetComponent<AudioSource>().clip = sfxHitBallFemaleStrong.GetRandomSound();
                else
                    GetComponent<AudioSource>().clip = sfxHitBallFemaleWeak.GetRandomSound();
            }

            GetComponent<AudioSource>().Play();


            // Hands the chosen clip to this object's AudioReplay component so the replay can
            // reproduce the sound.
            gameObject.GetComponent<AudioReplay>().SaveAudio(GetComponent<AudioSource>().clip);
        }
    }

    /// <summary>
    /// Waits the given seconds, then spawns the big dust at the player's position at that moment.
    /// AttackSuper calls StopAllCoroutines, which cancels a pending spawn.
    /// </summary>
    IEnumerator _doBigDust(float delay)
    {
        yield return new WaitForSeconds(delay);

        Instantiate(dustBig, transform.position, Quaternion.identity);
    }

    protected virtual void DoBigDust(float delay)
    {
        StartCoroutine(_doBigDust(delay));
    }

    /// <summary>
    /// Makes footprints and foot dust each frame. A footprint appears when a toe goes from above
    /// footDY to below it. For example, 0.08 last frame and 0.03 now with footDY 0.05 spawns a
    /// track at y 0.02, turned to the toe's yaw plus 180 and parented under the "Feet" object.
    /// </summary>
    protected void UpdateSfx()
    {
        if (footLeft != null)
        {
            // Only the downward crossing counts, so a foot resting below the threshold does not
            // spawn a footprint every frame.
            if (footLeftOldY > footDY)
            {
                if (footLeft.transform.position.y < footDY)
                {
                    if (footTrackL != null)
                    {
                        GameObject g = Instantiate(footTrackL, new Vector3(footLeft.transform.position.x, 0.02f, footLeft.transform.position.z), Quaternion.Euler(new Vector3(0f, footLeft.transform.rotation.eulerAngles.y + 180f,0f)));

                        if (feet == null)
                            feet = GameObject.Find("Feet");

                        if (feet != null)
                            g.transform.parent = feet.transform;
                    }
                }
            }

            footLeftOldY = footLeft.transform.position.y;
        }

        if (footRight != null)
        {
            if (footRightOldY > footDY)
            {
                if (footRight.transform.position.y < footDY)
                {
                    if (footTrackR != null)
                    {
                        GameObject g = Instantiate(footTrackR, new Vector3(footRight.transform.position.x, 0.02f, footRight.transform.position.z), Quaternion.Euler(new Vector3(0f, footRight.transform.rotation.eulerAngles.y + 180f,0f)));

                        if (feet == null)
                            feet = GameObject.Find("Feet");

                        if (feet != null)
                            g.transform.parent = feet.transform;
                    }
                }
            }

            footRightOldY = footRight.transform.position.y;
        }




        // The dust particle system is fetched once from the dust object that PlayerCreated made.
        if (particleSystemFoot == null)
        {
            if (particleFoot != null)
                particleSystemFoot = particleFoot.GetComponentInChildren<ParticleSystem>();
        }

        // The first two frames only fill the history. After that, with no particle system, the
        // method returns before shifting, so the history stops updating.
        if ( positions.Count < 2 )
        {
            positions.Add(transform.position);
            return;
        }
        else
        {
            if (particleSystemFoot == null)
                return;
        }

        // Compares the positions recorded on the two previous frames, then shifts the window by
        // one.
        float dist = 0;
        dist += Vector3.Distance(positions[0], positions[1]);
        positions.RemoveAt(0);
        positions.Add(transform.position);

        // Emits only above 0.12 units per frame. At 60 fps and MOVEMENT_SPEED that is about 0.137,
        // so a running player emits dust and a standing one does not.
        if (dist > 0.12f)
            particleSystemFoot.enableEmission = true;
        else
            particleSystemFoot.enableEmission = false;
    }

    /// <summary>
    /// Logs team, member and action only when both debug switches are on.
    /// </summary>
    void Dump(string action)
    {
        if(debugShowActions && debugInfo)
            Debug.Log(teamId + " " + teamMember + " " + action);
    }

    /// <summary>
    /// Depth-first search under p. Each child's name is checked before its own subtree, the first
    /// match is returned, and p itself is never compared. It returns null when nothing matches.
    /// </summary>
    public static Transform FindChildRecursive(Transform p, string _name)
    {
        foreach (Transform c in p.transform)
        {
            if (c.name == _name)
            {
                return c;
            }

            Transform cc = FindChildRecursive(c, _name);

            if (cc != null)
            {
                return cc;
            }
        }

        return null;
    }

	public void Show(bool _bShow)
	{
		GetComponent<PlayerCustomize>().Show(_bShow);
	}
	
	public Vector3 GetPositionCurrent()
	{
		return positionCurrent;
	}
	
	/// <summary>
	/// Creates the hidden indicator child and takes the current transform as both the current and
	/// the target position, so the player does not move at start.
	/// </summary>
	void Start()
	{
		timer = 0f;

        pnlInstanceIndicator = Instantiate<GameObject>(pnlIndicator);
        pnlInstanceIndicator.transform.SetParent(gameObject.transform);
        pnlInstanceIndicator.transform.localPosition = new Vector3(0, 2.5f, 0);
        pnlInstanceIndicator.SetActive(false);


        positionCurrent = transform.position;
		positionTarget = transform.position;
		moveStateCurrent = MovementState.IDLE;
		moveStateNext = MovementState.IDLE;

        feet = GameObject.Find("Feet");

        // Integer Range excludes 3, giving 1 or 2.
        rand = UnityEngine.Random.Range(1, 3);
    }
	
	/// <summary>
	/// Virtual so subclasses can change clip speeds. The Animation states are looked up by clip
	/// name.
	/// </summary>
	protected virtual void InitAnimSpeeds()
	{
		animatedObject[animationCheer.name].speed = 1.5f;
		animatedObject[animationTaunt.name].speed = 1.5f;
		animatedObject[animationHighFive.name].speed = 0.8f;
	}

    /// <summary>
    /// The only place updateAllowed becomes true. Call it after PlayerCreated.
    /// </summary>
    public void GameplayCreated()
    {
        updateAllowed = true;
    }

    public void SetMeshType(string _szString)
	{
		meshString = _szString;
	}
	
	/// <summary>
	/// Binds the Animation under this object and the named bones under _root. It then creates the
	/// Tracker and NeckIK helpers at the neck and the small dust. Missing hands or feet are logged,
	/// and later code checks the feet for null.
	/// </summary>
	public void PlayerCreated(Transform _root)
	{
		animatedObject = GetComponentInChildren<Animation>();
		
		if( animatedObject != null )
		{
			animatedObject.Stop();
			animatedObject.Play(animationIdle.name);
		}

        // Once-wrapped long idles stop at their end, which lets UpdatePosition's IsPlaying checks
        // detect when they finish.
        animatedObject[animationIdleLong1.name].wrapMode = WrapMode.Once;
        animatedObject[animationIdleLong2.name].wrapMode = WrapMode.Once;
        animatedObject[animationIdleLong3.name].wrapMode = WrapMode.Once;

        // The neck must be found before the helpers below, which take its transform as their
        // parent, position and rotation.
        neck = FindChildRecursive(_root, "Volley_Neck");

        BallTracking = new GameObject("Tracker");
        BallTracking.transform.parent = neck.transform;
        BallTracking.transform.position = neck.transform.position;

        NeckIK = new GameObject("NeckIK");
        NeckIK.transform.parent = neck.transform;
        NeckIK.transform.position = neck.transform.position;
        NeckIK.transform.rotation = neck.transform.rotation;

        handLeft = FindChildRecursive(_root, "Volley_LeftHand");
		handRight = FindChildRecursive(_root, "Volley_RightHand");
		
		if( handLeft == null )
		{
			Debug.LogError("Can't find left hand");
		}
		
		if( handRight == null )
		{
			Debug.LogError("Can't find right hand");
		}
		
		footLeft = FindChildRecursive(_root, "Volley_LeftToeBase");
		footRight = FindChildRecursive(_root, "Volley_RightToeBase");
		
		if( footLeft == null )
		{
			Debug.LogError("Can't find left foot");
		}
		
		if( footRight == null )
		{
			Debug.LogError("Can't find right foot");
		}

        // The dust sits at the player's origin as a child, so it follows the player. UpdateSfx
        // turns its emission on and off.
        if ( dustSmall != null )
        {
            GameObject p = Instantiate(dustSmall, transform.position, Quaternion.identity);
            p.transform.parent = transform;
            p.transform.localPosition = Vector3.zero;

            particleFoot = p;
        }

        InitAnimSpeeds();
    }
	
	public Transform GetHandleft()
	{
		return(handLeft);
	}

    /// <summary>
    /// Hides the indicator first, then shows it only when the team uses gestures, a main camera
    /// exists, the match is not in STATE_POINT_MATCH, this player is the ball target, and gestures
    /// are in DETECT_GESTURE_ONLY mode. It then faces the camera.
    /// </summary>
    void SetIndicator()
    {
        if (!pnlInstanceIndicator)
            return;

        pnlInstanceIndicator.SetActive(false);

        if (!team.useGestures)
            return;

        if (Camera.main == null)
            return;

        if (ManagerGame.instance.stateCurrent == ManagerGame.GameState.STATE_POINT_MATCH)
            return;

        if (ManagerGame.instance.ballTarget != this)
        {
            pnlInstanceIndicator.SetActive(false);
            return;
        }

		if (ManagerGame.instance.managerGesture.m_Mode == ManagerGesture.GestureMode.DETECT_GESTURE_ONLY)
		{
			pnlInstanceIndicator.SetActive(true);
			pnlInstanceIndicator.transform.LookAt(Camera.main.transform.position);
		}
    }

    /// <summary>
    /// Mirrors the player across x (for example 6 becomes -6) and resets every target, pending
    /// action and regroup flag to that spot. It then faces -90 times teamSign at once, without
    /// turning over time.
    /// </summary>
    public void ChangeCourt()
	{
        transform.position = new Vector3(-transform.position.x, transform.position.y, transform.position.z);

        positionCurrent = transform.position;
		positionTarget = transform.position;
		moveStateCurrent = MovementState.IDLE;
		moveStateNext = MovementState.IDLE;
		
		positionAttack = positionCurrent;
		positionAlignTarget = positionCurrent;

		pendingAction = 0;
		needRegroup = false;

		rotationStateCurrent = RotationState.TO_OTHER_SIDE;
		rotationStateNext = RotationState.TO_OTHER_SIDE;
		
		angleTarget = -90f * team.teamSign;
		transform.rotation = Quaternion.AngleAxis(-90f * team.teamSign, Vector3.up);
	}

	/// <summary>
	/// Reports whether the ball is close enough to start a hit clip early. For example BAGHER_TAKE
	/// with 1.0 s to ground is below 1.2 and returns true. MURO compares the distance to the
	/// midpoint rather than a time, and any other state returns false.
	/// </summary>
	bool SyncAnimation(MovementState _m)
	{
		float _timeToGround = ManagerGame.instance.ball.GetTimeToGround();
		float _timeToGroundH = ManagerGame.instance.ball.GetTimeToGroundH();
		float _distToMidpoint = ManagerGame.instance.ball.GetDistanceToMidpoint();

		if (_m == MovementState.BAGHER_TAKE && _timeToGround < AnimSyncBagher)	return true;
		if (_m == MovementState.BAGHER_PASS && _timeToGround < AnimSyncBagher)	return true;
		if (_m == MovementState.OVERHAND && _timeToGroundH < AnimSyncOverhand)	return true;
		if (_m == MovementState.MURO && _distToMidpoint < AnimSyncMuro)	return true;
		if (_m == MovementState.ATTACK && _timeToGroundH < AnimSyncAttack)	return true;

		return false;
	}

	/// <summary>
	/// Only records the request; UpdateState applies it at its next start. Repeating the pending
	/// value does nothing, so entry work is not scheduled twice.
	/// </summary>
	public void SetState(PlayerState _state)
	{
		if( playerStateNext != _state )
		{
			playerStateNext = _state;
			
			if(debugShowStates)
				Dump("player state " + _state.ToString());
        }
	}

    /// <summary>
    /// Forcing writes current and next at once. Otherwise UpdatePosition promotes the request only
    /// on frames where rotation is allowed, so during hit clips a new facing waits.
    /// </summary>
    public void SetRotationState(RotationState _r, bool _bForce = false)
    {
        if( _bForce == true )
        {
            rotationStateCurrent = _r;
            rotationStateNext = _r;

            if (debugShowStates)
                Dump("rotation state reset " + _r.ToString());
        }
        else
        { 
            if (rotationStateNext != _r)
            {
                rotationStateNext = _r;

                if (debugShowStates)
                    Dump("rotation state " + _r.ToString());
            }
        }
    }

    /// <summary>
    /// Forcing sets current equal to next, so UpdatePosition sees no change and runs no entry work:
    /// no crossfade and no changeAnimTime.
    /// </summary>
    public void SetMovementState(MovementState _m, bool _bForce = false)
	{
        if (_bForce == true)
        {
            moveStateCurrent = _m;
            moveStateNext = _m;

            if (debugShowStates)
                Dump("move state reset " + _m.ToString());
        }
        else
        {
            if (moveStateNext != _m)
            {
                moveStateNext = _m;

                if (debugShowStates)
                    Dump("move state " + _m.ToString());
            }
        }
    }
	
	/// <summary>
	/// Fails when the 0..99 roll is below the difficulty's value. For example EASY at 25 fails on
	/// rolls 0 to 24, which is 25 in 100. A difficulty not listed keeps 0 and never fails.
	/// </summary>
	bool ErrorServe()
	{
		int iRand = Random.Range(0, 100);
		int percentageError = 0;


		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.EASY) 
		{
			percentageError = 25;
		}

		//Medio 10% di sbagliare il servizio 
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.MEDIUM) 
		{
			percentageError = 10;
		}

		//Difficile 5% di sbagliare il servizio
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.HARD) 
		{
			percentageError = 5;
		}
		bool bError = iRand < percentageError;
		return bError;
	}
	
	/// <summary>
	/// Per-state error roll. UpdateState stores its negation in nextMoveSuccess at each state
	/// change.
	/// </summary>
	bool ErrorCPU()
	{
		int iRand = Random.Range(0, 100);
		int percentageError = 0;

		//Facile 15% di sbagliare
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.EASY) 
		{
			percentageError = 15;
		}

		//Medio 10% di sbagliare
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.MEDIUM) 
		{
			percentageError = 10;
		}

		//Difficile 5% di sbagliare
		if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.HARD) 
		{
			percentageError = 5;
		}
		bool bError = iRand < percentageError;

		return bError;
	}

    /// <summary>
    /// Rolled at the moment of an AI attack or underarm shot, with higher rates than ErrorCPU.
    /// </summary>
    bool ErrorAttack()
    {
        int iRand = Random.Range(0, 100);
        int percentageError = 0;

        //Facile 20% di sbagliare
        if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.EASY)
        {
            percentageError = 20;
        }

        //Medio 15% di sbagliare
        if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.MEDIUM)
        {
            percentageError = 15;
        }

        //Difficile 10% di sbagliare
        if (ManagerGame.instance.levelDifficulty == ManagerGame.GameplayDifficulty.HARD)
        {
            percentageError = 10;
        }
        bool bError = iRand < percentageError;

        return bError;
    }

    /// <summary>
    /// AI players ask for SERVICE at once (its entry calls BallPlayService) and toss when the state
    /// timer passes the serve type's time. Gesture players start only after m_Serve matches; they
    /// then call BallPlayService themselves and time the toss with serveTimer. Until the toss,
    /// ManagerGame.BallServiceUpdate is called every frame.
    /// </summary>
    protected virtual void UpdateServe()
    {
        bool bTossBall = false;
        bool bSuccess = false;

        if (type == PlayerType.AI)
        {
            SetMovementState(MovementState.SERVICE);

            if (serveType == 0 && timer > 1.5f)
            {
                bTossBall = true;
                bSuccess = !ErrorServe();
            }

            if (serveType == 1 && timer > 2.6f)
            {
                bTossBall = true;
                bSuccess = !ErrorServe();
            }
        }
        else if (type == PlayerType.AI_GESTURE)
        {
            // The -1 check consumes the gesture once. Entering SERVE_GO resets serveTimer to -1
            // for the next serve.
            if (serveTimer == -1 && ManagerGame.instance.managerGesture.m_Serve.Matched(this))
            {
                serveSuccessful = ManagerGame.instance.managerGesture.m_Serve.GetSuccess(this);
                serveTimer = 0f;
                BallPlayService(this, serveType);

                ManagerGame.instance.managerGesture.DisableAll();
            }

            if (serveTimer >= 0f)
            {
                serveTimer += Time.deltaTime;

                SetMovementState(MovementState.SERVICE);

                if (serveType == 0 && serveTimer > 1.5f)
                {
                    bTossBall = true;
                    bSuccess = serveSuccessful;
                }

                if (serveType == 1 && serveTimer > 2.6f)
                {
                    bTossBall = true;
                    bSuccess = serveSuccessful;
                }
            }
        }

		if( bTossBall )
		{
			BallPlayedService(serveType);

			Vector3 v = Serve(this, bSuccess);

			// Writes the team's next state directly instead of calling team.SetState.
			team.stateNext = TeamAI.TeamState.IDLE;

			TeamNotifyAttack(v);
			
			SetState(PlayerState.IDLE);
		}
		else
		{
			ManagerGame.instance.BallServiceUpdate(serveType);
		}
	}

	protected virtual void BallPlayedService(int _type)
	{
		ManagerGame.instance.BallPlayedService(this, _type);
	}

    /// <summary>
    /// Measures from the left hand for a left dive and from the right hand for a forward or right
    /// dive. The AI branch acts only while nextMoveSuccess holds; otherwise it keeps checking every
    /// frame without playing the ball.
    /// </summary>
    private void UpdateDig()
    {
		{
			switch( type )
            {
                case PlayerType.AI:
                    {
                        float distance = 0f;

                        if (digDirection == -1)
                            distance = Vector3.Distance(ManagerGame.instance.ball.transform.position, handLeft.transform.position);

                        if (digDirection >= 0)
                            distance = Vector3.Distance(ManagerGame.instance.ball.transform.position, handRight.transform.position);

                        if (distance <= BAGHER_DIST && nextMoveSuccess)
                        {
                            //Update position
                            Vector3 v = other.positionCurrent;
                            // The partner is pulled to x = 2 times teamSign, keeping its own z,
                            // with a sidestep run while tracking the ball. The same point becomes
                            // the pass target.
                            v.x = 2f * team.teamSign;

                            other.SetTargetPosition(v, true, false, false);
                            other.SetRotationState(RotationState.TRACK_BALL);

                            v.y = BAGHER_HAND_HEIGHT;

                            // Low and high targets are equal, so the dig is a flat pass at
                            // BAGHER_HAND_HEIGHT with blend 0.
                            Pass( this, v, v, Ball.BallHitMode.UNDERARM );

                            ManagerGame.instance.ballTarget = other;
                            ManagerGame.instance.ball.SetBlendPercentage(0f);

                            // move to a better attack position
                            if (distanceToOtherPlayer > 4)
                            {
                                // With teamSign 1, position (5,0,1) and the partner at z -2, the
                                // aim is (3,0,3). The offset (-2,0,2) has length 2.83, clamped to
                                // 2.5, so positionAttack is about (3.23,0,2.77). z is clamped to
                                // between -5 and 5.
                                Vector3 v2 = new Vector3(team.teamSign * 3f, 0f, positionCurrent.z);

                                if (other.positionCurrent.z < positionCurrent.z)
                                {
                                    v2.z += 2f;

                                    if (v2.z >= 5f)
                                        v2.z = 5f;
                                }
                                else
                                {
                                    v2.z -= 2f;

                                    if (v2.z <= -5f)
                                        v2.z = -5f;
                                }

                                v2 -= positionCurrent;

                                float distance2 = v2.magnitude;
                                if (distance2 >= 2.5f)
                                    distance2 = 2.5f;

                                v2.Normalize();

                                positionAttack = positionCurrent + distance2 * v2;
                            }
                            else
                                positionAttack = positionCurrent;

                            // The dig clip plays out first. ANIMATION_END_WAIT then walks to
                            // positionAttack and enters ATTACK.
                            pendingAction = 1;
                            SetState(PlayerState.ANIMATION_END_WAIT);
                        }
                    }
                    break;

                case PlayerType.AI_GESTURE:
                    {
                        // The gesture dig needs a successful m_Underarm match and uses the wider
                        // DIG_DIST. Other gestures are disabled as soon as the match succeeds,
                        // even if the ball is still out of reach.
                        if (ManagerGame.instance.managerGesture.m_Underarm.Matched(this) && ManagerGame.instance.managerGesture.m_Underarm.GetSuccess(this))
                        {
                            float distance = 0f;

                            if (digDirection == -1)
                                distance = Vector3.Distance(ManagerGame.instance.ball.transform.position, handLeft.transform.position);

                            if (digDirection >= 0)
                                distance = Vector3.Distance(ManagerGame.instance.ball.transform.position, handRight.transform.position);

                            ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                            if (distance <= DIG_DIST)
                            {
                                //Update position
                                Vector3 v = other.positionCurrent;
                                v.x = 2f * team.teamSign;

                                other.SetTargetPosition(v, true, false, false);
                                other.SetRotationState(RotationState.TRACK_BALL);

                                v.y = BAGHER_HAND_HEIGHT;

                                Pass(this, v, v, Ball.BallHitMode.UNDERARM);
                                ManagerGame.instance.managerGesture.DisableAll();
                                ManagerGame.instance.ballTarget = other;
                                ManagerGame.instance.ball.SetBlendPercentage(0f);

                                // Enables the partner's underarm gesture so the partner can take
                                // the next touch.
                                ManagerGame.instance.managerGesture.m_Underarm.Enable(other);

                                // move to a better attack position
                                if (distanceToOtherPlayer > 4)
                                {
                                    Vector3 v2 = new Vector3(team.teamSign * 3f, 0f, positionCurrent.z);

                                    if (other.positionCurrent.z < positionCurrent.z)
                                    {
                                        v2.z += 2f;

                                        if (v2.z >= 5f)
                                            v2.z = 5f;
                                    }
                                    else
                                    {
                                        v2.z -= 2f;

                                        if (v2.z <= -5f)
                                            v2.z = -5f;
                                    }

                                    v2 -= positionCurrent;

                                    float distance2 = v2.magnitude;
                                    if (distance2 >= 2.5f)
                                        distance2 = 2.5f;

                                    v2.Normalize();

                                    positionAttack = positionCurrent + distance2 * v2;
                                }
                                else
                                    positionAttack = positionCurrent;

                                pendingAction = 1;
                                SetState(PlayerState.ANIMATION_END_WAIT);
                            }
                        }
                    }
                    break;
            }
		}
	}

    /// <summary>
    /// Runs only while this player is the ball target; success comes from the gesture or from
    /// nextMoveSuccess. In DEFENCE_3 the pass is high, blend 1, the partner moves without the
    /// bagher offset, and both underarm and overhand gestures are enabled for the partner. In
    /// DEFENCE_2 it is a flat pass, blend 0, the partner moves with the bagher offset, and only
    /// underarm is enabled.
    /// </summary>
    private void UpdateUnderArmPass()
    {
        if (ManagerGame.instance.ballTarget != this)
        {
            return;
        }

        bool bSuccess = true;

        if (type == PlayerType.AI_GESTURE)
        {
            bSuccess = false;

            if (ManagerGame.instance.managerGesture.m_Underarm.Matched(this) && ManagerGame.instance.managerGesture.m_Underarm.GetSuccess(this))
                bSuccess = true;
        }
        else
        {
            bSuccess = nextMoveSuccess;
        }

		// Starts the BAGHER_PASS clip before contact once the ball's time to ground is below
		// AnimSyncBagher.
		if( SyncAnimation(MovementState.BAGHER_PASS) )
		{
			SetMovementState(MovementState.BAGHER_PASS);
		}

        if (team.stateCurrent == TeamAI.TeamState.DEFENCE_3)
        {
            // Runs for both player types whenever bSuccess holds, even before the ball is in
            // reach.
            if (bSuccess)
                ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

			if (distanceToBall <= BAGHER_DIST && bSuccess )
			{
                //Update position
                Vector3 v = other.positionCurrent;
                v.x = 2f * team.teamSign;

                other.SetTargetPosition(v, true, false, false);
                other.SetRotationState(RotationState.TRACK_BALL);

                Vector3 v2 = v;
                v2.y = OVER_ARM_HEIGHT;

                v.y = BAGHER_HAND_HEIGHT;

                Pass(this, v, v2, Ball.BallHitMode.UNDERARM);

                ManagerGame.instance.managerGesture.DisableAll();
                ManagerGame.instance.ballTarget = other;
                ManagerGame.instance.ball.SetBlendPercentage(1f);

				ManagerGame.instance.managerGesture.m_Underarm.Enable(other);

                ManagerGame.instance.managerGesture.m_Overhand.Enable(other);
                
                // move to a better attack position
                if (distanceToOtherPlayer > 5)
                {
                    Vector3 v3 = new Vector3(team.teamSign * 3f, 0f, positionCurrent.z);

                    if (other.positionCurrent.z < positionCurrent.z)
                    {
                        v3.z += 2f;

                        if (v3.z >= 5f)
                            v3.z = 5f;
                    }
                    else
                    {
                        v3.z -= 2f;

                        if (v3.z <= -5f)
                            v3.z = -5f;
                    }

                    v3 -= positionCurrent;

                    float distance2 = v3.magnitude;
                    if (distance2 >= 2.5f)
                        distance2 = 2.5f;

                    v3.Normalize();

                    positionAttack = positionCurrent + distance2 * v3;
                }
                else
                    positionAttack = positionCurrent;

                pendingAction = 1;
                SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}

		else if (team.stateCurrent == TeamAI.TeamState.DEFENCE_2)
        {
            if (bSuccess)
                ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                if (distanceToBall <= BAGHER_DIST && bSuccess)
                {
                    //Update position
                    Vector3 v = other.positionCurrent;
                    v.x = 2f * team.teamSign;

                    // Passing true for _bBagher shifts the partner's target by (0.58, 0, 0.15)
                    // times teamSign.
                    other.SetTargetPosition(v, true, false, true);
                    other.SetRotationState(RotationState.TRACK_BALL);

                    v.y = BAGHER_HAND_HEIGHT;

                    Pass(this, v, v, Ball.BallHitMode.UNDERARM);
                    ManagerGame.instance.managerGesture.DisableAll();
                    ManagerGame.instance.ballTarget = other;
                    ManagerGame.instance.ball.SetBlendPercentage(0f);

                    ManagerGame.instance.managerGesture.m_Underarm.Enable(other);

                    // move to a better attack position
                    if (distanceToOtherPlayer > 5f)
                    {
                        Vector3 v2 = new Vector3(team.teamSign * 3f, 0f, positionCurrent.z);

                        if (other.positionCurrent.z < positionCurrent.z)
                        {
                            v2.z += 2f;

                            if (v2.z >= 5f)
                                v2.z = 5f;
                        }
                        else
                        {
                            v2.z -= 2f;

                            if (v2.z <= -5f)
                                v2.z = -5f;
                        }

                        v2 -= positionCurrent;

                        float distance2 = v2.magnitude;
                        if (distance2 >= 2.5f)
                            distance2 = 2.5f;

                        v2.Normalize();

                        positionAttack = positionCurrent + distance2 * v2;
                    }
                    else
                        positionAttack = positionCurrent;

                    pendingAction = 1;
                    SetState(PlayerState.ANIMATION_END_WAIT);
                }
            }
    }

    /// <summary>
    /// Same flow as UpdateUnderArmPass, but plays the BAGHER_TAKE clip.
    /// </summary>
    private void UpdateUnderArmTake()
	{
        if (ManagerGame.instance.ballTarget != this)
        {
            return;
        }

		bool bSuccess = true;

        if (type == PlayerType.AI_GESTURE)
        {
            bSuccess = false;

            if (ManagerGame.instance.managerGesture.m_Underarm.Matched(this) && ManagerGame.instance.managerGesture.m_Underarm.GetSuccess(this))
                bSuccess = true;
        }
        else
        {
            bSuccess = nextMoveSuccess;
        }

        if ( SyncAnimation(MovementState.BAGHER_TAKE) )
		{
			SetMovementState(MovementState.BAGHER_TAKE);
		}

		if( team.stateCurrent == TeamAI.TeamState.DEFENCE_3 )
		{
			if( bSuccess )
			{
				ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();
			}

			if (distanceToBall <= BAGHER_DIST && bSuccess )
			{
				//Update position
				Vector3 v = other.positionCurrent;
				v.x = 2f * team.teamSign;
				
				other.SetTargetPosition(v, true, false, false);
				other.SetRotationState(RotationState.TRACK_BALL);

				Vector3 v2 = v;
				v2.y = OVER_ARM_HEIGHT;

				v.y = BAGHER_HAND_HEIGHT;
				
				Pass(this, v, v2, Ball.BallHitMode.UNDERARM);
				
				ManagerGame.instance.managerGesture.DisableAll();
				ManagerGame.instance.ballTarget = other;
				ManagerGame.instance.ball.SetBlendPercentage(1f);

				ManagerGame.instance.managerGesture.m_Underarm.Enable(other);

				ManagerGame.instance.managerGesture.m_Overhand.Enable(other);
				
				// move to a better attack position
				if (distanceToOtherPlayer > 5f)
				{
					Vector3 v3 = new Vector3(team.teamSign * 3f, 0f, positionCurrent.z);
					
					if (other.positionCurrent.z < positionCurrent.z)
					{
						v3.z += 2f;
						
						if (v3.z >= 5f)
							v3.z = 5f;
					}
					else
					{
						v3.z -= 2f;
						
						if (v3.z <= -5f)
							v3.z = -5f;
					}
					
					v3 -= positionCurrent;
					
					float distance2 = v3.magnitude;
					if (distance2 >= 2.5f)
						distance2 = 2.5f;
					
					v3.Normalize();
					
					positionAttack = positionCurrent + distance2 * v3;
				}
				else
					positionAttack = positionCurrent;
				
				pendingAction = 1;
				SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}
		
		else if (team.stateCurrent == TeamAI.TeamState.DEFENCE_2)
		{
			if( bSuccess )
				ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();
			
			if (distanceToBall <= BAGHER_DIST && bSuccess)
			{
				//Update position
				Vector3 v = other.positionCurrent;
				v.x = 2f * team.teamSign;
				
				other.SetTargetPosition(v, true, false, true);
				other.SetRotationState(RotationState.TRACK_BALL);
				
				v.y = BAGHER_HAND_HEIGHT;
				
				Pass(this, v, v, Ball.BallHitMode.UNDERARM);
				ManagerGame.instance.managerGesture.DisableAll();
				ManagerGame.instance.ballTarget = other;
				ManagerGame.instance.ball.SetBlendPercentage(0f);

				ManagerGame.instance.managerGesture.m_Underarm.Enable(other);
				
				// move to a better attack position
				if (distanceToOtherPlayer > 5f)
				{
					Vector3 v2 = new Vector3(team.teamSign * 3f, 0f, positionCurrent.z);
					
					if (other.positionCurrent.z < positionCurrent.z)
					{
						v2.z += 2f;
						
						if (v2.z >= 5f)
							v2.z = 5f;
					}
					else
					{
						v2.z -= 2f;
						
						if (v2.z <= -5f)
							v2.z = -5f;
					}
					
					v2 -= positionCurrent;
					
					float distance2 = v2.magnitude;
					if (distance2 >= 2.5f)
						distance2 = 2.5f;
					
					v2.Normalize();
					
					positionAttack = positionCurrent + distance2 * v2;
				}
				else
					positionAttack = positionCurrent;
				
				pendingAction = 1;
				SetState(PlayerState.ANIMATION_END_WAIT);
			}
		}
    }
	
	/// <summary>
	/// Runs only for the ball target. In DEFENCE_3 the AI sets to the partner's positionAttack with
	/// the high target at ATTACK_HAND_HEIGHT. In DEFENCE_2 it plays the ball over with
	/// AttackUnderarm, which rolls ErrorAttack, and both players go IDLE.
	/// </summary>
	private void UpdateOverHand()
    {
        if(ManagerGame.instance.ballTarget != this)
            return;

		switch( type )
        {
            case PlayerType.AI:
				{
					if( team.stateCurrent == TeamAI.TeamState.DEFENCE_3 )
					{
						if( SyncAnimation(MovementState.OVERHAND) )
						{
							SetMovementState(MovementState.OVERHAND);
						}
						
						if( distanceToBall <= OVERHAND_DIST )
                        {
                            //Update position
                            Vector3 v1 = other.positionAttack;
                            Vector3 v3 = v1;

                            v3.y = ATTACK_HAND_HEIGHT;
                            v1.y = BAGHER_HAND_HEIGHT;

                            Pass(this, v1, v3, Ball.BallHitMode.OVERHAND);
							ManagerGame.instance.ballTarget = other;
							// For example, with the partner 6 away this is true, blend 1, and the
							// partner's UpdateAttack uses the high attack.
							other.attackHigh = distanceToOtherPlayer >= MIN_ATTACK_DISTANCE;

							if (other.attackHigh)
                                ManagerGame.instance.ball.SetBlendPercentage(1f);
                            else
                                ManagerGame.instance.ball.SetBlendPercentage(0f);
						    
                            SetState(PlayerState.IDLE);
                        }
					}
                    else if( team.stateCurrent == TeamAI.TeamState.DEFENCE_2 )
					{
						if( SyncAnimation(MovementState.BAGHER_PASS) )
						{
							SetMovementState(MovementState.BAGHER_PASS);
						}

						if (distanceToBall <= BAGHER_DIST)
                        {
                            AttackUnderarm(this, !ErrorAttack());
                            other.SetState(PlayerState.IDLE);
							SetState(PlayerState.IDLE);
						}
					}
                }
            break;
        case PlayerType.AI_GESTURE:
            // Both overhand and underarm gestures are checked every frame. An overhand sets to the
            // partner and enables the partner's underarm gesture, plus m_Attack when attackHigh is
            // true. An underarm plays the ball straight over as a successful underarm attack.
            if (ManagerGame.instance.managerGesture.m_Overhand.Matched(this) && ManagerGame.instance.managerGesture.m_Overhand.GetSuccess(this))
            {
                ManagerGame.instance.ball.SetBlendPercentage(1f);

                if (SyncAnimation(MovementState.OVERHAND))
					SetMovementState(MovementState.OVERHAND);

                ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                if (distanceToBall <= OVERHAND_DIST)
                {
                    //Update position
                    Vector3 v1 = other.positionAttack;
                    Vector3 v3 = v1;

                    v3.y = ATTACK_HAND_HEIGHT;
                    v1.y = BAGHER_HAND_HEIGHT;

                    Pass(this, v1, v3, Ball.BallHitMode.OVERHAND);
                    ManagerGame.instance.managerGesture.DisableAll();
                    ManagerGame.instance.ballTarget = other;
                    other.attackHigh = distanceToOtherPlayer >= MIN_ATTACK_DISTANCE;

					ManagerGame.instance.managerGesture.m_Underarm.Enable(other);

					if (other.attackHigh)
                    {
                        ManagerGame.instance.managerGesture.m_Attack.Enable(other);
                        ManagerGame.instance.ball.SetBlendPercentage(1f);

                        // The super attack gesture is offered only when power bar A is full.
                        // AttackSuper resets the bar.
                        if (ManagerGame.instance.managerGUI.powerBarA.IsFilled())
                            ManagerGame.instance.managerGesture.m_AttackSuper.Enable(other);
                    }
                    else
                        ManagerGame.instance.ball.SetBlendPercentage(0f);

                    SetState(PlayerState.IDLE);
                }
            }

            if (ManagerGame.instance.managerGesture.m_Underarm.Matched(this) && ManagerGame.instance.managerGesture.m_Underarm.GetSuccess(this))
            {
                ManagerGame.instance.ball.SetBlendPercentage(0f);
                

                if (SyncAnimation(MovementState.BAGHER_PASS))
                    SetMovementState(MovementState.BAGHER_PASS);

                ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                if (distanceToBall <= BAGHER_DIST)
                {
                    AttackUnderarm(this, true);
                    ManagerGame.instance.managerGesture.DisableAll();
                    other.SetState(PlayerState.IDLE);

                    SetState(PlayerState.IDLE);
                }
            }
            break;
        }
	}

	/// <summary>
	/// Turns to track the ball even when this player is not the target. On a hit, pendingAction 2
	/// makes ANIMATION_END_WAIT return to IDLE and turn toward positionTarget once the clip ends.
	/// Gesture players can answer with underarm, attack or super attack, checked in that order.
	/// </summary>
	private void UpdateAttack()
	{
        SetRotationState(RotationState.TRACK_BALL);

        if (ManagerGame.instance.ballTarget != this)
        {
            return;
        }

		switch( type )
        {
            case PlayerType.AI:
				{
					{
						if( attackHigh )
						{
							if( SyncAnimation(MovementState.ATTACK) )
							{
								SetMovementState(MovementState.ATTACK);
							}
							
							if (distanceToBall <= ATTACK_DIST)
							{
                                Attack(this, !ErrorAttack());

                                pendingAction = 2;
                                SetState(PlayerState.ANIMATION_END_WAIT);

							}
						}
						else
						{
							if( SyncAnimation(MovementState.BAGHER_PASS) )
							{
								SetMovementState(MovementState.BAGHER_PASS);
							}
							
							if (distanceToBall <= BAGHER_DIST)
							{
                                AttackUnderarm(this, !ErrorAttack());

                                pendingAction = 2;
                                SetState(PlayerState.ANIMATION_END_WAIT);

                            }
						}
					}
				}
				break;
            case PlayerType.AI_GESTURE:
                {
                    if (ManagerGame.instance.managerGesture.m_Underarm.Matched(this) && ManagerGame.instance.managerGesture.m_Underarm.GetSuccess(this))
                    {
                        ManagerGame.instance.ball.SetBlendPercentage(0f);

                        if (SyncAnimation(MovementState.BAGHER_PASS))
                            SetMovementState(MovementState.BAGHER_PASS);

                        ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                        if (distanceToBall <= BAGHER_DIST)
                        {
                            AttackUnderarm(this, true);

                            ManagerGame.instance.managerGesture.DisableAll();

                            pendingAction = 2;
                            SetState(PlayerState.ANIMATION_END_WAIT);
                        }
                    }

                    if (ManagerGame.instance.managerGesture.m_Attack.Matched(this) && ManagerGame.instance.managerGesture.m_Attack.GetSuccess(this))
                    {
                        ManagerGame.instance.ball.SetBlendPercentage(1f);

                        if (SyncAnimation(MovementState.ATTACK))
                        {
                            SetMovementState(MovementState.ATTACK);
                        }

                        ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                        if (distanceToBall <= ATTACK_DIST)
                        {
                            Attack(this, true);

                            ManagerGame.instance.managerGesture.DisableAll();

                            pendingAction = 2;
                            SetState(PlayerState.ANIMATION_END_WAIT);

                        }
                    }

                    if (ManagerGame.instance.managerGesture.m_AttackSuper.Matched(this) && ManagerGame.instance.managerGesture.m_AttackSuper.GetSuccess(this))
                    {
                        ManagerGame.instance.ball.SetBlendPercentage(1f);


                        if (SyncAnimation(MovementState.ATTACK))
                        {
                            SetMovementState(MovementState.ATTACK);

                        }

                        ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                        if (distanceToBall <= ATTACK_DIST)
                        {
                            AttackSuper(this);

                            ManagerGame.instance.managerGesture.DisableAll();

                            pendingAction = 2;
                            SetState(PlayerState.ANIMATION_END_WAIT);

                        }
                    }
                }
                break;
        }
	}
	
	/// <summary>
	/// Acts only after arriving within BLOCK_DIST of positionTarget and only once per BLOCK state.
	/// The AI blocks without an error roll once the ball is within BLOCK_DIST horizontally.
	/// </summary>
	private void UpdateBlock()
	{
        if (blocked)
            return;

		if (distanceToTarget > BLOCK_DIST)
			return;

        switch (type)
        {
            case PlayerType.AI:
                {
                    if (SyncAnimation(MovementState.MURO))
                    {
                        SetMovementState(MovementState.MURO);
                    }

                    if (distanceToBall < BLOCK_DIST)
                    {
                        Block(this);
                        other.SetState(PlayerState.IDLE);
                    }
                }
                break;
            case PlayerType.AI_GESTURE:
                {
                    if (ManagerGame.instance.managerGesture.m_Block.Matched(this))
                    {
                        if (SyncAnimation(MovementState.MURO))
                        {
                            SetMovementState(MovementState.MURO);
                        }

                        if (ManagerGame.instance.managerGesture.m_Block.GetSuccess(this))
                        {
                            ManagerGame.instance.managerGesture.DisableAllExceptSuccessful();

                            Block(this);

                            ManagerGame.instance.managerGesture.DisableAll();

                            other.SetState(PlayerState.IDLE);
                        }
                    }


                    // Takes the dot product of the ball's world position (not its offset) with the
                    // flat direction from player to ball. For example, a player at (1,0,0) and a
                    // ball at (0.5,2,0) give the direction (-0.5,0,0) and a dot of -0.25, so the
                    // state changes to OVERHAND. This runs every frame for gesture players,
                    // matched or not.
                    Vector3 a = ManagerGame.instance.ball.transform.position;
                    Vector3 directionBallStart = new Vector3((a.x - transform.position.x), 0, (a.z - transform.position.z));
                    float directionStart = Vector3.Dot(a, directionBallStart);
                    if (directionStart < 0f)
                    {
                        SetState(PlayerState.OVERHAND);
                    }

                }
                break;
        }
    }

	/// <summary>
	/// Virtual hook; the base version lets ManagerGame put the ball in this player's hand.
	/// </summary>
	protected virtual void SetBallToHand()
	{
		ManagerGame.instance.SetBallToHand(this);
	}

    /// <summary>
    /// Applies a pending player state first: it rerolls nextMoveSuccess, runs the entry work for
    /// the new state, and resets timer. Handlers run only while the ball is in game, but
    /// UpdatePosition runs every frame, so intros and point animations keep playing between
    /// rallies.
    /// </summary>
    void UpdateState()
	{
        timer += Time.deltaTime;

		//Change state
        if (playerStateCurrent != playerStateNext)
        {
            nextMoveSuccess = !ErrorCPU();

            if (playerStateNext == PlayerState.SERVE_READY)
            {
				// For example, teamSign 1 serves from (8.5,0,3) and teamSign -1 from (-8.5,0,-3).
				// Teleport then snaps there and faces the net side.
				preferredPlayLineX = team.teamSign * 8.5f;
				preferredPlayLineZ = team.teamSign * 3f;

				SetBallToHand();
                Teleport();

                SetMovementState(MovementState.SERVICE_IDLE);
                SetRotationState(RotationState.TO_OTHER_SIDE);
            }

            if (playerStateNext == PlayerState.SERVE_GO)
            {
                serveTimer = -1f;
                // Enabled for both player types; only AI_GESTURE players read it in UpdateServe.
                ManagerGame.instance.managerGesture.m_Serve.Enable(this);
            }

            if (playerStateNext == PlayerState.BLOCK)
            {
                // Clearing the block flag here lets UpdateBlock block once in each new BLOCK
                // state.
                blocked = false;
            }

            if (playerStateNext == PlayerState.INTRO)
            {
                SetMovementState(MovementState.INTRO);
                SetRotationState(RotationState.NONE);
            }

            if( playerStateNext == PlayerState.IDLE )
            {
                waitForLongIdle = false;
			}

			if (playerStateNext == PlayerState.POINT_WIN)
			{
				SetMovementState(MovementState.POINT_WIN);
				SetRotationState(RotationState.NONE);
			}

			if (playerStateNext == PlayerState.POINT_LOSE)
			{
				SetMovementState(MovementState.POINT_LOSE);
				SetRotationState(RotationState.NONE);
			}

			playerStateCurrent = playerStateNext;
			timer = 0f;
        }
        
        if( ManagerGame.instance.ball.IsInGame() )
        {
    		switch( playerStateCurrent )
			{
				case PlayerState.INTRO:

					break;

				// When timerLongIdle runs out, a 0..99 roll is made. Rolls 0 to 39 wait another 1
				// to 3 s. Rolls 40 to 70 play IDLE_LONG_1, 71 to 90 IDLE_LONG_2, and 91 to 99
				// IDLE_LONG_3.
				case PlayerState.IDLE:
                    timerLongIdle -= Time.deltaTime;
                    if (timerLongIdle < 0f && !waitForLongIdle )
                    {
                        int iRand = UnityEngine.Random.Range(0, 100);

                        if (iRand >= 40 )
                        {
                            waitForLongIdle = true;

                            if (iRand > 90)
                            {
                                SetMovementState(MovementState.IDLE_LONG_3);
                            }
                            else if (iRand > 70)
                            {
                                SetMovementState(MovementState.IDLE_LONG_2);
                            }
                            else
                            {
                                SetMovementState(MovementState.IDLE_LONG_1);
                            }
                        }
                        else
                        {
                            timerLongIdle = UnityEngine.Random.Range(1f, 3f);
                        }
                    }

                    //regroup after a block or attack
                    if ( needRegroup && !waitForLongIdle)
                    {
                        // Regrouping waits until no long idle is playing. It calls
                        // SetTargetPosition with no flags, so the player turns, then walks home.
                        Vector3 pos = new Vector3(preferredPlayLineX, 0f, preferredPlayLineZ);
                        SetTargetPosition(pos, false, false, false);
                        needRegroup = false;

                        if (debugShowStates)
                            Dump("regroup");

                    }

                    break;

				case PlayerState.SERVE_READY:
					
					break;
					
				case PlayerState.SERVE_GO:
                    UpdateServe();
					break;
					
				case PlayerState.SERVE_WAIT:
                    // Regroups while waiting for the other team's serve, without the long idle
                    // check.
                    if (needRegroup)
                    {
                        Vector3 pos = new Vector3(preferredPlayLineX, 0f, preferredPlayLineZ);
                        SetTargetPosition(pos, false, false, false);
                        needRegroup = false;

                        if (debugShowStates)
                            Dump("regroup");
                    }
                    break;
					
				case PlayerState.DIG:
					UpdateDig();
					break;
					
				case PlayerState.UNDERARM_TAKE:
					UpdateUnderArmTake();
					break;
					
				case PlayerState.UNDERARM_PASS:
					UpdateUnderArmPass();
					break;

                case PlayerState.ANIMATION_END_WAIT:

                    // Movement returns to IDLE only when a timed clip's changeAnimTime runs out in
                    // UpdatePosition, so this holds for the whole hit animation.
                    if( moveStateCurrent == MovementState.IDLE )
                    {
                        if(pendingAction == 1 )
                        {
                            SetTargetPosition(positionAttack, false, false, false);
                            // Walks to the spot chosen during the pass, then plays as attacker.
                            SetState(PlayerState.ATTACK);
                        }
                        else if(pendingAction == 2)
                        {
                            SetState(PlayerState.IDLE);
                            SetMovementState(MovementState.TURN_TO_TARGET);
                            SetRotationState(RotationState.TO_TARGET);
                        }
                    }
                    break;

                case PlayerState.OVERHAND:
					UpdateOverHand();
					break;
					
				case PlayerState.ATTACK:
					UpdateAttack();
					break;
					
				case PlayerState.BLOCK:
					UpdateBlock();
					break;
			}


		}
		// Runs whether or not the ball is in game.
		UpdatePosition();
	}
	
	protected virtual void Update()
	{
        if (!updateAllowed)
            return;

        SetIndicator();
        UpdateSfx();

		Vector3 vBallPos = ManagerGame.instance.ball.transform.position;
		// The ball is flattened to the player's height, so distanceToBall is measured across the
		// court only.
		vBallPos.y = positionCurrent.y;

	    // Without a partner, distanceToOtherPlayer keeps its previous value.
	    if (other != null)
        {
			distanceToOtherPlayer = Vector3.Distance(transform.position, other.transform.position);
        }
        distanceToTarget = Vector3.Distance(positionCurrent, positionTarget);
        distanceToBall = Vector3.Distance(positionCurrent, vBallPos);

        Debug.DrawLine(positionCurrent, positionTarget, Color.blue);
        Debug.DrawLine(positionCurrent, vBallPos, Color.red);
        
        UpdateState();
    }
	
	/// <summary>
	/// LateUpdate runs after the frame's animation has posed the bones, so the neck rotation
	/// written here replaces the clip's for this frame.
	/// </summary>
	protected virtual void LateUpdate()
    {
        if (!updateAllowed)
            return;

        if (neck != null)
        {
            bool _ikActive = false;

			// Head tracking is on only in IDLE and the two bagher states.
			if (moveStateCurrent == MovementState.IDLE)
                _ikActive = true;

            if (moveStateCurrent == MovementState.BAGHER_TAKE)
                _ikActive = true;

            if (moveStateCurrent == MovementState.BAGHER_PASS)
                _ikActive = true;

            NeckIK.transform.position = neck.transform.position;

            BallTracking.transform.position = neck.transform.position;
            BallTracking.transform.LookAt(ManagerGame.instance.ball.transform.position);

            // The angle between looking at the ball and the animated neck pose decides how much
            // the head turns.
            float a = Quaternion.Angle(BallTracking.transform.rotation, neck.transform.rotation);

            NeckIK.name = "NeckIK : " + a.ToString();

            if (_ikActive && a <= 50)
            {
                if (a < 10)
                    NeckIK.transform.LookAt(ManagerGame.instance.ball.transform.position);
                else
                {
                    // Between 10 and 50 degrees the weight falls linearly. For example a = 30
                    // gives t = 0.5, halfway between the animated pose and looking at the ball; 50
                    // gives 0.
                    float t = (a - 10f) / 40f;

                    t = 1f - t;
                    Quaternion q = Quaternion.Slerp(neck.transform.rotation, BallTracking.transform.rotation, t);

                    NeckIK.transform.rotation = q;
                }
            }
            else
            {
                // When tracking is off or the ball is beyond 50 degrees, NeckIK eases back toward
                // the animated pose at a rate of deltaTime times 5.
                Quaternion q = Quaternion.Slerp(NeckIK.transform.rotation, neck.transform.rotation, Time.deltaTime * 5f);

                NeckIK.transform.rotation = q;
            }

            // NeckIK keeps its rotation between frames, which lets the easing above continue from
            // the last tracked pose.
            neck.transform.rotation = NeckIK.transform.rotation;
        }
    }

    /// <summary>
    /// Virtual hook for taking over the movement state, called by UpdatePosition before the entry
    /// switch.
    /// </summary>
    protected virtual void SetMoveCurrentState(MovementState state)
    {
        moveStateCurrent = state;
    }

    /// <summary>
    /// Random start delay between 0 and 0.3 s, so players given targets together do not all start
    /// moving in the same frame.
    /// </summary>
    public void SetDelay()
    {
        delay = Random.Range(0.0f, ALIGN_DIST_TO_FORWARD);
    }

	private void UpdateMove( Vector3 _vTarget )
	{
        // For example, a delay of 0.2 at 60 fps holds about 12 frames before any movement.
        if (delay > 0)
        {
            delay = delay - Time.deltaTime;
            return;
        }

		// Moves only positionCurrent; the transform is written at the end of UpdatePosition.
		positionCurrent = Vector3.MoveTowards(positionCurrent, _vTarget, Time.deltaTime * MOVEMENT_SPEED);
	}
	
	/// <summary>
	/// In order, it applies a pending movement state and its entry work, runs the per-state
	/// movement and timers, turns toward the rotation target when allowed, and finally writes
	/// positionCurrent to the transform.
	/// </summary>
	private void UpdatePosition()
    {
        bool bRotation = true;

        if (moveStateCurrent != moveStateNext)
        {
            bool _changeState = true;

            // Locks OVERHAND, BAGHER_PASS, BAGHER_TAKE and DIG until their clip time runs out, so
            // a new request waits in moveStateNext.
            if (moveStateCurrent == MovementState.OVERHAND && changeAnimTime > 0f)
            {
                _changeState = false;
            }

            if (moveStateCurrent == MovementState.BAGHER_PASS && changeAnimTime > 0f)
            {
                _changeState = false;
            }

            if (moveStateCurrent == MovementState.BAGHER_TAKE && changeAnimTime > 0f)
            {
                _changeState = false;
            }

            if (moveStateCurrent == MovementState.DIG && changeAnimTime > 0f)
            {
                _changeState = false;
            }

            if (moveStateNext != MovementState.INTRO)
            {
                // Stops the Animator on the animated object for every pending change except into
                // INTRO, even when the change is locked.
                animatedObject.GetComponent<Animator>().Stop();
            }


            if (_changeState)
            {
                // Virtual, so a subclass can react before the entry switch below reads
                // moveStateCurrent.
                SetMoveCurrentState(moveStateNext);

                switch (moveStateCurrent)
                {
                    case MovementState.IDLE:

                        CrossFadeAnim(animationIdle.name, CROSSFADE_TIME);
                        break;

                    case MovementState.IDLE_LONG_1:

                        CrossFadeAnim(animationIdleLong1.name, CROSSFADE_TIME);
                        break;

                    case MovementState.IDLE_LONG_2:

                        CrossFadeAnim(animationIdleLong2.name, CROSSFADE_TIME);
                        break;

                    case MovementState.IDLE_LONG_3:

                        CrossFadeAnim(animationIdleLong3.name, CROSSFADE_TIME);
                        break;

                    case MovementState.ALIGN_LEFT:

                        CrossFadeAnim(animationLeft.name, CROSSFADE_TIME);
                        break;

                    case MovementState.ALIGN_RIGHT:

                        CrossFadeAnim(animationRight.name, CROSSFADE_TIME);
                        break;

                    case MovementState.FORWARD:

                        CrossFadeAnim(animationForward.name, CROSSFADE_TIME);
                        break;

                    case MovementState.BACKWARD:

                        CrossFadeAnim(animationBackward.name, CROSSFADE_TIME);
                        break;

                    case MovementState.FORWARD_TO_TARGET:

                        CrossFadeAnim(animationForward.name, CROSSFADE_TIME);
                        break;

                    case MovementState.RUN_TO_TARGET:

                        CrossFadeAnim(runToAnim, CROSSFADE_TIME);
                        break;

                    case MovementState.SERVICE:

                        // Only AI players start the service here; gesture players already called
                        // BallPlayService when m_Serve matched.
                        if (type == PlayerType.AI)
                        {
                            BallPlayService(this, serveType);
                        }

                        if (serveType == 0)
                            CrossFadeAnim(animationService.name, CROSSFADE_TIME);
                        else
                            CrossFadeAnim(animationServiceSalto.name, CROSSFADE_TIME);

                        break;

                    case MovementState.SERVICE_IDLE:

                        CrossFadeAnim(animationServiceIdle.name, CROSSFADE_TIME);
                        break;

                    case MovementState.BAGHER_TAKE:

                        CrossFadeAnim(animationBagherTake.name, CROSSFADE_TIME);
                        // changeAnimTime is set to the clip length so the per-state block below
                        // returns to IDLE when the clip ends.
                        changeAnimTime = animationBagherTake.length;
                        break;

                    case MovementState.BAGHER_PASS:

                        CrossFadeAnim(animationBagher.name, CROSSFADE_TIME);
                        changeAnimTime = animationBagher.length;

                        break;

                    case MovementState.OVERHAND:

                        CrossFadeAnim(animationAlzata.name, CROSSFADE_TIME);
                        changeAnimTime = animationAlzata.length;
                        break;

                    case MovementState.ATTACK:

                        CrossFadeAnim(animationAttacco.name, CROSSFADE_TIME);
                        changeAnimTime = animationAttacco.length;
                        // The dust is delayed 1.2 s for the attack and 1.16 s for the block.
                        DoBigDust(1.2f);
                        break;

                    case MovementState.MURO:

                        CrossFadeAnim(animationMuro.name, CROSSFADE_TIME);
                        changeAnimTime = animationMuro.length;
                        DoBigDust(1.16f);
                        break;

                    case MovementState.DIG_PREPARE:

                        // digMove is read only on entry here. The per-frame DIG_PREPARE block
                        // rewrites it afterwards, so the step clip depends on the value left from
                        // before.
                        dig = true;

                        if (digMove)
                        {
                            if (digDirection == -1)
                                CrossFadeAnim(animationStepLeft.name, CROSSFADE_TIME);
                            else if (digDirection == 0)
                                CrossFadeAnim(animationForward.name, CROSSFADE_TIME);
                            else if (digDirection == 1)
                                CrossFadeAnim(animationStepRight.name, CROSSFADE_TIME);
                        }
                        else
                            CrossFadeAnim(animationIdle.name, CROSSFADE_TIME);

                        break;

                    case MovementState.DIG_WAIT:
                        // Chooses the dive clip and sets changeAnimTime to its length. DIG_WAIT
                        // does not count it down; DIG does.
                        if (digDirection == -1)
                        {
                            CrossFadeAnim(animationTuffoSx.name, CROSSFADE_TIME);
                            changeAnimTime = animationTuffoSx.length;
                        }
                        else if( digDirection == 0 )
                        {
                            CrossFadeAnim(animationTuffoFw.name, CROSSFADE_TIME);
                            changeAnimTime = animationTuffoFw.length;
                        }
                        else if (digDirection == 1)
                        {
                            CrossFadeAnim(animationTuffoDx.name, CROSSFADE_TIME);
                            changeAnimTime = animationTuffoDx.length;
                        }
                        break;

                    // No entry work, so the dive clip's changeAnimTime set in DIG_WAIT carries
                    // over into DIG.
                    case MovementState.DIG:
                        break;

                    case MovementState.POINT_WIN:

                        // Member 0 and every other member get different celebration clips, whose
                        // lengths time the switch to the loop.
                        if (teamMember == 0)
                        {
							CrossFadeAnim(animationVittoria1.name, CROSSFADE_TIME);
							changeAnimTime = animationVittoria1.length;
						}
                        else
                        {
                            CrossFadeAnim(animationVittoria2.name, CROSSFADE_TIME);
							changeAnimTime = animationVittoria2.length;
						}
                        break;

					case MovementState.POINT_LOSE:

						if (teamMember == 0)
						{
							CrossFadeAnim(animationSconfitta1.name, CROSSFADE_TIME);
							changeAnimTime = animationSconfitta1.length;
						}
						else
						{
							CrossFadeAnim(animationSconfitta2.name, CROSSFADE_TIME);
							changeAnimTime = animationSconfitta2.length;
						}
						break;

                    case MovementState.POINT_WIN_LOOP:

                        if (teamMember == 0)
                        {
                            CrossFadeAnim(animationVittoriaLoop1.name, CROSSFADE_TIME);
                        }
                        else
                        {
                            CrossFadeAnim(animationVittoriaLoop2.name, CROSSFADE_TIME);
                        }
                        break;

                    case MovementState.POINT_LOSE_LOOP:

                        if (teamMember == 0)
                        {
                            CrossFadeAnim(animationSconfittaLoop1.name, CROSSFADE_TIME);
                        }
                        else
                        {
                            CrossFadeAnim(animationSconfittaLoop2.name, CROSSFADE_TIME);
                        }
                        break;

                    case MovementState.INTRO:

						break;
				}
            }
        }

		// Walks toward positionAlignTarget. Within 0.3 of it, a positive dot product with the
		// facing picks FORWARD, and otherwise BACKWARD.
		if( moveStateCurrent == MovementState.ALIGN_LEFT )
		{
			UpdateMove(positionAlignTarget);
			
			float distanceToTargetAlign = Vector3.Distance(positionCurrent, positionAlignTarget);
			
			if( distanceToTargetAlign <= ALIGN_DIST_TO_FORWARD )
			{
				Vector3 v = positionTarget - positionCurrent;
				v.Normalize();
				float dot = Vector3.Dot(v, transform.forward);
				
				if( dot > 0 )
				{
					SetMovementState(MovementState.FORWARD);
				}
				else
				{
					SetMovementState(MovementState.BACKWARD);
				}
			}
		}
		else if( moveStateCurrent == MovementState.ALIGN_RIGHT )
		{
			UpdateMove(positionAlignTarget);
			
			float distanceToTargetAlign = Vector3.Distance(positionCurrent, positionAlignTarget);
			
			if( distanceToTargetAlign <= ALIGN_DIST_TO_FORWARD )
			{
				Vector3 v = positionTarget - positionCurrent;
				v.Normalize();
				float dot = Vector3.Dot(v, transform.forward);
				
				if( dot > 0 )
				{
					SetMovementState(MovementState.FORWARD);
				}
				else
				{
					SetMovementState(MovementState.BACKWARD);
				}
			}
		}
		else if( moveStateCurrent == MovementState.TURN_TO_TARGET )
		{
            // The turn aims at the ball, not at the target. Walking starts once the previous frame
            // left 2 degrees or less to turn.
            rotationStateNext = RotationState.TRACK_BALL;

            if (angleToTarget <= 2)
            {
                 SetMovementState(MovementState.FORWARD_TO_TARGET);
            }
		}
		else if( moveStateCurrent == MovementState.FORWARD_TO_TARGET )
		{
			UpdateMove(positionTarget);
			
			float distanceToTargetAlign = Vector3.Distance(positionCurrent, positionTarget);
			
			// On arrival within 0.05 it goes IDLE and faces the other side of the net again.
			if( distanceToTargetAlign <= TO_TARGET_DIST )
			{
				SetMovementState(MovementState.IDLE);
				rotationStateNext = RotationState.TO_OTHER_SIDE;
			}
		}
		else if( moveStateCurrent == MovementState.RUN_TO_TARGET )
		{
			UpdateMove(positionTarget);
			
			float distanceToTargetAlign = Vector3.Distance(positionCurrent, positionTarget);
			
			// Arrival within 0.3 goes IDLE but keeps the facing requested with the run.
			if( distanceToTargetAlign <= ALIGN_DIST_TO_FORWARD )
			{
				SetMovementState(MovementState.IDLE);
			}
		}
		else if( moveStateCurrent == MovementState.POINT_WIN )
		{
			// After the one-shot win clip, it switches to the looping clip, which has no per-state
			// work.
			changeAnimTime -= Time.deltaTime;
			
			if( changeAnimTime < 0f )
			{
                SetMovementState(MovementState.POINT_WIN_LOOP);
				changeAnimTime = 0f;
			}
		}
		else if (moveStateCurrent == MovementState.POINT_LOSE)
		{
			changeAnimTime -= Time.deltaTime;

			if (changeAnimTime < 0f)
			{
				SetMovementState(MovementState.POINT_LOSE_LOOP);
				changeAnimTime = 0f;
			}
		}
        else if (moveStateCurrent == MovementState.POINT_WIN_LOOP)
        {
                // loop forever
        }
        else if (moveStateCurrent == MovementState.POINT_LOSE_LOOP)
        {
                // loop forever
        }
		else if( moveStateCurrent == MovementState.BAGHER_PASS || moveStateCurrent == MovementState.BAGHER_TAKE )
		{
			// Turning is frozen during hit clips, and so is promotion of a requested rotation
			// state.
			bRotation = false;

			changeAnimTime -= Time.deltaTime;
			
			if( changeAnimTime < 0f )
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0f;
			}
		}
		else if( moveStateCurrent == MovementState.OVERHAND )
		{
			bRotation = false;

			changeAnimTime -= Time.deltaTime;
			
			if( changeAnimTime < 0f )
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0f;
			}
		}
		else if( moveStateCurrent == MovementState.ATTACK )
		{
			bRotation = false;

			changeAnimTime -= Time.deltaTime;
			
			if( changeAnimTime < 0f )
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0f;
			}
		}
        else if (moveStateCurrent == MovementState.MURO)
        {
            bRotation = false;

            changeAnimTime -= Time.deltaTime;

            if (changeAnimTime < 0f)
            {
                // After the block clip, the blocker becomes the setter in OVERHAND state.
                SetState(PlayerState.OVERHAND);
                SetMovementState(MovementState.IDLE);
                changeAnimTime = 0f;
            }
        }
        else if (moveStateCurrent == MovementState.DIG_PREPARE)
		{
			// Uses the ball's remaining time to contact. For example 1.5 s stands still, 0.9 s
			// steps toward the target, and 0.7 s enters DIG_WAIT.
			float timeRemaining = ManagerGame.instance.ball.GetHitTimeLeft();

			digMove = false;

			bRotation = false;

			if (timeRemaining <= 1f)
			{
                UpdateMove(positionTarget);
				digMove = true;
			}

			if (timeRemaining <= 0.8f)
			{
                SetMovementState(MovementState.DIG_WAIT);
			}
		}
		else if( moveStateCurrent == MovementState.DIG_WAIT )
		{
			bRotation = false;

			// timer is the PlayerState timer, which is not reset by movement changes. The dive
			// proceeds once 0.4 s have passed since the last player-state change.
			if( timer >= 0.4f)
			{
                SetMovementState(MovementState.DIG);
			}
		}
		else if( moveStateCurrent == MovementState.DIG )
		{
			bRotation = false;

            // Keeps sliding toward the dig target while the dive clip counts down.
            UpdateMove(positionTarget);

			changeAnimTime -= Time.deltaTime;
			
			if( changeAnimTime < 0f )
			{
				SetMovementState(MovementState.IDLE);
				changeAnimTime = 0f;
			}
		}

        else if (moveStateCurrent == MovementState.IDLE_LONG_1)
        {
            // A once-wrapped clip stops at its end. The next roll is then rescheduled for 1 to 3 s
            // later, and the movement state stays until another change is requested.
            if (!animatedObject.GetComponent<Animation>().IsPlaying(animationIdleLong1.name))
            {
                waitForLongIdle = false;

                timerLongIdle = UnityEngine.Random.Range(1f, 3f);
            }
        }
        else if (moveStateCurrent == MovementState.IDLE_LONG_2)
        {
            if (!animatedObject.GetComponent<Animation>().IsPlaying(animationIdleLong2.name))
            {
                waitForLongIdle = false;

                timerLongIdle = UnityEngine.Random.Range(1f, 3f);
            }
        }
        else if (moveStateCurrent == MovementState.IDLE_LONG_3)
        {
            if (!animatedObject.GetComponent<Animation>().IsPlaying(animationIdleLong3.name))
            {
                waitForLongIdle = false;

                timerLongIdle = UnityEngine.Random.Range(1f, 3f);
            }
        }

        else if ( moveStateCurrent == MovementState.SERVICE_IDLE)
        {
            // nothing to do
        }
        else if (moveStateCurrent == MovementState.INTRO)
        {
            // nothing to do
        }
		else
		{
			// IDLE, FORWARD, BACKWARD and SERVICE have no branch of their own. They keep walking
			// toward positionTarget and ask for IDLE within 0.1 of it.
			UpdateMove(positionTarget);
			float distanceToTargetAlign = Vector3.Distance(positionCurrent, positionTarget);
            if ( distanceToTargetAlign <= 0.1f)
			{
				SetMovementState(MovementState.IDLE);
			}
		}


        if ( bRotation )
        {
            // A rotation request is promoted only here, on frames where rotation is allowed.
            if(rotationStateCurrent != rotationStateNext )
            {
                rotationStateCurrent = rotationStateNext;
            }

            if (other != null)
            {
                switch (rotationStateCurrent)
                {
                    case RotationState.TO_OTHER_PLAYER:
                        Vector3 v = other.transform.position - transform.position;
                        // Atan2(x, z) gives Unity yaw, with +z at 0 degrees and +x at 90. For
                        // example the offset (1,0,1) gives 45.
                        angleTarget = Mathf.Atan2(v.x, v.z) * Mathf.Rad2Deg;
                        break;

                    case RotationState.TO_OTHER_SIDE:
                        angleTarget = -90f * team.teamSign;
                        break;

                    case RotationState.TO_TARGET:
                        Vector3 v3 = positionTarget - transform.position;
                        angleTarget = Mathf.Atan2(v3.x, v3.z) * Mathf.Rad2Deg;
                        break;

                    case RotationState.TRACK_BALL:
                        Vector3 v2 = ManagerGame.instance.ball.transform.position - transform.position;
                        angleTarget = Mathf.Atan2(v2.x, v2.z) * Mathf.Rad2Deg;
                        break;

                    case RotationState.NONE:
                        angleTarget = Mathf.Atan2(transform.forward.x, transform.forward.z) * Mathf.Rad2Deg;
                        break;
                }

                //Rotate
                Quaternion q = Quaternion.AngleAxis(angleTarget, Vector3.up);
                // No turning happens without a partner, because this block is skipped.
                angleToTarget = Quaternion.Angle(transform.rotation, q);
                if (Mathf.Abs(angleToTarget) > Mathf.Epsilon)
                {
                    // Turns at up to 200 degrees per second, so a 90 degree turn takes about 0.45
                    // s.
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, q, Time.deltaTime * ROTATION_SPEED);
                }

                Debug.DrawLine(transform.position, positionTarget, Color.magenta);
            }
        }


        // Only here does the transform follow positionCurrent.
        transform.position = positionCurrent;
	}
	
	/// <summary>
	/// Wraps the difference in radians into the range from -π to π. For example, from 0 to 5.5
	/// gives about -0.78.
	/// </summary>
	float angleDiff(float from, float to)
    {
		float d = to - from;
		for (; d < -Mathf.PI; d += 2 * Mathf.PI)
        {

        }

		for (; d > Mathf.PI; d -= 2 * Mathf.PI)
        {
            
        }
    
		return d;
	}

	public void Teleport()
	{
        // Snaps every position field to the play line, so no pending move, align or attack target
        // survives.
        positionCurrent = new Vector3(preferredPlayLineX, 0f, preferredPlayLineZ);
		positionTarget = positionCurrent;
		positionAttack = positionCurrent;
		positionAlignTarget = positionCurrent;
		
		angleTarget = -90f * team.teamSign;
		transform.rotation = Quaternion.AngleAxis(angleTarget, Vector3.up);
	}
	
	/// <summary>
	/// In dig mode it picks a dive direction and enters DIG_PREPARE. In sidestep mode it picks one
	/// of eight run clips and enters RUN_TO_TARGET while tracking the ball. Otherwise it enters
	/// TURN_TO_TARGET, which turns and then walks.
	/// </summary>
	public void SetTargetPosition(Vector3 _vPos, bool _bSidemove, bool _bDig, bool _bBagher)
    {
        if(debugShowStates)
            Dump("move to " + _vPos.ToString());

        positionTarget = _vPos;
		
		if( _bDig )
		{
			// The direction is divided by its own length; the dot products below assume a unit
			// vector.
			Vector3 dir = positionTarget - positionCurrent;
			float absDir = dir.magnitude;
			
			dir /= absDir;
			
			float dotRight = Vector3.Dot(dir, transform.right);
			float dotForward = Vector3.Dot(dir, transform.forward);
			float angForward = Mathf.Acos(dotForward);
			
			// Less than 30 degrees from forward gives a forward dive. Otherwise the sign of the
			// dot product with the right vector picks left or right. Each case shifts the target
			// by its own offset scaled by teamSign.
			if( angForward < Mathf.PI / 6f )
			{
				digDirection = 0;
				positionTarget -= new Vector3(0.32f * team.teamSign, 0, 0.91f * team.teamSign);
			}
			else if( dotRight < 0f )
			{
                digDirection = -1;
				positionTarget -= new Vector3(0.54f * team.teamSign, 0, -1.11f * team.teamSign);
			}
			else
			{
                digDirection = 1;
				positionTarget -= new Vector3(0.6f * team.teamSign, 0, 1.04f * team.teamSign);
			}

            SetMovementState(MovementState.DIG_PREPARE);
			SetRotationState(RotationState.TO_OTHER_SIDE);
		}
		else if( _bSidemove )
		{
			if( _bBagher )
			{
				positionTarget -= new Vector3(0.58f * team.teamSign, 0, 0.15f * team.teamSign);
			}
			
			// Works in local space so the angle is relative to the facing: 0 straight ahead,
			// positive to the right.
			Vector3 localTarget = transform.InverseTransformPoint(positionTarget);
			float targetAngle = Mathf.Atan2(localTarget.x, localTarget.z);
			
			float dist = 0;
			int minIndex = 0;
			
			float ang = 0f;
			
			// Finds the nearest of eight 45 degree sectors. For example, local (1,0,1) gives 0.785
			// radians, index 1, and the ForwardRight clip; index 7 sits at 315 degrees, which is
			// forward-left.
			for(int i = 0; i < 8; i++)
			{
				if( i == 0 )
				{
					dist = Mathf.Abs(angleDiff(ang, targetAngle));
					minIndex = 0;
				}
				else
				{
					float d = Mathf.Abs(angleDiff(ang, targetAngle));
					if( d < dist )
					{
						minIndex = i;
						dist = d;
					}
				}
				
				ang += Mathf.PI / 4f;
			}
			
			if( minIndex == 0 )
            {
                runToAnim = animationForward.name;
            }
			
			if( minIndex == 1 )
            {
                runToAnim = animationForwardRight.name;
			}

			if( minIndex == 2 )
            {
                runToAnim = animationRight.name;
			}

			if( minIndex == 3 )
            {
                runToAnim = animationBackwardRight.name;
			}
			
			if( minIndex == 4 )
            {
                runToAnim = animationBackward.name;
			}
			
			if( minIndex == 5 )
            {
                runToAnim = animationBackwardLeft.name;
			}
			
			if( minIndex == 6 )
            {
                runToAnim = animationLeft.name;
			}
			
			if( minIndex == 7 )
            {
                 runToAnim = animationForwardLeft.name;
			}

            SetMovementState(MovementState.RUN_TO_TARGET);
			SetRotationState(RotationState.TRACK_BALL);
		}
		else
		{
            // Without dig or sidestep the player turns first and walks once facing the ball.
            SetMovementState(MovementState.TURN_TO_TARGET);
		}
	}
	
	public Vector3 Serve(PlayerAI _hitter, bool success)
	{
        // The target lies on the opponent half. For example, teamSign 1 gives x between -8 and -4,
        // and z between -4 and 4.
        float x = -team.teamSign * Random.Range(4f, 8f);
		float z = Random.Range(-4f, 4f);

        bool bAce = false;

        // A failed serve goes long 80 times in 100, with x between 8.5 and 10 on the far side.
        // Otherwise bAce sends it through BallToNet.
        if (!success)
        {
            if (Random.Range(0, 100) < 80)
                x = -team.teamSign * Random.Range(8.5f, 10f);
            else
                bAce = true;
        }

        Vector3 v = new Vector3(x, 0f, z);

        if (bAce)
            BallToNet(_hitter, v, Ball.BallHitMode.SERVE, true);
        else
            BallToTarget(_hitter, v, Ball.BallHitMode.SERVE, true);

		// PlayAudio has its own 29 in 100 roll, so most serves play no voice clip.
		PlayAudio(Ball.BallHitMode.SERVE);


        return v;
    }

	/// <summary>
	/// Virtual wrapper; the base version forwards to ManagerGame's method of the same name.
	/// </summary>
	protected virtual void BallToTarget(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
	{
		ManagerGame.instance.BallToTarget(_hitter, _vTarget, _hitMode, _bServe);
	}
	
	/// <summary>
	/// Virtual wrapper used for failed serves and failed attacks.
	/// </summary>
	protected virtual void BallToNet(PlayerAI _hitter, Vector3 _vTarget, Ball.BallHitMode _hitMode, bool _bServe)
	{
		ManagerGame.instance.BallToNet(_hitter, _vTarget, _hitMode, _bServe);
	}

	public void Block(PlayerAI _hitter)
	{
        // Records the block event, hands the ball to Ball.Block, tells the opponents where it is
        // expected to land, and sets the team to IDLE.
        ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_BLOCK);

        ManagerGame.instance.ball.Block(_hitter);

		TeamNotifyAttack(ManagerGame.instance.ball.GetEstimatedGround());

        team.SetState(TeamAI.TeamState.IDLE);
        blocked = true;
	}
	
	public void Pass(PlayerAI _hitter, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode)
	{
        ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_PASS);
		// The hitter is passed through so ManagerGame receives it alongside both targets.
		BallToTargets(_hitter, _vLowTarget, _vHighTarget, _hitMode, false);

		PlayAudio(_hitMode);
	}

	protected virtual void BallToTargets(PlayerAI _hitter, Vector3 _vLowTarget, Vector3 _vHighTarget, Ball.BallHitMode _hitMode, bool bReset)
	{
		ManagerGame.instance.BallToTargets(_hitter, _vLowTarget, _vHighTarget, _hitMode, false);
	}

	public Vector3 GetAttackPos(PlayerAI _hitter)
	{
		// The side comes from the hitter's team, not from this player's team.
		float x = -_hitter.team.teamSign * Random.Range(4f, 8f);
		float z = Random.Range(-4f, 4f);
		Vector3 v = new Vector3(x, 0f, z);

		return v;
	}

    public Vector3 AttackSuper(PlayerAI _hitter)
    {
        // Always succeeds; there is no error roll. It uses up power bar A.
        ManagerGame.instance.managerGUI.powerBarA.Reset();

        // Also cancels any pending big dust coroutine started by the attack clip's entry.
        StopAllCoroutines();

        ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_ATTACK);

        Vector3 v = GetAttackPos(_hitter);

        BallToTarget(_hitter, v, Ball.BallHitMode.ATTACK_SUPER, true);

        PlayAudio(Ball.BallHitMode.ATTACK_SUPER);
        Debug.DrawLine(transform.position, v, Color.red, 1f);
        TeamNotifyAttack(v);
        team.SetState(TeamAI.TeamState.IDLE);
        
        return v;
    }

	// success=1 significa schiacciata senza errori, success = 0 significa schiacciata fuori o in rete (andata err)
    public Vector3 Attack(PlayerAI _hitter, bool success)
	{
		// Picks a random spot on the opponent half. A failure pushes it long 80 times in 100,
		// keeping the side, and either way the failed ball goes through BallToNet.
		ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_ATTACK);

        Vector3 v = GetAttackPos(_hitter);

        if (success)
        {
            BallToTarget(_hitter, v, Ball.BallHitMode.ATTACK, true);
        }
        else
        {
            // For example, x = -6 with a long roll becomes between -10 and -8.5.
            if (Random.Range(0, 100) < 80)
                v.x = Mathf.Sign(v.x) * Random.Range(8.5f, 10f);
            else
                v.y = 0f;

            BallToNet(_hitter, v, Ball.BallHitMode.ATTACK, true);
        }


		PlayAudio(Ball.BallHitMode.ATTACK);

        Debug.DrawLine(transform.position, v, Color.red, 1f);
        TeamNotifyAttack(v);
        team.SetState(TeamAI.TeamState.IDLE);
        return v;
	}

    public virtual void CrossFadeAnim(string animName, float time = CROSSFADE_TIME)
    {
        // Virtual so subclasses can route crossfades elsewhere. The base version crossfades on the
        // bound Animation.
        animatedObject.CrossFade(animName, time);
    }

    public virtual void SetAnim(string animName)
    {
        PlayAnimation(animName);
    }

	/// <summary>
	/// Virtual wrapper that starts the service through ManagerGame, passing this player and
	/// serveType.
	/// </summary>
	protected virtual void BallPlayService(PlayerAI _player, int _type)
	{
		ManagerGame.instance.BallPlayService(this, serveType);
	}
	
	protected virtual void TeamNotifyAttack(Vector3 v)
	{
		// Tells the opposing TeamAI where the ball is headed.
		team.other.NotifyAttack(v);
	}

    // success=1 significa schiacciata senza errori, success = 0 significa schiacciata fuori o in rete (andata err)
    public Vector3 AttackUnderarm(PlayerAI _hitter, bool success)
    {
        // Same flow as Attack, but with UNDERARM as the hit mode, which also picks the weak voice
        // pool in PlayAudio.
        ManagerGame.instance.SaveEvent(ManagerGameEvents.Events.PLAYER_ATTACK);

        Vector3 v = GetAttackPos(_hitter);

        if (success)
        {
            BallToTarget(_hitter, v, Ball.BallHitMode.UNDERARM, true);
        }
        else
        {
            if (Random.Range(0, 100) < 80)
                v.x = Mathf.Sign(v.x) * Random.Range(8.5f, 10f);
            else
                v.y = 0f;

            BallToNet(_hitter, v, Ball.BallHitMode.UNDERARM, true);
        }


        PlayAudio(Ball.BallHitMode.UNDERARM);

        Debug.DrawLine(transform.position, v, Color.red, 1f);
        TeamNotifyAttack(v);
        team.SetState(TeamAI.TeamState.IDLE);
        return v;
    }

	private void UNetVersion()
	{
		
	}
	
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		return false;
	}
	
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		
	}

}
