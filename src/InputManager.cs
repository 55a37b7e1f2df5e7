/*
 * Keeps one InputManager across scene loads and exposes its GameInput module through static
 * methods. Awake keeps the first manager. It replaces that manager when SetInputType asked for a
 * type other than the current one, and otherwise discards the newcomer after copying its display
 * flags onto the survivor. A manager that survives then loads its input prefab from Resources,
 * parents it beneath itself and resets it. Static queries return fixed defaults when there is no
 * manager or no module, and the pointer methods share MenuCursor's static state.
 */
using UnityEngine;
public class InputManager : MonoBehaviour
{
    //Input_type
    public enum InputType
    {
        MouseKeyboard,
        Primesense,
        Xtr3d,
        TouchScreen,
        None
    };

    public enum GestureAction
    {
        NO_POSE,
        EXIT,
        RESUME,
        UNDERARM,
        BLOCK,
        ATTACK,
        ATTACK_SUPER
    };

    //inspector visible
    public InputType SelectInput;
    public bool useMouse;
    /// <summary>
    /// The type actually instantiated; it equals SelectInput once any pending request has been
    /// applied.
    /// </summary>
    private InputType CurrentInput;

    //instance to be persistent on game
    private static InputManager instance;

    //global GameInput handle
    private GameInput input;

    //global MenuCursor handle
    private MenuCursor cursor;
    
    //exterior changeable state, not directly related to input
    public bool showCalibration = true;
    public bool enableUserPause = true;
    public bool showDebug = true;

    /// <summary>
    /// Pending request from SetInputType. It is cleared only when a manager goes on to build its
    /// module, and stays set when the newcomer is discarded.
    /// </summary>
    private static InputType WantedInput = InputType.None;

    private void Awake() {
     
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
            DebugConsole.Log("persist");
        }
        else
        {
            //destroy new input type
            if (WantedInput != InputType.None && WantedInput!=instance.SelectInput) {
                // The old module, if it has one, is reset before the whole old manager, module
                // included, is destroyed.
                if (instance.input != null)
                    instance.input.reset();
                // The old module is a child of the old manager, so destroying that GameObject
                // removes the module too.
                instance.gameObject.SetActive(false);
                Destroy(instance.gameObject);
                instance=this;
                DontDestroyOnLoad(this);
                DebugConsole.Log("changed persist");
            }
            else { //destroy new input but save the apperance state
                // The discarded newcomer's inspector flags overwrite the survivor's, so each
                // scene's InputManager can still set these options.
                instance.useMouse=useMouse;
                instance.enableUserPause=enableUserPause;
                instance.showCalibration=showCalibration;
                instance.showDebug=showDebug;
                gameObject.SetActive(false);
                Destroy(gameObject);
                DebugConsole.Log("destroy new input type");
                //call this to set the booleans stored
                ShowPointer(useMouse);
                return;
            }
        }
        // set input type in awake
        if (WantedInput != InputType.None) {
            // A pending request overrides the inspector choice and is consumed here.
            SelectInput=WantedInput;
            WantedInput=InputType.None;
        }
        CurrentInput = SelectInput;
        DebugConsole.Log("cur input" + CurrentInput);
        
        //instantiate input

        //InputManager base object
        GameObject inputGameObject = null;
        // None, or any type not listed, reaches default and returns with input unset, so every
        // static query falls back to its default.
        switch (CurrentInput)
        {
            case InputType.MouseKeyboard:
                inputGameObject = Instantiate(Resources.Load("Input/MouseInputPrefab")) as GameObject;
                break;
            case InputType.TouchScreen:
                inputGameObject = Instantiate(Resources.Load("Input/TouchInputPrefab")) as GameObject;
                break;
            case InputType.Primesense:
                inputGameObject = Instantiate(Resources.Load("Input/PrimesenseInputPrefab")) as GameObject;
                break;
            case InputType.Xtr3d:
                inputGameObject = Instantiate(Resources.Load("Input/XtrInputPrefab")) as GameObject;
                break;
            default:
                Debug.LogError("Invalid input type "+CurrentInput);
                return;
        }
        input = null;
        if (inputGameObject != null)
        {
            // Parenting under the persistent manager keeps the module alive across loads and lets
            // destroying the manager remove it.
            inputGameObject.transform.parent = transform;

            //actual inputs
            input = inputGameObject.GetComponent<GameInput>();
        }
        else
        {
            Debug.LogError("inputPrefab not found for: " + CurrentInput.ToString());
        }

        //cursor
        cursor = gameObject.GetComponentInChildren<MenuCursor>(); //might be null if not prefab exist

        //apply important states
        ShowPointer(useMouse);

        if (input != null)
        {
            input.reset();
        }
    }

    //request the input type used by the next InputManager
    public static void SetInputType(InputType input)
    {
        WantedInput = input;
    }

    /// <summary>
    /// With no manager, MouseKeyboard is reported.
    /// </summary>
    public static InputType GetInputType()
    {
        if (instance == null)
        {
            return InputType.MouseKeyboard; //default mode
        }
        return instance.CurrentInput;
    }

    public static bool WantCalibration()
    {
        if (instance == null) return true;
        return instance.showCalibration;
    }
    public static bool WantMouse()
    {
        if (instance == null) return true;
        return instance.useMouse;
    }

    /// <summary>
    /// A missing or not-ready module counts as paused.
    /// </summary>
    public static bool IsPaused()
    {
        if (!IsOk())
        {
            return true;
        }
        return instance.input.IsPaused();
    }

    public static bool IsExitRequested()
    {
        if (instance != null && instance.input != null)
        {
            return instance.input.IsExitRequested();
        }

        //something failed
        return false;
    }

    public static bool IsOk()
    {
        if (instance == null)
        {
            return false;
        }
        if (instance.input == null)
        {
            return false;
        }
        return instance.input.IsOk();
    }

    public static int GetMaxSupportedPlayers()
    {
        if (instance == null)
        {
            return 0;
        }
        if (instance.input == null)
        {
            return 0;
        }
        return instance.input.GetMaxSupportedPlayers();
    }

    public static int GetNumPlayers()
    {
        if (!IsOk())
        {
            return 0;
        }
        return instance.input.GetNumPlayers();
    }

    public static bool SetRequiredPlayersNum(int num)
    {
        if (instance == null)
        {
            return false;
        }
        if (instance.input == null)
        {
            return false;
        }
        return instance.input.SetRequiredPlayers(num);
    }

    public static InputManager.GestureAction GetCurrentPose(int player)
    {
        if (!IsOk())
        {
            return GestureAction.NO_POSE;
        }
        return instance.input.GetCurPose(player);
    }

    /// <summary>
    /// useMouse is recorded only when a module exists; otherwise the call changes nothing.
    /// </summary>
    public static void ShowPointer(bool mode)
    {
        if (instance == null)
        {
            return;
        }
        if (instance.input == null)
        {
            return;
        }
        instance.useMouse = mode;
        instance.input.ShowPointer(mode);
        if (instance.cursor != null)
        {
            instance.cursor.SetActive(mode);
        }
    }

    public static void ResetMouseClick()
    {
        if (instance == null) return;
        if (instance.cursor != null)
        {
            instance.cursor.ResetClick();
        }
    }
    public static bool GetPointerClick()
    {
        if (!IsOk()) return false;
        // GetFloatClick below returns the raw value, or 0 when input is not ready.
        return instance.input.GetClick() >= 1f;
    }
    public static float GetFloatClick()
    {
        if (!IsOk()) return 0f;
        return instance.input.GetClick();
    }
    public static Vector2 GetPointerPos()
    {
        if (!IsOk()) return Vector2.zero;
        return instance.input.GetPointerPos();
    }

    /// <summary>
    /// Example: (0.5, 0.25) on a 1280x1024 screen gives (640, 256).
    /// </summary>
    public static Vector2 GetPointerScreenPos()
    {
        if (!IsOk()) return Vector2.zero;
        Vector2 posRaw = instance.input.GetPointerPos();
        posRaw.x *= Screen.width;
        posRaw.y *= Screen.height;
        return posRaw;
    }

    /// <summary>
    /// Uses MenuCursor's static pixel position when the module reports a virtual pointer, and
    /// otherwise scales the module's own pointer.
    /// </summary>
    public static Vector2 GetVirtualPointerScreenPos()
    {
        //this only exist on mouse input type
        if (instance != null && instance.input != null && instance.input.UseVirtualPointer())
        {
            return MenuCursor.GetPos();
        }
        else
        {
            return GetPointerScreenPos();
        }
    }

    /// <summary>
    /// Sets MenuCursor's shared static hover and snap state, which its ResetClick and ResetPos
    /// clear.
    /// </summary>
    public static void SetMouseOver(bool isOver, Vector2 posNearest)
    {
        MenuCursor.SetMouseOver(isOver, posNearest);
    }
}
