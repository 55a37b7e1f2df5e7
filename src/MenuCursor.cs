using UnityEngine;

/**
 * Used by GameInput to abstract normalized input to Screen coordinates, based on input type.
 * 
 * 1280 x 1024 recommended scaled to fit dimension if changed
 * 
 * See prefab InputManager
 */
public class MenuCursor : MonoBehaviour
{
    //emulated resolution the arrow was drawn - for scale purposes
    private const float RefDimX = 1280;
    private const float RefDimY = 1024;

    //arrow hotspot
    public Vector2 PointerSize;
    public Texture2D[] PointerAnimation;
	public Vector2 HotSpot;

    //arrow snapping
	public bool SnapToButton;
    public float SnapDistance = 0.4f; //snap distance
    public float snapSmooth = 0.93f; //snap smooth
    public float steadyTolerance = 8.0f; //click when steady for x, to cursor jitter
    public float steadyDelay = 1.0f; //how long to be steady before click
    public float clickDelay = 3.0f;
    public float hideDelay;

    //drawn rect
    Rect arrowArea;

    //smooth factor
    public float smooth = 0.6f;

    //pos on normalized landmap
    private static Vector2 Pos;

    //Snap
    static private bool IsMouseOver = false;
    /// <summary>
    /// Snap, click and position are static and shared by every MenuCursor.
    /// </summary>
    static private Vector2 NewSnapPos = Vector2.zero;

	// calculated param --------
    private Vector2 PosNorm;  // 0 ~ 1, no scaling applied

    //optimization, keeping track
    private bool ActiveInScene = false;
    
    // input pos
    private static float click;		// 0 for no click
    private static float timeSteady = 0;

    private float oldX;
    private float oldY;
    private float oldSnapX;
    private float oldSnapY;

    private float timeNoPointer = 0;

    // rendering
    private float fx = 1.0f;		// for all, scaling factors
    private float fy = 1.0f;
    
    //to show on GUI
    private int prevFrame;

	/// <summary>
	/// The rect is sized from PointerSize once, and OnGUIAndroid resizes it on each call.
	/// </summary>
	void Start()
    {
        arrowArea = new Rect(0, 0, PointerSize.x, PointerSize.y);
        ResetPos();
	}

    public void SetActive(bool mode)
    {
        ActiveInScene = mode;
        ResetPos();
    }


    ///////////////////////////////////STATIC (pseudo global)
    public void ResetClick() 	
    {
        // Clears the shared click state for every cursor, not just this one.
        IsMouseOver = false;
        click = 0;
        timeSteady = 0;
    }

    private void ResetPos()
    {
        //only one mouse... reset intentionally clears another cursor
        IsMouseOver = false;
        click = 0;
        timeSteady = 0;

        oldX = -100;
        oldY = -100;
        oldSnapX = 0;
        oldSnapY = 0;
        timeNoPointer = 0;
        NewSnapPos = Vector2.zero;

        // The pointer starts at the screen centre.
        PosNorm.x = 0.5f;
        PosNorm.y = 0.5f;
    }

    public static void SetMouseOver(bool mode, Vector2 snapPos)
    {
        IsMouseOver = mode;
        NewSnapPos = snapPos;
    }

    public static Vector2 GetPos()
    {
        return Pos;
    }

    public static void SetPos(Vector2 pos)
    {
        Pos = pos;
    }

    public bool GetClick()
    {
        // A click counts only once it reaches 1.
        return click >= 1.0f;
    }

    //main loop
    void OnGUIAndroid()
    {
        // An inactive cursor keeps reporting no click.
        if (!ActiveInScene)
        {
            click = 0;
            return;
        }
            
        // When the input is not ok this is zero, which pins the cursor to the corner.
        PosNorm = InputManager.GetPointerPos();

        //will always move to the pointer
        Pos = PosNorm;
        Pos.x *= Screen.width;
        Pos.y *= Screen.height;


        // update rect
        //calculate half of the arrow size, and discount it off the mouse position to get the high point
        //normalize against the screen and reference resolution
        arrowArea.x = Pos.x - HotSpot.x * fx;
        // Shifts the rect so the hotspot, not the top-left corner, sits on the pointer. Pos (640,
        // 512) with HotSpot (16, 8) at scale 1 gives (624, 504).
        arrowArea.y = Pos.y - HotSpot.y * fy;
        arrowArea.width = PointerSize.x * fx;
        arrowArea.height = PointerSize.y * fy;

    }
}
