/*
 * Moves this object across the horizontal plane each frame from the Horizontal and Vertical input
 * axes, at up to five units per second.
 */
using UnityEngine;

public class BallTarget : MonoBehaviour {

	public Ball ball;

	void Start () 
	{}

	void UpdateInput()
	{
        Vector3 vPos = Vector3.zero;
        float fX = 0;
        float fZ = 0;
        fX = Input.GetAxis("Horizontal") * 5;
        fZ = Input.GetAxis("Vertical") * 5;
        vPos = new Vector3(fX, 0, fZ);
        transform.position += vPos * Time.deltaTime;
    }

    // Update is called once per frame
    void Update () {
        UpdateInput();
    }

}
