/*
 * Returns true when Unity's Random.value is at least 0.5.
 */
using UnityEngine;

public class DM_Random {

	public DM_Random()
	{
		
	}
	public static bool RandomBoolean()
	{
		if (Random.value >= 0.5f)
		{
			return true;
		}
		return false;
	}
}
