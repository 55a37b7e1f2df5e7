// The start's build list: each scene built in code with the objects its scripts find or are handed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Add("Splash", Splash);
		Add("Menu", Menu);
	}

	static void Add(string name, Action build)
	{
		Engine.buildScenes.Add(new KeyValuePair<string, Action>(name, build));
	}

	/// <summary>A blank object for a field that a scene would fill with a plain object.</summary>
	public static GameObject Blank(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	static void Splash()
	{
		new GameObject("Splash").AddComponent<global::Splash>();
	}

	static void Menu()
	{
	}
}
