// Stand-in for the Unity player loop: messages, coroutines, Destroy, Instantiate and scene loads on a simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float deltaTime;
		public static float time;
		public static float unscaledTime;
		public static float realtimeSinceStartup;
		public static float timeSinceLevelLoad;
		public static int frameCount;
	}

	public class YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }
	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone;
		public float progress;
		public bool allowSceneActivation = true;
		internal int sceneIndex;
	}

	/// <summary>The player loop, driven by the start (host) one frame at a time.</summary>
	public static class Engine
	{
		public const float FrameTime = 0.02f;
		public static List<GameObject> objects = new List<GameObject>();
		public static bool buildingAsset;
		public static List<KeyValuePair<string, Action>> buildScenes = new List<KeyValuePair<string, Action>>();
		// The network's once-a-frame poll, while a host or client runs.
		internal static Action poll;
		public static Scene activeScene;

		internal enum WaitKind { Frame, Seconds, Fixed, EndOfFrame, Other }
		internal class Wait { public WaitKind kind; public float until; public AsyncOperation op; public IEnumerator custom; }

		static int loading;
		static List<Component> pending = new List<Component>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static int pendingScene = -1;
		static List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!methodCache.TryGetValue(type, out byName)) methodCache[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			byName[name] = m;
			return m;
		}

		/// <summary>Calls a method by name as Unity's messages do; false when the component has none.</summary>
		public static bool Call(Component c, string name, object arg = null)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
				IEnumerator routine = result as IEnumerator;
				if (routine != null && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, routine);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException);
			}
			return true;
		}

		public static void LogException(Exception e)
		{
			string where = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + where);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && !mb.destroyed && mb.enabled && mb.awoken && mb.owner == go && go.activeInHierarchy) yield return mb;
				}
			}
		}

		static void Broadcast(string name)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, name);
		}

		// ---- awake, enable, disable ----

		public static void BeginLoad() { loading++; }
		public static void EndLoad()
		{
			if (--loading > 0) return;
			List<Component> list = pending;
			pending = new List<Component>();
			foreach (Component c in list) Activate(c);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.owner.isAsset) return;
			if (loading > 0) pending.Add(c); else Activate(c);
		}

		static void Activate(Component c)
		{
			if (c.destroyed || c.owner.isAsset || !c.owner.activeInHierarchy) return;
			if (!c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
			}
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !b.enabledCalled && !b.destroyed && b.owner.activeInHierarchy)
			{
				b.enabledCalled = true;
				Call(b, "OnEnable");
			}
		}

		static void Deactivate(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || !b.enabledCalled) return;
			b.enabledCalled = false;
			Call(b, "OnDisable");
		}

		internal static void RefreshActive(GameObject go)
		{
			if (go.isAsset) return;
			foreach (GameObject g in go.Tree(true).ToArray())
				foreach (Component c in g.components.ToArray())
				{
					if (g.activeInHierarchy)
					{
						if (loading > 0) pending.Add(c); else Activate(c);
					}
					else
					{
						Deactivate(c);
						if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
					}
				}
		}

		internal static void RefreshEnabled(Behaviour b)
		{
			if (b.owner == null || b.owner.isAsset) return;
			if (b.enabled)
			{
				if (loading > 0) pending.Add(b); else Activate(b);
			}
			else Deactivate(b);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.wait = null;
			co.waitingFor = null;
			if (co.done || co.owner.destroyed) { co.done = true; return; }
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (!more) { co.done = true; return; }
			object y = co.routine.Current;
			Wait w = new Wait { kind = WaitKind.Frame };
			if (y is WaitForSeconds) { w.kind = WaitKind.Seconds; w.until = Time.time + ((WaitForSeconds)y).seconds; }
			else if (y is WaitForFixedUpdate) w.kind = WaitKind.Fixed;
			else if (y is WaitForEndOfFrame) w.kind = WaitKind.EndOfFrame;
			else if (y is AsyncOperation) { w.kind = WaitKind.Other; w.op = (AsyncOperation)y; }
			else if (y is Coroutine) co.waitingFor = (Coroutine)y;
			else if (y is CustomYieldInstruction) { w.kind = WaitKind.Other; w.custom = (IEnumerator)y; }
			else if (y is IEnumerator) co.waitingFor = StartCoroutine(co.owner, (IEnumerator)y);
			co.wait = w;
		}

		static void ResumeCoroutines(WaitKind phase)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.wait == null) continue;
				if (co.owner.destroyed) { co.done = true; continue; }
				bool ready = false;
				if (co.waitingFor != null) ready = phase == WaitKind.Frame && co.waitingFor.done;
				else if (co.wait.kind == WaitKind.Other) ready = phase == WaitKind.Frame && (co.wait.op != null ? co.wait.op.isDone : !co.wait.custom.MoveNext());
				else if (co.wait.kind == WaitKind.Seconds) ready = phase == WaitKind.Frame && Time.time >= co.wait.until;
				else ready = co.wait.kind == phase;
				if (ready) Advance(co);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in coroutines)
				if (co.owner == owner) co.done = true;
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float at) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, at)); }

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) DestroyComponent(c);
				go.destroyed = true;
				if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				DestroyComponent(comp);
				comp.owner.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			Deactivate(c);
			if (c.awoken && c is MonoBehaviour) Call(c, "OnDestroy");
			c.destroyed = true;
			if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c);
		}

		static void RunDestroyQueue()
		{
			foreach (var entry in destroyQueue.ToArray())
			{
				if (entry.Value > Time.time) continue;
				destroyQueue.Remove(entry);
				DestroyNow(entry.Key);
			}
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null) return original.ShallowCopy();
			var map = new Dictionary<Object, Object>();
			BeginLoad();
			GameObject copy = CopyTree(srcRoot, map);
			foreach (var pair in map.ToArray())
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			copy.name = srcRoot.name + "(Clone)";
			Transform t = copy.transform;
			t.parentTransform = null;
			if (position.HasValue) t.position = position.Value;
			if (rotation.HasValue) t.rotation = rotation.Value;
			foreach (GameObject go in copy.Tree(true).ToArray())
				foreach (Component c in go.components.ToArray()) pending.Add(c);
			EndLoad();
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			bool asset = buildingAsset;
			buildingAsset = false;
			GameObject go = new GameObject(src.name);
			buildingAsset = asset;
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeFlag = src.activeFlag;
			map[src] = go;
			if (src.transform.GetType() != typeof(Transform)) go.AddComponent(src.transform.GetType());
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType());
				go.AddInternal(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.parentTransform = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}

		static readonly HashSet<string> engineFields = new HashSet<string> { "owner", "awoken", "enabledCalled", "started", "destroyed", "children", "parentTransform" };

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engineFields.Contains(f.Name) || f.IsInitOnly) continue;
					bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute), false);
					if (!engineType && (!serialized || f.IsNotSerialized)) continue;
					object value = f.GetValue(src);
					if (!engineType && value != null && !Serializable(value)) continue;
					f.SetValue(dst, CopyValue(value, map, 0));
				}
			}
		}

		static bool Serializable(object value)
		{
			if (value is Delegate || value is IDictionary) return false;
			return true;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
			Object o = value as Object;
			if (o != null) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			if (depth > 6 || value is Delegate) return value;
			Array array = value as Array;
			if (array != null)
			{
				Array a = (Array)array.Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return a;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) l.Add(CopyValue(item, map, depth + 1));
				return l;
			}
			Type type = value.GetType();
			if (!type.IsValueType && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
			{
				object copy = Activator.CreateInstance(type);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}

		// ---- scenes ----

		internal static void RequestScene(int index) { pendingScene = index; }
		internal static int SceneIndex(string name) { return buildScenes.FindIndex(s => s.Key == name); }

		internal static AsyncOperation RequestSceneAsync(int index)
		{
			AsyncOperation op = new AsyncOperation { sceneIndex = index };
			asyncLoads.Add(op);
			return op;
		}

		public static void LoadScene(int index)
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad) DestroyNow(go);
			Scene old = activeScene;
			activeScene = new Scene(index, buildScenes[index].Key);
			Time.timeSinceLevelLoad = 0;
			BeginLoad();
			buildScenes[index].Value();
			EndLoad();
			SceneManager.RaiseLoaded(activeScene, old);
		}

		// ---- the frame ----

		public static void Step()
		{
			// Every frame is a fixed 0.02 seconds of game time times timeScale, unlike Unity,
			// where deltaTime follows the real length of each frame; at timeScale 0.5 each Step
			// adds 0.01 to time.
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.unscaledTime += FrameTime;
			Time.timeSinceLevelLoad += Time.deltaTime;
			// realtimeSinceStartup here counts simulated frames, 0.02 per Step whatever the
			// timeScale, where Unity reads the real clock; after 50 Steps it reads 1.
			Time.realtimeSinceStartup += FrameTime;
			Time.frameCount++;
			if (poll != null) poll();

			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && mb.enabled && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }

			// The fixed step runs exactly once per Step and only while timeScale is above zero, so
			// FixedUpdate, the physics step and WaitForFixedUpdate move in lockstep with Update;
			// Unity instead runs as many fixed steps per frame as the elapsed time calls for,
			// which may be none or several.
			if (Time.timeScale > 0)
			{
				Broadcast("FixedUpdate");
				Physics.Simulate();
				ResumeCoroutines(WaitKind.Fixed);
			}
			Broadcast("Update");
			ResumeCoroutines(WaitKind.Frame);
			// Animation clips advance by the scaled deltaTime after Update's coroutines; the IK
			// pass below calls OnAnimatorIK with layer 0 every Step for each enabled Animator,
			// where Unity calls it only for layers that have IK pass turned on.
			foreach (Animation animation in Object.FindObjectsOfType<Animation>()) animation.Advance(Time.deltaTime);
			// The Animator's IK pass, on the scripts beside it
			foreach (Animator animator in Object.FindObjectsOfType<Animator>())
				if (animator.enabled)
					foreach (MonoBehaviour mb in animator.GetComponents<MonoBehaviour>()) if (mb.started && mb.enabled) Call(mb, "OnAnimatorIK", 0);
			Broadcast("LateUpdate");
			// A press is an input event: OnGUI answers it in a pass of its own, then the frame's repaint draws the result.
			if (GUI.pressLabel != null) Broadcast("OnGUI");
			// Unity also sends OnGUI a Layout event before each other event, so it runs at least
			// twice per frame; here the repaint is a single call with no layout pass, plus the
			// press pass above only when a press is waiting.
			GUI.BeginRepaint();
			Broadcast("OnGUI");
			ResumeCoroutines(WaitKind.EndOfFrame);
			RunDestroyQueue();

			foreach (AsyncOperation op in asyncLoads.ToArray())
			{
				// Progress jumps straight to 1, or stays at 0.9 while activation is held back, and
				// the scene loads at the end of the first Step that allows activation, with none
				// of the gradual progress Unity reports while loading.
				op.progress = op.allowSceneActivation ? 1f : 0.9f;
				if (!op.allowSceneActivation) continue;
				asyncLoads.Remove(op);
				LoadScene(op.sceneIndex);
				op.isDone = true;
			}
			if (pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				LoadScene(index);
			}
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in Behaviours().ToArray()) Call(mb, "OnApplicationQuit");
			PlayerPrefs.Save();
		}
	}
}
