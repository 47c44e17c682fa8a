// Stand-in for NGUI's UIButton (NGUI UI plug-in, not available here): clicks arrive as NGUI sends
// them, SendMessage("OnClick") on the object, and run the onClick delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	protected virtual void OnClick()
	{
		if (enabled)
			EventDelegate.Execute(onClick);
	}
}
