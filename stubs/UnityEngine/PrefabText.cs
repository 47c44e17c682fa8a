// Stand-in for Unity's prefab assets (Unity engine, not available here): a prefab is a plain text file
// parsed into an inactive-in-scene template GameObject (also used by the asset-bundle stand-in).
//
// Syntax, one object or setting per line; a tab more than the line above makes a child:
//   # comment (blank lines are skipped too)
//   Name : Component1, Component2 [inactive] [tag=Map] [layer=18]
//   	Child : UILabel                   (the " : " needs spaces round it, so "mixamorig:Hips" is a name)
//   		GrandChild
//   	.member = value                   (sets a field or property of the last object above, on the
//   	.Component.member = value          first of its components having it, or on the one named)
// Values: int, float, bool, enum name, string (optionally in "quotes"), x, y, z for a Vector3,
// r, g, b, a for a Color; `@A/B` is the object at that path below the root (`@` alone: the root),
// or its component of the member's type; `@A, @B` fills an array or List of such references.
// Component types are looked up by name (or full name) in every loaded assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	internal static class PrefabText
	{
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Parse(string text, string name)
		{
			GameObject root = null;
			List<GameObject> stack = new List<GameObject>();
			GameObject last = null;
			List<Action> references = new List<Action>();
			foreach (string raw in text.Replace("\r", "").Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				int depth = 0;
				while (depth < raw.Length && raw[depth] == '\t') depth++;
				if (line.StartsWith("."))
				{
					if (last != null) SetMember(last, line.Substring(1), () => root, references);
					continue;
				}
				List<string> options = new List<string>();
				line = Regex.Replace(line, @"\[([^\]]*)\]", m => { options.Add(m.Groups[1].Value.Trim()); return ""; }).Trim();
				string[] parts = line.Split(new[] { " : " }, 2, StringSplitOptions.None);
				GameObject go = new GameObject(parts[0].Trim(), false);
				foreach (string option in options)
				{
					if (option == "inactive") go.activeSelfFlag = false;
					else if (option.StartsWith("tag=")) go.tag = option.Substring(4);
					else if (option.StartsWith("layer=")) go.layer = int.Parse(option.Substring(6), CultureInfo.InvariantCulture);
				}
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
				last = go;
			}
			if (root == null) return null;
			root.name = name;
			foreach (Action resolve in references) resolve();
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

		static void SetMember(GameObject go, string assignment, Func<GameObject> root, List<Action> references)
		{
			int eq = assignment.IndexOf('=');
			if (eq < 0) return;
			string member = assignment.Substring(0, eq).Trim();
			string value = assignment.Substring(eq + 1).Trim();
			string componentName = null;
			int dot = member.LastIndexOf('.');
			if (dot >= 0) { componentName = member.Substring(0, dot); member = member.Substring(dot + 1); }
			foreach (Component c in go.components)
			{
				if (componentName != null && c.GetType().Name != componentName) continue;
				Type memberType;
				Action<object> setter = Setter(c, member, out memberType);
				if (setter == null) continue;
				if (value.StartsWith("@")) references.Add(() => setter(Reference(value, memberType, root())));
				else setter(Convert(value, memberType));
				return;
			}
			Debug.LogError("Prefab object " + go.name + ": no member " + member);
		}

		static Action<object> Setter(Component c, string member, out Type memberType)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = c.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
				if (f != null) { memberType = f.FieldType; return v => f.SetValue(c, v); }
				PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite) { memberType = p.PropertyType; return v => p.SetValue(c, v); }
			}
			memberType = null;
			return null;
		}

		static object Convert(string value, Type type)
		{
			if (type == typeof(string)) return value.Length > 1 && value.StartsWith("\"") && value.EndsWith("\"") ? value.Substring(1, value.Length - 2) : value;
			if (type.IsEnum) return Enum.Parse(type, value, true);
			if (type == typeof(Vector3) || type == typeof(Color))
			{
				string[] p = value.Split(',');
				float[] f = new float[4];
				f[3] = 1f;
				for (int i = 0; i < p.Length && i < 4; i++) f[i] = float.Parse(p[i].Trim(), CultureInfo.InvariantCulture);
				if (type == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
				return new Color(f[0], f[1], f[2], f[3]);
			}
			return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}

		static object Reference(string value, Type type, GameObject root)
		{
			Type element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
			if (element != null && typeof(IList).IsAssignableFrom(type))
			{
				string[] paths = value.Split(',');
				IList list = type.IsArray ? (IList)Array.CreateInstance(element, paths.Length) : (IList)Activator.CreateInstance(type);
				for (int i = 0; i < paths.Length; i++)
				{
					object item = Reference(paths[i].Trim(), element, root);
					if (type.IsArray) list[i] = item; else list.Add(item);
				}
				return list;
			}
			string path = value.Substring(1).Trim();
			Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
			if (t == null) { Debug.LogError("Prefab " + root.name + ": no object at " + path); return null; }
			if (type == typeof(GameObject) || type == typeof(Object)) return t.gameObject;
			return t.GetComponent(type);
		}
	}
}
