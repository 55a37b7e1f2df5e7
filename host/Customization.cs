// The CharacterCustomization scene.
using UnityEngine;

public static partial class Scenes
{
	static void CharacterCustomization()
	{
		CustomizationDebugTools();
	}
}
