// The ten court scenes and the offline gameplay prefab that their ManagerGameplayCreator makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public const int DelayedStartLayer = 8;

	internal static void RegisterCourts()
	{
		string[] names = (string[])typeof(ManagerMenu).GetField("LevelNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		foreach (string name in names) Add(name, Court);
		Engine.buildingAsset = true;
		offlineGameplay = OfflineGameplay();
		Engine.buildingAsset = false;
	}

	static GameObject offlineGameplay;

	static void Court()
	{
		ManagerGameplayCreator creator = new GameObject("ManagerGameplayCreator", typeof(ManagerGameplayCreator)).GetComponent<ManagerGameplayCreator>();
		creator.offlineGameplay = offlineGameplay;
		GameObject ground = new GameObject("Ground");
		ground.AddComponent<BoxCollider>().size = new Vector3(80f, 1f, 80f);
		ground.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
		GameObject net = new GameObject("Net");
		net.tag = "Net";
		BoxCollider netBox = net.AddComponent<BoxCollider>();
		netBox.size = new Vector3(0.05f, 1.43f, 9f);
		netBox.center = new Vector3(0f, 1.715f, 0f);
		new GameObject("BallShadow");

		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraTracker));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 6f, -14f);
		new GameObject("Intro_CamerasMobile", typeof(ManagerCameraIntro));
		Regia regia = new GameObject("Regia", typeof(Regia)).GetComponent<Regia>();
		Vector3[] spots = { new Vector3(-12f, 3f, -7f), new Vector3(12f, 3f, -7f), new Vector3(0f, 5f, 9f) };
		regia._listCamera = new GameObject[spots.Length];
		for (int i = 0; i < spots.Length; i++)
			Blank("ReplayCamera" + i, regia.transform).AddComponent<Camera>().gameObject.AddComponent<SmoothLookAt>().transform.position = spots[i];

		GameObject referee = new GameObject("Referee", typeof(Referee));
		referee.transform.position = new Vector3(0f, 0f, 5f);
		Referee refereeScript = referee.GetComponent<Referee>();
		refereeScript.neck = Blank("Neck", Model(referee.transform, refereeScript));
		Fill(refereeScript);

		for (int i = 0; i < 4; i++)
		{
			GameObject fan = new GameObject("Pubblico" + i, typeof(Pubblico), typeof(NeckTracker));
			fan.tag = "Pubblico";
			fan.transform.position = new Vector3(-6f + 4f * i, 0f, 8f);
			Fill(fan.GetComponent<NeckTracker>());
			Fill(fan.GetComponent<Pubblico>());
			foreach (GameObject part in fan.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(g => g != fan))
				part.AddComponent<MeshRenderer>();
			Model(fan.transform, fan.GetComponent<Pubblico>());
		}
		GameObject billboard = new GameObject("PubblicoBillboard", typeof(MeshRenderer), typeof(PubblicoBillboard), typeof(NeckTracker));
		billboard.tag = "Pubblico";
		billboard.transform.position = new Vector3(0f, 0f, -9f);
		Fill(billboard.GetComponent<PubblicoBillboard>());
		Fill(billboard.GetComponent<NeckTracker>());

		new GameObject("btnServe", typeof(SetPointerEvents));
		Fill(new GameObject("Monitor", typeof(MeshRenderer), typeof(Monitor)).GetComponent<Monitor>());
		CourtDebugTools(net);
	}

	/// <summary>The object's blank model: an Animation holding a placeholder clip for each clip field of the script.</summary>
	static Transform Model(Transform owner, MonoBehaviour script)
	{
		GameObject model = owner.gameObject;
		Animation animation = model.AddComponent<Animation>();
		model.AddComponent<Animator>();
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(AnimationClip)))
		{
			AnimationClip clip = (AnimationClip)f.GetValue(script);
			if (clip == null)
			{
				clip = new AnimationClip { name = f.Name, length = 0.5f };
				f.SetValue(script, clip);
			}
			animation.AddClip(clip, clip.name);
			animation.clip = animation.clip ?? clip;
		}
		return model.transform;
	}

	static GameObject OfflineGameplay()
	{
		GameObject root = new GameObject("Gameplay", typeof(ManagerGame), typeof(ManagerGesture), typeof(GUI_Pause), typeof(TeamCustomizationData));
		ManagerGame game = root.GetComponent<ManagerGame>();
		game.replayManager = root.AddComponent<EZReplayManager>();
		game.managerGesture = root.GetComponent<ManagerGesture>();
		game.guiPause = root.GetComponent<GUI_Pause>();
		Fill(game.guiPause);
		game.guiPause.exitTextRect = new Rect(0f, 0f, 200f, 60f);
		game.guiPause.resumeTextRect = new Rect(0f, 0f, 200f, 60f);

		GameObject ball = Blank("Ball", root.transform);
		ball.tag = "Ball";
		ball.AddComponent<SphereCollider>().radius = 0.11f;
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<AudioSource>();
		ball.AddComponent<AudioReplay>();
		game.ball = ball.AddComponent<Ball>();
		Fill(game.ball, "ballTrail", "ballShadow");
		ball.GetComponent<AudioReplay>().audioClips = Sounds(game.ball);

		game.managerGUI = Blank("ManagerGUI", root.transform).AddComponent<ManagerGUI>();
		Fill(game.managerGUI);
		game.managerGUI.txtCountdowns.gameObject.AddComponent<Shadow>();
		foreach (Text score in new[] { game.managerGUI.txtTeamA, game.managerGUI.txtTeamB, game.managerGUI.txtScoreA1, game.managerGUI.txtScoreB1 })
			score.gameObject.SetActive(true);
		foreach (GameObject bar in game.managerGUI.pnlPowerBarRefs) Blank("Fill", bar.transform).AddComponent<Image>();
		game.managerGUI.powerBarA.percMaxValue = 50f;
		game.managerGUI.powerBarB.percMaxValue = 50f;

		game.teamA = Blank("TeamA", root.transform).AddComponent<TeamAI>();
		game.teamB = Blank("TeamB", root.transform).AddComponent<TeamAI>();
		game.managerAI = Blank("ManagerAI", root.transform).AddComponent<TeamAI>();
		game.teamA.teamId = PlayerTeam.TEAM_A;
		game.teamB.teamId = PlayerTeam.TEAM_B;
		game.teamA.teamSign = 1f;
		game.teamB.teamSign = -1f;
		game.teamA.other = game.teamB;
		game.teamB.other = game.teamA;
		game.teamA.useGestures = true;
		var players = new List<PlayerAI>();
		foreach (TeamAI team in new[] { game.teamA, game.teamB })
		{
			team.players = new PlayerAI[2];
			for (int member = 0; member < 2; member++)
			{
				GameObject go = Blank((team == game.teamA ? "PlayerA" : "PlayerB") + member, root.transform);
				go.layer = DelayedStartLayer;
				go.tag = "Player";
				go.transform.position = new Vector3(team.teamSign * 5.5f, 0f, member == 0 ? 2f : -2f);
				go.AddComponent<AudioSource>();
				go.AddComponent<AudioReplay>();
				PlayerAI player = go.AddComponent<PlayerAI>();
				player.team = team;
				player.teamId = team.teamId;
				player.teamMember = member;
				player.type = team.useGestures ? PlayerAI.PlayerType.AI_GESTURE : PlayerAI.PlayerType.AI;
				Transform model = Model(go.transform, player);
				player.animatedObject = model.GetComponent<Animation>();
				Bone(model, "Volley_Spine", 1.1f, 0f);
				Bone(model, "Volley_Neck", 1.6f, 0f);
				Bone(model, "Volley_LeftHand", 0.5f, -0.2f);
				Bone(model, "Volley_RightHand", 0.5f, 0.2f);
				Bone(model, "Volley_LeftToeBase", 0f, -0.15f);
				Bone(model, "Volley_RightToeBase", 0f, 0.15f);
				Blank("BlobShadow", go.transform).AddComponent<BlobShadow>();
				Outfit(go);
				Fill(player, "other", "footTrackL", "footTrackR", "neck");
				go.GetComponent<AudioReplay>().audioClips = Sounds(player);
				team.players[member] = player;
				players.Add(player);
			}
			team.players[0].other = team.players[1];
			team.players[1].other = team.players[0];
		}
		game.managerAI.players = players.ToArray();
		return root;
	}

	/// <summary>The clips of the script's random sounds, that its AudioReplay plays back by name.</summary>
	static List<AudioClip> Sounds(MonoBehaviour script)
	{
		return script.GetType().GetFields().Where(f => f.FieldType == typeof(RandomSound)).SelectMany(f => ((RandomSound)f.GetValue(script)).soundsList).ToList();
	}

	static void Bone(Transform model, string name, float height, float side)
	{
		Blank(name, model).transform.localPosition = new Vector3(side, height, 0.2f);
	}
}
