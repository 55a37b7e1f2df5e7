using UnityEngine;


/// <summary>
/// This class adds a custom cursor to the game.
/// It replaces the system pointer with our textured custom one.
/// </summary>
public class MenuPointer : MonoBehaviour {
	public Texture pointer;
	public float offsetX = 0;
	public float offsetY = 0;
	public float mouseX;
	public float mouseY;
	public float scale = 1.0f;
	
	//when the level starts
	void Start(){
	}
	
	/// <summary>
	/// at every frame stores the current mouse position.
	/// </summary>
	void Update (){
		mouseX = Input.mousePosition.x;
		mouseY = Input.mousePosition.y;
	}
	
	void OnGUI () {
		OnGUI_Pointer();
	}
	
	/// <summary>
	/// Poors a texture in the position of the mouse.
	/// Called from GUI cycles.
	/// </summary>
	public void OnGUI_Pointer () {
		// GUI rects measure y from the top but Input.mousePosition measures from the bottom, so y
		// is flipped against Screen.height. The offsets scale with the texture.
		GUI.DrawTexture(new Rect(mouseX + offsetX * scale, Screen.height - (mouseY + offsetY * scale), pointer.width * scale, pointer.height * scale), pointer);
	}
}
