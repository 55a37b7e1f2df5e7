using UnityEngine;

/// <summary>
/// The sample screens' menu: shows the status that the screens report.
/// </summary>
public class ExamplesMenu : MonoBehaviour {
	public string Status = "";

	void OnGUI(){
		foreach (ExampleScreen screen in GetComponents<ExampleScreen>())
			screen.Draw();
		GUILayout.Label(Status);
	}
}
