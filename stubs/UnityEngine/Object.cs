// Stand-in for UnityEngine.Object (Unity engine, not available here): the base of every engine object.
// A destroyed object compares equal to null and converts to false; Destroy is deferred to the end of
// the frame; Instantiate copies a whole hierarchy and points references inside the copy at the copies.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId;
		internal int instanceId = ++nextInstanceId;
		internal bool destroyed;
		string _name = "";

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return _name; }
		internal virtual void SetName(string value) { _name = value; }

		public override string ToString()
		{
			return destroyed ? "null" : name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null) return false;
			return this == o;
		}

		public override int GetHashCode() { return instanceId; }

		static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aDead = IsDead(a), bDead = IsDead(b);
			if (aDead || bDead) return aDead && bDead;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsDead(o); }

		// Copy of the object's fields with fresh engine bookkeeping (used by Instantiate).
		internal Object CloneShallow()
		{
			Object copy = (Object)MemberwiseClone();
			copy.instanceId = ++nextInstanceId;
			copy.destroyed = false;
			return copy;
		}

		public static void Destroy(Object obj)
		{
			if (obj == null) return;
			if (!Engine.pendingDestroy.Contains(obj)) Engine.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go == null && obj is Component) go = ((Component)obj).gameObject;
			if (go == null) return;
			go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		// Objects in the scene whose GameObject is active; behaviours only when enabled.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { found.Add(go); continue; }
				foreach (Component c in go.components.ToArray())
				{
					if (c.destroyed || !type.IsInstanceOfType(c)) continue;
					Behaviour b = c as Behaviour;
					if (b != null && !b.enabled) continue;
					found.Add(c);
				}
			}
			// Typed like Unity's, so callers may cast it to e.g. Light[].
			Object[] result = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(result);
			return result;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null) sourceGo = sourceComponent.gameObject;
			if (sourceGo != null)
			{
				Dictionary<Object, Object> map;
				GameObject copy = Engine.CloneHierarchy(sourceGo, out map);
				return sourceComponent != null ? (T)map[sourceComponent] : (T)(Object)copy;
			}
			Object plain = original.CloneShallow();
			plain.name = original.name + "(Clone)";
			return (T)plain;
		}
	}
}
