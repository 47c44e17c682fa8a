// Stand-in for UnityEngine.Resources and TextAsset (Unity engine, not available here): assets come from
// the folder Resources/ next to the binaries; a file matches when its path without extension equals the
// path asked for. Text files give TextAssets, `.prefab` text files give GameObject templates (see
// PrefabText.cs; not in the scene until instantiated), any file gives a blank placeholder Sprite,
// Texture2D, AudioClip, Material, RuntimeAnimatorController or AnimationClip named after it.
// A missing asset gives null. Loaded assets are cached, so a path loads the same object each time.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string _text = "";

		public TextAsset() { }
		public TextAsset(string text) { _text = text ?? ""; }

		public string text { get { return _text; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp" };
		static readonly string[] audioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!Directory.Exists(Root)) return null;
			foreach (string file in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
			{
				string ext = Path.GetExtension(file).ToLowerInvariant();
				if (ext == ".meta") continue;
				string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
				if (rel.Substring(0, rel.Length - ext.Length) != path) continue;
				Object asset = Create(file, ext, systemTypeInstance);
				if (asset != null) return asset;
			}
			return null;
		}

		static Object Create(string file, string ext, Type wanted)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			Type type = wanted;
			if (wanted == typeof(Object))
			{
				if (ext == ".prefab") type = typeof(GameObject);
				else if (Array.IndexOf(imageExtensions, ext) >= 0) type = typeof(Texture2D);
				else if (Array.IndexOf(audioExtensions, ext) >= 0) type = typeof(AudioClip);
				else if (ext == ".mat") type = typeof(Material);
				else if (ext == ".controller") type = typeof(RuntimeAnimatorController);
				else if (ext == ".anim") type = typeof(AnimationClip);
				else type = typeof(TextAsset);
			}
			if (type == typeof(Texture)) type = typeof(Texture2D);
			string key = file + "|" + type.FullName;
			Object asset;
			if (cache.TryGetValue(key, out asset) && asset != null) return asset;
			if (type == typeof(GameObject))
			{
				if (ext != ".prefab") return null;
				asset = PrefabText.Parse(File.ReadAllText(file), name);
			}
			else if (type == typeof(TextAsset))
			{
				if (ext == ".prefab") return null;
				asset = new TextAsset(File.ReadAllText(file));
			}
			else if (type == typeof(Sprite) || type == typeof(Texture2D) || type == typeof(AudioClip) || type == typeof(Material)
				|| type == typeof(RuntimeAnimatorController) || type == typeof(AnimationClip))
			{
				if (ext == ".prefab") return null;
				asset = (Object)Activator.CreateInstance(type);
			}
			else return null;
			asset.name = name;
			cache[key] = asset;
			return asset;
		}

		internal static void ClearCache() { cache.Clear(); }
	}
}
