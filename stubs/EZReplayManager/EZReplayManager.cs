// Stand-in for the EZ Replay Manager plug-in: its mode and position, a live game and no recording for now.
using UnityEngine;

public class EZReplayManager : MonoBehaviour
{
	public enum Mode
	{
		LIVE,
		RECORD,
		REPLAY
	}

	static Mode mode = Mode.LIVE;
	static int position = 0;

	public static Mode getCurrentMode()
	{
		return mode;
	}

	public static int getCurrentPosition()
	{
		return position;
	}
}
