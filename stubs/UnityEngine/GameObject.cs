// Stand-in for UnityEngine.GameObject (Unity engine, not available here): a named object holding a
// Transform and components; active state with OnEnable/OnDisable cascading to children, tag, layer,
// component lookup, SendMessage and the static scene lookups Find / FindGameObjectWithTag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool inScene;
		internal bool dontDestroyOnLoad;
		readonly Transform _transform;
		string _tag = "Untagged";

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		// Prefab templates and clones are built outside the scene (inScene false) and joined later.
		internal GameObject(string name, bool joinScene)
		{
			this.name = name;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			if (joinScene)
			{
				inScene = true;
				Engine.objects.Add(this);
			}
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfFlag) return false;
				Transform p = _transform.parentRef;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public string tag { get { return _tag; } set { _tag = value; } }
		public int layer { get; set; }

		public bool CompareTag(string tag) { return _tag == tag; }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			Engine.ChangeActivation(this, delegate { activeSelfFlag = value; });
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) Engine.Wake(mb);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (!c.destroyed && c is T) return (T)(object)c;
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> results = new List<T>();
			GetComponents(results);
			return results.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in components)
				if (!c.destroyed && c is T) results.Add((T)(object)c);
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> results = new List<T>();
			foreach (GameObject g in Engine.Subtree(this))
			{
				if (!includeInactive && !g.activeInHierarchy) continue;
				foreach (Component c in g.components)
					if (!c.destroyed && c is T) results.Add((T)(object)c);
			}
			return results.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		// Calls the method of that name (private too, 0 or 1 parameter) on every script of this object;
		// like Unity, nothing is sent to an inactive object.
		public void SendMessage(string methodName, object value)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				Engine.SendMessageTo(mb, methodName, value, value != null);
			}
		}

		// Active objects only; "A/B/C" walks a path (a leading '/' anchors A at the root).
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool anchored = name.StartsWith("/");
			List<string> path = new List<string>();
			foreach (string p in parts) if (p.Length > 0) path.Add(p);
			if (path.Count == 0) return null;
			foreach (GameObject go in Engine.objects.ToArray())
			{
				// By a path, the leaf may be inactive as long as the path's first object is active.
				if (go.destroyed || go.name != path[path.Count - 1] || (path.Count == 1 && !go.activeInHierarchy)) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = path.Count - 2; i >= 0 && match; i--)
				{
					t = t.parentRef;
					match = t != null && t.gameObject.name == path[i];
				}
				if (match && anchored && t.parentRef != null) match = false;
				if (match && !t.gameObject.activeInHierarchy) match = false;
				if (match) return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
	}
}
