// Stand-in for the AssetBundles package's AssetBundleLoadAssetOperation (Unity asset-bundle helper
// scripts, not available here): run as a coroutine, it downloads the bundle (reporting download progress
// over a few frames unless it is cached), then loads the asset (reporting loading progress). A bundle or
// asset that is not there calls onError (or logs an error when there is no callback) and leaves the
// asset null.
using System;
using System.Collections;

namespace AssetBundles
{
	public class AssetBundleLoadAssetOperation : IEnumerator
	{
		private const int LOADING_FRAMES = 2;

		private readonly string assetBundleName;
		private readonly string assetName;
		private readonly Type type;
		private readonly Action<string, float> onDownloadProgress;
		private readonly Action<string, float> onLoadingProgress;
		private readonly Action<string> onError;
		private readonly IEnumerator steps;
		private UnityEngine.Object asset;

		internal AssetBundleLoadAssetOperation(string assetBundleName, string assetName, Type type, Action<string, float> onDownloadProgress, Action<string, float> onLoadingProgress, Action<string> onError)
		{
			this.assetBundleName = assetBundleName;
			this.assetName = assetName;
			this.type = type;
			this.onDownloadProgress = onDownloadProgress;
			this.onLoadingProgress = onLoadingProgress;
			this.onError = onError;
			steps = Load();
		}

		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return asset as T;
		}

		public object Current { get { return steps.Current; } }

		public bool MoveNext()
		{
			return steps.MoveNext();
		}

		public void Reset()
		{
			throw new NotSupportedException();
		}

		private IEnumerator Load()
		{
			string error = null;
			yield return AssetBundleManager.LoadAssetBundle(assetBundleName, onDownloadProgress, (msg) => error = msg);
			if(error != null)
			{
				AssetBundleManager.ReportError(onError, error);
				yield break;
			}

			for(int i = 1; i <= LOADING_FRAMES; i++)
			{
				if(onLoadingProgress != null)
				{
					onLoadingProgress(assetBundleName, (float)i / LOADING_FRAMES);
				}
				yield return null;
			}

			asset = AssetBundleManager.FindAsset(assetBundleName, assetName, type);
			if(asset == null)
			{
				AssetBundleManager.ReportError(onError, "Asset " + assetName + " (" + type.Name + ") is not in asset bundle " + assetBundleName);
			}
		}
	}
}
