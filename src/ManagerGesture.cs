/*
 * Tracks which volleyball actions the human player may make and whether each has been made.
 * ManagerGame and others enable an Action for the player the ball goes to and disable them between
 * plays. Matched polls the current pose or a clicked icon; GetSuccess reads the latched result
 * afterwards. Each Action keeps a single ActionState, so enabling it for another player replaces
 * the earlier one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The gestures the human player can make: each action is enabled for the player the ball goes to
/// and matched against the pose the input module reports or the icon the player pressed.
/// </summary>
public class ManagerGesture : MonoBehaviour
{
    public enum GestureMode
    {
        MODE_SINGLE,
        MODE_NETWORK,
        DETECT_GESTURE_ONLY
    }

    /// <summary>
    /// A clicked icon counts as a match in place of the pose.
    /// </summary>
    public class ActionState
    {
        public PlayerAI player;
        public bool enabled;
        public bool matched;
        public bool clickedIcon;
    }

    public class Action
    {
        public InputManager.GestureAction pose;
        public ActionState actionState1 = new ActionState();

        public Action(InputManager.GestureAction _pose)
        {
            pose = _pose;
        }

        /// <summary>
        /// Clearing matched and clickedIcon here keeps a match from an earlier play from carrying
        /// over.
        /// </summary>
        public void Enable(PlayerAI _player)
        {
            actionState1.player = _player;
            actionState1.enabled = true;
            actionState1.matched = false;
            actionState1.clickedIcon = false;
        }

        /// <summary>
        /// The matched flag is left as it is, so GetSuccess still reports a match made before the
        /// action was disabled.
        /// </summary>
        public void Disable()
        {
            actionState1.enabled = false;
            actionState1.clickedIcon = false;
        }

        /// <summary>
        /// Only pose source 0 is read; once matched, it stays true on later calls even if the pose
        /// changes, until Enable resets it.
        /// </summary>
        public bool Matched(PlayerAI _player)
        {
            if (!actionState1.enabled || actionState1.player != _player)
                return false;
            if (actionState1.clickedIcon || InputManager.GetCurrentPose(0) == pose)
                actionState1.matched = true;
            return actionState1.matched;
        }

        public bool GetSuccess(PlayerAI _player)
        {
            return actionState1.matched && actionState1.player == _player;
        }
    }

    public GestureMode m_Mode = GestureMode.MODE_SINGLE;
    public bool serveButtonPressStart;

    public Action m_Serve = new Action(InputManager.GestureAction.UNDERARM);
    public Action m_Underarm = new Action(InputManager.GestureAction.UNDERARM);
    public Action m_Overhand = new Action(InputManager.GestureAction.UNDERARM);
    public Action m_Attack = new Action(InputManager.GestureAction.ATTACK);
    public Action m_AttackSuper = new Action(InputManager.GestureAction.ATTACK_SUPER);
    public Action m_Block = new Action(InputManager.GestureAction.BLOCK);

    /// <summary>
    /// Builds a new array on each call, holding all six actions.
    /// </summary>
    Action[] All()
    {
        return new Action[] { m_Serve, m_Underarm, m_Overhand, m_Attack, m_AttackSuper, m_Block };
    }

    public void DisableAll()
    {
        foreach (Action action in All())
            action.Disable();
    }

    /// <summary>
    /// Matched actions stay enabled, so Matched keeps returning true for them.
    /// </summary>
    public void DisableAllExceptSuccessful()
    {
        foreach (Action action in All())
            if (!action.actionState1.matched)
                action.Disable();
    }

    /// <summary>
    /// The button flickers by its image and ends shown: the coroutine runs on the button, which
    /// must stay active.
    /// </summary>
    public IEnumerator buttonFlicker(GameObject _button)
    {
        Image image = _button.GetComponent<Image>();
        // Six toggles, 0.1 s apart, is an even count, so after about 0.6 s the image ends as it
        // began.
        for (int i = 0; i < 6; i++)
        {
            image.enabled = !image.enabled;
            yield return new WaitForSeconds(0.1f);
        }
    }
}
