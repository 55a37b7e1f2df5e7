/*
 * Keeps one persistent on-screen debug overlay. The static Log, FixedLog, ClearLog and OpenLog
 * calls write into the single surviving instance. Update averages the frame rate over each
 * interval. While logOpen is true, OnGUI draws the FPS text, optional camera and pause status, the
 * fixed line and the scrolling log over a translucent background. Before any instance exists, Log
 * still reaches Debug.Log and the other calls do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsole : MonoBehaviour {
	private string log = string.Empty;
	private string fixedLog = string.Empty;
	public Texture2D bg;
	private GUIStyle style;
	Rect boxArea;
    private static DebugConsole instance;
	public bool logOpen = false;
	public bool showCamStatus = false;
    [HideInInspector]
    public static string cam_status = "none";
	[HideInInspector]
	public static string pause_status = "none";

	Vector2 scrollPos;

	//FPS counter
	public float updateInterval = 0.5F;

	private float accum;
	private int frames;
	private float timeleft;
	private string fps_text = string.Empty;

    void Awake()
    {
        // The first instance to wake becomes the shared one and survives scene loads; later copies
        // are disabled and destroyed, so the static calls keep one target.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }
    }

	void Start () {
		style = new GUIStyle();
		style.stretchHeight = true;
		style.stretchWidth = true;
		style.fontSize = 40;
		style.normal.textColor = Color.white;
		// Size is taken once here: a 1920x1080 screen gives a 1728 by 1060 box at (20,10), and
		// later resolution changes are not picked up.
		boxArea = new Rect(20,10,Screen.width*0.9f,Screen.height-20);


		timeleft = updateInterval;
	}

    public static void FixedLog(string text)
    {
        if (instance != null)
        {
            // Replaces the previous fixed line rather than appending to it.
            instance.fixedLog = text;
        }
    }

    public static void Log(string text) {
        if (instance != null)
        {
            // Appends one line per call; the text keeps growing until ClearLog or the Clear Log
            // button empties it.
            instance.log = instance.log + text + "\n";
		}
		Debug.Log(text);
	}

	public static void ClearLog(){
		if (instance != null){
			instance.log = string.Empty;
            instance.fixedLog = string.Empty;
        }
    }

	public static void OpenLog(){
		if (instance != null){
			instance.logOpen = true;
			}
		}

	// Update is called once per frame
	void Update () 
	{
		timeleft -= Time.deltaTime;
		// Sums per-frame rates; timeScale/deltaTime is the real rate at any game speed, and a
		// paused frame (deltaTime 0) adds 0. Example: 30 frames at 60 FPS over 0.5 s gives accum
		// 1800 / 30 = 60.
		if(Time.deltaTime > 0)
			accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		if( timeleft <= 0.0 )
		{
			// Frames was incremented this frame, so it is at least 1 here.
			float fps = accum/frames;
			accum = 0;
			frames = 0;
			fps_text = string.Format("{0:F2} FPS",fps);
			timeleft = updateInterval;
		}
	}



	void OnGUI () {
		if (logOpen) {
			GUI.depth = -2000;
			GUI.color = new Color (1, 1, 1, 0.7f);
			GUI.DrawTexture (boxArea, bg, ScaleMode.StretchToFill);
			GUI.color = Color.white;
			GUILayout.BeginArea (boxArea);
		
			GUILayout.Label ("DEBUG LOG " + fps_text, style);
			if (showCamStatus) {
				GUILayout.Label ("cam status " + cam_status, style);
				GUILayout.Label("pause status " + pause_status, style);
			}
			if (fixedLog != string.Empty)
			{
				GUILayout.Label(fixedLog, style);
			}
			string tempLog = log;
			scrollPos = GUILayout.BeginScrollView (scrollPos);
			GUILayout.Label (tempLog, style); 
			// The button clears only the scrolling log, while ClearLog also empties fixedLog.
			if (tempLog.Length > 0)
				if (GUILayout.Button ("Clear Log")) {
					log = string.Empty; 
				}
			GUILayout.EndScrollView();	
            
			GUILayout.EndArea ();
		}
	}
}
