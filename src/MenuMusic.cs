/*
 * Keeps one persistent object across scene loads; duplicates are destroyed, and the survivor is
 * destroyed once any scene other than build index 1 or 8 loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuMusic : MonoBehaviour {

	void Awake() {
		DontDestroyOnLoad(this);
		if (FindObjectsOfType(GetType()).Length > 1)
		{
			Destroy(gameObject);
		}
		
		SceneManager.sceneLoaded += OnSceneWasLoaded;
	}
	
	void OnDestroy() {
		SceneManager.sceneLoaded -= OnSceneWasLoaded;
	}

	void OnSceneWasLoaded(Scene scene, LoadSceneMode mode)
	{
		switch(scene.buildIndex)
		{
		case 1:
			break;
		case 8:
			break;
		default:
			Destroy(gameObject);
			break;
		}
	}

}
