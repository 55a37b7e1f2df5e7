/*
 * Abstract base for input modules. Unity's Update forwards to doUpdate every frame, and
 * InputManager reaches the other members through its static wrappers.
 */
using UnityEngine;

/**
 *	Interface
 *  all input modules extends this class
 */
public abstract class GameInput : MonoBehaviour
{

    void Start()
    {
    }

    void Update()
    {
        doUpdate();
    }

    /**
     * Actual functions:
     */
    public abstract void reset();

    public abstract void doUpdate();

    public abstract void doOnGui();


    public abstract bool IsPaused();

    public abstract bool IsOk();

    public abstract bool IsExitRequested();


    public abstract int GetMaxSupportedPlayers();

    public abstract int GetNumPlayers();

    public abstract bool SetRequiredPlayers(int num);

    public abstract InputManager.GestureAction GetCurPose(int player);

    public abstract bool UseVirtualPointer();

    public abstract void ShowPointer(bool mode);

    /// <summary>
    /// InputManager counts a value of 1 or more as a click.
    /// </summary>
    public abstract float GetClick();

    /// <summary>
    /// Expected in 0-1 screen fractions, since InputManager scales it by Screen.width and
    /// Screen.height.
    /// </summary>
    public abstract Vector2 GetPointerPos();
}
