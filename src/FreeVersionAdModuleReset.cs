using UnityEngine;

/*
 * Reset the advertisiing counter.
 */
public class FreeVersionAdModuleReset :  MonoBehaviour{

    void Start()
    {
        //only resets if it exists
        if (PlayerPrefs.HasKey("AdCounter"))
        {
            // Sets zero instead of deleting, so the key still exists for later HasKey checks.
            PlayerPrefs.SetInt("AdCounter", 0);
            PlayerPrefs.Save();
        }
    }
}
