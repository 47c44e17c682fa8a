// Stand-in for NGUI's UIBasicSprite (NGUI UI plug-in, not available here): the sprite kind and the
// fill settings a filled sprite is drawn with, kept as plain state.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Filled,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
	}

	Type _type = Type.Simple;
	FillDirection _fillDirection = FillDirection.Horizontal;
	float _fillAmount = 1f;
	bool _invert;

	public Type type
	{
		get { return _type; }
		set { _type = value; }
	}

	public FillDirection fillDirection
	{
		get { return _fillDirection; }
		set { _fillDirection = value; }
	}

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}

	public bool invert
	{
		get { return _invert; }
		set { _invert = value; }
	}
}
