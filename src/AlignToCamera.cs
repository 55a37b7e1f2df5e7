/*
 * Turns this object toward the main camera each frame: ALIGN faces it and then tips 90° about
 * local X, while PLANE turns only about the vertical axis at this object's own height.
 */
using UnityEngine;

public class AlignToCamera : MonoBehaviour {
	public AlignToCamera.aligner mode;

	// Use this for initialization
	void Start () {

	}
	void Update () {
		if (Camera.main == null)
			return;
		if (mode == aligner.ALIGN) {
			transform.LookAt(Camera.main.transform.position);
			transform.Rotate(new Vector3 (90, 0, 0));
		} else {
			Vector3 pos = new Vector3();
			pos = Camera.main.transform.position;
			pos = new Vector3(pos.x, transform.position.y, pos.z);
			transform.LookAt(pos);
		}
	}

	public enum aligner {ALIGN,PLANE}
	
}
