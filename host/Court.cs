// The ten court scenes and the offline and online gameplay prefabs that their ManagerGameplayCreator makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	public const int DelayedStartLayer = 8;

	/// <summary>
	/// Registers Court as the builder for every level name, then builds the three shared objects
	/// once. Court copies offlineGameplay, onlineGameplay and networkManager into each scene it
	/// makes, so it depends on these fields being set by the time it runs.
	/// </summary>
	internal static void RegisterCourts()
	{
		// LevelNames is a private static field of ManagerMenu that is read by reflection. If the
		// field were renamed, GetField would return null and the GetValue call would throw.
		string[] names = (string[])typeof(ManagerMenu).GetField("LevelNames", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		foreach (string name in names) Add(name, Court);
		// The flag is raised only while the shared objects are built and is cleared right after.
		// Menu brackets its own prefabs the same way.
		Engine.buildingAsset = true;
		offlineGameplay = OfflineGameplay();
		// No manager types are passed, so the online root carries only the shared gestures, pause
		// menu, GUI and teams. It has no ManagerGame, ball or players of its own.
		onlineGameplay = Gameplay("NetworkGame");
		// Besides the manager itself, this fills Resources.prefabs with the NetworkPlayer,
		// NetworkBall and NetworkGameManager prefabs that the manager refers to.
		networkManager = NetworkManagerPrefab();
		Engine.buildingAsset = false;
	}

	/// <summary>
	/// Built once by RegisterCourts and shared by reference among all court scenes.
	/// </summary>
	static GameObject offlineGameplay, onlineGameplay, networkManager;

	/// <summary>
	/// Every level name maps to this same method, so all courts get identical contents and only the
	/// registered name differs.
	/// </summary>
	static void Court()
	{
		ManagerGameplayCreator creator = new GameObject("ManagerGameplayCreator", typeof(ManagerGameplayCreator)).GetComponent<ManagerGameplayCreator>();
		creator.offlineGameplay = offlineGameplay;
		creator.onlineGameplay = onlineGameplay;
		creator.networkManager = networkManager;
		GameObject ground = new GameObject("Ground");
		// The 80 by 1 by 80 box is centred at y = -0.5, so it spans y from -1 to 0 and its top
		// face is the floor at y = 0.
		ground.AddComponent<BoxCollider>().size = new Vector3(80f, 1f, 80f);
		ground.GetComponent<BoxCollider>().center = new Vector3(0f, -0.5f, 0f);
		GameObject net = new GameObject("Net");
		net.tag = "Net";
		BoxCollider netBox = net.AddComponent<BoxCollider>();
		// A height of 1.43 centred at 1.715 spans y = 1.0 to 2.43. The net is 9 long along z (z =
		// -4.5 to 4.5) and 0.05 thick along x, standing at x = 0 between team A's side (x > 0) and
		// team B's (x < 0).
		netBox.size = new Vector3(0.05f, 1.43f, 9f);
		netBox.center = new Vector3(0f, 1.715f, 0f);
		new GameObject("BallShadow");

		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(CameraTracker));
		// The MainCamera tag lets Unity's Camera.main find this camera. It starts 14 units behind
		// the court centre and 6 units up.
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 6f, -14f);
		new GameObject("Intro_CamerasMobile", typeof(ManagerCameraIntro));
		Regia regia = new GameObject("Regia", typeof(Regia)).GetComponent<Regia>();
		// One replay camera per spot: two low ones at the near corners and a higher one behind the
		// far side. _listCamera is sized to the same count.
		Vector3[] spots = { new Vector3(-12f, 3f, -7f), new Vector3(12f, 3f, -7f), new Vector3(0f, 5f, 9f) };
		regia._listCamera = new GameObject[spots.Length];
		// Each camera is a child of Regia and carries both Camera and SmoothLookAt. The position
		// set is its world position.
		for (int i = 0; i < spots.Length; i++)
			Blank("ReplayCamera" + i, regia.transform).AddComponent<Camera>().gameObject.AddComponent<SmoothLookAt>().transform.position = spots[i];

		GameObject referee = new GameObject("Referee", typeof(Referee));
		// The net ends at z = 4.5, so the referee stands half a unit beyond its end, in line with
		// it.
		referee.transform.position = new Vector3(0f, 0f, 5f);
		Referee refereeScript = referee.GetComponent<Referee>();
		// Model adds its Animation to the referee itself, so Neck becomes a direct child of
		// Referee and is assigned before Fill runs.
		refereeScript.neck = Blank("Neck", Model(referee.transform, refereeScript));
		Fill(refereeScript);

		// Four fans stand in a row at z = 8, at x = -6, -2, 2 and 6 (stepping 4 from -6).
		for (int i = 0; i < 4; i++)
		{
			GameObject fan = new GameObject("Pubblico" + i, typeof(Pubblico), typeof(NeckTracker));
			fan.tag = "Pubblico";
			fan.transform.position = new Vector3(-6f + 4f * i, 0f, 8f);
			Fill(fan.GetComponent<NeckTracker>());
			Fill(fan.GetComponent<Pubblico>());
			// GetComponentsInChildren(true) also returns inactive objects and the fan itself,
			// which the filter drops. So every descendant present after the two Fill calls gets a
			// MeshRenderer, while Model, called afterwards, adds its components to the fan only.
			foreach (GameObject part in fan.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).Where(g => g != fan))
				part.AddComponent<MeshRenderer>();
			Model(fan.transform, fan.GetComponent<Pubblico>());
		}
		// The billboard crowd stands at z = -9, between the main camera (z = -14) and the court,
		// and shares the Pubblico tag with the four fans.
		GameObject billboard = new GameObject("PubblicoBillboard", typeof(MeshRenderer), typeof(PubblicoBillboard), typeof(NeckTracker));
		billboard.tag = "Pubblico";
		billboard.transform.position = new Vector3(0f, 0f, -9f);
		Fill(billboard.GetComponent<PubblicoBillboard>());
		Fill(billboard.GetComponent<NeckTracker>());

		new GameObject("btnServe", typeof(Image), typeof(SetPointerEvents));
		Fill(new GameObject("Monitor", typeof(MeshRenderer), typeof(Monitor)).GetComponent<Monitor>());
		// The net object is passed so that the debug panel can switch it off.
		CourtDebugTools(net);
	}

	/// <summary>The object's blank model: an Animation holding a placeholder clip for each clip field of the script.</summary>
	static Transform Model(Transform owner, MonoBehaviour script)
	{
		// No child is created: the Animation, the Animator and the returned transform all belong
		// to the owner, so bones added under the result are the owner's direct children.
		GameObject model = owner.gameObject;
		Animation animation = model.AddComponent<Animation>();
		model.AddComponent<Animator>();
		// Only public instance fields whose type is exactly AnimationClip count; clip arrays are
		// skipped.
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType == typeof(AnimationClip)))
		{
			AnimationClip clip = (AnimationClip)f.GetValue(script);
			if (clip == null)
			{
				// A missing clip becomes an empty 0.5 s clip named after the field. It is written
				// back, so the script and the Animation hold the same object.
				clip = new AnimationClip { name = f.Name, length = 0.5f };
				f.SetValue(script, clip);
			}
			// An existing clip is added under its own name, which may differ from the field name.
			animation.AddClip(clip, clip.name);
			// The first clip met stays the default. GetFields does not promise declaration order,
			// so which clip that is follows the enumeration.
			animation.clip = animation.clip ?? clip;
		}
		return model.transform;
	}

	/// <summary>What the offline gameplay shares with the online one, which ManagerNetworkGame takes: gestures, the pause menu, the GUI and the teams.</summary>
	static GameObject Gameplay(string name, params Type[] manager)
	{
		// The caller's manager types come first, then ManagerGesture and GUI_Pause. With no types
		// passed, the root holds just those two.
		GameObject root = new GameObject(name, manager.Concat(new[] { typeof(ManagerGesture), typeof(GUI_Pause) }).ToArray());
		GUI_Pause pause = root.GetComponent<GUI_Pause>();
		Fill(pause);
		// Both pause labels get the same 200 by 60 rectangle at the origin.
		pause.exitTextRect = new Rect(0f, 0f, 200f, 60f);
		pause.resumeTextRect = new Rect(0f, 0f, 200f, 60f);
		ManagerGUI gui = Blank("ManagerGUI", root.transform).AddComponent<ManagerGUI>();
		Fill(gui);
		// This reads txtCountdowns, so it must follow Fill(gui), as must the score texts and power
		// bars below.
		gui.txtCountdowns.gameObject.AddComponent<Shadow>();
		foreach (Text score in new[] { gui.txtTeamA, gui.txtTeamB, gui.txtScoreA1, gui.txtScoreB1 })
			score.gameObject.SetActive(true);
		// Each power bar frame gets a child Image named Fill.
		foreach (GameObject bar in gui.pnlPowerBarRefs) Blank("Fill", bar.transform).AddComponent<Image>();
		gui.powerBarA.percMaxValue = 50f;
		gui.powerBarB.percMaxValue = 50f;

		// The three TeamAI children are created in this order, and OfflineGameplay takes them by
		// index 0, 1 and 2. The ManagerAI one keeps its default values.
		TeamAI teamA = Blank("TeamA", root.transform).AddComponent<TeamAI>();
		TeamAI teamB = Blank("TeamB", root.transform).AddComponent<TeamAI>();
		Blank("ManagerAI", root.transform).AddComponent<TeamAI>();
		teamA.teamId = PlayerTeam.TEAM_A;
		teamB.teamId = PlayerTeam.TEAM_B;
		// Team A goes on positive x and team B on negative x; OfflineGameplay multiplies this sign
		// by 5.5 to place players.
		teamA.teamSign = 1f;
		teamB.teamSign = -1f;
		teamA.other = teamB;
		teamB.other = teamA;
		return root;
	}

	static GameObject OfflineGameplay()
	{
		GameObject root = Gameplay("Gameplay", typeof(ManagerGame), typeof(TeamCustomizationData));
		ManagerGame game = root.GetComponent<ManagerGame>();
		game.replayManager = root.AddComponent<EZReplayManager>();
		game.managerGesture = root.GetComponent<ManagerGesture>();
		game.guiPause = root.GetComponent<GUI_Pause>();
		game.managerGUI = root.GetComponentInChildren<ManagerGUI>();
		// GetComponentsInChildren lists components in hierarchy order and the root holds no
		// TeamAI, so index 0 is TeamA, 1 is TeamB and 2 is ManagerAI.
		TeamAI[] teams = root.GetComponentsInChildren<TeamAI>();
		game.teamA = teams[0];
		game.teamB = teams[1];
		game.managerAI = teams[2];
		// This must be set before the loop below reads it. Team A's players become AI_GESTURE and
		// team B's become plain AI.
		game.teamA.useGestures = true;
		game.ball = BallPart(Blank("Ball", root.transform), typeof(Ball));
		Voices(game);

		var players = new List<PlayerAI>();
		foreach (TeamAI team in new[] { game.teamA, game.teamB })
		{
			team.players = new PlayerAI[2];
			for (int member = 0; member < 2; member++)
			{
				GameObject go = Blank((team == game.teamA ? "PlayerA" : "PlayerB") + member, root.transform);
				// Team A goes at x = 1 × 5.5 = 5.5 and team B at x = -5.5. Member 0 goes at z = 2
				// and member 1 at z = -2, the same spots the network manager uses for its intro
				// positions.
				go.transform.position = new Vector3(team.teamSign * 5.5f, 0f, member == 0 ? 2f : -2f);
				PlayerAI player = PlayerPart(go, typeof(PlayerAI));
				player.team = team;
				player.teamId = team.teamId;
				player.teamMember = member;
				player.type = team.useGestures ? PlayerAI.PlayerType.AI_GESTURE : PlayerAI.PlayerType.AI;
				team.players[member] = player;
				players.Add(player);
			}
			team.players[0].other = team.players[1];
			team.players[1].other = team.players[0];
		}
		// ManagerAI receives all four players in the order A0, A1, B0, B1.
		game.managerAI.players = players.ToArray();
		return root;
	}

	/// <summary>The referee's and the crowd's audio sources and clips, that each serve and point play.</summary>
	static void Voices(ManagerGame game)
	{
		// Both audio sources are children of the game object. Network.cs passes a
		// ManagerNetworkGame here too, so that type is a ManagerGame.
		game.audioReferee = Blank("AudioReferee", game.transform).AddComponent<AudioSource>();
		game.audioPublic = Blank("AudioPublic", game.transform).AddComponent<AudioSource>();
		game.refereeClips = (AudioClip[])Make(typeof(AudioClip[]), "refereeClips", null);
		game.publicClips = (AudioClip[])Make(typeof(AudioClip[]), "publicClips", null);
	}

	static Ball BallPart(GameObject go, Type type)
	{
		// This setup is shared by the offline Ball and NetworkBall. The collider radius is 0.11
		// and the Rigidbody keeps its default settings.
		go.tag = "Ball";
		go.AddComponent<SphereCollider>().radius = 0.11f;
		go.AddComponent<Rigidbody>();
		go.AddComponent<AudioSource>();
		go.AddComponent<AudioReplay>();
		Ball ball = (Ball)go.AddComponent(type);
		Fill(ball, "ballTrail", "ballShadow");
		// This must come after Fill, because Sounds dereferences every RandomSound field and would
		// throw on one left null.
		go.GetComponent<AudioReplay>().audioClips = Sounds(ball);
		return ball;
	}

	/// <summary>A player with its blank model and the bones that PlayerAI looks for.</summary>
	static PlayerAI PlayerPart(GameObject go, Type type)
	{
		// Builds both the offline PlayerAI players and the NetworkPlayer prefab.
		go.layer = DelayedStartLayer;
		go.tag = "Player";
		go.AddComponent<AudioSource>();
		go.AddComponent<AudioReplay>();
		PlayerAI player = (PlayerAI)go.AddComponent(type);
		// Model returns the player's own transform, so the bones below are its direct children and
		// the Animation it added is the one stored in animatedObject.
		Transform model = Model(go.transform, player);
		player.animatedObject = model.GetComponent<Animation>();
		// Each bone sits at local (side, height, 0.2). For example, Volley_LeftHand sits at (-0.2,
		// 0.5, 0.2), with hands and feet mirrored across x = 0.
		Bone(model, "Volley_Spine", 1.1f, 0f);
		Bone(model, "Volley_Neck", 1.6f, 0f);
		Bone(model, "Volley_LeftHand", 0.5f, -0.2f);
		Bone(model, "Volley_RightHand", 0.5f, 0.2f);
		Bone(model, "Volley_LeftToeBase", 0f, -0.15f);
		Bone(model, "Volley_RightToeBase", 0f, 0.15f);
		Fill(player, "team", "other", "footTrackL", "footTrackR", "neck");
		Blank("BlobShadow", go.transform).AddComponent<BlobShadow>();
		Outfit(go);
		// As in BallPart, this follows Fill because Sounds reads every RandomSound field.
		go.GetComponent<AudioReplay>().audioClips = Sounds(player);
		return player;
	}

	/// <summary>The clips of the script's random sounds, that its AudioReplay plays back by name.</summary>
	static List<AudioClip> Sounds(MonoBehaviour script)
	{
		// GetFields() with no flags returns all public fields, static ones included. Only fields
		// of exact type RandomSound count, and their soundsList entries are joined in field order
		// into one list.
		return script.GetType().GetFields().Where(f => f.FieldType == typeof(RandomSound)).SelectMany(f => ((RandomSound)f.GetValue(script)).soundsList).ToList();
	}

	static void Bone(Transform model, string name, float height, float side)
	{
		// Every bone sits 0.2 forward along local z.
		Blank(name, model).transform.localPosition = new Vector3(side, height, 0.2f);
	}
}
