// OnScreenConsole.cs

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Debug console that survives scene loads. Awake points the static g at the first instance, which
/// a copy loaded later leaves alone, and writes incoming lines to a UI Text panel.
/// </summary>
public class OnScreenConsole : MonoBehaviour
{
	public static OnScreenConsole g = null;

	private bool initialized = false;
	/// <summary>
	/// When false, Init hides the console camera and canvas, and every public method returns at
	/// once, because the UI references are never looked up.
	/// </summary>
	public bool enableConsoleInBuild = false;

	private Text textPanel;
	
	private Toggle toggle;
	
	/// <summary>
	/// Every written line, oldest first; a line's index is the number shown beside it. In this
	/// class only Reset empties it.
	/// </summary>
	public List<string> textLine;

	/// <summary>
	/// How many of the newest lines Draw shows; the decrease button stops at 0, while the increase
	/// button has no upper bound.
	/// </summary>
	public int lineCount = 5;

	private InputField lineCountText;

	//-----------------------------------------------------------------------
	void Init() {

		if (!enableConsoleInBuild) {

			GameObject guiCamGO = transform.Find("OSConsoleCam").gameObject;
			guiCamGO.SetActive(false);

			GameObject uiCanvasGO = transform.Find("OSConsoleCanvas").gameObject;
			uiCanvasGO.SetActive(false);

			return;
		}

		// These child paths must match the object's hierarchy: Find returns null for a missing
		// child, and reading .gameObject from null throws.
		textPanel = transform.Find("OSConsoleCanvas/ConsoleText").gameObject.GetComponent<Text>();
		
		toggle = transform.Find("OSConsoleCanvas/ConsoleToggle").gameObject.GetComponent<Toggle>();
		
		lineCountText = transform.Find("OSConsoleCanvas/LineCountSelector").gameObject.GetComponent<InputField>();
		
		// Set before the calls below, because Reset writes a line and Write ignores everything
		// until this flag is true.
		initialized = true;
		
		// ToggleConsole shows or hides the panels to match the toggle's starting state, then Reset
		// clears the list and writes the first line.
		ToggleConsole();
		
		Reset();
		
		UpdateLineCountText();
	}
	
	//-----------------------------------------------------------------------
	public void Reset() {

		if (!enableConsoleInBuild)
			return;

		textLine.Clear();
		
		Write("Console Ready");
	}
	
	//-----------------------------------------------------------------------
	public void UpdateLineCountText() {

		if (!enableConsoleInBuild)
			return;

		lineCountText.text = lineCount.ToString();
	}
	
	//-----------------------------------------------------------------------
	public void Write(string in_string) {

		if (!enableConsoleInBuild)
			return;

		// Lines sent before Init has run are dropped, not queued.
		if (!initialized)
			return;
		
		textLine.Add (in_string);
		
		Draw ();
	}
	
	//-----------------------------------------------------------------------
	public void Draw() {

		if (!enableConsoleInBuild)
			return;

		//This is a complete debug output, no performance matters here
		if (!toggle.isOn)
			return;
		
		int last = textLine.Count -1;
		
		int start = last - lineCount + 1;
		
		if (start < 0)
			start = 0;
		
		int i;
		
		string outString = string.Empty;
		
		for (i=last;i>=start;i--)
			outString = outString + i.ToString () + ") " + textLine[i] +"\n";
		
		textPanel.text = outString;
	}
	
	//-----------------------------------------------------------------------
	public void ToggleConsole() {

		if (!enableConsoleInBuild)
			return;

		// The text and the line-count field follow the toggle; the toggle itself stays visible so
		// the console can be reopened.
		textPanel.gameObject.SetActive (toggle.isOn);
		
		lineCountText.gameObject.SetActive (toggle.isOn);
		
		Draw ();
		
		UpdateLineCountText ();
	}

	//-----------------------------------------------------------------------
	public void LineCountIncrease() {

		if (!enableConsoleInBuild)
			return;

		lineCount++;
		
		UpdateLineCountText ();
		
		Draw ();
	}

	//-----------------------------------------------------------------------
	public void LineCountDecrease() {

		if (!enableConsoleInBuild)
			return;

		lineCount--;
		
		if (lineCount < 0)
			lineCount = 0;
		
		UpdateLineCountText ();
		
		Draw ();
	}
	
	//-----------------------------------------------------------------------
	void Awake() {
		
		// A console already kept from an earlier load stays the only one.
		if (g != null) {
			Destroy(gameObject);
			return;
		}
		g = this;
		//keeps this object alive even on reload
		DontDestroyOnLoad (transform.gameObject);

		// Duplicates return above before reaching this, so only the kept console subscribes, and
		// OnDestroy removes the handler, so each scene load is logged once.
		SceneManager.sceneLoaded += OnSceneWasLoaded;
		
		// initialized is false on a new instance, so Init runs once here.
		if (!initialized) {
			Init();
		}
	}

	//-----------------------------------------------------------------------
	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneWasLoaded;
	}

	//-----------------------------------------------------------------------
	private void OnConnectedToServer() {
		
		Write ("Connected to server");
	}

	
	//-----------------------------------------------------------------------
	private void OnDisconnectedFromServer(NetworkDisconnection info) {
		
		Write ("Disconnected from server: " + info);
	}
	

	//-----------------------------------------------------------------------
	private void OnFailedToConnect(NetworkConnectionError error) {
		
		Write("Could not connect to server: " + error);
	}
	
	//-----------------------------------------------------------------------
	private void OnFailedToConnectToMasterServer(NetworkConnectionError info) {
		
		Write("Could not connect to master server: " + info);
	}
	
	//-----------------------------------------------------------------------
	private void OnSceneWasLoaded(Scene scene, LoadSceneMode mode) {
		
		Write ("Level loaded: " + scene.name);
	}
	
	//-----------------------------------------------------------------------
	private void OnMasterServerEvent(MasterServerEvent msEvent) {
		
		// Event values not listed here write nothing.
		switch (msEvent)
		{
		case MasterServerEvent.RegistrationSucceeded:
			Write("Master Server Event: Registration succeeded");
			break;
			
		case MasterServerEvent.RegistrationFailedGameName:
			Write("Master Server Event: Registration Failed - game name");
			break;
			
		case MasterServerEvent.RegistrationFailedGameType:
			Write("Master Server Event: Registration Failed - game type");
			break;
			
		case MasterServerEvent.RegistrationFailedNoServer:
			Write("Master Server Event: Registration failed - no server");
			break;
			
		case MasterServerEvent.HostListReceived:
			Write("Master Server Event: Host list recieved");
			break;
		}
	}
	
	//-----------------------------------------------------------------------
	private void OnServerInitialized()	{
		
		Write("Server initialized and ready");
	}
}
