// Stand-in for UnityEngine.Application, AsyncOperation, SystemInfo and the SystemLanguage enum
// (Unity engine, not available here): scene loading through the host's registered scene builders,
// Quit as a flag the host reads, the device language as the host sets it.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Russian = 30,
		Spanish = 34,
		Thai = 36,
		ChineseSimplified = 40,
		ChineseTraditional = 41,
		Unknown = 42
	}

	public static class Application
	{
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		// The scene changes at the end of the current frame.
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation(name);
			Engine.sceneLoads.Add(op);
			return op;
		}

		public static void Quit() { Engine.quitRequested = true; }

		public static SystemLanguage systemLanguage { get { return Engine.systemLanguage; } }
	}

	// A scene load spread over a few frames: progress climbs to 0.9, where it waits while
	// allowSceneActivation is false; then the scene loads at the end of a frame and isDone turns true.
	public class AsyncOperation : YieldInstruction
	{
		readonly string level;
		int steps;
		bool _isDone;

		internal AsyncOperation(string level)
		{
			this.level = level;
			allowSceneActivation = true;
		}

		public bool allowSceneActivation { get; set; }
		public bool isDone { get { return _isDone; } }
		public float progress { get { return _isDone ? 1f : Math.Min(steps, 3) * 0.3f; } }

		internal void Advance()
		{
			if (_isDone) return;
			if (steps < 3) { steps++; return; }
			if (!allowSceneActivation) return;
			Engine.LoadSceneNow(level);
			_isDone = true;
		}
	}

	public static class SystemInfo
	{
		static string _id;

		// Stable for this machine and user.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (_id == null)
				{
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					_id = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return _id;
			}
		}
	}
}
