using SmartLocalization;
using UnityEngine;


	using System;
	

	namespace SmartLocalization
	{
	/// <summary>
	/// Delegate with event arguments for events that occur when the user changes language.
	/// </summary>
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);
	
	
	/// <summary>
	/// Private interface used internally to be able to call the Asset Loader without using the
	/// underlying resource names as API strings.
	/// </summary>
	internal interface ILocalizedAssetLoader
	{
		/// <summary>
		/// T must be a UnityEngine.Object, and languageCode selects which language's asset is
		/// loaded.
		/// </summary>
		T LoadAsset<T>(string assetKey, string languageCode) where T:UnityEngine.Object;
	}

	
	/// <summary>
	/// Localized object type.
	/// </summary>
	public enum LocalizedObjectType
	{
		/// <summary>
		/// STRING is zero, so an unset field of this type reads as STRING.
		/// </summary>
		STRING = 0,
		GAME_OBJECT = 1,
		AUDIO = 2,
		TEXTURE = 3,
		TEXT_ASSET = 4,
		FONT = 5,
		/// <summary>
		/// INVALID is the last value, 6.
		/// </summary>
		INVALID = 6,	
	}

	}
