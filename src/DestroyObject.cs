/*
 * Removes its own GameObject when the disconnect-from-server message reaches it.
 */
using UnityEngine;
using UnityEngine.Networking;


public class DestroyObject : MonoBehaviour {

	void OnDisconnectedFromServer(NetworkDisconnection info) {
		Destroy(gameObject);
	}
}
