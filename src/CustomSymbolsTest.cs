using UnityEngine;

public class CustomSymbolsTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.Log("MYTEST3 is false");
	
	}

	
}
