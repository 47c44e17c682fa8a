// Stand-in for Unity's audio types (Unity engine, not available here): nothing is heard; an AudioSource
// keeps its settings and counts as playing from Play until Stop or until its clip's length has passed.
namespace UnityEngine
{
	// A placeholder clip: its content is not read, so every clip lasts one second.
	public class AudioClip : Object
	{
		public float length { get { return 1f; } }
	}

	public class AudioSource : Behaviour
	{
		float remaining;
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			playing = clip != null;
			remaining = clip == null ? 0f : clip.length;
		}

		public void Stop() { playing = false; }

		internal override void EngineUpdate()
		{
			if (!playing || loop) return;
			remaining -= Time.deltaTime;
			if (remaining <= 0f) playing = false;
		}
	}
}
