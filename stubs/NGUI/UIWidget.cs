// Stand-in for NGUI's UIWidget (NGUI UI plug-in, not available here): the base of sprites and labels,
// keeping colour, alpha, size, aspect lock and draw region as plain state. Nothing is rendered.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum AspectRatioSource
	{
		Free,
		BasedOnWidth,
		BasedOnHeight,
	}

	Color _color = Color.white;
	int _width = 100;
	int _height = 100;
	float _aspectRatio = 1f;
	AspectRatioSource _keepAspectRatio = AspectRatioSource.Free;
	Vector4 _drawRegion = new Vector4(0f, 0f, 1f, 1f);

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	// The alpha is the colour's alpha.
	public float alpha
	{
		get { return _color.a; }
		set { Color c = _color; c.a = value; _color = c; }
	}

	// With the aspect locked, setting one side makes the other follow the kept ratio.
	public int width
	{
		get { return _width; }
		set
		{
			_width = value;
			if (_keepAspectRatio == AspectRatioSource.BasedOnWidth)
				_height = Mathf.RoundToInt(_width / _aspectRatio);
		}
	}

	public int height
	{
		get { return _height; }
		set
		{
			_height = value;
			if (_keepAspectRatio == AspectRatioSource.BasedOnHeight)
				_width = Mathf.RoundToInt(_height * _aspectRatio);
		}
	}

	// Locking takes the ratio of the current size.
	public AspectRatioSource keepAspectRatio
	{
		get { return _keepAspectRatio; }
		set
		{
			_keepAspectRatio = value;
			if (value != AspectRatioSource.Free && _height != 0)
				_aspectRatio = (float)_width / _height;
		}
	}

	// The visible part of the widget as (left, bottom, right, top) fractions.
	public Vector4 drawRegion
	{
		get { return _drawRegion; }
		set { _drawRegion = value; }
	}

	public void SetDimensions(int w, int h)
	{
		_width = w;
		_height = h;
		if (_keepAspectRatio != AspectRatioSource.Free && h != 0)
			_aspectRatio = (float)w / h;
	}

	// Nothing is drawn, so no widget has a native size to take: the size stays as set.
	public virtual void MakePixelPerfect()
	{
	}
}
