/*
 * Freezes a target's Animation on one named clip so it can be scrubbed by hand. OnGUI shows the
 * clip length and a slider that writes animTime, and Update restarts the clip if it stops, sets
 * its speed to zero and seeks it to animTime. If a tracker object is set, it is placed at position
 * every frame.
 */
using UnityEngine;
using System.Xml.Serialization;

public class DebugAnimation : MonoBehaviour {
	
	public GameObject targetObject;
	public string animationName;
	public Vector3 position;
	protected float animTime;
	protected Animation anim;
	public GameObject trackerObject;
	
	// Use this for initialization
	void Start () {
		
		animTime = 0;	
		anim = targetObject.GetComponent<Animation>();
	}
	
	void ChangeAnimation()
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(targetObject == null)return;
		
		if(!anim.IsPlaying(animationName))
		{
			anim.Play();
			anim.CrossFade(animationName);
		}
		
		anim.GetComponent<Animation>()[animationName].speed = 0;		
		anim.GetComponent<Animation>()[animationName].time = animTime;
	
		if(trackerObject != null)
		{
			trackerObject.transform.position = position;	
		}
		
	}
	
	void OnGUI()
	{
		if(targetObject == null)return;
		GUILayout.Label("Anim : " + animationName + " " + anim.GetComponent<Animation>()[animationName].length);
		GUILayout.Label("Anim Time : " + animTime );
		
		// The slider runs from 0 to the clip's length in seconds, so animTime is a time in seconds
		// that Update reads on the next frame.
		animTime = GUILayout.HorizontalSlider(animTime, 0f, anim.GetComponent<Animation>()[animationName].length);
	
		
	}
}
