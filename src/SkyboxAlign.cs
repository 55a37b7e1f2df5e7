using UnityEngine;

public class SkyboxAlign : MonoBehaviour {
	
	// reference to skybox
	public GameObject skybox;
  
	// Use this for initialization
	void Start ()
	{
		// Update position of skybox to relocate with camera
		skybox.transform.position = transform.position;
	}
	
	/// <summary>
	/// Only position is copied each frame; the skybox's rotation stays as set in the scene.
	/// </summary>
	void Update ()
	{
        // Update position of skybox in relation to camera movement
		skybox.transform.position = transform.position;
	}
}
