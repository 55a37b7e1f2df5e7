/*
 * Runs an in-game pause overlay as a timed state machine. updateStatus feeds pause, exit and
 * resume input each frame, Update advances states and charge timers, and doOnGUI draws the panel,
 * buttons or countdown for the current state; its GUI calls only work during an OnGUI pass. A
 * pause in READY fades the panel in. Holding exit or resume fills a charge that, when full, fades
 * the panel out and then either raises a one-shot exit request read through getExitRequested or
 * runs a three-second countdown before play resumes. isPaused stays true from the pause until the
 * exit fade ends or the countdown runs out.
 */
using UnityEngine;

public class GUI_Pause : MonoBehaviour {
	/// <summary>
	/// Reference resolution for layout; doOnGUI scales by Screen.width / RefDimX, so at 1280 pixels
	/// wide every size and position is multiplied by 1.25.
	/// </summary>
	private const float RefDimX = 1024.0f;
	private const float RefDimY = 768.0f;
	
	/// <summary>
	/// Seconds a button must be held to fill its charge, and also the length of the resume
	/// countdown.
	/// </summary>
	private const float CHARGE_DELAY = 3.0f;
	private const float FADE_DELAY = 0.5f;

	/// <summary>
	/// When set, one frame of exit or resume input fills the charge at once instead of accumulating
	/// Time.deltaTime.
	/// </summary>
	public bool useImmediateClick;
	
	public Texture2D panel;
	public Texture2D exitOff,exitOn;
	public Vector2 exitPos;
	public Texture2D resumeOff,resumeOn;
	public Vector2 resumePos;
	
	public bool showKeys;
	
	public Rect exitTextRect;
	public Rect resumeTextRect;
	
	/// <summary>
	/// INIT lasts a single Update before READY; only READY accepts a pause, and only OPEN takes
	/// exit and resume input.
	/// </summary>
	private enum StatusType {
		INIT,
		READY,
		FADE_IN,
		OPEN,
		FADE_OUT,
		COUNTDOWN
	};
	
	private StatusType status;
	
	private float exitCharge;
	/// <summary>
	/// Set once exit input is seen released while OPEN; with useImmediateClick it keeps an exit
	/// press held from before the panel opened from firing at once.
	/// </summary>
	private bool exitWasReleased;
	private float resumeCharge;
	
	private float delay;
	
	/// <summary>
	/// Highlight opacity of the on-textures: charge divided by CHARGE_DELAY, capped at 1.
	/// </summary>
	private float alpha_exitOn;
	private float alpha_resumeOn;
	
	private GUIStyle style;
	public Font font;
    public Color textColor;

	
	private ManagerLanguages.eLocalizedStrings pauseText = ManagerLanguages.eLocalizedStrings.L_GAME_PAUSED;
	private ManagerLanguages.eLocalizedStrings exitText = ManagerLanguages.eLocalizedStrings.L_INGAME_EXIT;
	private ManagerLanguages.eLocalizedStrings resumeText = ManagerLanguages.eLocalizedStrings.L_INGAME_RESUME;
	private ManagerLanguages.eLocalizedStrings exitKeyText = ManagerLanguages.eLocalizedStrings.L_INGAME_EXIT;
	private ManagerLanguages.eLocalizedStrings resumeKeyText = ManagerLanguages.eLocalizedStrings.L_INGAME_RESUME;


	[HideInInspector]
	public bool isPaused;
	
	/// <summary>
	/// wantExit is the finished exit handed out once by getExitRequested; exitRequested marks that
	/// the running fade-out came from exit rather than resume.
	/// </summary>
	private bool wantExit;
	private bool exitRequested;
	
	/// <summary>
	/// Set by doOnGUI from clicks or the menu button; in this class they are cleared only when a
	/// fade-in finishes.
	/// </summary>
	public bool buttonExitPressed;
	public bool buttonResumePressed;
	public bool buttonPausePressed;

	void Start() {
		DebugConsole.Log("pause.Start");
		style = new GUIStyle();
		style.font = font;
		style.fontSize = 80;
		style.alignment = TextAnchor.MiddleCenter;
		style.wordWrap = true;
		style.normal.textColor = Color.white;

		status = StatusType.INIT;
		exitCharge = 0.0f;
		exitWasReleased = false;
		resumeCharge = 0.0f;
		delay = 0.0f;
		isPaused = false;
		
		exitRequested = false;
		wantExit = false;
	}
	
	/// <summary>
	/// Puts the overlay back in the state Start leaves it in; the button-pressed flags are left as
	/// they are.
	/// </summary>
	public void reset() {
		DebugConsole.Log("pause.reset");
		status = StatusType.INIT;
		exitCharge = 0.0f;
		exitWasReleased = false;
		resumeCharge = 0.0f;
		delay = 0.0f;
		isPaused = false;
		
		exitRequested = false;
		wantExit = false;
	}
	
	/// <summary>
	/// Cleared on read, so only the first call after an exit returns true.
	/// </summary>
	public bool getExitRequested() {
		if (wantExit) {
			wantExit = false;
			return true;
		}
		
		return false;
	}
	
	public void updateStatus(bool pause, bool exit, bool resume) {
		if (status == StatusType.READY) {
			// A pending unread exit blocks a new pause. Charges restart at zero so an earlier hold
			// does not carry over.
			if (pause && !wantExit) {
				isPaused = true;
				
				status = StatusType.FADE_IN;
				delay = FADE_DELAY;
				
				exitCharge = 0.0f;
				exitWasReleased = false;
				resumeCharge = 0.0f;
			}
		}
		else if (status == StatusType.OPEN) {
			if (exit) {

				if (useImmediateClick) {
					
					// Jumps straight to a full charge, which the next Update turns into an exit.
					if (exitWasReleased)
						exitCharge = CHARGE_DELAY;
					
				} else {
					exitCharge += Time.deltaTime;
				}
				
			}
			else {
				// Any frame without exit input empties the charge, so a hold must last
				// CHARGE_DELAY seconds without a break.
				exitWasReleased = true;
				exitCharge = 0.0f;
			}
			
			if (resume) {
				// Unlike exit, resume needs no earlier release before an immediate click counts.
				if (useImmediateClick) {
					resumeCharge = CHARGE_DELAY;
				} else {
					resumeCharge += Time.deltaTime;
				}
				
			}
			else
				resumeCharge = 0.0f;
		}
	}
    
    /// <summary>
    /// Draws text with a black shadow offset five pixels, both at opacity a. It first lowers
    /// style.fontSize one step at a time until the wrapped height fits pos.height, then restores
    /// the size it started with, so callers set fontSize before each call.
    /// </summary>
    void printShadow(Rect pos, string text, float a)
    {
        int fontSizeBackup = style.fontSize;
        while (true)
        {
            float textHeight = style.CalcHeight(new GUIContent(text), pos.width);
            if (textHeight < pos.height)
            {
                break;
            }
            style.fontSize--;
        }
        Rect shadowRect = pos;
        shadowRect.x += 5.0f;
        shadowRect.y += 5.0f;
        GUI.color = new Color(0.0f, 0.0f, 0.0f, a);
        GUI.Label(shadowRect, text, style);
        shadowRect = pos;
        GUI.color = new Color(1.0f, 1.0f, 1.0f, a);
        GUI.Label(shadowRect, text, style);
        style.fontSize = fontSizeBackup;
    }
	
	public void doOnGUI() {
        float res_scale = Screen.width / RefDimX;
        GUI.depth = GuiLayerManager.MENU_IN_GAME;

		if (status == StatusType.COUNTDOWN) {
			
			// With delay 2.3, remainingSec is 3 and seconds is 0.3, so alpha is sin(0.3π) ≈ 0.81
			// and the text alpha is 0.2 + 0.81 × 0.8 ≈ 0.85. Within each second, seconds runs from
			// 1 down toward 0, so the digit grows from 80 to 240 reference pixels and is most
			// opaque halfway through.
			int remainingSec = Mathf.CeilToInt(delay);
			float seconds = ((delay + 1.0f) - remainingSec);
			
			float alpha = 1.0f;
			if (seconds < .5f)
				alpha = Mathf.Sin(seconds * Mathf.PI);
			else
				alpha = Mathf.Sin((1.0f - seconds) * Mathf.PI);
			
			style.fontSize = Mathf.CeilToInt(res_scale * (80.0f + 160.0f*Mathf.Cos(seconds*Mathf.PI*0.5f)));
			
			textColor.a = 0.2f + alpha*0.8f;
			style.normal.textColor = textColor;
			
			GUI.Label(new Rect(0.0f, 0.0f, Screen.width, Screen.height), remainingSec.ToString(), style);
		}
		else {
			float a = 0.0f;
			
			// Panel opacity is 0 outside OPEN and the fades, sending READY to the menu button
			// branch. With delay 0.25 in FADE_IN, a is 1 − 0.25/0.5 = 0.5.
			switch (status) {
			case StatusType.OPEN:
				a = 1.0f;
				break;
				
			case StatusType.FADE_IN:
				a = 1.0f - (delay/FADE_DELAY);
				break;
				
			case StatusType.FADE_OUT:
				a = delay/FADE_DELAY;
				break;
			}
			
			if (a > 0.0f)
			{
				textColor.a = 1.0f;
				GUI.color = new Color(1.0f, 1.0f, 1.0f, a);
	
	
				// Centres the scaled panel on screen; everything drawn until EndArea is placed
				// relative to this area.
				GUILayout.BeginArea(new Rect((Screen.width - panel.width * res_scale) / 2.0f, (Screen.height - panel.height * res_scale) / 2.0f, panel.width * res_scale, panel.height * res_scale));
                if (panel != null)
                {
                    GUI.DrawTexture(new Rect(0, 0, panel.width * res_scale, panel.height * res_scale), panel, ScaleMode.ScaleToFit);
                }
				
				//TITLE
				style.fontSize = Mathf.CeilToInt(80 * res_scale);
				style.normal.textColor = textColor;
                printShadow(new Rect(0, 110 * res_scale, panel.width * res_scale, 70 * res_scale), ManagerLanguages.instance.L(pauseText), a);          
				
				// EXIT
				style.fontSize = Mathf.CeilToInt(60 * res_scale);


                // Button size comes from the off-texture; the on-texture is drawn over it at the
                // charge alpha, so the highlight grows while the button is held.
                Rect btnPos = new Rect(exitPos.x * res_scale, exitPos.y * res_scale, exitOff.width * res_scale, exitOff.height * res_scale);
                if (exitOff != null)
                {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, a);
                    GUI.DrawTexture(btnPos, exitOff, ScaleMode.ScaleToFit);
                }
                if (exitOn != null)
                {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, a * alpha_exitOn);
                    GUI.DrawTexture(btnPos, exitOn, ScaleMode.ScaleToFit);
                }
				
				if (showKeys)
					printShadow (btnPos, ManagerLanguages.instance.L(exitKeyText), a);
										
				// A click inside the rectangle only sets the public flag; this class does not feed
				// it to updateStatus.
				if (InputManager.GetPointerClick ()) {
					Vector2 screenPos = InputManager.GetPointerScreenPos ();
					
					if(btnPos.Contains(screenPos)) {
						buttonExitPressed = true;
					}
				}

				btnPos = new Rect(exitTextRect.x * res_scale, exitTextRect.y * res_scale, exitTextRect.width * res_scale, exitTextRect.height * res_scale);
				printShadow(btnPos, ManagerLanguages.instance.L(exitText), a);

				// RESUME
				btnPos = new Rect(resumePos.x * res_scale, resumePos.y * res_scale, resumeOff.width * res_scale, resumeOff.height * res_scale);
                if (resumeOff != null)
                {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, a);
                    GUI.DrawTexture(btnPos, resumeOff, ScaleMode.ScaleToFit);
                }
				if (resumeOn != null)
                {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, a * alpha_resumeOn);
                    GUI.DrawTexture(btnPos, resumeOn, ScaleMode.ScaleToFit);
                }

				if (showKeys)
					printShadow (btnPos,  ManagerLanguages.instance.L(resumeKeyText), a);
				
				if (InputManager.GetPointerClick ()) {
					Vector2 screenPos = InputManager.GetPointerScreenPos ();
					
					if(btnPos.Contains(screenPos)) {
						buttonResumePressed = true;
					}
				}
				
				btnPos = new Rect(resumeTextRect.x * res_scale, resumeTextRect.y * res_scale, resumeTextRect.width * res_scale, resumeTextRect.height * res_scale);
				printShadow(btnPos, ManagerLanguages.instance.L(resumeText), a);

				GUILayout.EndArea();
				
				GUI.color = Color.white;
			}
			else {
                // With the panel hidden, only touch or mouse-and-keyboard input gets the on-screen
                // pause menu button.
                if (InputManager.GetInputType() == InputManager.InputType.TouchScreen || 
                    InputManager.GetInputType() == InputManager.InputType.MouseKeyboard)
                {
                    if (ManagerGame.instance.OnGUI_Menu())
                    {
                        buttonPausePressed = true;
                    }
                }
			}
		}
	}

	void Update() {
        DebugConsole.pause_status = status.ToString();
        switch (status) {
        case StatusType.READY:
            break;
            
		case StatusType.OPEN:
			{
				// Exit is checked before resume, so if both charges fill in the same frame,
				// exitRequested is set and the fade-out ends in an exit. An exitCharge of 1.5
				// gives a highlight of 0.5.
				float new_alpha_exitOn = exitCharge / CHARGE_DELAY;
				if (new_alpha_exitOn >= 1.0f) {
					new_alpha_exitOn = 1.0f;
					exitRequested = true;
					
					delay = FADE_DELAY;
					status = StatusType.FADE_OUT;
				}
				
				alpha_exitOn = new_alpha_exitOn;
				
				
				float new_alpha_resumeOn = resumeCharge / CHARGE_DELAY;
				if (new_alpha_resumeOn >= 1.0f) {
					new_alpha_resumeOn = 1.0f;
					
					delay = FADE_DELAY;
					status = StatusType.FADE_OUT;
				}
				alpha_resumeOn = new_alpha_resumeOn;
			}
			break;

		case StatusType.INIT:
			// A single frame in INIT clears the highlights before READY; exits and finished
			// countdowns pass through here too.
			status = StatusType.READY;
			
			alpha_exitOn = 0.0f;
			alpha_resumeOn = 0.0f;
			break;
			
		case StatusType.FADE_IN:
			delay -= Time.deltaTime;
			
			// Button flags raised while closed or fading in are discarded before the panel takes
			// input.
			if (delay <= 0.0f) {
				buttonExitPressed=false;
				buttonResumePressed=false;

				buttonPausePressed=false;
				status=StatusType.OPEN;
			}
			break;
			
		case StatusType.FADE_OUT:
			delay -= Time.deltaTime;
			
			if (delay <= 0.0f) {
				// Exit path hands out wantExit and returns to INIT unpaused; resume path starts
				// the CHARGE_DELAY-second countdown drawn by doOnGUI.
				if (exitRequested) {
					exitRequested = false;
					
					wantExit = true;
					
					status = StatusType.INIT;
					isPaused = false;
				}
				else {
					status = StatusType.COUNTDOWN;
					delay = CHARGE_DELAY;
				}
			}
			break;
		
	    case StatusType.COUNTDOWN:
			delay -= Time.deltaTime;
        
			// The game stays paused for the whole countdown and unpauses when it reaches zero.
			if (delay <= 0.0f) {
				status = StatusType.INIT;
				isPaused = false;
			}
			break;
		}
	}
}
