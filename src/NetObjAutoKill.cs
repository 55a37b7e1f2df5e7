/*
 * Holds a helper that destroys a GameObject along with its direct children, logging each one, and
 * an empty server-disconnect handler.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetObjAutoKill : MonoBehaviour {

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

	void OnDisconnectedFromServer() {
    }
	
}
