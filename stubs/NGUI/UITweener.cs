// Stand-in for NGUI's UITweener (NGUI UI plug-in, not available here; no file names it): the base of
// TweenAlpha/TweenScale/TweenRotation. It moves a value from its start to its target linearly over
// `duration` seconds of frames, then disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	float _elapsed;

	protected abstract void OnUpdate(float factor);

	// Restarts the tween on go (adding the component if missing); a zero duration lands at once.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.duration = duration;
		comp._elapsed = 0f;
		comp.enabled = true;
		return comp;
	}

	protected void Finish()
	{
		if (duration <= 0f)
		{
			OnUpdate(1f);
			enabled = false;
		}
	}

	protected void Update()
	{
		_elapsed += Time.deltaTime;
		float factor = duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;
		OnUpdate(factor);
		if (factor >= 1f)
			enabled = false;
	}
}
