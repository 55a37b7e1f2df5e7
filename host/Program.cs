// The start: plays the Unity player's part for the game's scripts. Reads typed commands, one a line.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the game's scenes from typed commands, one a line, read from the file named by the first
/// argument or else from standard input. Each command steps engine frames: wait runs a count of
/// frames worked out from seconds, key presses a key, click and send reach an object by its name or
/// its shown text, and show prints what is on screen. Blank lines and lines starting with # are
/// skipped. A failing command prints its message and reading goes on. Reading stops at end of
/// input, at quit, or when the application asks to quit, and then the engine is quit.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		// The scenes must be registered before the first one is loaded by its index.
		Scenes.Register();
		Engine.LoadScene(0);
		string line;
		while (!Application.quitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			// Only the first space splits, so "send Button OnClick some text" gives the command
			// "send" and the rest "Button OnClick some text", which Run splits again.
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				// Run returns false only for quit, which ends the loop as end of input does.
				if (!Run(words[0], rest)) break;
			}
			catch (Exception e)
			{
				Console.WriteLine("? " + e.Message);
			}
		}
		Engine.Quit();
		return 0;
	}

	static bool Run(string command, string rest)
	{
		switch (command)
		{
		case "wait":
			// Seconds are read with the invariant culture and rounded to whole frames: with a
			// frame time of 0.02 s, "wait 1.5" runs 75 frames.
			int frames = (int)Math.Round(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture) / Engine.FrameTime);
			for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
			break;
		case "key":
			// The key counts as pressed only during this single frame.
			Frame(Input.KeyFromName(rest));
			break;
		case "click":
			Click(Named(rest));
			Frame();
			break;
		case "send":
			string[] parts = rest.Split(new[] { ' ' }, 3);
			// A missing method name throws here, and the loop prints the message.
			Send(Named(parts[0]), parts[1], parts.Length > 2 ? parts[2] : null);
			Frame();
			break;
		case "gui":
			GUI.pressLabel = rest;
			Frame();
			break;
		case "show":
			Show();
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("? commands: wait S, key K, click NAME, send NAME METHOD [ARG], gui LABEL, show, quit");
			break;
		}
		return true;
	}

	static void Frame(params KeyCode[] pressed)
	{
		// Each frame starts with fresh input, so keys passed here are not held into the next
		// frame.
		Input.BeginFrame(pressed, new KeyCode[0]);
		Engine.Step();
	}

	static GameObject Named(string name)
	{
		// The last active object with that exact name wins, then GameObject.Find, then the last
		// active object whose enabled Text reads the name, so a button can be named by its
		// caption.
		GameObject go = Engine.objects.LastOrDefault(o => o && o.activeInHierarchy && o.name == name)
			?? GameObject.Find(name)
			?? Engine.objects.LastOrDefault(o => o && o.activeInHierarchy && o.GetComponents<Text>().Any(t => t.enabled && t.text == name));
		if (go == null) throw new Exception("no active object named or reading " + name);
		return go;
	}

	static void Click(GameObject go)
	{
		if (!TakesClicks(go))
		{
			Console.WriteLine("? " + go.name + " takes no clicks now");
			return;
		}
		// Down, up and click are sent in the order a real press gives them, with the current mouse
		// position.
		PointerEventData data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
		foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(go)) h.OnPointerDown(data);
		foreach (IPointerUpHandler h in Handlers<IPointerUpHandler>(go)) h.OnPointerUp(data);
		foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(go)) h.OnPointerClick(data);
	}

	/// <summary>As Unity sends a pointer event: to the handlers on the nearest object, from the clicked one up, that has any.</summary>
	static T[] Handlers<T>(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T[] found = t.GetComponents<T>().Where(h => ((Behaviour)(object)h).isActiveAndEnabled).ToArray();
			if (found.Length > 0) return found;
		}
		return new T[0];
	}

	/// <summary>A CanvasGroup that blocks no raycasts (a menu while it fades) keeps clicks from what it holds.</summary>
	static bool TakesClicks(GameObject go)
	{
		// The nearest enabled group decides: one that blocks no raycasts refuses the click, one
		// that ignores parent groups allows it, and any other lets the climb go on.
		for (Transform t = go.transform; t != null; t = t.parent)
			foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
			{
				if (!g.enabled) continue;
				if (!g.blocksRaycasts) return false;
				if (g.ignoreParentGroups) return true;
			}
		return true;
	}

	static void Send(GameObject go, string method, string arg)
	{
		bool found = false;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			// Without an argument the parameterless overload is preferred; with one, only
			// one-parameter methods qualify. Every component with a match is called.
			MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(x => x.Name == method && x.GetParameters().Length <= 1 && (arg == null || x.GetParameters().Length == 1))
				.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			if (m == null) continue;
			found = true;
			// An event handler's data argument, which a typed command can't give, is passed empty.
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg == null ? null : Parse(arg, m.GetParameters()[0].ParameterType) };
			try { m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
		}
		if (!found) throw new Exception(go.name + " has no method " + method);
	}

	static object Parse(string text, Type type)
	{
		if (type == typeof(string)) return text;
		if (type.IsEnum) return Enum.Parse(type, text);
		// Other types convert with the invariant culture, so "2.5" reads as 2.5 for a float.
		return Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
	}

	static void Show()
	{
		Scene scene = SceneManager.GetActiveScene();
		Console.WriteLine("scene: " + scene.name + " (" + scene.buildIndex + ")");
		// Line breaks in text print as " / ". A control is marked (off) if any of its selectables
		// is not interactable, and (on) if a toggle on it is on.
		foreach (GameObject go in Engine.objects.Where(o => o && o.activeInHierarchy))
		{
			foreach (Text text in go.GetComponents<Text>())
				if (text.enabled && !string.IsNullOrEmpty(text.text)) Console.WriteLine("  " + go.name + ": " + text.text.Replace("\n", " / "));
			foreach (RawImage image in go.GetComponents<RawImage>())
				if (image.enabled && image.texture != null) Console.WriteLine("  " + go.name + ": image " + image.texture.name);
			Selectable[] selectables = go.GetComponents<Selectable>();
			if (selectables.Length > 0)
				Console.WriteLine("  [" + go.name + "]" + (selectables.All(s => s.interactable) ? "" : " (off)") + (selectables.OfType<Toggle>().Any(t => t.isOn) ? " (on)" : ""));
		}
		foreach (string label in GUI.shownLabels) Console.WriteLine("  gui: " + label);
	}
}
