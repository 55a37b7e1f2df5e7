using UnityEngine;

//This script is for debug purposes ONLY

public class RateMeModuleReset : MonoBehaviour {
	
	/// <summary>
	/// Clears only the asked flag; per-version rated keys are kept.
	/// </summary>
	void Start ()
	{
		if (PlayerPrefs.HasKey("AskedForRating"))
		{
			PlayerPrefs.DeleteKey("AskedForRating");
			PlayerPrefs.Save ();
		}
	}
}
