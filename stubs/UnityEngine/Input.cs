// Stand-in for UnityEngine.Input (Unity engine, not available here): keys, mouse and touches as the host
// sets them through EngineHost; a "Down" state holds only for the frame after it was set.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only six key codes exist here; Unity's KeyCode defines many more, and these six carry the
	/// same numbers as in Unity.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Space = 32,
		D = 100,
		E = 101,
		Q = 113,
		T = 116
	}

	/// <summary>
	/// Unity's TouchPhase also has Canceled, so a canceled touch cannot be reported through this
	/// stub.
	/// </summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly bool[] buttons = new bool[3];
		static readonly bool[] buttonsDown = new bool[3];
		static readonly bool[] buttonsUp = new bool[3];
		static Touch[] touches = new Touch[0];
		static Vector3 _mousePosition;

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return buttonsUp[button]; }
		public static Vector3 mousePosition { get { return _mousePosition; } }
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		internal static void SetKey(KeyCode key, bool isHeld)
		{
			if (isHeld && held.Add(key)) down.Add(key);
			if (!isHeld) held.Remove(key);
		}

		internal static void SetMouseButton(int button, bool isHeld)
		{
			if (isHeld && !buttons[button]) buttonsDown[button] = true;
			if (!isHeld && buttons[button]) buttonsUp[button] = true;
			buttons[button] = isHeld;
		}

		internal static void SetMouse(Vector3 position) { _mousePosition = position; }
		internal static void SetTouches(Touch[] value) { touches = value ?? new Touch[0]; }

		internal static void EndFrame()
		{
			down.Clear();
			for (int i = 0; i < buttonsDown.Length; i++) buttonsDown[i] = buttonsUp[i] = false;
		}

		internal static void Clear()
		{
			held.Clear();
			EndFrame();
			for (int i = 0; i < buttons.Length; i++) buttons[i] = false;
			touches = new Touch[0];
			_mousePosition = Vector3.zero;
		}
	}
}
