using UnityEngine;
using UnityEngine.UI;

public class SceneFadeIn : MonoBehaviour
{
	public float fadeTime = 2.0f;		// Time to Fade In
	public Image img;					// The relevant image control
	
	private float fadeTimer;			// Keeps track of the fade
	private bool isFading = false;		// If we are fading or not
	
	/// <summary>
	/// Done in Awake so the image covers the scene before the first frame is drawn.
	/// </summary>
	void	Awake()
	{
		img.enabled = true;		    	// Show the image
		fadeTimer = 0.0f;			    // Reset the fade timer
		isFading = true;			    // Begin fading!
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{	
		if (isFading)
		{
			//Get the current color and set it's alpha
			Color32 tmpColor = img.color;
			// fadeTimer runs 0 to 1 over fadeTime seconds; at 0.5 alpha is (byte)127.5 = 127.
			tmpColor.a = (byte)Mathf.Lerp (255, 0, fadeTimer);
			img.color = tmpColor;
			
			//Update the fade 
			fadeTimer += Time.deltaTime / fadeTime;
			
			// Disabled rather than left transparent, so it stops drawing and catching UI clicks.
			if (fadeTimer >= 1.0f)
			{
				//We are done fading	
				img.enabled = false;
				isFading = false;
			}
		}
	}
	
}
