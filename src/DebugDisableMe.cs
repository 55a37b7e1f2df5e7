/*
 * Debug overlay for switching scene layers, the game GUI, the four players and the pause on and
 * off. An invisible button in the top-right corner opens and closes a column of buttons. Each
 * object button flips its own flag, and the Pause button switches Time.timeScale between zero and
 * the game speed.
 */
using UnityEngine;

public class DebugDisableMe : MonoBehaviour {
	
	public GameObject disableScene;
	public GameObject disableBackground;
	public GameObject disableNet;
	public GameObject disableTree;

	private bool bDisableScene;
	private bool bDisableBackground;
	private bool bDisableNet;
	private bool bDisableTree;
	private bool bShowPlayer;
	
	private bool bShowGui;
	
	void Start () 
	{
		bDisableScene = false;
		bDisableBackground = false;
		bDisableNet = false;
		bDisableTree = false;
		bShowPlayer = false;
		bShowGui = false;
	}
	
	void Update () {
		
	}
	
	void OnGUI() 
	{
		// The 64x64 button is drawn with the label style and no text, so it acts as an invisible
		// hot spot in the top-right corner.
		if(GUI.Button(new Rect(Screen.width-64, 0, 64,64), string.Empty, GUI.skin.label))
		{
			bShowGui = !bShowGui;
		}
		
		if(!bShowGui)return;
		
		float fY = 0;
		if(disableScene != null && GUI.Button (new Rect(0,fY,300,40)	,"Scene"))
		{
			// The flag is applied first and flipped afterwards. It starts false, so the first
			// press deactivates the object and sets the flag to true, and the second press
			// reactivates it.
			disableScene.SetActive(bDisableScene);
			bDisableScene = !bDisableScene;
		}
		fY+=50;	
		if(disableBackground != null && GUI.Button (new Rect(0,fY,300,40)	,"Background"))
		{
			disableBackground.SetActive(bDisableBackground);
			bDisableBackground = !bDisableBackground;
		}
		fY+=50;	
		
		if(disableNet != null && GUI.Button (new Rect(0,fY,300,40)	,"Net"))
		{
			disableNet.SetActive(bDisableNet);
			bDisableNet = !bDisableNet;
		}
		fY+=50;	
		if(disableTree != null && GUI.Button (new Rect(0,fY,300,40)	,"Tree"))
		{
			disableTree.SetActive(bDisableTree);
			bDisableTree = !bDisableTree;
		}
		fY+=50;	
		
		if(GUI.Button (new Rect(0,fY,300,40)	,"GUI"))
		{
			ManagerGame.instance.debugDisableGui = !ManagerGame.instance.debugDisableGui;
		}
		fY+=50;	
		if(GUI.Button (new Rect(0,fY,300,40)	,"Player"))
		{
			// The players at indexes 0 to 3 share one flag, so all four are hidden or shown
			// together.
			ManagerGame.instance.managerAI.players[0].Show(bShowPlayer);
			ManagerGame.instance.managerAI.players[1].Show(bShowPlayer);
			ManagerGame.instance.managerAI.players[2].Show(bShowPlayer);
			ManagerGame.instance.managerAI.players[3].Show(bShowPlayer);
			bShowPlayer = !bShowPlayer;
		}
		fY+=50;	
		if(GUI.Button (new Rect(0,fY,300,40)	,"Pause"))
		{
			if(Time.timeScale ==0.0f)
			{
				// Unpausing restores the game's speed multiplier rather than 1, so a sped-up game
				// resumes at its own speed.
				Time.timeScale = 1.0f * ManagerVolleyGame.instance().GetGameSpeed();	
			}else{
				Time.timeScale = 0.0f;			
			}
		}
		fY+=50;	
	}
}
