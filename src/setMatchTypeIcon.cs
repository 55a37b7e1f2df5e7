using UnityEngine;

/// <summary>
/// Set Quick Match or Tournament icon in profile selection scene.
/// Set correct match type based on the previous part of the game.
/// </summary>

public class setMatchTypeIcon : MonoBehaviour {

	public Texture2D singleMatch;
	public Texture2D tournament;

	/// <summary>
	/// This runs on every enable, so the icon follows the current mode each time the panel shows.
	/// Any other mode keeps the previous texture.
	/// </summary>
	void OnEnable(){
		if (ManagerVolleyGame.instance ().levelMode == ManagerGame.GameplayMode.GAMEPLAY_QUICK_MATCH) {
			// A RawImage must sit on the same GameObject, or this access throws.
			GetComponent<UnityEngine.UI.RawImage>().texture = singleMatch;
			}
		else if (ManagerVolleyGame.instance ().levelMode == ManagerGame.GameplayMode.GAMEPLAY_TOURNAMENT) {
			GetComponent<UnityEngine.UI.RawImage>().texture = tournament;
			}
		}

	}
