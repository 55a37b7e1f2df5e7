// The CharacterCustomization scene: the team's customisation data and its two characters; and a character's outfit parts.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static void CharacterCustomization()
	{
		new GameObject("TeamCustomizationData", typeof(TeamCustomizationData));
		string[] customize = { "1;2;0;0;-1;0;1;1", "3;4;1;1;0;-1" };
		for (int i = 0; i < 2; i++)
		{
			GameObject character = Blank("Character" + i);
			character.transform.position = new Vector3(i - 0.5f, 0f, 0f);
			Outfit(character);
			character.AddComponent<PlayerCustomizeMe>().customize = customize[i];
		}
		CustomizationDebugTools();
	}

	/// <summary>The body and, for each other part type, six parts, enough for the highest index the saved outfits name; upper and lower show skin.</summary>
	static void Outfit(GameObject character)
	{
		PlayerCustomize outfit = character.AddComponent<PlayerCustomize>();
		outfit.m_Body = Blank("Body", character.transform);
		outfit.m_BodyMaterial = outfit.m_Body.AddComponent<SkinnedMeshRenderer>().material;
		outfit.m_Parts = new List<PlayerCustomize.CustomizeSkinPart>();
		foreach (PlayerCustomize.CustomizePartType type in Enum.GetValues(typeof(PlayerCustomize.CustomizePartType)))
			for (int i = 0; i < 6 && type != PlayerCustomize.CustomizePartType.BODY; i++)
			{
				GameObject part = Blank(type.ToString() + i, character.transform);
				part.AddComponent<SkinnedMeshRenderer>();
				bool skin = type == PlayerCustomize.CustomizePartType.UPPER || type == PlayerCustomize.CustomizePartType.LOWER;
				outfit.m_Parts.Add(new PlayerCustomize.CustomizeSkinPart { name = part.name, type = type, part = part, changeMaterial = skin });
			}
	}
}
