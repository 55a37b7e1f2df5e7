/*
 * Prepares a centred, word-wrapped, black 40-point GUI text style when the component starts.
 */
using UnityEngine;

public class DetectScreenMode : MonoBehaviour {

	GUIStyle stile;

	// Use this for initialization
	void Start () {
		stile = new GUIStyle();
		stile.fontSize = 40;
		stile.normal.textColor = Color.black;
		stile.alignment = TextAnchor.MiddleCenter;
		stile.wordWrap = true;
	}
	
	void OnDestroy() {
	}
}
