// Stand-in for Unity's prefab assets (Unity engine, not available here): a prefab is a plain text file
// parsed into an inactive-in-scene template GameObject (also used by the asset-bundle stand-in).
//
// Syntax, one object per line; a tab more than the line above makes a child:
//   # comment (blank lines are skipped too)
//   Name : Component1, Component2 [inactive]
//   	Child : UILabel                   (the " : " needs spaces round it, so "mixamorig:Hips" is a name)
//   		GrandChild
// Component types are looked up by name (or full name) in every loaded assembly.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class PrefabText
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Parse(string text, string name)
		{
			GameObject root = null;
			List<GameObject> stack = new List<GameObject>();
			foreach (string raw in text.Replace("\r", "").Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int depth = 0;
				while (depth < raw.Length && raw[depth] == '\t') depth++;
				bool inactive = line.Contains("[inactive]");
				string[] parts = line.Replace("[inactive]", "").Trim().Split(new[] { " : " }, 2, StringSplitOptions.None);
				GameObject go = new GameObject(parts[0].Trim(), false);
				if (inactive) go.activeSelfFlag = false;
				if (parts.Length > 1)
				{
					foreach (string typeName in parts[1].Split(','))
					{
						if (typeName.Trim().Length == 0) continue;
						Type t = FindType(typeName.Trim());
						if (t == null) Debug.LogError("Prefab " + name + ": no component type " + typeName.Trim());
						else go.AddComponent(t);
					}
				}
				if (root == null) { root = go; depth = 0; }
				else
				{
					depth = Math.Max(1, Math.Min(depth, stack.Count));
					go.transform.parentRef = stack[depth - 1].transform;
					stack[depth - 1].transform.children.Add(go.transform);
				}
				if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
				stack.Add(go);
			}
			if (root == null) return null;
			root.name = name;
			return root;
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (types.TryGetValue(name, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] all;
				try { all = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { all = e.Types; }
				foreach (Type t in all)
				{
					if (t == null || (t.Name != name && t.FullName != name) || !typeof(Component).IsAssignableFrom(t)) continue;
					types[name] = t;
					return t;
				}
			}
			return null;
		}
	}
}
