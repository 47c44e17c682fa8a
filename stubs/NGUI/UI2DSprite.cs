// Stand-in for NGUI's UI2DSprite (NGUI UI plug-in, not available here): a widget showing a Unity
// Sprite, kept as plain state.
using UnityEngine;

public class UI2DSprite : UIBasicSprite
{
	Sprite _sprite2D;

	public Sprite sprite2D
	{
		get { return _sprite2D; }
		set { _sprite2D = value; }
	}
}
