// Stand-in for UnityEngine.Time (Unity engine, not available here): time moves only when the host steps
// frames, each a fixed 1/60 s, so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get { return 1f / 60f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float time { get { return (float)Engine.time; } }
		public static float realtimeSinceStartup { get { return (float)Engine.time; } }
	}
}
