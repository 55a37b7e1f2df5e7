// The start's build list: each scene built in code with the objects its scripts find or are handed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public static void Register()
	{
		Add("Splash", Splash);
		Add("Menu", Menu);
		RegisterCourts();
		Add("CharacterCustomization", CharacterCustomization);
		Add("Cleanup", Cleanup);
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

	/// <summary>
	/// Fills each public field still empty as a scene would: a hidden blank object of the field's name for an
	/// object or a component, a blank placeholder for art, two of them for an array or a list of those, an empty
	/// array or list of anything else, and a filled new value for a plain class.
	/// </summary>
	public static void Fill(object target, params string[] skip)
	{
		Transform parent = target is Component ? ((Component)target).transform : null;
		foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			object value = f.GetValue(target);
			if (skip.Contains(f.Name) || f.IsInitOnly || (value is UnityEngine.Object ? (bool)(UnityEngine.Object)value : value != null)) continue;
			object made = Make(f.FieldType, f.Name, parent);
			if (made != null) f.SetValue(target, made);
		}
	}

	static object Make(Type type, string name, Transform parent)
	{
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			if (type.IsAbstract) return null;
			GameObject go = Blank(name, parent);
			go.SetActive(false);
			return type == typeof(GameObject) ? (object)go : type == typeof(Transform) ? go.transform : go.AddComponent(type);
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return Resources.Load(name, type);
		Type element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
		if (element != null)
		{
			IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
			if (typeof(UnityEngine.Object).IsAssignableFrom(element))
				for (int i = 0; i < 2; i++) items.Add(Make(element, name + i, parent));
			if (!type.IsArray) return items;
			Array array = Array.CreateInstance(element, items.Count);
			items.CopyTo(array, 0);
			return array;
		}
		if (type.IsClass && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
		{
			object value = Activator.CreateInstance(type);
			Fill(value);
			return value;
		}
		return null;
	}

	static void Splash()
	{
		// On Android the download screen takes the splash's place: the menu comes only through it.
		if (!GooglePlayDownloader.RunningOnAndroid()) new GameObject("Splash").AddComponent<global::Splash>();
		SplashPieces();
	}
}
