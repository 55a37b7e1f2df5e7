/*
 * Moves a networked ball along precomputed parabolas after each hit, and switches to plain gravity
 * integration after the first collision. The hit methods reset flags, choose a midpoint height and
 * speed multiplier, and feed start, mid and end points into one or two BallPhysic curves.
 * FixedUpdate steps the active mode and copies the position to the transform. Collisions reflect
 * and damp the velocity, notify the game manager once per valid flight, and freeze the ball once
 * it is slow. Ground and net-plane estimates are exposed for callers.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public class Ball : NetworkBehaviour
{
    /// <summary>
    /// Chooses the speed multiplier, midpoint height and sound in the hit methods. Only SERVE plays
    /// the strong sound.
    /// </summary>
    public enum BallHitMode : int
    {
        SERVE = 0,
        UNDERARM,
        OVERHAND,
        ATTACK,
        ATTACK_SUPER,
        BLOCK,
        COLLISION,
        COLLISION_NET
    }
    /// <summary>
    /// Factor applied to the velocity after each contact reflection.
    /// </summary>
    public float bounciness = 0.6f;
    public RandomSound ballSoundsWeak;
    public RandomSound ballSoundsStrong;
    /// <summary>
    /// Passed to BallPhysic as curve speed, and also divides the per-step velocity used for spin in
    /// UpdateParabola.
    /// </summary>
    [HideInInspector]
    public float ballSpeed=1;
    /// <summary>
    /// Set to 1 for normal hits, 2 for ATTACK and 3 for ATTACK_SUPER. The block path does not use
    /// it.
    /// </summary>
    [HideInInspector]
    public float ballSpeedMul = 1;
    protected Vector3 gravity=new Vector3(0, -9.8f, 0) ;
    /// <summary>
    /// Drives free flight. Parabola mode never updates it, so Block and collisions rebuild it from
    /// position and positionOld.
    /// </summary>
    protected Vector3 speed;             
    protected Vector3 position;
    protected Vector3 positionOld;
    protected Quaternion currentRotation;
    public GameObject ballTrail;
    public GameObject ballShadow;
    protected GameObject ballTrailIstance;
    private float debugRayTime = 0.2f;
    /// <summary>
    /// stopPhysics freezes stepping and collision handling. validBall chooses parabola or free
    /// flight and gates notifications. ignoreBall makes IsInGame false.
    /// </summary>
    protected bool stopPhysics, ignoreBall,validBall,lastBlocked;
    protected PlayerAI lastHitter;

    /// <summary>
    /// ballPhysicL is always stepped. ballPhysicH is stepped and blended in only while iNTargets is
    /// 2.
    /// </summary>
    protected BallPhysic ballPhysicL = new BallPhysic();
    protected BallPhysic ballPhysicH = new BallPhysic();
    private int iNTargets = 1;


    Vector3 vEstimatedGround;
    Vector3 vEstimatedWall;

    /// <summary>
    /// Blend weight toward the H curve, eased each step toward fTargetsPercFinal.
    /// </summary>
    protected float fTargetsPerc = 0;
    float fTargetsPercFinal = 0;

    public void OnGUIDebug(float fY, GUIStyle debugStyle)
    {
        // The values labelled dt and esE are horizontal distances along the curve, not seconds.
        GUI.Label(new Rect(0, fY, Screen.width, 50), "ball time " + ballPhysicL.GetStep() +" esE "+ ballPhysicL.stepDistance + " esM " + ballPhysicL.stepMidDistance +" dt " + (ballPhysicL.stepDistance - ballPhysicL.GetStep()) + " crashTime "+ballPhysicL.fhitGroundTime, debugStyle);
    }

    virtual protected void SetValid(bool valid)
    {
        validBall = valid;
    }
    virtual public void SetStopPhysics(bool stop)
    {
        stopPhysics = stop;
    }
    virtual protected void SetIgnoreBall(bool ignore)
    {
        ignoreBall = ignore;
    }
    virtual protected void SetLastBlocked(bool blocked)
    {
        lastBlocked = blocked;
    }
    virtual protected void SetLastHitter(PlayerAI hitter)
    {
        lastHitter = hitter;
    }
    public float GetHitTime()
    {
        return ballPhysicL.fhitTime;
    }
    public float GetHitTimeLeft()
    {
        // Precomputed fixed-step flight time minus the time stepped so far.
        return ballPhysicL.fhitGroundTime - ballPhysicL.fhitTime;
    }

    virtual protected void OnPositionChanged(Vector3 newPosition)
    {
        Debug.LogWarning("Ball::OnPositionChanged() - If !hasAuthority updates trasform.position");

        // Only copies that lack authority take the incoming position.
        if (! hasAuthority )
        {
            position = newPosition;
            transform.position = position;
        }
    }

    void Start ()
    {
        ballTrailIstance = null;
        // The ball starts frozen and valid until a hit unfreezes it.
        SetStopPhysics(true);
        SetIgnoreBall(false);
        SetValid(true);
        SetLastBlocked(false);
        SetLastHitter(null);
        if (ballShadow==null)
        {
            ballShadow = GameObject.Find("BallShadow");
        }
    }

    public PlayerAI GetLastHitter()
    {
        return lastHitter;
    }
    public Vector3 GetSpeed()
    {
        return speed;
    }

    // Solve ballistic trajectory
    float RangeEq(float _fSpeed, float _fY, float _fAngle, float _fRange)
    {
        float g = 9.8f;
        // Derived from   h=Vv*t + 0.5*g*t*t    (quadratic)
        Vector2 vV0 = new Vector2(Mathf.Cos(_fAngle) * _fSpeed, Mathf.Sin(_fAngle) * _fSpeed);
        float Vy = Mathf.Sin(_fAngle) * _fSpeed;
        float fx = vV0.x / g * (vV0.y + Mathf.Sqrt(Vy * Vy + 2 * g * _fY)) - _fRange;
        return fx;
    }

    private void Awake()
    {
        // In record mode any old trail is replaced by a fresh one at the ball centre. Otherwise
        // the trail is removed.
        if (EZReplayManager.getCurrentMode() == EZReplayManager.Mode.RECORD)
        {
            if (ballTrailIstance)
            {
                Destroy(ballTrailIstance);
                ballTrailIstance = null;
            }
            if (ballTrail != null)
            {
                ballTrailIstance = Instantiate(ballTrail, Vector3.zero, Quaternion.identity);
                ballTrailIstance.transform.parent = transform;
                ballTrailIstance.transform.localPosition = Vector3.zero;
            }
        }
        else
            TrailRemove();
    }
    public void TrailAdd()
    {
        // Creates a trail only when none exists, so repeated calls do not stack trails.
        if (ballTrail != null && ballTrailIstance==null)
        {
            ballTrailIstance = Instantiate(ballTrail, Vector3.zero, Quaternion.identity);
            ballTrailIstance.transform.parent = transform;
            ballTrailIstance.transform.localPosition = Vector3.zero;
        }
    }
    public virtual void TrailRemove()
    {
        if (ballTrailIstance)
        {
            Destroy(ballTrailIstance);
            ballTrailIstance = null;
        }
    }
    /// <summary>
    /// Resets the same flags as Start without moving the ball.
    /// </summary>
    public void SetServe()
    {
        SetStopPhysics(true);
        SetIgnoreBall(false);
        SetValid(true);
        SetLastBlocked(false);
        SetLastHitter(null);
    }
    public void SetServePosition( TeamAI _team )
    {
        // teamSign mirrors the spot to x = ±8.1 and z = ±3, at height 1.1, with no trail.
        SetServePosition(new Vector3(_team.teamSign * 8.1f, 1.1f, _team.teamSign * 3), false);
    }

    public virtual void SetServePosition(Vector3 _vPos, bool _setTrail)
    {        
        SetStopPhysics(true);
        SetIgnoreBall(false);
        SetValid(true);
        SetLastBlocked(false);
        SetLastHitter(null);
        position = _vPos;
        transform.position = position;
        if (_setTrail)
        {
            TrailAdd();
        }
    }
    public void SetPositionDY(float _fY)
    {
        // Changes only the internal position. The transform follows at the next SetPosition.
        position = new Vector3(position.x, position.y+_fY, position.z);
    }

    public void SetIgnoreBall()
    {
        SetIgnoreBall(true);
    }
    public void SetInvalidBall()
    {
        // Frozen and invalid, so collisions are ignored and IsInGame is false.
        SetStopPhysics(true);
        SetValid(false);
    }
    public bool IsInGame()
    {
        if (ignoreBall==true)
        {
            return false;
        }
        return validBall;
    }
    public bool WasBlocked()
    {
        return lastBlocked;
    }
    //Player has hit the Ball
    #region Targetting

    public virtual void Block( PlayerAI _hitter )
    {
        SetLastHitter(_hitter);        
        SetLastBlocked(true);
        // Velocity comes from the last step. Negating x sends it back across the x = 0 plane, and
        // dropping y keeps the direction horizontal. If the ball did not move, Normalize leaves
        // zero and the target sits under the ball.
        speed = (position - positionOld) / Time.fixedDeltaTime;
        speed = new Vector3(-speed.x, speed.y, speed.z);
        speed.y = 0;
        speed.Normalize();
        Vector3 vTarget = position + speed * UnityEngine.Random.Range(2.5f, 3.0f);
        vTarget.y = 0.05f;
        // The z clamp keeps the target inside the court width.
        vTarget.z = Mathf.Clamp(vTarget.z, -ManagerGame.COURT_HALF_WIDTH, ManagerGame.COURT_HALF_WIDTH);//fix block misaligned when at the end of the court

        // The BLOCK mode routes to _HitTargetBlocked with midpoint height 2.7 and the base
        // ballSpeed.
        HitTarget(_hitter, vTarget, BallHitMode.BLOCK);
    }

    void _HitTargetBlocked(BallPhysic _b, Vector3 _v, float _fHeight)
    {
        // The midpoint is halfway between ball and target, raised to the fixed height.
        var hitMidpoint = (position + _v) * 0.5f;
        hitMidpoint.y = _fHeight;

        _b.PassPoints(position, hitMidpoint, _v, ballSpeed);
    }

    void _HitNet(BallPhysic _b, Vector3 _v, float _fHeight)
    {
        Vector3 hitMidpoint;
        // When ball and target sit on opposite sides of x = 0, the flat ray meets that plane and
        // the midpoint goes there. The curve then peaks near the net at the given height.
        // Mathf.Sign gives 1 for 0, so x = 0 counts as the positive side.
        if (Mathf.Sign(position.x) != Mathf.Sign(_v.x))
        {
            Vector3 origin = position;
            origin.y = 0;
            Vector3 direction = _v;
            direction.y = 0;
            direction = direction - origin;
            direction.Normalize();
            Ray ray = new Ray(origin, direction);
            float distance = 0;
            Plane plane = new Plane(Vector3.right, Vector3.zero);
            plane.Raycast(ray, out distance);
            hitMidpoint = origin + direction * distance;
            
            hitMidpoint.y = _fHeight;
            vEstimatedWall = hitMidpoint;
        }
        else
        {
            hitMidpoint = (position + _v) * 0.5f;
            hitMidpoint.y = _fHeight;
        }

        _b.PassPoints(position, hitMidpoint, _v, ballSpeed* ballSpeedMul);
    }

    void _HitTarget(BallPhysic _b, Vector3 _v, float _fHeight)
    {
        Vector3 hitMidpoint;
        if (Mathf.Sign(position.x) != Mathf.Sign(_v.x))
        {
            Vector3 origin = position;
            origin.y = 0;
            Vector3 direction = _v;
            direction.y = 0;
            direction = direction - origin;
            direction.Normalize();
            Ray ray = new Ray(origin, direction);
            float distance = 0;
            Plane plane = new Plane(Vector3.right, Vector3.zero);
            plane.Raycast(ray, out distance);
            hitMidpoint = origin + direction * distance;

            hitMidpoint.y = _fHeight;            
            vEstimatedWall = hitMidpoint;
        }
        else
        {
            Vector3 origin = position;
            origin.y = 0;
            Vector3 direction = _v;
            direction.y = 0;
            direction = direction - origin;
            float fDistance = direction.magnitude;
            // For same-side shots longer than 6 units, the midpoint rises by half the excess. A
            // 10-unit shot adds 2, so a base of 2.9 becomes 4.9.
            if (fDistance >= 6.0f)
            {
                float fDiff = (fDistance - 6.0f) * 0.5f;
                _fHeight += fDiff;
            }
            hitMidpoint = (position + _v) * 0.5f;
            hitMidpoint.y = _fHeight;
        }
        _b.PassPoints(position, hitMidpoint, _v, ballSpeed * ballSpeedMul);
    }
    public void HitTargets(PlayerAI _hitter, Vector3 _vL, Vector3 _vH, BallHitMode _hitMode)
    {
        SetLastHitter(_hitter);
        ballSpeedMul = 1;
        SetLastBlocked(false);
        SetStopPhysics(false);
        
        // Both curves use midpoint height 2.8. Estimates come from the L curve only.
        _HitTarget(ballPhysicL, _vL, 2.8f);
        _HitTarget(ballPhysicH, _vH, 2.8f);

        vEstimatedWall = ballPhysicL.vMidPoint;
        vEstimatedGround = ballPhysicL.vHitGround;
        iNTargets = 2;
        // The blend starts fully on the H curve until SetBlendPercentage lowers the final weight.
        fTargetsPerc = 1.0f;
        fTargetsPercFinal = 1.0f;

        // Needs AudioSource and AudioReplay components on the ball. The chosen clip is also saved
        // for replay.
        if (_hitMode==BallHitMode.SERVE)
        {
            GetComponent<AudioSource>().clip = ballSoundsStrong.GetRandomSound();
            GetComponent<AudioSource>().Play();
        }
        else
        {
            GetComponent<AudioSource>().clip = ballSoundsWeak.GetRandomSound();
            GetComponent<AudioSource>().Play();
        }
        gameObject.GetComponent<AudioReplay>().SaveAudio(GetComponent<AudioSource>().clip);
    }
    public void HitNet(PlayerAI _hitter, Vector3 _v, BallHitMode _hitMode)
    {
        SetLastHitter(_hitter);

        if (_hitMode == BallHitMode.ATTACK_SUPER)
        {
            ballSpeedMul = 3;
            SetIgnoreBall(true); //To avoid collision with the clone
        }
        else
        {
            if (_hitMode == BallHitMode.ATTACK)
                ballSpeedMul = 2;
            else
                ballSpeedMul = 1;
        }
        SetLastBlocked(false);
        SetStopPhysics(false);

        // The net path uses a lower midpoint of 2.3 with ±0.1 random jitter.
        _HitNet(ballPhysicL, _v, 2.3f + UnityEngine.Random.Range(-0.1f, 0.1f));

        vEstimatedWall = ballPhysicL.vMidPoint;
        vEstimatedGround = ballPhysicL.vHitGround;
        iNTargets = 1;
        if (_hitMode == BallHitMode.SERVE)
        {
            GetComponent<AudioSource>().clip = ballSoundsStrong.GetRandomSound();
            GetComponent<AudioSource>().Play();
        }
        else
        {
            GetComponent<AudioSource>().clip = ballSoundsWeak.GetRandomSound();
            GetComponent<AudioSource>().Play();
        }
        gameObject.GetComponent<AudioReplay>().SaveAudio(GetComponent<AudioSource>().clip);
    }
    public void HitTarget(PlayerAI _hitter, Vector3 _v, BallHitMode _hitMode)
    {
        SetLastHitter(_hitter);//to check if it's valid to go in OnCollissionEnter
        Debug.Log("Starting hit");
        if (_hitMode == BallHitMode.ATTACK_SUPER)
        {
            ballSpeedMul = 3;
            SetIgnoreBall(true); //To avoid collision with the clone
        }
        else
        {
            if (_hitMode == BallHitMode.ATTACK)
                ballSpeedMul = 2;
            else
                ballSpeedMul = 1;
        }
        SetLastBlocked(false);
        SetStopPhysics(false);
        if (_hitMode == BallHitMode.BLOCK)
        {
            _HitTargetBlocked(ballPhysicL, _v, 2.7f);
        }
        else {
            // ATTACK uses height 2.7. ATTACK_SUPER and the remaining modes use 2.9.
            _HitTarget(ballPhysicL, _v, _hitMode == BallHitMode.ATTACK ? 2.7f : 2.9f);
        }
        // vMidPoint is the midpoint passed in, so this matches the net crossing set inside
        // _HitTarget.
        vEstimatedWall = ballPhysicL.vMidPoint;
        vEstimatedGround = ballPhysicL.vHitGround;
        iNTargets = 1;
        if (_hitMode == BallHitMode.SERVE)
        {
            GetComponent<AudioSource>().clip = ballSoundsStrong.GetRandomSound();
            GetComponent<AudioSource>().Play();
        }
        else
        {
            GetComponent<AudioSource>().clip = ballSoundsWeak.GetRandomSound();
            GetComponent<AudioSource>().Play();
        }

        gameObject.GetComponent<AudioReplay>().SaveAudio(GetComponent<AudioSource>().clip);
    }
    public void SetSpeedToHitTargetOld(PlayerAI _hitter, float _fPitch, Vector3 _v)
    {
        SetLastHitter(_hitter);
        SetLastBlocked(false);
        SetStopPhysics(false);
        Vector3 resultV = _v - position;
        resultV = new Vector3(resultV.x, 0, resultV.z);
        float heading = Mathf.Atan2(resultV.x, resultV.z);
        // Estimate distance
        float distance = Vector3.Magnitude(resultV);
        float g = 9.8f;
        // Flat-ground launch speed for this pitch, used as the upper end of the search. Example:
        // 10 units at 45° gives √98 ≈ 9.9.
        float launchSpeed = Mathf.Sqrt((distance * g) / Mathf.Sin(2 * _fPitch));
        float pos = position.y;
        float sb = 0;
        float se = launchSpeed;
        // Bisects between speed 0 and that bound. It stops early if both ends give the same sign,
        // and 8 passes shrink the interval to 1/256.
        for (int i = 8; i > 0; i--) // Dichotomy try
        {
            float v = sb + (se - sb) * 0.5f;
            float yb = RangeEq(sb, pos, _fPitch, distance);
            float ye = RangeEq(se, pos, _fPitch, distance);
            float yv = RangeEq(v, pos, _fPitch, distance);
            if (Mathf.Sign(yb) == Mathf.Sign(ye))
                break;
            if (Mathf.Sign(yb) == Mathf.Sign(yv))
                sb = v;
            if (Mathf.Sign(ye) == Mathf.Sign(yv))
                se = v;
        }
        // The midpoint of the last interval is used as the launch speed.
        launchSpeed = sb + (se - sb) * 0.5f;
        // Calculate velocity vector
        speed = new Vector3(Mathf.Sin(heading) * Mathf.Cos(_fPitch), Mathf.Sin(_fPitch), 
                            Mathf.Cos(heading) * Mathf.Cos(_fPitch));
        speed *= launchSpeed;
        DoEstimates();
    }
    protected void DoEstimates()
    {
        // Solves 0.5·g·t² + vy·t + y = 0. Because a is negative, (-b - delta)/(2a) is the later,
        // non-negative root. Example: y = 1 and vy = 5 give t ≈ 1.19 s.
        float a = 0.5f * gravity.y;
        float b = speed.y;
        float c = position.y;
        float delta = b * b - 4 * a * c;
        delta = Mathf.Sqrt(delta);
        float t = (-b - delta) / (2 * a);
        vEstimatedGround = new Vector3(position.x + speed.x * t, position.y + speed.y * t + 0.5f * gravity.y * t * t, position.z + speed.z * t);
        // Time to reach x = 0. The net estimate is updated only when the ball is heading toward
        // that plane.
        float tr = -position.x / speed.x;
        if (tr >= 0)
            vEstimatedWall = new Vector3(position.x + speed.x * tr, position.y + speed.y * tr + 0.5f * gravity.y * tr * tr, position.z + speed.z * tr);
    }

    public Vector3 GetWallPosition()
    {
        return vEstimatedWall;
    }
    public Vector3 GetEstimatedGround()
    {
        return vEstimatedGround;
    }
    public float GetTimeToGround()
    {
        // Returns remaining horizontal distance on the L curve, not seconds.
        return ballPhysicL.stepDistance - ballPhysicL.GetStep();
    }
    public float GetTimeToGroundH()
    {
        return ballPhysicH.stepDistance - ballPhysicH.GetStep();
    }
    public float GetDistanceToMidpoint()
    {
        return (ballPhysicL.stepMidDistance - ballPhysicL.GetStep());
    }
    public float GetTimeToMidpoint()
    {
        // Divides by curve speed alone. The speedMult and slope factor that Step applies are not
        // included.
        return GetDistanceToMidpoint() / ballPhysicL.speed;
    }
    private void OnDrawGizmos()
    {
        Gizmos.DrawSphere(vEstimatedGround, 0.1f);
        Gizmos.DrawSphere(vEstimatedWall, 0.1f);
        if( ballPhysicL!=null)
            Gizmos.DrawSphere(ballPhysicL.vEnd, 0.2f);
        if(ballPhysicH != null)
            Gizmos.DrawSphere(ballPhysicH.vEnd, 0.2f);
    }

    public void SetBlendPercentage( float _fTarget )
    {
        // UpdateParabola only eases fTargetsPerc toward this value, so the change is gradual.
        fTargetsPercFinal = _fTarget;
    }
    void UpdateParabola()
    {
        UpdateParabola( Time.fixedDeltaTime );
    }
    void UpdateParabola(float deltaTIme)
    {
        positionOld = position;
        // Step writes the L curve point into position.
        ballPhysicL.Step(ref position, deltaTIme);
        if( iNTargets==2 )
        {
            Vector3 vB = Vector3.zero;
            ballPhysicH.Step(ref vB, deltaTIme);

            // Eases 10% of the gap per step. Going from 1 toward 0 gives 0.9, then 0.81.
            fTargetsPerc = Mathf.Lerp( fTargetsPerc, fTargetsPercFinal, 0.1f );

            position = Vector3.Lerp(position,vB, fTargetsPerc);
        }

        // Spin is taken from the distance moved. If that velocity is vertical or zero, the axis
        // normalizes to zero and the ball does not rotate.
        Vector3 velocity = (position - positionOld) / (Time.fixedDeltaTime*ballSpeed );
        float angle = velocity.magnitude;
        angle *= Time.fixedDeltaTime * 300;
        Vector3 axis = Vector3.Cross(velocity, Vector3.up);
        axis.Normalize();
        transform.Rotate (axis * -angle, Space.World );
    }

    void UpdatePhysic()
    {
        positionOld = position;
        Vector3 ballSpeedOld = speed;
        // Averaging old and new velocity makes the position update exact for constant gravity.
        speed = speed + gravity * Time.fixedDeltaTime;
        Vector3 averageSpeed =   (ballSpeedOld + speed) * 0.5f;
        position = position + averageSpeed * Time.fixedDeltaTime;

        float angle = averageSpeed.magnitude;
        // Free flight uses a much smaller spin factor than the 300 used in parabola mode.
        angle *= Time.fixedDeltaTime * 2;
        Vector3 axis = Vector3.Cross(averageSpeed, Vector3.up);
        axis.Normalize();
        transform.Rotate(axis * -angle, Space.World );
        Debug.DrawLine(position, position + axis * 2, Color.red);
    }

    virtual public void FixedUpdate()
    {
        InternalFixedUpdate();
        // SetPosition is virtual, so subclasses decide how the stepped position reaches the
        // transform.
        SetPosition();
    }
    protected void InternalFixedUpdate()
    {
        InternalFixedUpdate(Time.fixedDeltaTime);
    }
    protected void InternalFixedUpdate(float deltaTime)
    {
        if (stopPhysics)
        {
            return;
        }
        // A valid ball follows its precomputed curve. Otherwise it falls freely from `speed`.
        if (validBall == true)
        {
            UpdateParabola(deltaTime);
        }
        else
        {
            UpdatePhysic();
        }
    }

    virtual protected void SetPosition()
    {
        transform.position = position;
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (stopPhysics)
        {
            return;
        }

        ContactPoint[] contacts = collision.contacts;

        foreach (ContactPoint contact in contacts)
        {
            if (validBall == true)
                speed = (position - positionOld) / Time.fixedDeltaTime;
            Debug.DrawRay(contact.point, contact.normal, Color.white, debugRayTime);
            
            // Reflects about the contact normal, then damps by bounciness. Example: (3,-4,0) on an
            // upward normal becomes (3,4,0), then (1.8,2.4,0) at 0.6.
            Vector3 newSpeed = speed - 2 * Vector3.Dot(speed, contact.normal) * contact.normal;
            speed = newSpeed;
            speed *= bounciness;
            Debug.DrawRay(contact.point, speed, Color.green, debugRayTime);
            Debug.DrawRay(contact.point, newSpeed, Color.yellow, debugRayTime);
            // Pushes the ball 0.125 units out along the normal so it does not stay inside the
            // surface.
            position = contact.point + contact.normal * 0.125f;
            transform.position = position;

            if ( validBall==true)
            {
                Debug.Log("NotifyBallCollision");
                if(contact.otherCollider.tag=="Net")
                {
                    Debug.Log("Net Collision " + transform.position);
                    Debug.Log("Net Collision " + position);
                }
                NotifyBallCollision(lastHitter, position, contact.otherCollider.tag );
                // After the first contact of a valid flight, later contacts take the free-flight
                // path and send no further notification.
                SetValid(false);
            }
        }
        TrailRemove();
        float fModuleTest = Vector3.Magnitude(speed);
        // Below a speed of 0.4 the ball freezes and ignores further collisions.
        if (fModuleTest < 0.4f)
        {
            SetStopPhysics(true);
        }
        // A bounce sound plays only if nothing is playing, so quick repeated contacts do not
        // restart it.
        if (!GetComponent<AudioSource>().isPlaying)
        {            
            GetComponent<AudioSource>().clip = ballSoundsWeak.GetRandomSound();
            GetComponent<AudioSource>().Play();
            gameObject.GetComponent<AudioReplay>().SaveAudio(GetComponent<AudioSource>().clip);
        }
    }

    protected virtual void NotifyBallCollision(PlayerAI _lastHitter, Vector3 _position, string _tag )
    {
        // Forwards the last hitter, contact position and the other collider's tag to the game
        // manager.
        ManagerGame.instance.NotifyBallCollision(_lastHitter, _position, _tag);
    }

    protected virtual void OnCollisionStay(Collision collision)
    {
        if (stopPhysics)
        {
            return;
        }
        ContactPoint[] contacts = collision.contacts;
        foreach (ContactPoint contact in contacts)
        {
            Debug.DrawRay(contact.point, contact.normal, Color.red, debugRayTime);
            // While resting on a surface, the ball is kept 0.125 units off it without changing its
            // velocity.
            position = contact.point + contact.normal * 0.125f;
            transform.position = position;
        }
    }
    #endregion



    void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // Returns false and writes nothing, so this behaviour sends no state through its own
        // serialization. OnDeserialize reads nothing to match.
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
}
