// The Cleanup scene and the online play's prefabs: the network manager, and the player, game manager and ball that it spawns.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void Cleanup()
	{
		new GameObject("DestroyNetMgr", typeof(DestroyNetMgr));
	}

	/// <summary>Prefabs/Network/NetworkManager; what it spawns is registered too, so that both processes make it from the same prefab.</summary>
	static GameObject NetworkManagerPrefab()
	{
		GameObject player = Resources.prefabs["Prefabs/Network/NetworkPlayer"] = new GameObject("NetworkPlayer");
		PlayerPart(player, typeof(NetworkPlayer));
		GameObject ball = Resources.prefabs["Prefabs/Network/NetworkBall"] = new GameObject("NetworkBall");
		BallPart(ball, typeof(NetworkBall));
		GameObject game = Resources.prefabs["Prefabs/Network/NetworkGameManager"] = new GameObject("NetworkGameManager", typeof(ManagerNetworkGame), typeof(TeamCustomizationData));
		game.GetComponent<ManagerNetworkGame>().networkBallPrefab = ball;
		Voices(game.GetComponent<ManagerNetworkGame>());

		GameObject root = Resources.prefabs["Prefabs/Network/NetworkManager"] = new GameObject("NetworkManager", typeof(VolleyNetworkManager), typeof(MatchmakingInterface));
		VolleyNetworkManager manager = root.GetComponent<VolleyNetworkManager>();
		manager.playerPrefab = player;
		manager.NetworkGameManagerPrefab = game;
		manager.IntroPlayerA0 = Spot(root, "IntroPlayerA0", 5.5f, 2f);
		manager.IntroPlayerA1 = Spot(root, "IntroPlayerA1", 5.5f, -2f);
		manager.IntroPlayerB0 = Spot(root, "IntroPlayerB0", -5.5f, 2f);
		manager.IntroPlayerB1 = Spot(root, "IntroPlayerB1", -5.5f, -2f);
		manager.nmAlertPanel = Blank("nmAlertPanel", root.transform);
		manager.nmAlertPanelText = Blank("Text", manager.nmAlertPanel.transform).AddComponent<Text>();
		manager.nmAlertPanel.SetActive(false);
		return root;
	}

	static Transform Spot(GameObject root, string name, float x, float z)
	{
		Transform spot = Blank(name, root.transform).transform;
		spot.localPosition = new Vector3(x, 0f, z);
		return spot;
	}
}
