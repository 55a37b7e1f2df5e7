/*
 * Draws two buttons; each press only reports through SetStatus that the feature is not
 * implemented.
 */
using UnityEngine;

public class AppInfoExample : ExampleScreen 
{
	public override void Draw ()  {
		if (GUILayout.Button("Rate Game")) {
			SetStatus ("Rate Game is not implemented");
		}

		if (GUILayout.Button("Open Game Page")) {
			SetStatus ("Open Game Page is not implemented");
		}
	}
}
