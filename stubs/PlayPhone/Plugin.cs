// Stand-in for the PlayPhone game-network plug-in: the calls compile and do nothing yet.
using System;

namespace PlayPhone
{
	public static class Plugin
	{
		public static event Action OnInit;
		public static event Action<string> OnInitError;

		public static void Init()
		{
		}

		public static void ShowIcon()
		{
		}

		public static void IncrementTracking()
		{
		}

		public static void DecrementTracking()
		{
		}
	}
}
