// Stand-in for the EZ Replay Manager plug-in: records the transforms of the marked objects every frame and plays them back from a position.
using System.Collections.Generic;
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

	List<Transform> marked = new List<Transform>();
	List<Vector3[]> positions = new List<Vector3[]>();
	List<Quaternion[]> rotations = new List<Quaternion[]>();

	public static Mode getCurrentMode()
	{
		return mode;
	}

	public static int getCurrentPosition()
	{
		return position;
	}

	public void markObject(GameObject _object)
	{
		marked.Add(_object.transform);
	}

	/// <summary>Starts a new recording: frame 0 is this frame's.</summary>
	public void record()
	{
		positions.Clear();
		rotations.Clear();
		SetMode(Mode.RECORD, 0);
	}

	public void play(int _position)
	{
		SetMode(Mode.REPLAY, _position);
	}

	public void stop()
	{
		SetMode(Mode.LIVE, 0);
	}

	void SetMode(Mode _mode, int _position)
	{
		if (_mode != mode)
			Debug.Log("Replay mode " + _mode + (_mode == Mode.REPLAY ? " from position " + _position + " of " + positions.Count : ""));
		mode = _mode;
		position = _position;
	}

	/// <summary>After the frame's moves: recording stores the frame, playback sets the next recorded one and holds the last.</summary>
	void LateUpdate()
	{
		if (mode == Mode.RECORD)
		{
			positions.Add(marked.ConvertAll(t => t.position).ToArray());
			rotations.Add(marked.ConvertAll(t => t.rotation).ToArray());
			position = positions.Count;
		}
		else if (mode == Mode.REPLAY && position < positions.Count)
		{
			for (int i = 0; i < marked.Count; i++)
			{
				marked[i].position = positions[position][i];
				marked[i].rotation = rotations[position][i];
			}
			position++;
		}
	}

	void OnDestroy()
	{
		mode = Mode.LIVE;
	}
}
