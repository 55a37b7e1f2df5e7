/*
 * Returns the game to the Menu scene: Start raises a flag through ContinueCleanup, and the next
 * Update consumes it and loads the scene.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class DestroyNetMgr : MonoBehaviour {

	public bool flag_Continue = false;

	void DestroyHierarchy (GameObject g) {
		if(g!=null)
			Debug.Log("Destroying "+g);
		else
		{
			Debug.Log("DestroyHierarchy g is null");
			return;
		}
		foreach (Transform child in g.transform) {
			Debug.Log("Destroying Child "+child.gameObject);
			Destroy(child.gameObject);
		}
		Destroy(g);
	}
	
	void Start () {
		Debug.Log("DestroyNetMgr::Start()");

		ContinueCleanup();
	}


	public void ContinueCleanup()
	{
		flag_Continue = true;

	}

	void Update () {
		if(flag_Continue)
		{
			// Cleared before loading so that later Updates do not load Menu again.
			flag_Continue = false;
			SceneManager.LoadScene ("Menu");
		}
	}
}
