// Stand-in for Unity's animation types (Unity engine, not available here): nothing moves any bones;
// Animator keeps its parameters and the triggers set, Animation plays named clips for their length,
// AnimationCurve evaluates linearly between its keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
	}

	// A placeholder clip: its content is not read, so every clip lasts one second.
	public class AnimationClip : Object
	{
		public float length { get { return 1f; } }
	}

	public class AnimationState
	{
		internal AnimationClip clip;

		public string name { get; internal set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState playing;
		float playingTime;

		public AnimationState this[string name]
		{
			get { AnimationState s; return states.TryGetValue(name, out s) ? s : null; }
		}

		public bool isPlaying { get { return playing != null; } }

		public void AddClip(AnimationClip clip, string newName)
		{
			states[newName] = new AnimationState { clip = clip, name = newName };
		}

		public void CrossFade(string animation, float fadeLength)
		{
			AnimationState s = this[animation];
			if (s == null) { Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!"); return; }
			playing = s;
			playingTime = 0f;
		}

		internal override void EngineUpdate()
		{
			if (playing == null) return;
			playingTime += Time.deltaTime;
			if (playingTime >= playing.length) playing = null;
		}
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	// No transitions run, so a trigger once set stays set.
	public class Animator : Behaviour
	{
		readonly Dictionary<string, int> integers = new Dictionary<string, int>();
		readonly HashSet<string> triggers = new HashSet<string>();

		public void SetInteger(string name, int value) { integers[name] = value; }

		public int GetInteger(string name)
		{
			int v;
			return integers.TryGetValue(name, out v) ? v : 0;
		}

		public void SetTrigger(string name) { triggers.Add(name); }
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		readonly Keyframe[] keys;

		// Without keys the curve runs linearly from (0, 0) to (1, 1).
		public AnimationCurve() : this(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) { }

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = (Keyframe[])keys.Clone();
			Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time));
		}

		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++)
			{
				if (time > keys[i].time) continue;
				Keyframe a = keys[i - 1], b = keys[i];
				float span = b.time - a.time;
				return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
			}
			return keys[keys.Length - 1].value;
		}
	}
}
