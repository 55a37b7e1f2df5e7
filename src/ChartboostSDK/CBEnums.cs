/*
 * Declares three Chartboost SDK enums: level types, click errors and status bar behaviors.
 */
namespace ChartboostSDK
{
	public enum CBLevelType
	{
		/// <summary>
		/// Level types start at 1, so zero names no level type.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1,
		CURRENT_AREA = 2,
		CHARACTER_LEVEL = 3,
		OTHER_SEQUENTIAL = 4,
		OTHER_NONSEQUENTIAL = 5
	}

	public enum CBClickError
	{
		UriInvalid,
		UriUnrecognized,
		AgeGateFailure,
		Internal
	}

	public enum CBStatusBarBehavior : int
	{
		Ignore = 0,
		RespectButtons = 1,
		Respect = 2,
	}
}
