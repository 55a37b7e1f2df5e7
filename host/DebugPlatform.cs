// The debug tools and the platform pieces that the scenes carry.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>The first scene: the console that logs scene loads, kept in every scene and so holding the game-network icon, which starts once a run and is there at quit; the define-symbol check and the expansion-file download screen, which goes on to Menu.</summary>
	static void SplashPieces()
	{
		OnScreenConsole console = new GameObject("OnScreenConsole").AddComponent<OnScreenConsole>();
		console.enableConsoleInBuild = true;
		Fill(console);
		Blank("OSConsoleCam", console.transform).AddComponent<Camera>();
		Transform canvas = Blank("OSConsoleCanvas", console.transform).AddComponent<Canvas>().transform;
		Blank("ConsoleText", canvas).AddComponent<Text>();
		Blank("LineCountSelector", canvas).AddComponent<InputField>();
		Blank("ConsoleToggle", canvas).AddComponent<Toggle>().onValueChanged.AddListener(on => console.ToggleConsole());
		Blank("Playphone", console.transform).AddComponent<Playphone>();
		new GameObject("CustomSymbolsTest", typeof(CustomSymbolsTest));
		Fill(new GameObject("DownloadObbExample").AddComponent<DownloadObbExample>());
	}

	/// <summary>The menu's textured pointer and the app-info sample screen.</summary>
	static void MenuPieces()
	{
		Fill(new GameObject("MenuPointer").AddComponent<MenuPointer>());
		new GameObject("ExamplesMenu", typeof(ExamplesMenu), typeof(AppInfoExample));
	}

	/// <summary>The match's tools: the open log, the cheat panel behind the hidden corner button, the ball marker and the material check.</summary>
	static void CourtDebugTools(GameObject net)
	{
		DebugConsole log = new GameObject("DebugConsole").AddComponent<DebugConsole>();
		log.logOpen = log.showCamStatus = true;
		DebugDisableMe cheats = new GameObject("DebugDisableMe").AddComponent<DebugDisableMe>();
		cheats.disableScene = new GameObject("Scene");
		cheats.disableBackground = new GameObject("Background");
		cheats.disableNet = net;
		cheats.disableTree = new GameObject("Tree");
		new GameObject("BallTarget", typeof(BallTarget));
		Fill(new GameObject("DebugMaterial").AddComponent<DebugMaterial>());
	}

	/// <summary>The player checks: the squad preview, a runner that turns to its own ball (with the animator test on it) and a held animation pose.</summary>
	static void CustomizationDebugTools()
	{
		Engine.buildingAsset = true;
		GameObject meshes = new GameObject("PlayerMeshesMobile");
		foreach (string mesh in new[] { "Male", "Female" })
			foreach (string skin in new[] { "A", "B" })
				Blank(mesh + "_Low_" + skin, meshes.transform);
		for (int i = 4; i < 12; i++) Blank("Variant" + i, meshes.transform);
		PlayerCustomize body = meshes.AddComponent<PlayerCustomize>();
		body.m_Body = meshes;
		body.m_BodyMaterial = meshes.AddComponent<SkinnedMeshRenderer>().material;
		body.m_Parts = new List<PlayerCustomize.CustomizeSkinPart>();
		Engine.buildingAsset = false;
		new GameObject("DebugPlayers").AddComponent<DebugPlayers>().playerMeshesMobile = meshes;

		GameObject ball = new GameObject("Ball");
		ball.tag = "Ball";
		ball.transform.position = new Vector3(3f, 0f, 3f);
		GameObject runner = new GameObject("DebugMovement");
		runner.transform.position = new Vector3(-3f, 0f, 0f);
		Model(runner.transform, runner.AddComponent<DebugMovement>());
		runner.AddComponent<ResetAnimatorPlayerTest>().target = ball.transform;

		GameObject poser = new GameObject("DebugAnimation");
		poser.AddComponent<Animation>().AddClip(new AnimationClip { name = "Serve", length = 1.2f }, "Serve");
		DebugAnimation pose = poser.AddComponent<DebugAnimation>();
		pose.targetObject = poser;
		pose.animationName = "Serve";
	}
}
