/*
 * On start, looks for a scene object named NetworkManager and, if none exists, instantiates one
 * from a Resources prefab.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkConstructor : MonoBehaviour
{
	void Start ()
	{
		Debug.Log ("NetworkConstructor Started");
		var networkManager = GameObject.Find ("NetworkManager");
		if (networkManager == null)
		{
			networkManager = Instantiate (Resources.Load ("Prefabs/Network/NetworkManager", typeof(GameObject)) as GameObject);			
			if (networkManager != null)
			{
				// Instantiate appends "(Clone)" to the name, so renaming lets later
				// GameObject.Find("NetworkManager") lookups find this instance.
				networkManager.name = "NetworkManager";
				Debug.Log ("NetworkManager successfully loaded");
			}
			else
			{
				Debug.Log ("NetworkManager failed to load");
			}
		}
		else
		{
			Debug.Log ("NetworkManager already exists");
		}
	}
}
