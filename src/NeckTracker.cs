/*
 * Turns a neck toward the ball in yaw only, held within limitYaw degrees of this object's yaw at
 * Start. Start places two empty helpers under the neck's parent. Each LateUpdate aims neckTarget
 * at the ball and copies its yaw to the neck, clamped, with pitch and roll set to zero.
 */
using UnityEngine;

public class NeckTracker : MonoBehaviour {

    public GameObject neck;
    protected GameObject neckLerp;
    protected GameObject neckTarget;
    protected GameObject ballTarget;

    public float centerYaw;
    public float limitYaw;
    public bool rotate;

	// Use this for initialization
	void Start () {
        //helper objects
        neckLerp = new GameObject("lerp");
        neckLerp.transform.parent = neck.transform.parent;
        neckLerp.transform.localPosition = Vector3.zero;

        neckTarget = new GameObject("target");
        neckTarget.transform.parent = neck.transform.parent;
        neckTarget.transform.localPosition = Vector3.zero;

        // Must find a ball at Start, or LateUpdate never does anything. ManagerGame's ball is
        // preferred when present.
        ballTarget = GameObject.FindGameObjectWithTag("Ball");

        centerYaw = transform.eulerAngles.y;
	}
	
	// Update is called once per frame
	void LateUpdate () {
        if (neck == null) return;
        if (ballTarget == null) return;
        if (!rotate) return;

        //look at target
        if (ManagerGame.instance != null)
        {
            neckTarget.transform.LookAt(ManagerGame.instance.ball.transform.position);
        }
        else
        {
            neckTarget.transform.LookAt(ballTarget.transform.position);
        }

        //calculate angle diff
        float newYaw;
        float diffYaw = neckTarget.transform.eulerAngles.y - centerYaw;

        //normalize angle delta in [0,360] to [-PI,PI] to [-180,180]
        diffYaw = diffYaw * Mathf.Deg2Rad;
        // Wraps the difference to [-180,180]. Example: target yaw 350 and centerYaw 10 give 340,
        // which becomes -20.
        float yawNorm = Mathf.Atan2(Mathf.Sin(diffYaw), Mathf.Cos(diffYaw));
        yawNorm = yawNorm * Mathf.Rad2Deg;

        if (Mathf.Abs(yawNorm) < limitYaw)
        {
            newYaw = neckTarget.transform.eulerAngles.y;
        }
        else //use limitYaw
        {
            // Example: limitYaw 45 and a wrapped difference of -60 give centerYaw-45.
            newYaw = centerYaw + Mathf.Sign(yawNorm) * limitYaw;
        }

        neck.transform.rotation = Quaternion.Euler(new Vector3(0, newYaw, 0));
    }
}
