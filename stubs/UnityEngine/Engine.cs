// Stand-in for the Unity engine's player loop (Unity engine, not available here): the scene's objects,
// message dispatch by name, the frame (Start, Update, coroutines, LateUpdate, end of frame), deferred
// destroys, Instantiate's hierarchy copy and scene loading. Driven by EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour owner;
			internal string methodName;
			internal double at;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<AsyncOperation> sceneLoads = new List<AsyncOperation>();
		internal static readonly List<string> sceneNames = new List<string>();
		internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		internal static string pendingLevel;
		internal static string loadedLevelName = "";
		internal static int frameCount;
		internal static double time;
		internal static bool inEndOfFrame;
		internal static bool quitRequested;
		internal static SystemLanguage systemLanguage = SystemLanguage.English;
		internal static System.Random random = new System.Random();

		#region Messages

		static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

		// The method of that name anywhere in the class hierarchy (private too, most derived first),
		// preferring the given parameter count, else any with at most one parameter.
		internal static MethodInfo FindMethod(Type type, string name, int paramCount)
		{
			(Type, string, int) key = (type, name, paramCount);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			MethodInfo fallback = null;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == paramCount) { found = m; break; }
					if (n <= 1 && fallback == null) fallback = m;
				}
			}
			found = found ?? fallback;
			methodCache[key] = found;
			return found;
		}

		static object Call(MonoBehaviour target, MethodInfo m, object value)
		{
			try
			{
				object[] args = m.GetParameters().Length == 1 ? new object[] { value } : null;
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogError(e);
			}
			return null;
		}

		// Sends a message if the script has it; an IEnumerator result runs as a coroutine (IEnumerator Start).
		internal static void SendMessageTo(MonoBehaviour target, string name, object value, bool withValue)
		{
			MethodInfo m = FindMethod(target.GetType(), name, withValue ? 1 : 0);
			if (m == null) return;
			IEnumerator routine = Call(target, m, value) as IEnumerator;
			if (routine != null) StartCoroutine(target, routine, null);
		}

		static void Message(MonoBehaviour target, string name)
		{
			MethodInfo m = FindMethod(target.GetType(), name, 0);
			if (m == null || m.GetParameters().Length != 0) return;
			IEnumerator routine = Call(target, m, null) as IEnumerator;
			if (routine != null) StartCoroutine(target, routine, null);
		}

		#endregion

		#region Activation

		internal static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root, list);
			return list;
		}

		static void AddSubtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) AddSubtree(child.gameObject, list);
		}

		static bool Live(GameObject go)
		{
			return go != null && go.inScene && go.activeInHierarchy;
		}

		// Awake once when its object is active in the scene, then OnEnable/OnDisable to match its state.
		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || !Live(mb.go)) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Message(mb, "Awake");
			}
			RefreshEnable(mb);
		}

		internal static void RefreshEnable(MonoBehaviour mb)
		{
			bool should = !mb.destroyed && mb.awoken && mb.enabled && Live(mb.go);
			if (should == mb.enableSent) return;
			mb.enableSent = should;
			Message(mb, should ? "OnEnable" : "OnDisable");
		}

		// Runs a change (SetActive, reparenting, a copy joining the scene) and sends Awake/OnEnable or OnDisable
		// to every object of the subtree it made live or not live; objects that go inactive lose their coroutines.
		internal static void ChangeActivation(GameObject root, Action change)
		{
			List<GameObject> nodes = Subtree(root);
			bool[] before = new bool[nodes.Count];
			for (int i = 0; i < nodes.Count; i++) before[i] = Live(nodes[i]);
			change();
			for (int i = 0; i < nodes.Count; i++)
			{
				GameObject g = nodes[i];
				if (g.destroyed || Live(g) == before[i]) continue;
				if (Live(g))
				{
					foreach (Component c in g.components.ToArray())
					{
						if (!Live(g)) break;
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null) Wake(mb);
					}
				}
				else
				{
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null) RefreshEnable(mb);
					}
					StopCoroutines(g, null);
				}
			}
		}

		static void StopCoroutines(GameObject go, MonoBehaviour only)
		{
			foreach (Coroutine c in coroutines)
				if (c.owner != null && (c.owner == only || (only == null && c.owner.go == go))) c.done = true;
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.go != null && !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			c.Resume();
			return c;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || (c.wait == Coroutine.Wait.EndOfFrame) != endOfFrame) continue;
				if (endOfFrame ? frameCount >= c.resumeFrame : c.Ready()) c.Resume();
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in invokes.ToArray())
			{
				if (time < inv.at - 1e-6) continue;
				invokes.Remove(inv);
				if (inv.owner.destroyed) continue;
				MethodInfo m = FindMethod(inv.owner.GetType(), inv.methodName, 0);
				if (m == null || m.GetParameters().Length != 0)
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.methodName + " couldn't be called.");
				else
					Call(inv.owner, m, null);
			}
		}

		#endregion

		#region Frame

		static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.enabled && !mb.destroyed && mb.awoken) list.Add(mb);
				}
			}
			return list;
		}

		static bool Running(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && Live(mb.go);
		}

		/// <summary>
		/// No FixedUpdate or OnGUI call is made in this frame, unlike Unity, whose player loop
		/// calls FixedUpdate at a fixed rate before Update and OnGUI after LateUpdate.
		/// </summary>
		internal static void Frame()
		{
			frameCount++;
			// Game time advances a fixed 1/60 s per frame, so time is frameCount divided by 60
			// (frame 90 gives 1.5 s), unlike Unity, where Time.time follows the real time between
			// frames.
			time = frameCount / 60.0;
			SendMouseEvents();
			List<MonoBehaviour> live = LiveBehaviours();
			foreach (MonoBehaviour mb in live)
			{
				if (mb.started || !Running(mb)) continue;
				mb.started = true;
				Message(mb, "Start");
			}
			foreach (MonoBehaviour mb in live)
				if (mb.started && Running(mb)) Message(mb, "Update");
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (!c.destroyed && (b == null || b.enabled)) c.EngineUpdate();
				}
			}
			RunInvokes();
			RunCoroutines(false);
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.started && Running(mb)) Message(mb, "LateUpdate");
			EndOfFrame();
		}

		static GameObject mouseDownObject;

		// Unity's OnMouseDown goes to the object whose collider is under the mouse when the left button
		// goes down (ray from the main camera); OnMouseUp goes to that same object on release.
		static void SendMouseEvents()
		{
			// Only OnMouseDown and OnMouseUp are sent in this stub, unlike Unity, which also sends
			// OnMouseEnter, OnMouseOver, OnMouseExit, OnMouseDrag and OnMouseUpAsButton.
			if (Input.GetMouseButtonDown(0))
			{
				Camera cam = Camera.main;
				RaycastHit hit;
				mouseDownObject = null;
				if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, cam.cullingMask & ~(1 << 2)))
				{
					mouseDownObject = hit.collider.gameObject;
					mouseDownObject.SendMessage("OnMouseDown");
				}
			}
			if (Input.GetMouseButtonUp(0) && mouseDownObject != null)
			{
				GameObject go = mouseDownObject;
				mouseDownObject = null;
				go.SendMessage("OnMouseUp");
			}
		}

		static void EndOfFrame()
		{
			inEndOfFrame = true;
			RunCoroutines(true);
			Object[] destroys = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object o in destroys) DestroyNow(o);
			foreach (AsyncOperation op in sceneLoads.ToArray()) op.Advance();
			sceneLoads.RemoveAll(op => op.isDone);
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadSceneNow(level);
			}
			Input.EndFrame();
			inEndOfFrame = false;
		}

		#endregion

		#region Destroy

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> nodes = Subtree(go);
				foreach (GameObject g in nodes)
					foreach (Component c in g.components.ToArray()) Disable(c);
				foreach (GameObject g in nodes)
					foreach (Component c in g.components.ToArray()) Finish(c);
				foreach (GameObject g in nodes)
				{
					g.destroyed = true;
					objects.Remove(g);
				}
				Transform parent = go.transform.parentRef;
				if (parent != null) parent.children.Remove(go.transform);
			}
			else if (comp != null)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
				Disable(comp);
				Finish(comp);
				if (comp.go != null) comp.go.components.Remove(comp);
			}
			else obj.destroyed = true;
		}

		static void Disable(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !mb.enableSent) return;
			mb.enableSent = false;
			Message(mb, "OnDisable");
		}

		static void Finish(Component c)
		{
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(null, mb);
				invokes.RemoveAll(i => i.owner == mb);
				if (mb.awoken) Message(mb, "OnDestroy");
			}
			c.destroyed = true;
		}

		#endregion

		#region Instantiate

		// Copies a hierarchy: each component is cloned field by field, then fields pointing into the
		// source hierarchy (also inside lists and arrays) are pointed at the copies; collections are
		// copied so copies never share them. The copy joins the scene and its active scripts wake.
		internal static GameObject CloneHierarchy(GameObject source, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CloneNode(source, null, map);
			root.name = source.name + "(Clone)";
			root.transform.localPosition = source.transform.position;
			root.transform.localRotation = source.transform.rotation;
			foreach (Object copy in new List<Object>(map.Values))
			{
				Component c = copy as Component;
				if (c != null && !(c is Transform)) RemapFields(c, map);
			}
			ChangeActivation(root, delegate
			{
				foreach (GameObject g in Subtree(root))
				{
					g.inScene = true;
					objects.Add(g);
				}
			});
			return root;
		}

		static GameObject CloneNode(GameObject source, GameObject parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelfFlag = source.activeSelfFlag;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null)
			{
				go.transform.parentRef = parent.transform;
				parent.transform.children.Add(go.transform);
			}
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)c.CloneShallow();
				copy.go = go;
				MonoBehaviour mb = copy as MonoBehaviour;
				if (mb != null) mb.awoken = mb.started = mb.enableSent = false;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children) CloneNode(child.gameObject, go, map);
			return go;
		}

		static void RemapFields(Component c, Dictionary<Object, Object> map)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.FieldType.IsValueType) continue;
					object value = f.GetValue(c);
					if (value == null) continue;
					object remapped = Remap(value, map);
					if (!ReferenceEquals(value, remapped)) f.SetValue(c, remapped);
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null)
			{
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : value;
			}
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			Type type = value.GetType();
			if (!type.IsGenericType) return value;
			Type def = type.GetGenericTypeDefinition();
			if (def == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) copy.Add(Remap(item, map));
				return copy;
			}
			if (def == typeof(Dictionary<,>) || def == typeof(HashSet<>))
				return Activator.CreateInstance(type, value);
			return value;
		}

		#endregion

		#region Scenes

		// Destroys what is not DontDestroyOnLoad, builds the registered scene (names match case-blind,
		// as scene names do), then sends OnLevelWasLoaded to the survivors.
		internal static void LoadSceneNow(string name)
		{
			// A name with no registered builder still destroys every object that is not
			// DontDestroyOnLoad, becomes loadedLevelName and sends OnLevelWasLoaded with index -1,
			// unlike Unity, which logs an error for a scene not in the build and leaves the
			// current scene loaded.
			int index = sceneNames.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			List<GameObject> survivors = new List<GameObject>();
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || go.transform.parentRef != null) continue;
				if (go.dontDestroyOnLoad) survivors.Add(go);
				else DestroyNow(go);
			}
			loadedLevelName = index >= 0 ? sceneNames[index] : name;
			if (index >= 0)
			{
				try { sceneBuilders[sceneNames[index]](); }
				catch (Exception e) { Debug.LogError(e); }
			}
			foreach (GameObject root in survivors)
			{
				foreach (GameObject g in Subtree(root))
				{
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.awoken && !mb.destroyed && Live(g)) SendMessageTo(mb, "OnLevelWasLoaded", index, true);
					}
				}
			}
		}

		#endregion

		// A new run: everything goes without messages; scene builders and settings stay.
		internal static void Reset()
		{
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			sceneLoads.Clear();
			pendingLevel = null;
			mouseDownObject = null;
			loadedLevelName = "";
			frameCount = 0;
			time = 0;
			quitRequested = false;
			systemLanguage = SystemLanguage.English;
			Input.Clear();
			Resources.ClearCache();
			PlayerPrefs.Reload();
		}
	}
}
