using UnityEngine;

/// <summary>
/// The on-screen joystick and battle buttons.
/// </summary>
public class JoyStickController : MonoSingleton<JoyStickController>
{
	/// <summary>
	/// Turns every joystick control on or off: each control's collider, so touches no longer reach it.
	/// </summary>
	public void EnableAll(bool enable)
	{
		Collider[] controls = GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < controls.Length; i++)
		{
			controls[i].enabled = enable;
		}
	}
}
