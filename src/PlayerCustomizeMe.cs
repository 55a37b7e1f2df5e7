using UnityEngine;

[RequireComponent(typeof (PlayerCustomize))]
public class PlayerCustomizeMe : MonoBehaviour {
	
	public string customize;
	protected bool custom;
	
	// Use this for initialization
	void Start () {
		custom = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Runs only once; later edits to customize are not applied.
		if(!custom)
		{
			GetComponent<PlayerCustomize>().ConfigurePlayer(customize);
			custom = true;
		}
	}
}
