/*
 * Saves and loads the customization of the two members of one team through PlayerPrefs, storing
 * one string per member. LoadCharacterDataFromPrefs has to run first, because it sets currentTeam
 * and fills currentGender with one gender code per member slot. WriteCharacterDataToPrefs reuses
 * both values to rebuild the same key, and it refuses to save while currentTeam is still -1. Each
 * record is nine integers joined by "|" in a fixed order, and loading parses them back into a
 * CharacterCustomizationDataContainer in that same order.
 */
using UnityEngine;
using System.Collections.Generic;

//this class does both our saving and loading of customized character data. Characters on a team can have mixed 
public class TeamCustomizationData : MonoBehaviour {
    /// <summary>
    /// -1 means no team has been loaded yet, and WriteCharacterDataToPrefs checks for it.
    /// </summary>
    public int currentTeam = -1;
    /// <summary>
    /// Holds one code per member slot, indexed by member number, and the code becomes part of the
    /// key so each gender type keeps its own saves.
    /// </summary>
    public List<string> currentGender = new List<string>();

    /// <summary>
    /// Holds one container per member, filled on load and replaced one slot at a time on save.
    /// </summary>
    public CharacterCustomizationDataContainer[] teamData = new CharacterCustomizationDataContainer[2];

    public void LoadCharacterDataFromPrefs(int team, TeamGenderType teamGenderType) {
        // Clearing keeps exactly two entries after a reload, so index i still matches member i.
        currentGender.Clear();
        currentTeam = team;

        //set up the list of known genders for our team. We use this to ensure we are loading the right set of data from playerprefs
        switch (teamGenderType) {
            case TeamGenderType.Male:
                for (int i = 0; i < 2; i++) {
                    currentGender.Add("M");
                }
                break;
            case TeamGenderType.Female:
                for (int i = 0; i < 2; i++) {
                    currentGender.Add("F");
                }
                break;
            case TeamGenderType.Mixed:
                // Mixed teams put "FD" in slot 0 and "MD" in slot 1, keys that stay separate from
                // the plain "F" and "M" ones.
                currentGender.Add("FD");
                currentGender.Add("MD");
                break;
        }

        string savedCharacterData = string.Empty;
        string separator = "|";

        for (int i = 0; i < 2; i++) {
            // For example, team 3, member 1 on a Male team reads the key
            // "TeamCustomizationData_3-1-M".
            savedCharacterData = PlayerPrefs.GetString("TeamCustomizationData_" + currentTeam + "-" + i + "-" + currentGender[i]);
            // A member never saved reads an empty string and wears the default character.
            if (savedCharacterData == string.Empty) {
                teamData[i] = new CharacterCustomizationDataContainer();
                continue;
            }
            // Fields 0 to 8 come out in the order that WriteCharacterDataToPrefs joined them.
            string[] individualCharacterData = savedCharacterData.Split(separator.ToCharArray());

            Debug.Log(savedCharacterData);

            Debug.Log("Character Mesh: " + individualCharacterData[0]);
            Debug.Log("Skin Color: " + individualCharacterData[1]);
            Debug.Log("Hair: " + individualCharacterData[2]);
            Debug.Log("Hair Color: " + individualCharacterData[3]);
            Debug.Log("Facial Hair: " + individualCharacterData[4]);
            Debug.Log("Facial Hair Color: " + individualCharacterData[5]);
            Debug.Log("Eye Color: " + individualCharacterData[6]);
            Debug.Log("Hat: " + individualCharacterData[7]);
            Debug.Log("Glasses: " + individualCharacterData[8]);

            // The argument order matches both the saved field order and the constructor's
            // parameter order.
            teamData[i] = new CharacterCustomizationDataContainer(
                int.Parse(individualCharacterData[0]),
                int.Parse(individualCharacterData[1]),
                int.Parse(individualCharacterData[2]),
                int.Parse(individualCharacterData[3]),
                int.Parse(individualCharacterData[4]),
                int.Parse(individualCharacterData[5]),
                int.Parse(individualCharacterData[6]),
                int.Parse(individualCharacterData[7]),
                int.Parse(individualCharacterData[8]));
        }
    }

    public void WriteCharacterDataToPrefs(int member, CharacterCustomizationDataContainer characterData) {
        if (currentTeam == -1) {
            Debug.LogWarning("We are trying to save a character, but no character has been loaded");
            return;

        }

        Debug.Log("Saving Character");

        // The in-memory copy is updated before saving, so teamData always matches what was last
        // written.
        teamData[member] = characterData;

        string currentPlayerPrefsFile = "TeamCustomizationData_" + currentTeam + "-" + member + "-" + currentGender[member];
        // For example, a default container is saved as "0|0|0|0|-1|0|0|-1|-1".
        string characterData_string = string.Empty +
            teamData[member].characterIndex + "|" +
            teamData[member].skinIndex + "|" +
            teamData[member].hairIndex + "|" +
            teamData[member].hairColorIndex + "|" +
            teamData[member].facialHairIndex + "|" +
            teamData[member].facialHairColorIndex + "|" +
            teamData[member].eyeColorIndex + "|" +
            teamData[member].hatIndex + "|" +
            teamData[member].glassesIndex;

        PlayerPrefs.SetString(currentPlayerPrefsFile, characterData_string);

        // Writes PlayerPrefs to disk right away instead of waiting for the application to quit.
        PlayerPrefs.Save();
    }

    void Awake() {
    }

    public enum TeamGenderType { Male, Female, Mixed }
}

public class CharacterCustomizationDataContainer {
    public int characterIndex;
    public int skinIndex;
    public int hairIndex;
    public int hairColorIndex;
    public int facialHairIndex;
    public int facialHairColorIndex;
    public int eyeColorIndex;
    public int hatIndex;
    public int glassesIndex;

    /// <summary>
    /// Facial hair, hat and glasses default to -1 and every other index defaults to 0, and unsaved
    /// members get these values on load.
    /// </summary>
    public CharacterCustomizationDataContainer(
        int _characterIndex = 0,
        int _skinIndex = 0,
        int _hairIndex = 0,
        int _hairColorIndex = 0,
        int _facialHairIndex = -1,
        int _facialHairColorIndex = 0,
        int _eyeColorIndex = 0,
        int _hatIndex = -1,
        int _glassesIndex = -1) {
        characterIndex = _characterIndex;
        skinIndex = _skinIndex;
        hairIndex = _hairIndex;
        hairColorIndex = _hairColorIndex;
        facialHairIndex = _facialHairIndex;
        facialHairColorIndex = _facialHairColorIndex;
        eyeColorIndex = _eyeColorIndex;
        hatIndex = _hatIndex;
        glassesIndex = _glassesIndex;
    }
}
