using UnityEngine;

///<summary>
/// Only one AutoKill persists between scenes; later ones are destroyed.
/// Its children are kept active only while the Primesense input is in use; it stays active itself,
/// so its Update goes on checking the input.
///</summary>
public class AutoKill : MonoBehaviour {

    //active state currently applied
    private bool working = true;

    /// <summary>
    /// Set by the first instance and never cleared in this class, so later copies are always
    /// destroyed.
    /// </summary>
    private static bool exist = false;
    void Awake()
    {
        //assure only one object of this exists
        if (!exist)
        {
            Debug.Log("persist");
            exist = true;
            DontDestroyOnLoad(this);

            //first time active by input
            UpdateActivation();
        }
        else
        {
            Debug.Log("destroy");
            // Deactivated first so the duplicate's Update does not run before Destroy completes at
            // the end of the frame.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }

    void UpdateActivation()
    {
        bool targetActive = InputManager.GetInputType() == InputManager.InputType.Primesense;
        // working starts true, so the first check only changes anything when input is not
        // Primesense.
        if (targetActive != working)
        {
            Debug.Log("change to " + targetActive);
            working = targetActive;
            foreach (Transform child in transform)
                child.gameObject.SetActive(working);
        }
    }

    void Update()
    {
        //enable/disable based on Primesense depth support
        UpdateActivation();
    }
}
