using UnityEngine;
using UnityEngine.UI;
namespace SmartLocalization.Editor
{
	/// <summary>
	/// Use this to generate localized text objects.
	/// Attach to a UI.Text object.
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class LocalizedText : MonoBehaviour
	{
		/// <summary>
		/// The text object of the component
		/// </summary>
		private Text textObject;
	
		/// <summary>
		/// Key from the resources file
		/// </summary>
		public string localizedKey = "INSERT_KEY_HERE";
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start () 
		{
			// The text component is fetched before the first call below, because OnChangeLanguage
			// writes to it straight away.
			textObject 						= this.GetComponent<Text>();
			LanguageManager languageManager = LanguageManager.Instance;
			languageManager.OnChangeLanguage	+= OnChangeLanguage;
			// Called once by hand so the text shows the current language at start instead of the
			// placeholder key until the first switch.
			OnChangeLanguage(languageManager);
		}
		
		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		void OnDestroy ()
		{
			// Checked first so teardown does not go through Instance when no manager exists.
			if(LanguageManager.HasInstance)
			{
				LanguageManager languageManager = LanguageManager.Instance;
				// Unsubscribing stops the manager calling back into a destroyed component.
				languageManager.OnChangeLanguage -= OnChangeLanguage;
			}
		}
		
		
		/// <summary>
		/// Raises the change language event.
		/// </summary>
		void OnChangeLanguage(LanguageManager languageManager)
		{
			// Fetch the localized text value
			textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
		}
	}
}
