// Stand-in for NGUI's UITable (NGUI UI plug-in, not available here): keeps the request to lay its
// children out again; the layout itself is not drawn here.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public bool repositionNow;
}
