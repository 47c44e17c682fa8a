// Stand-in for NGUI's UIButtonColor (NGUI UI plug-in, not available here): keeps the button state
// (normal, disabled) it would tint its widget for.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Disabled,
	}

	State _state = State.Normal;

	public State state
	{
		get { return _state; }
		set { SetState(value, false); }
	}

	// instant only skips the colour fade, which is not drawn here.
	public virtual void SetState(State state, bool instant)
	{
		_state = state;
	}
}
