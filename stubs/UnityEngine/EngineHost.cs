// Stand-in for the Unity player itself (Unity engine, not available here): what a host (the example
// program, or a test, as Unity would) uses to run the scripts: start a fresh run, step frames, register
// scene builders and load scenes, set input, seed Random, choose the PlayerPrefs file and device
// language, and see whether the game asked to quit.
using System;

namespace UnityEngine
{
	public static class EngineHost
	{
		// A new run: destroys every object (DontDestroyOnLoad ones too) without messages; clears time,
		// frame count, coroutines, invokes, input, loaded assets, pending destroys and scene loads and the
		// language; reloads PlayerPrefs from its file. Registered scenes and the bundle cache's file stay.
		public static void Reset() { Engine.Reset(); }

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Engine.Frame();
		}

		// Steps as many 1/60 s frames as cover the given game time.
		public static void StepSeconds(float seconds)
		{
			Step((int)Math.Ceiling(seconds * 60.0 - 1e-4));
		}

		// Steps until the condition holds (checked before the first frame and after each), at most maxFrames.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Engine.Frame();
			}
			return condition();
		}

		public static string PlayerPrefsPath
		{
			get { return PlayerPrefs.path; }
			set { PlayerPrefs.path = value; }
		}

		// The builder makes the scene's objects; names match case-blind when loading.
		public static void RegisterScene(string name, Action build)
		{
			if (!Engine.sceneBuilders.ContainsKey(name)) Engine.sceneNames.Add(name);
			Engine.sceneBuilders[name] = build;
		}

		// Application.LoadLevel, done at once.
		public static void LoadScene(string name) { Engine.LoadSceneNow(name); }

		public static void SetKey(KeyCode key, bool held) { Input.SetKey(key, held); }
		public static void SetMouse(Vector3 position) { Input.SetMouse(position); }
		public static void SetMouseButton(int button, bool held) { Input.SetMouseButton(button, held); }
		public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }

		public static void SeedRandom(int seed) { Engine.random = new System.Random(seed); }

		public static SystemLanguage SystemLanguage
		{
			get { return Engine.systemLanguage; }
			set { Engine.systemLanguage = value; }
		}

		public static bool QuitRequested { get { return Engine.quitRequested; } }
	}
}
