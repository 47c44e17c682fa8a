// Stand-in for UnityEngine.WWW and Caching (Unity engine, not available here): WWW reads a local path,
// a file:// URL or an http URL on this machine (localhost/127.0.0.1, short timeout); anything else
// fails as an unreachable host. Caching keeps which (url, version) pairs were stored in a file beside the
// PlayerPrefs file (its name plus ".cache"), so a later launch over the same file finds them cached.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
		readonly Task<byte[]> request;
		byte[] _bytes;
		string _error;

		public WWW(string url)
		{
			this.url = url;
			Uri uri;
			bool isUri = Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.Scheme.Length > 1;
			if (!isUri || uri.IsFile) Read(isUri ? uri.LocalPath : url);
			else if ((uri.Scheme == "http" || uri.Scheme == "https") && (uri.Host == "localhost" || uri.Host == "127.0.0.1"))
				request = Task.Run(() => http.GetByteArrayAsync(uri));
			else _error = "Cannot resolve destination host";
		}

		void Read(string path)
		{
			try { _bytes = File.ReadAllBytes(path); }
			catch (Exception) { _error = "Couldn't open file " + path; }
		}

		void Complete()
		{
			if (request == null || _bytes != null || _error != null || !request.IsCompleted) return;
			if (request.IsCompletedSuccessfully) _bytes = request.Result;
			else
			{
				Exception e = request.Exception == null ? null : request.Exception.GetBaseException();
				HttpRequestException he = e as HttpRequestException;
				_error = he != null && he.StatusCode != null ? (int)he.StatusCode + " " + he.StatusCode : e == null ? "Request timeout" : e.Message;
			}
		}

		public string url { get; private set; }
		public bool isDone { get { Complete(); return request == null || request.IsCompleted; } }
		public string error { get { Complete(); return _error; } }
		public byte[] bytes { get { Complete(); return _error != null ? null : _bytes; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				if (b == null) return null;
				string s = Encoding.UTF8.GetString(b);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}
	}

	public static class Caching
	{
		static string path { get { return PlayerPrefs.path + ".cache"; } }

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(path) && Array.IndexOf(File.ReadAllLines(path), version + " " + url) >= 0;
		}

		public static bool CleanCache()
		{
			File.Delete(path);
			return true;
		}

		// For the asset-bundle stand-in: records a bundle as downloaded at that version.
		internal static void MarkCached(string url, int version)
		{
			if (IsVersionCached(url, version)) return;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.AppendAllText(path, version + " " + url + "\n");
		}
	}
}
