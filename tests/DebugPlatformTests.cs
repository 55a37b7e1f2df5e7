using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugPlatformTests
{
	/// <summary>The debug tools in each scene that carries them; the tools that print nothing (the menu pointer, the runner, the animator test, the ball marker, the material check) run there without an error.</summary>
	[Theory]
	[InlineData("wait 3; click ConsoleToggle; send OnScreenConsole LineCountDecrease; send OnScreenConsole LineCountDecrease; send OnScreenConsole LineCountDecrease; show",
		new[] { "MYTEST3 is false", "ConsoleText: 2) Level loaded: Menu / 1) Level loaded: Splash / \n" })]
	[InlineData(MatchTests.ToMatch + "gui; show",
		new[] { "gui: DEBUG LOG 50.00 FPS\n  gui: cam status none\n  gui: pause status READY", "gui: []\n  gui: [Scene]" })]
	[InlineData("wait 3; click btnCustomize; wait 0.1; gui BRA; gui Female 2; key M; wait 0.1; show",
		new[] { "Female_Low_B-0;0;0;0;0;0 Textures/SquadMob/Female/Squad03_F_B", "gui: Anim : Serve 1.2\n  gui: Anim Time : 0" })]
	public void DebugToolsDoTheirJobFromTheStart(string commands, string[] expected)
	{
		string output = Start.Run(commands);
		foreach (string text in expected) Assert.Contains(text, output);
		Assert.DoesNotContain("ERROR", output);
	}

	/// <summary>The platform pieces: the not-on-Android branch, the game-network icon, its tracking ended at quit after a match, and the app-info status; then, on Android with an empty expansion folder, the splash held until the download, then the menu.</summary>
	[Theory]
	[InlineData(false, "wait 0.1; show; " + MatchTests.ToMatch + "send ManagerGUI ExitGame; wait 1; gui Rate Game; show",
		new[] { "gui: Use GooglePlayDownloader only on Android device!", "PlayPhone: icon shown", "gui: Rate Game is not implemented", "tracking 0" })]
	[InlineData(true, "wait 2.5; show; gui Start Download!; wait 1.7; show",
		new[] { "scene: Splash (0)", "gui: [Start Download!]", "MYLOG downloading file://", "/main.1.volley.obb\n", "scene: Menu (1)" })]
	public void PlatformPiecesWorkFromTheStart(bool android, string commands, string[] expected)
	{
		var settings = new Dictionary<string, string>();
		if (android)
		{
			settings["VOLLEY_ANDROID"] = "1";
			settings["VOLLEY_OBB_FOLDER"] = Path.Combine(Start.NewDataFolder(), "obb");
		}
		string output = Start.Run(commands, null, settings);
		foreach (string text in expected) Assert.Contains(text, output);
	}
}

/// <summary>The cheat panel of the court scene, run in this process: the hidden corner button opens it, each toggle turns its part off and on again.</summary>
[Collection("Engine")]
public class CheatPanelTests
{
	public CheatPanelTests()
	{
		InProcess.Open();
	}

	static void Press(string label)
	{
		GUI.pressLabel = label;
		Engine.Step();
	}

	static bool On(string toggle)
	{
		if (toggle == "GUI") return !ManagerGame.instance.debugDisableGui;
		if (toggle == "Pause") return Time.timeScale > 0f;
		if (toggle == "Player") return ManagerGame.instance.managerAI.players.All(p => p.GetComponent<PlayerCustomize>().m_Parts.Any(part => part.type != PlayerCustomize.CustomizePartType.BODY && part.part.GetComponent<Renderer>().enabled));
		return GameObject.Find(toggle) != null;
	}

	[Theory]
	[InlineData("Scene")]
	[InlineData("Background")]
	[InlineData("Net")]
	[InlineData("Tree")]
	[InlineData("GUI")]
	[InlineData("Pause")]
	[InlineData("Player")]
	public void EachToggleTurnsItsPartOffThenOn(string toggle)
	{
		Engine.LoadScene(2);
		for (int i = 0; i < 3; i++) Engine.Step();
		Press("");
		Assert.True(On(toggle));
		Press(toggle);
		Assert.False(On(toggle));
		Press(toggle);
		Assert.True(On(toggle));
	}
}

/// <summary>The customisation scene's runner, run in this process: with no model under it, it still walks to its ball.</summary>
[Collection("Engine")]
public class DebugMovementTests
{
	public DebugMovementTests()
	{
		InProcess.Open();
	}

	[Fact]
	public void RunnerWithNoModelWalksToItsBall()
	{
		Engine.LoadScene(12);
		DebugMovement runner = new GameObject("Runner").AddComponent<DebugMovement>();
		runner.animationForward = runner.animationForwardRight = runner.animationRight = runner.animationBackwardRight = runner.animationBackward = runner.animationBackwardLeft = runner.animationLeft = runner.animationForwardLeft = new AnimationClip { name = "Run" };
		runner.moveMe = true;
		Engine.Step();
		Assert.True(runner.transform.position.x > 0f);
	}
}
