/*
 * Places a blob shadow under a bone. LinkToBone finds the Volley_Spine child under this object's
 * parent, and Update follows that bone's x and z while keeping its own height.
 */
using UnityEngine;

public class BlobShadow : MonoBehaviour {
	public GameObject  track;
	// Use this for initialization
	void Start () {
		
	}

	public void LinkToBone()
	{
				Transform gInterest = PlayerAI.FindChildRecursive(this.gameObject.transform.parent, "Volley_Spine");
				if (gInterest != null) {
						this.track = gInterest.gameObject;
				}
	}
	
	// Update is called once per frame
	void Update () {
		if (this.track == null )
			return;
		float y = track.transform.position.y - this.transform.position.y;
		this.transform.position = new Vector3 (track.transform.position.x, this.transform.position.y, track.transform.position.z);
		// The scale shrinks once the bone is more than one unit above: a gap of 1.3 gives 0.7 and
		// scale (0.84, 0.7, 0.7), while a smaller gap keeps (1.2, 1, 1).
		if (y > 1.0f) {
			y = (1.0f-(y-1.0f) );
			this.transform.localScale = new Vector3(y*1.2f, y , y);
		} else {
			y = 1.0f;
			this.transform.localScale = new Vector3(y*1.2f, y , y);
		}
	}
}
