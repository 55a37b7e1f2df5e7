using UnityEngine;

/// <summary>
/// Its Start calls a team setup method whose body is empty.
/// </summary>
public class NetGameInit : MonoBehaviour {

	public GameObject NetworkTeamPrefab;

	// Use this for initialization
	void Start () {
		InstantiateNetworkTeam();
	}

	void InstantiateNetworkTeam()
	{
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
