using UnityEngine;
using System;

/// <summary>
/// Base of the AI's trigger sensors: passes whatever enters the sensor's trigger on to its listener.
/// </summary>
public class AIBaseSensor : S3MonoBehaviour
{
	public Action<Collider> onSensorEnter;//The AI listening to this sensor

	protected override void OnTriggerEnter(Collider c)
	{
		if (onSensorEnter != null)
		{
			onSensorEnter(c);
		}
	}
}
