using UnityEngine;

/// <summary>
/// Keeps its camera at a fixed offset from the target.
/// </summary>
public class FixCameraFollow : MonoBehaviour
{
	public Transform target;
	public Vector3 difference;//Offset from the target to the camera

	public void SetDifference(Vector3 difference)
	{
		this.difference = difference;
	}

	void LateUpdate()
	{
		if (target != null)
		{
			transform.position = target.position + difference;
		}
	}
}
