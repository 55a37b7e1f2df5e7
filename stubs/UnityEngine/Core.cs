// Stand-in for Unity's Debug, PlayerPrefs, Resources, Input, Application, Screen, SceneManager and inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		public static Action<string, LogType> logged;

		static void Write(object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Error ? "ERROR: " : type == LogType.Warning ? "WARNING: " : "";
			Console.WriteLine(prefix + text);
			if (logged != null) logged(text, type);
		}
		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		/// <summary>
		/// These draw nothing in this stub, unlike Unity, which shows the line or ray in the Scene
		/// view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
	}

	/// <summary>Settings read from the environment; the README names each.</summary>
	public static class Settings
	{
		public static string Get(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
		public static string DataFolder
		{
			get
			{
				string dir = Get("VOLLEY_DATA", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".volley"));
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Settings.DataFolder, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v; int i; return Values.TryGetValue(key, out v) && int.TryParse(v, out i) ? i : defaultValue; }
		/// <summary>
		/// Only this call writes the file in this stub, while Unity also writes its prefs when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			if (values == null) return;
			File.WriteAllLines(FilePath, values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
	}

	public class TextAsset : Object
	{
		string content;
		public TextAsset(string text) { content = text; }
		public string text { get { return content; } }
	}

	public static class Resources
	{
		/// <summary>Prefabs that the start registers, by their Resources path.</summary>
		public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab))
				return type == null || type.IsAssignableFrom(typeof(GameObject)) ? (Object)prefab : prefab.GetComponent(type);
			if (type == null || type == typeof(TextAsset) || type == typeof(Object))
				foreach (string ext in new[] { ".txt", ".csv", ".xml", ".json", ".bytes" })
				{
					string file = Path.Combine(Folder, path + ext);
					if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
				}
			if (type == typeof(GameObject) || type == typeof(TextAsset)) return null;
			// A path with no asset gives a new placeholder object named after the path's last part
			// in this stub, where Unity's Resources.Load gives null.
			Object placeholder = (Object)Activator.CreateInstance(type == null || type == typeof(Object) ? typeof(Texture2D) : type);
			placeholder.name = Path.GetFileName(path);
			return placeholder;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>();
		static HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static Vector3 mousePosition;

		/// <summary>The start calls this before a frame: keys pressed for this frame.</summary>
		public static void BeginFrame(IEnumerable<KeyCode> pressed, IEnumerable<KeyCode> hold)
		{
			down = new HashSet<KeyCode>(pressed.Where(k => !held.Contains(k)));
			held = new HashSet<KeyCode>(pressed.Concat(hold));
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		/// <summary>The default axes: the arrow keys, or A/D and W/S.</summary>
		public static float GetAxis(string name)
		{
			// The value jumps straight to -1, 0 or 1 in this stub, while Unity's default keyboard
			// axes move toward it gradually by their sensitivity and gravity.
			if (name == "Horizontal") return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
			if (name == "Vertical") return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
			// An axis name that is not set up gives 0 in this stub, unlike Unity, which throws an
			// ArgumentException.
			return 0f;
		}

		public static KeyCode KeyFromName(string name)
		{
			KeyCode key;
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			return Enum.TryParse(name.Replace(" ", ""), true, out key) ? key : KeyCode.None;
		}
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian,
		Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
		Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		public static bool runInBackground;
		public static string version = "1.0";
		public static bool quitRequested;

		public static string productName { get { return Settings.Get("VOLLEY_PRODUCT", "Volley"); } }
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage lang;
				return Enum.TryParse(Settings.Get("VOLLEY_LANGUAGE", "English"), true, out lang) ? lang : SystemLanguage.Unknown;
			}
		}
		/// <summary>
		/// This only logs the address in this stub, while Unity opens it in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// This only sets a flag in this stub, while Unity closes the player.
		/// </summary>
		public static void Quit() { quitRequested = true; }
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { return SceneManagement.SceneManager.LoadSceneAsync(name); }
	}

	/// <summary>Reads a local file:// address at once; there is no other network here.</summary>
	public class WWW : CustomYieldInstruction
	{
		public string error;
		public byte[] bytes;
		public WWW(string url)
		{
			try { bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url); }
			catch (Exception e) { error = e.Message; }
		}
		/// <summary>
		/// The version is ignored and nothing is cached in this stub, unlike Unity, which keeps the
		/// download in its cache under that version.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public override bool keepWaiting { get { return false; } }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Screen
	{
		/// <summary>
		/// These are fixed, writable values in this stub, while Unity reports the window's actual
		/// size and does not let code assign these fields.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static int sleepTimeout;
	}

	[AttributeUsage(AttributeTargets.Field)] public class HideInInspectorAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class SerializeFieldAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public int order; public HeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public int order; public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenuAttribute : Attribute { public AddComponentMenuAttribute(string menuName) { } }
}

namespace UnityEngine.Assertions.Must
{
	public static class MustExtensions { }
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		readonly int index;
		readonly string sceneName;
		public Scene(int index, string name) { this.index = index; sceneName = name; }
		public int buildIndex { get { return index; } }
		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() { return Engine.activeScene; }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex); }
		public static void LoadScene(string sceneName) { int index = BuildIndex(sceneName); if (index >= 0) Engine.RequestScene(index); }
		/// <summary>A scene not in the build list logs an error; its operation never ends and the scene in play stays.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName) { int index = BuildIndex(sceneName); return index >= 0 ? Engine.RequestSceneAsync(index) : new AsyncOperation(); }

		static int BuildIndex(string sceneName)
		{
			int index = Engine.SceneIndex(sceneName);
			if (index < 0) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
			return index;
		}

		internal static void RaiseLoaded(Scene scene, Scene old)
		{
			// As in Unity, a handler that throws is logged and the others still run.
			if (sceneLoaded != null)
				foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
					try { handler(scene, LoadSceneMode.Single); } catch (Exception e) { Engine.LogException(e); }
			if (activeSceneChanged != null)
				foreach (Action<Scene, Scene> handler in activeSceneChanged.GetInvocationList())
					try { handler(old, scene); } catch (Exception e) { Engine.LogException(e); }
		}
	}
}
