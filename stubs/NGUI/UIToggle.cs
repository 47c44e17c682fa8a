// Stand-in for NGUI's UIToggle (NGUI UI plug-in, not available here): a checkbox keeping its checked
// value.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public bool value;
}
