using UnityEngine;

/// <summary>
/// Shows the rating dialog after a won tournament match, only if no "asked" flag and no rating key
/// for the current app version exist.
/// </summary>
public class RateMeModule : MonoBehaviour {
	
	// The blocking screen
	public GameObject ratingDialog;
	
	// If we should ask
	private bool askForRating = false;
	
	private bool isFreeVersion = false;
	
	public void OnStart(bool _isFreeVersion)
	{		
		isFreeVersion = _isFreeVersion;	
		
		// Did they win?
		if(ManagerVolleyGame.instance().wonLastTournamentMatch)
		{
			// Have they rated or have we already asked them during this game version?
			if(!PlayerPrefs.HasKey("HasRated_" + Application.version) && !PlayerPrefs.HasKey ("AskedForRating")) 
			{
				// -- Ask for a rate --
				askForRating = true;
			}
		}
		
		// Should we show it?
		if(askForRating) 
		{
			Debug.Log ("Ask For Rating Now");
			
			// Show it
			ratingDialog.SetActive(true);
			
			// We asked for rating recently, set the PlayerPref
			PlayerPrefs.SetInt("AskedForRating",1);
			// Written at once so the asked flag survives the app being killed before it quits.
			PlayerPrefs.Save ();
		}
		
	}
	
	// Called when we want to rate. //
	public void OnRateNow() 
	{		
		Debug.Log ("User wants to rate the game, let's take them to the store page.");
		
		// Depending on the free version or not, adjust the Application.OpenURL call for the appropriate game package
		if (isFreeVersion)
		{
			Application.OpenURL("market://details?id=com.talvivia.beachvolleyball2016free");
		}
		else
		{
			Application.OpenURL("market://details?id=com.talvivia.beachvolleyball2016");
		}
		
		// We already rated - lets not ask them ever again!
		PlayerPrefs.SetInt("HasRated_" + Application.version, 1);
		ratingDialog.SetActive(false);
	}

	// Called when they don't want to rate now but don't want us to stop asking later
	public void OnRemindMe()
	{
		// The asked flag stays set, so the dialog returns only after it is deleted.
		Debug.Log ("User wants to be reminded, we will ask again later.");
		
		// Hide the dialog!
		ratingDialog.SetActive(false);
	}
	
	// Called when they don't want to rate and don't want us to ask ever again :(
	public void OnNoThanks() 
	{
		Debug.Log ("User does not want to be bothered. We will politely leave them alone.");
		
		// Make sure we never ask this user to rate this version again..
		PlayerPrefs.SetInt("HasRated_" + Application.version, 1);
		// Declining writes the same key as rating, so the two cannot be told apart later.
		ratingDialog.SetActive(false);
		
	}
}
