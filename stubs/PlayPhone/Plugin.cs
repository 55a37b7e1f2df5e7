// Stand-in for the PlayPhone game-network plug-in: Init answers at once (an error when VOLLEY_PLAYPHONE_ERROR is set), the icon and the tracking count are printed.
using System;
using UnityEngine;

namespace PlayPhone
{
	public static class Plugin
	{
		public static event Action OnInit;
		public static event Action<string> OnInitError;
		public static int tracking;

		public static void Init()
		{
			string error = Settings.Get("VOLLEY_PLAYPHONE_ERROR", null);
			if (error != null)
			{
				if (OnInitError != null) OnInitError(error);
			}
			else if (OnInit != null) OnInit();
		}

		public static void ShowIcon()
		{
			Debug.Log("PlayPhone: icon shown");
		}

		public static void IncrementTracking()
		{
			Debug.Log("PlayPhone: tracking " + ++tracking);
		}

		public static void DecrementTracking()
		{
			Debug.Log("PlayPhone: tracking " + --tracking);
		}
	}
}
