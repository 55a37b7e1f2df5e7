/*
 * Once at start, turns the GUITexture's inset offset into a 256-pixel square centred on the screen
 * centre plus that offset, tinted white.
 */
using UnityEngine;

public class IconWithOffset : MonoBehaviour {

	// Use this for initialization
	void Start () {

		float xcor = GetComponent<GUITexture>().pixelInset.x + Screen.width / 2 - 128;
		float ycor = GetComponent<GUITexture>().pixelInset.y + Screen.height / 2 - 128;
		
		GetComponent<GUITexture>().pixelInset = new Rect(xcor,ycor,256,256);
		GetComponent<GUITexture>().color = Color.white;
	
	}
}
