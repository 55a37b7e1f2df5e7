using UnityEngine;
using System.Collections.Generic;

public class PlayerCustomize : MonoBehaviour {

	public enum CustomizePartType {HAIR, UPPER, LOWER, HAT, GLASSES, FACIAL_HAIR_TOP, FACIAL_HAIR_BOTTOM, ARMBAND, BODY};

	[System.Serializable]
	public class CustomizeSkinPart
	{
		public string name;							//name of the particular part (can be anything)
		public CustomizePartType type;				//type of the part from our available types above
		public GameObject part;						//the actual gameobject/subject/whatever you want to call it that is affected by this customization
		public bool changeMaterial;					//can its material be changed for the skin color change?
	}

	//these are configurable to allow you to add as many customizable sections as you want of each type to the list (so add more body parts if you want different textures on other characters)
	public List<CustomizeSkinPart> m_Parts;

	//just a main character body object
	public GameObject m_Body;

	//body material for the skin customization
	public Material m_BodyMaterial;

	//for handling the customization
	protected string m_szConfigureString;

	/// <summary>
	/// Every non-body entry must have a part with a Renderer; a missing one throws here and stops
	/// the remaining parts from being hidden.
	/// </summary>
	void Awake() {
		//we're going to loop through our parts list and disable all of them except for the body here
		foreach (CustomizeSkinPart cs in m_Parts) {
			if (cs.type != CustomizePartType.BODY) {
				cs.part.GetComponent<Renderer>().enabled = false;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Every call first hides all non-body parts, so calling Show(false) leaves only the body
	/// visible.
	/// </summary>
	public void Show(bool _bShow) {
		//loop through our parts list and disable all customizable parts (body should always be rendered)
		foreach (CustomizeSkinPart cs in m_Parts) {
			if (cs.type != CustomizePartType.BODY) {
				cs.part.GetComponent<Renderer>().enabled = false;
			}
		}
		//now call ConfigurePlayer to fully outfit our character
		if (_bShow) {
			// Uses the last configure string that ConfigurePlayer stored.
			ConfigurePlayer(m_szConfigureString);
		}
	}

	/// <summary>
	/// The string is a squad's configuration: the skin, then for each part type in order (hair, upper, lower, hat,
	/// glasses, and for men the facial hair top and bottom) the index of the part shown among those of that type,
	/// -1 for none. Parts of the types that the string does not reach are hidden.
	/// </summary>
	public void ConfigurePlayer(string _szConfigureString) {
		m_szConfigureString = _szConfigureString;
		string[] values = _szConfigureString.Split(';');
		m_BodyMaterial.SetTexture("_MainTex", Resources.Load("Players/Skin" + values[0]) as Texture);

		int[] index = new int[values.Length];
		string shown = string.Empty;
		foreach (CustomizeSkinPart cs in m_Parts) {
			if (cs.type == CustomizePartType.BODY) {
				continue;
			}
			int field = (int)cs.type + 1;
			Renderer r = cs.part.GetComponent<Renderer>();
			r.enabled = field < values.Length && int.Parse(values[field]) == index[field]++;
			if (r.enabled) {
				shown += " " + cs.name;
				//parts that show skin take the body material
				if (cs.changeMaterial) {
					r.material = m_BodyMaterial;
				}
			}
		}
		Debug.Log("ConfigurePlayer " + name + " (" + _szConfigureString + "):" + shown);
	}
}
