// The start's scenes run in this test process; every class that uses them is in the "Engine" collection, since the engine is static.
using System;
using System.IO;
using UnityEngine;

public static class InProcess
{
	static bool started;

	/// <summary>Registers the start's build list and opens the menu once, with its own data folder.</summary>
	public static void Open()
	{
		if (started) return;
		started = true;
		Environment.SetEnvironmentVariable("VOLLEY_DATA", Start.NewDataFolder());
		Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		Scenes.Register();
		Engine.LoadScene(1);
		Engine.Step();
	}
}
