/*
 * Reports one player's state from the keyboard and mouse whenever it is asked and keeps nothing
 * between calls. The lifecycle hooks are empty, it is never paused or asked to exit, and the
 * pointer is the real mouse rather than a virtual one.
 */
using UnityEngine;

/// <summary>
/// The mouse and keyboard input module: the pointer follows the mouse, and keys make the player's
/// poses (U underarm, B block, H attack, J super attack).
/// </summary>
public class MouseInput : GameInput
{
    public override void reset()
    {
    }

    public override void doUpdate()
    {
    }

    public override void doOnGui()
    {
    }

    public override bool IsPaused()
    {
        return false;
    }

    public override bool IsOk()
    {
        return true;
    }

    public override bool IsExitRequested()
    {
        return false;
    }

    public override int GetMaxSupportedPlayers()
    {
        return 1;
    }

    public override int GetNumPlayers()
    {
        return 1;
    }

    public override bool SetRequiredPlayers(int num)
    {
        return num <= 1;
    }

    public override InputManager.GestureAction GetCurPose(int player)
    {
        // Keys are checked in this order and the first held one wins, so holding B and H together
        // gives BLOCK.
        if (Input.GetKey(KeyCode.U))
            return InputManager.GestureAction.UNDERARM;
        if (Input.GetKey(KeyCode.B))
            return InputManager.GestureAction.BLOCK;
        if (Input.GetKey(KeyCode.H))
            return InputManager.GestureAction.ATTACK;
        if (Input.GetKey(KeyCode.J))
            return InputManager.GestureAction.ATTACK_SUPER;
        return InputManager.GestureAction.NO_POSE;
    }

    public override bool UseVirtualPointer()
    {
        return false;
    }

    public override void ShowPointer(bool mode)
    {
    }

    public override float GetClick()
    {
        return Input.GetMouseButton(0) ? 1f : 0f;
    }

    public override Vector2 GetPointerPos()
    {
        // Dividing by the screen size puts the pointer in 0 to 1: x 640 on a 1280-wide screen
        // gives 0.5.
        return new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height);
    }
}
