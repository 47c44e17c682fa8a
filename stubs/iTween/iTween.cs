// Stand-in for iTween (tweening plug-in, not available here): each call adds an iTween component to
// the target that moves, scales, turns or punches it over `time` seconds of frames (world or local
// as asked), then sends "oncomplete" to "oncompletetarget" (default the tweened object) and removes
// itself. A new tween of the same kind on an object replaces the running one. Camera fades tween an
// amount kept on a fade object, readable through cameraFadeAmount.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind
	{
		Move,
		Scale,
		Rotate,
		PunchPosition,
		PunchScale,
		CameraFade,
	}

	Kind _kind;
	Vector3 _from;
	Vector3 _to;
	float _time;
	float _elapsed;
	bool _isLocal;
	string _easeType;
	string _onComplete;
	GameObject _onCompleteTarget;

	static GameObject _cameraFade;
	static float _cameraFadeAmount;

	// 0 shows the scene, 1 covers it fully; no fade object yet means nothing covers it.
	public static float cameraFadeAmount
	{
		get { return _cameraFade != null ? _cameraFadeAmount : 0f; }
	}

	#region Calls
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, Hash("position", position, "time", time));
	}

	// "position" sets the end point; "x", "y", "z" replace single axes of it.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		bool local = args.Contains("islocal") && (bool)args["islocal"];
		Vector3 from = local ? target.transform.localPosition : target.transform.position;
		Vector3 to = args.Contains("position") ? (Vector3)args["position"] : from;
		if (args.Contains("x"))
			to.x = ToFloat(args["x"]);
		if (args.Contains("y"))
			to.y = ToFloat(args["y"]);
		if (args.Contains("z"))
			to.z = ToFloat(args["z"]);
		Launch(target, Kind.Move, from, to, local, args, target);
	}

	// The amount is taken in the object's own axes.
	public static void MoveBy(GameObject target, Vector3 amount, float time)
	{
		Vector3 from = target.transform.position;
		Launch(target, Kind.Move, from, from + target.transform.rotation * amount, false, Hash("time", time), target);
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, Kind.Scale, target.transform.localScale, (Vector3)args["scale"], true, args, target);
	}

	// Adds the amount to the local Euler angles.
	public static void RotateAdd(GameObject target, Vector3 amount, float time)
	{
		Vector3 from = target.transform.localEulerAngles;
		Launch(target, Kind.Rotate, from, from + amount, true, Hash("time", time), target);
	}

	// Punches shake by up to the amount and settle back where they started.
	public static void PunchPosition(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.PunchPosition, target.transform.position, amount, false, Hash("time", time), target);
	}

	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		Launch(target, Kind.PunchScale, target.transform.localScale, amount, true, Hash("time", time), target);
	}

	public static void CameraFadeTo(float amount, float time)
	{
		CameraFadeTo(Hash("amount", amount, "time", time));
	}

	// The fade object is made on first use, uncovered; its "oncomplete" goes only to a target the
	// hash names.
	public static void CameraFadeTo(Hashtable args)
	{
		if (_cameraFade == null)
		{
			_cameraFade = new GameObject("iTween Camera Fade");
			_cameraFadeAmount = 0f;
		}
		Vector3 from = new Vector3(_cameraFadeAmount, 0f, 0f);
		Vector3 to = new Vector3(ToFloat(args["amount"]), 0f, 0f);
		Launch(_cameraFade, Kind.CameraFade, from, to, false, args, null);
	}
	#endregion

	#region Running
	static void Launch(GameObject target, Kind kind, Vector3 from, Vector3 to, bool local, Hashtable args, GameObject defaultCompleteTarget)
	{
		iTween[] running = target.GetComponents<iTween>();
		for (int i = 0; i < running.Length; ++i)
		{
			if (running[i]._kind == kind)
			{
				running[i].enabled = false;
				Destroy(running[i]);
			}
		}

		iTween tween = target.AddComponent<iTween>();
		tween._kind = kind;
		tween._from = from;
		tween._to = to;
		tween._isLocal = local;
		tween._time = args.Contains("time") ? ToFloat(args["time"]) : 1f;
		tween._easeType = args.Contains("easeType") ? args["easeType"].ToString() : "linear";
		tween._onComplete = args.Contains("oncomplete") ? (string)args["oncomplete"] : null;
		tween._onCompleteTarget = args.Contains("oncompletetarget") ? (GameObject)args["oncompletetarget"] : defaultCompleteTarget;
		// A zero time lands at once, even on an inactive object; the message follows on its first frame.
		if (tween._time <= 0f)
			tween.Apply(1f);
	}

	// "ignoretimescale" needs nothing here: frames always advance by Time.deltaTime.
	void Update()
	{
		_elapsed += Time.deltaTime;
		float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		Apply(t);
		if (t < 1f)
			return;
		enabled = false;
		if (_onComplete != null && _onCompleteTarget != null)
			_onCompleteTarget.SendMessage(_onComplete);
		Destroy(this);
	}

	void Apply(float t)
	{
		float e = _easeType == "easeOutQuad" ? t * (2f - t) : t;
		switch (_kind)
		{
		case Kind.Move:
			if (_isLocal)
				transform.localPosition = Vector3.Lerp(_from, _to, e);
			else
				transform.position = Vector3.Lerp(_from, _to, e);
			break;
		case Kind.Scale:
			transform.localScale = Vector3.Lerp(_from, _to, e);
			break;
		case Kind.Rotate:
			transform.localEulerAngles = Vector3.Lerp(_from, _to, e);
			break;
		case Kind.PunchPosition:
			transform.position = _from + _to * Punch(t);
			break;
		case Kind.PunchScale:
			transform.localScale = _from + _to * Punch(t);
			break;
		case Kind.CameraFade:
			_cameraFadeAmount = Mathf.Lerp(_from.x, _to.x, e);
			break;
		}
	}
	#endregion

	// Two swings that die away, ending at exactly zero.
	static float Punch(float t)
	{
		return t >= 1f ? 0f : (float)Math.Sin(t * Math.PI * 4.0) * (1f - t);
	}

	static float ToFloat(object value)
	{
		return Convert.ToSingle(value);
	}
}
