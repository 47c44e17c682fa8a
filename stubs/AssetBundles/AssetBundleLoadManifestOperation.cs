// Stand-in for the AssetBundles package's AssetBundleLoadManifestOperation (Unity asset-bundle helper
// scripts, not available here): run as a coroutine, it reads the server's assetbundledetails.csv for the
// version bundles are cached under, or calls onError when the server can't be read.
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadManifestOperation : IEnumerator
	{
		private readonly IEnumerator steps;

		internal AssetBundleLoadManifestOperation(string url, Action<string> onError)
		{
			steps = Load(url, onError);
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

		private IEnumerator Load(string url, Action<string> onError)
		{
			WWW www = new WWW(url);
			yield return www;
			if(www.error != null)
			{
				AssetBundleManager.ReportError(onError, "Failed to download asset bundle details from " + url + ": " + www.error);
				yield break;
			}

			foreach(string line in www.text.Split('\n'))
			{
				string[] values = line.Split(',');
				int version;
				if(values.Length > 1 && values[0].Trim() == "version" && int.TryParse(values[1].Trim(), out version))
				{
					AssetBundleManager.SetManifestVersion(version);
				}
			}
		}
	}
}
