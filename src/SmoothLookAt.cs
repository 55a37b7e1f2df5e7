/*
 * Each LateUpdate, keeps the camera at its starting height plus height and turns it toward the
 * target given through setTarget, either instantly or with damping. It does nothing until a target
 * is set, and it needs a Camera component on the same object for the field of view.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Look At")]
public class SmoothLookAt : MonoBehaviour 
{

	private Transform target;

	public float damping = 6.0f;
	public bool smooth = true;
	public float height = 0f;
	public float manualFov = 60f;

    /** enable auto FOV **/
	public bool autoFov = false;

	private Vector3 savePos;
	private float distance;

	void Start () 
	{
		if (GetComponent<Rigidbody>())
			GetComponent<Rigidbody>().freezeRotation = true;
		savePos = transform.position;
	}

	public void setTarget(Transform newTarget)
	{
		target = newTarget;
	}

	void LateUpdate () 
	{
		if (target) 
		{
			if (autoFov)
			{
				distance = Vector3.Distance(target.position, transform.position);
				// The distance is clamped to 30..90, giving a field of view from 70 down to 10.
				// For example, distance 50 gives a field of view of 50, so farther targets appear
				// zoomed in.
				GetComponent<Camera>().fieldOfView = 100 - Mathf.Clamp(distance, 30, 90);
			}
			else
			{
				GetComponent<Camera>().fieldOfView = manualFov;
			}

			Vector3 pos = transform.position;
			// Horizontal movement is kept, but the height is reset every frame.
			pos.y = savePos.y + height;
			transform.position = pos;

			if (smooth)
			{
				Quaternion rotation = Quaternion.LookRotation (target.position - transform.position);
				// Each frame the camera turns by the fraction deltaTime * damping of the remaining
				// angle. At 60 fps with damping 6, that is 0.1 of the remaining angle per frame.
				transform.rotation = Quaternion.Slerp (transform.rotation, rotation, Time.deltaTime * damping);
			}

			else
			{
				transform.LookAt (target);
			}
		}
	}
}
