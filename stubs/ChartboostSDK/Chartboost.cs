// Stand-in for the Chartboost ad service: a rewarded video plays at once and is reported watched.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public static class Chartboost
	{
		public static void ShowRewardedVideo(Action<bool> watched)
		{
			Debug.Log("Chartboost: rewarded video played");
			watched(true);
		}
	}
}
