// Stand-in for NGUI's UILabel (NGUI UI plug-in, not available here): keeps the text, font size and
// effect (shadow/outline) colour it would draw with.
using UnityEngine;

public class UILabel : UIWidget
{
	string _text = "";
	int _fontSize = 16;
	Color _effectColor = Color.black;

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public int fontSize
	{
		get { return _fontSize; }
		set { _fontSize = value; }
	}

	public Color effectColor
	{
		get { return _effectColor; }
		set { _effectColor = value; }
	}
}
