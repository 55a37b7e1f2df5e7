// The Cleanup scene and the online play's prefabs.
using UnityEngine;

public static partial class Scenes
{
	static void Cleanup()
	{
	}
}
