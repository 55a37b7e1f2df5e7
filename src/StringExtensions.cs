/*
 * Adds a string Localize extension that looks the string up as a key in LanguageManager.
 */
using UnityEngine;

public static class StringExtensions {
	
	public static string Localize(this string key){
		
		return SmartLocalization.LanguageManager.Instance.GetTextValue(key); 
			
	}
}
