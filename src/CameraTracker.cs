/*
 * Points a camera at a tracked object, normally the one tagged "Ball", and narrows its field of
 * view as that object gets farther away. Offline games run the setup in InternalStart from Start,
 * while online games wait until GameplayCreated calls it. Each Update either eases the camera
 * toward targetPosition and, while tracking is on, turns and zooms toward the ball through
 * _UpdateCamera, or, while orbiting, spins the parent and looks at the world origin. ForceLook
 * applies the same aim and zoom at once, with no smoothing. rotationTarget and targetFov are
 * scratch values reused by all of these paths.
 */
using UnityEngine;

/**
 * Camera class for tracking objects
 *  currently used to track ball
 */
public class CameraTracker : MonoBehaviour {
    //smoothing parameters
    protected Quaternion rotationTarget = new Quaternion(); //rotation
    /// <summary>
    /// Local position that Update eases toward, but only while servePositionLock is false.
    /// </summary>
    public Vector3 targetPosition;
    /// <summary>
    /// Multiplied by deltaTime and clamped to [0,1] to give the per-frame Slerp and Lerp factor.
    /// Exactly zero means the camera snaps instead.
    /// </summary>
    public float smoothness;
    /// <summary>
    /// fovMax applies while the ball is nearer than 10 units, fovMin applies beyond 20, and Tween
    /// blends between them.
    /// </summary>
    public float fovMin;
    public float fovMax;
    /// <summary>
    /// Ball component of the tracked object; Update reads it to hold rotation during a replay.
    /// </summary>
    protected Ball ballObject;
    protected float targetFov;
    //object to be tracked
    public GameObject trackingObject;
    //orbiting config
    public float orbitingDelta; //rotation delta degrees per second
    public bool orbiting; //do orbiting
    public bool tracking; //track object disable if camera to move manually

    // lock camera position
    public bool servePositionLock;

    /// <summary>
    /// Online games skip setup here, so it runs only when GameplayCreated is called.
    /// </summary>
    void Start()
    {
        if (!ManagerVolleyGame.instance().IsOnlineGame())
        {
            InternalStart();
        }
    }

    /// <summary>
    /// Starts with the camera locked in place and tracking and orbiting off, so Update neither
    /// moves nor turns it until those flags are changed.
    /// </summary>
    private void InternalStart()
    {
        //autoset
        if (ManagerVolleyGame.instance().playMode != ManagerGesture.GestureMode.MODE_NETWORK && trackingObject == null)
        {
            trackingObject = GameObject.FindGameObjectWithTag("Ball");
        }
        targetPosition = transform.localPosition;
        // trackingObject must be non-null by this point, or this lookup fails.
        ballObject = trackingObject.GetComponent<Ball>();
        orbiting = false;
        tracking = false;
        servePositionLock = true;
    }

    public void GameplayCreated()
    {
        Debug.Log("Tracker created");
        InternalStart();
    }

    /// <summary>
    /// Quintic ease 6t^5-15t^4+10t^3: it returns b at t=0 and b+c at t=1, with a flat slope at both
    /// ends. For example, t=0.5 gives 0.1875-0.9375+1.25=0.5, which is halfway.
    /// </summary>
    float Tween(float t, float b, float c)
    {
        //quintic
        float t2 = t * t;
        float t3 = t2 * t;
        return b + c * (6.0f * t3 * t2 + -15.0f * t2 * t2 + 10.0f * t3);
    }

    public void SetTargetPosition(Vector3 _v)
    {
        targetPosition = _v;
    }

    /// <summary>
    /// Snaps rotation and field of view straight onto the ball, ignoring smoothness, tracking and
    /// orbiting. It changes nothing if no object tagged "Ball" exists.
    /// </summary>
    public void ForceLook() {
        //auto-track ball
        if (trackingObject == null)
        {
            trackingObject = GameObject.FindGameObjectWithTag("Ball");
        }

        if (trackingObject == null) return;
        
        //lookat
        Vector3 posDir = trackingObject.transform.position - transform.position;
        float dist = posDir.magnitude;
        posDir.Normalize();
        rotationTarget.SetLookRotation(posDir, Vector3.up);

        Quaternion rotation = transform.rotation;
        rotation = rotationTarget;
        
        //fovs
        if (dist < 10.0f) //inside court
        {
            targetFov = fovMax;
        }
        else if (dist < 20.0f) //interpolate between 10-20
        {
            // Example: dist 15 gives t=0.5 and so a field of view midway between fovMax and
            // fovMin.
            targetFov = Tween((dist - 10.0f) / 10.0f, fovMax, fovMin - fovMax);
        }
        else //outside court
        {
            targetFov = fovMin;
        }
        gameObject.GetComponent<Camera>().fieldOfView = targetFov;

        transform.rotation = rotation;
        
    }

    /// <summary>
    /// Smoothed per-frame version of ForceLook. It does not check trackingObject for null, so
    /// callers must make sure it is set.
    /// </summary>
    void _UpdateCamera()
    {
        //scale
        float smoothness_and_dt = Time.deltaTime * smoothness;
        // Example: smoothness 5 at dt 0.02 moves 10% of the way each frame. A long frame or a
        // large smoothness clamps to 1, which is an instant jump.
        smoothness_and_dt = Mathf.Clamp01(smoothness_and_dt);

        //auto-track ball
        Vector3 posDir = trackingObject.transform.position - transform.position;
        float dist = posDir.magnitude;
        posDir.Normalize();
        rotationTarget.SetLookRotation(posDir, Vector3.up);

        Quaternion rotation = transform.rotation;

        //smooth or not
        if (smoothness == 0.0f)
        {
            rotation = rotationTarget; //instant assign
        }
        else
        {
            rotation = Quaternion.Slerp(rotation, rotationTarget, smoothness_and_dt); //gradual assign
        }

        //fovs
        if (dist < 10.0f) //inside court
        {
            targetFov = fovMax;
        }
        else if (dist < 20.0f) //interpolate between 10-20
        {
            targetFov = Tween((dist - 10.0f) / 10.0f, fovMax, fovMin - fovMax);
        }
        else //outside court
        {
            targetFov = fovMin;
        }
        if (smoothness == 0.0f)
        {
            gameObject.GetComponent<Camera>().fieldOfView = targetFov;
        }
        else
        {
            // Eases from the current field of view, so zoom changes follow the same rate as
            // rotation.
            gameObject.GetComponent<Camera>().fieldOfView = Mathf.Lerp(gameObject.GetComponent<Camera>().fieldOfView, targetFov, smoothness_and_dt);
        }
        
        transform.rotation = rotation;
    }

    //call externally for camera mode update/refresh
    public void UpdateCamera()
    {
        // Unlike Update, this does no null check, so trackingObject must already be assigned.
        _UpdateCamera();
    }
    
    /// <summary>
    /// Looks up the ball by tag on each frame that has none, and does nothing until one exists.
    /// </summary>
    void Update() {
        //auto-track ball
        if (trackingObject == null)
        {
            trackingObject = GameObject.FindGameObjectWithTag("Ball");
        }

        if (trackingObject == null) return;

        if (!orbiting)
        {
            //positioning
            if (!servePositionLock)
            {
                // Moves a fixed fraction of deltaTime*0.8 per frame, about 1.3% at 60 fps, so the
                // approach slows as the camera nears the target.
                gameObject.transform.localPosition = Vector3.Lerp(gameObject.transform.localPosition, targetPosition, Time.deltaTime * 0.8f);
            }

            //if game in replay and ball not InGame, skip rotation
            if (EZReplayManager.getCurrentMode() == EZReplayManager.Mode.REPLAY &&
                ballObject != null && 
                !ballObject.IsInGame())
            {
                // Only rotation is held here; the positioning above has already run this frame.
                return;
            }

            //rotation
            if (tracking)
            {
                _UpdateCamera();
            }
        }
        else
        {
            //rotate around
            gameObject.transform.parent.Rotate(Vector3.up * Time.deltaTime * orbitingDelta, Space.Self);

            //scale
            float smoothness_and_dt = Time.deltaTime * smoothness;
            smoothness_and_dt = Mathf.Clamp01(smoothness_and_dt);

            //lookat target = 0
            Vector3 posDir = Vector3.zero - transform.position;
            // The parent was spun about its own up axis at orbitingDelta degrees per second, so
            // the camera must have a parent. The view now turns toward the world origin, not the
            // ball.
            posDir.Normalize();
            rotationTarget.SetLookRotation(posDir, Vector3.up);

            Quaternion rotation = transform.rotation;
            //smooth or not
            if (smoothness == 0.0f)
            {
                rotation = rotationTarget; //instant assign
            }
            else
            {
                rotation = Quaternion.Slerp(rotation, rotationTarget, smoothness_and_dt); //gradual assign
            }
            transform.rotation = rotation;
        }
    }
}
