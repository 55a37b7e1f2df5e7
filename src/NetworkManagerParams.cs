/*
 * Holds a ball shadow object reference that can be assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.Networking;

public class NetworkManagerParams : MonoBehaviour 
{
	public GameObject ballShadow;
}
