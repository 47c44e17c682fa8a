using System;
using System.IO;
using UnityEngine;
using Xunit;

// Scene building for the tests: objects as a scene file holds them, and taps delivered as NGUI
// delivers them. GameStart gives the fresh engine and PlayerPrefs file.
static class UiTest
{
	public static GameObject Obj(string name, Transform parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent, bool active = true) where T : Component
	{
		return Obj(name, parent, active).AddComponent<T>();
	}

	// The object at a path under root, made where missing, with these components added.
	public static GameObject At(GameObject root, string path, params Type[] components)
	{
		Transform t = root.transform;
		foreach (string part in path.Split('/'))
			t = t.Find(part) ?? Obj(part, t).transform;
		foreach (Type type in components)
			t.gameObject.AddComponent(type);
		return t.gameObject;
	}

	public static UIButton Button(string name, Transform parent, EventDelegate.Callback onClick)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<BoxCollider>();
		UIButton button = go.AddComponent<UIButton>();
		EventDelegate.Add(button.onClick, onClick);
		return button;
	}

	// A tap as NGUI delivers it: only a shown object whose collider is on receives OnClick.
	public static void Click(Component target)
	{
		Assert.True(target.gameObject.activeInHierarchy, target.name + " is not shown");
		Collider collider = target.GetComponent<Collider>();
		Assert.True(collider == null || collider.enabled, target.name + " does not take taps now");
		target.gameObject.SendMessage("OnClick");
	}

	// What the game writes to the console (its Debug.Log lines) while the action runs.
	public static string Capture(Action action)
	{
		TextWriter previous = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); } finally { Console.SetOut(previous); }
		return log.ToString();
	}

	// Whether a sound effect with this clip is playing now.
	public static bool SfxPlaying(string clipName)
	{
		foreach (AudioSource source in AudioManager.instance.GetComponentsInChildren<AudioSource>(true))
		{
			if (source != AudioManager.instance.bgmSource && source.isPlaying && source.clip.name == clipName)
				return true;
		}
		return false;
	}
}
