// Stand-in for the AssetBundles package's AssetBundleManager (Unity asset-bundle helper scripts, not
// available here). The asset-bundle server is a folder on this machine: <serverURL><platform>/ holds
// assetbundledetails.csv ("key,value" lines: version, size, game_event_version) and one plain-text file
// per bundle, named exactly like the bundle, listing its assets one a line as "name,type[,payload]":
//   type     GameObject, Sprite, Texture, Texture2D, AudioClip, SlotDataAsset, OverlayDataAsset, or Scene
//            (a level LoadLevelAsync may load);
//   payload  SlotDataAsset: its slotName, OverlayDataAsset: its overlayName (default: the asset name);
//   a GameObject line may be followed by lines starting with a tab: its prefab in the engine's prefab
//   text format, one tab removed (default: an empty object named after the asset).
// serverURL is the environment variable ASSETBUNDLE_SERVER_URL when set, else "file://" + the folder
// AssetBundleServer/ copied next to the binaries. A bundle is cached (Caching) under the version the
// server's details give; a bundle that is not cached reports download progress.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManager : MonoBehaviour
	{
		public const string SERVER_URL_VARIABLE = "ASSETBUNDLE_SERVER_URL";
		public const string DETAILS_FILE_NAME = "assetbundledetails.csv";
		private const int DOWNLOAD_FRAMES = 3;

		internal class LoadedAssetBundle
		{
			public List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
			public List<string> scenes = new List<string>();
		}

		// The state lives on a hidden object that survives scene loads, so a new engine run starts clean.
		private string baseDownloadingURL = string.Empty;
		private int manifestVersion;
		private Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();

		private static AssetBundleManager _manager;
		private static AssetBundleManager manager
		{
			get
			{
				if(_manager == null)
				{
					GameObject go = new GameObject("AssetBundleManager");
					_manager = go.AddComponent<AssetBundleManager>();
					DontDestroyOnLoad(go);
				}
				return _manager;
			}
		}

		public static string serverURL
		{
			get
			{
				string url = Environment.GetEnvironmentVariable(SERVER_URL_VARIABLE);
				if(string.IsNullOrEmpty(url))
				{
					url = "file://" + Path.Combine(AppContext.BaseDirectory, "AssetBundleServer").Replace('\\', '/');
				}
				return url.EndsWith("/") ? url : url + "/";
			}
		}

		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			manager.baseDownloadingURL = absolutePath + Utility.GetPlatformName() + "/";
		}

		public static string GetAssetBundleBaseDownloadingURL(string assetBundleName)
		{
			return manager.baseDownloadingURL;
		}

		public static AssetBundleLoadManifestOperation Initialize(Action<string> onError)
		{
			return new AssetBundleLoadManifestOperation(manager.baseDownloadingURL + DETAILS_FILE_NAME, onError);
		}

		internal static void SetManifestVersion(int version)
		{
			manager.manifestVersion = version;
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
		{
			return new AssetBundleLoadAssetOperation(assetBundleName, assetName, type, null, null, null);
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type, Action<string, float> onDownloadProgress, Action<string, float> onLoadingProgress, Action<string> onError)
		{
			return new AssetBundleLoadAssetOperation(assetBundleName, assetName, type, onDownloadProgress, onLoadingProgress, onError);
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			manager.loadedAssetBundles.Remove(assetBundleName);
		}

		public static void LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive)
		{
			manager.StartCoroutine(manager.LoadLevel(assetBundleName, levelName));
		}

		private IEnumerator LoadLevel(string assetBundleName, string levelName)
		{
			string error = null;
			yield return LoadAssetBundle(assetBundleName, null, (msg) => error = msg);
			LoadedAssetBundle bundle;
			if(error == null && (!loadedAssetBundles.TryGetValue(assetBundleName, out bundle) || !bundle.scenes.Contains(levelName)))
			{
				error = "Level " + levelName + " is not in asset bundle " + assetBundleName;
			}

			if(error != null)
			{
				Debug.LogError(error);
				yield break;
			}
			Application.LoadLevelAsync(levelName);
		}

		/// <summary>
		/// Downloads the bundle unless it is loaded already; onError gets the reason when it can't.
		/// </summary>
		internal static IEnumerator LoadAssetBundle(string assetBundleName, Action<string, float> onDownloadProgress, Action<string> onError)
		{
			AssetBundleManager m = manager;
			if(m.loadedAssetBundles.ContainsKey(assetBundleName))
			{
				yield break;
			}

			string url = m.baseDownloadingURL + assetBundleName;
			bool isCached = Caching.IsVersionCached(url, m.manifestVersion);
			WWW www = new WWW(url);
			yield return www;
			if(www.error != null)
			{
				onError("Failed to download asset bundle " + assetBundleName + " from " + url + ": " + www.error);
				yield break;
			}

			if(!isCached)
			{
				for(int i = 1; i <= DOWNLOAD_FRAMES; i++)
				{
					if(onDownloadProgress != null)
					{
						onDownloadProgress(assetBundleName, (float)i / DOWNLOAD_FRAMES);
					}
					yield return null;
				}
				Caching.MarkCached(url, m.manifestVersion);
			}
			m.loadedAssetBundles[assetBundleName] = ParseAssetBundle(www.text);
		}

		/// <summary>
		/// Hands the error to the caller's onError, or logs it when there is none.
		/// </summary>
		internal static void ReportError(Action<string> onError, string message)
		{
			if(onError != null)
			{
				onError(message);
			}
			else
			{
				Debug.LogError(message);
			}
		}

		internal static UnityEngine.Object FindAsset(string assetBundleName, string assetName, Type type)
		{
			LoadedAssetBundle bundle;
			if(!manager.loadedAssetBundles.TryGetValue(assetBundleName, out bundle))
			{
				return null;
			}
			return bundle.assets.Find((asset) => asset.name == assetName && type.IsInstanceOfType(asset));
		}

		private static LoadedAssetBundle ParseAssetBundle(string text)
		{
			LoadedAssetBundle bundle = new LoadedAssetBundle();
			string[] lines = text.Replace("\r", "").Split('\n');
			for(int i = 0; i < lines.Length; i++)
			{
				if(lines[i].Trim().Length == 0 || lines[i].StartsWith("\t"))
				{
					continue;
				}

				string[] values = lines[i].Split(new char[] { ',' }, 3);
				string name = values[0].Trim();
				string typeName = values[1].Trim();
				string payload = values.Length > 2 ? values[2].Trim() : null;

				if(typeName == "Scene")
				{
					bundle.scenes.Add(name);
					continue;
				}

				UnityEngine.Object asset;
				if(typeName == "GameObject")
				{
					// The prefab text is the block of tab-indented lines under this one.
					List<string> prefabLines = new List<string>();
					for(int j = i + 1; j < lines.Length && lines[j].StartsWith("\t"); j++)
					{
						prefabLines.Add(lines[j].Substring(1));
					}
					asset = PrefabText.Parse(prefabLines.Count > 0 ? string.Join("\n", prefabLines) : name, name);
				}
				else
				{
					Type type = typeof(UnityEngine.Object).Assembly.GetType("UnityEngine." + typeName) ?? typeof(AssetBundleManager).Assembly.GetType("UMA." + typeName);
					asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
					asset.name = name;
					if(asset is UMA.SlotDataAsset)
					{
						((UMA.SlotDataAsset)asset).slotName = payload ?? name;
					}
					if(asset is UMA.OverlayDataAsset)
					{
						((UMA.OverlayDataAsset)asset).overlayName = payload ?? name;
					}
				}
				bundle.assets.Add(asset);
			}
			return bundle;
		}
	}
}
