using UnityEngine;

/*
 * Reduces the ad coutner by one.
 */ 
public class FreeVersionAdSupress : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if (PlayerPrefs.HasKey("AdCounter"))
        {
            // There is no lower bound, so the counter can drop below zero.
            int currVal = PlayerPrefs.GetInt("AdCounter") - 1;
            PlayerPrefs.SetInt("AdCounter", currVal);
        }
	}

}
