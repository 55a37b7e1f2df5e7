/*
 * Base for example screens: subclasses implement Draw and send status text to the ExamplesMenu on
 * the same GameObject.
 */
using UnityEngine;

public abstract class ExampleScreen : MonoBehaviour {
	ExamplesMenu menu;

	public abstract void Draw();
	
	void Awake(){
		menu = GetComponent<ExamplesMenu>();
	}

	protected void SetStatus(string status){
		menu.Status = status;
	}
}
