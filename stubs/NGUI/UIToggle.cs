// Stand-in for NGUI's UIToggle (NGUI UI plug-in, not available here): a checkbox keeping its checked
// value; a click (OnClick, as NGUI sends it) flips it and runs the onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool value;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	void OnClick()
	{
		if (!enabled)
			return;
		value = !value;
		EventDelegate.Execute(onChange);
	}
}
