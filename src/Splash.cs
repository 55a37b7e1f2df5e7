using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Splash scene controller.
/// Loaded first when game start, then after a delay goes to the next scene.
/// </summary>
public class Splash : MonoBehaviour {
	
	private float elapsed;
	public float delay = 2;
	
	void Start()
	{
		elapsed = 0;
	}
	
	void Update()
	{
		// The outer check makes the scene load fire only once, on the frame elapsed first reaches
		// delay. Later frames do nothing.
		if (elapsed < delay)
		{
			elapsed += Time.deltaTime;
			if (elapsed >= delay)
			{
				SceneManager.LoadScene(1);
			}
		}
	}
}
