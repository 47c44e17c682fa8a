/*
 * Tests EAISensor on a bare GameObject. After one frame it has a kinematic rigidbody, and its
 * onSensorEnter callback receives only trigger colliders whose layer is in a filter set by layer
 * name. Triggers are delivered with SendMessage, so no physics step is needed.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A sensor passes on only the triggers from the layers in its filter.
public class SensorTests
{
	public SensorTests()
	{
		GameStart.NewPlayer();
	}

	/// <summary>
	/// Creates a box collider on its own GameObject in the given layer, ready to be sent as a
	/// trigger.
	/// </summary>
	static Collider Body(string name, int layer)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		return go.AddComponent<BoxCollider>();
	}

	[Fact]
	public void SensorIsFrozenAndFiltersTriggersByLayer()
	{
		GameObject go = new GameObject("Sensor");
		go.AddComponent<BoxCollider>();
		EAISensor sensor = go.AddComponent<EAISensor>();
		sensor.SetFilterMask("Water", "UI");
		List<Collider> sensed = new List<Collider>();
		sensor.onSensorEnter = sensed.Add;
		EngineHost.Step(1);

		Rigidbody body = go.GetComponent<Rigidbody>();
		Assert.True(body.isKinematic);
		Assert.Equal(RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation, body.constraints);

		Collider water = Body("Water", LayerMask.NameToLayer("Water"));
		Collider ui = Body("UI", LayerMask.NameToLayer("UI"));
		Collider plain = Body("Plain", 0);
		// Sent in the order water, plain, ui. The callback gets water then ui, so filtering keeps
		// the order and drops the default layer.
		go.SendMessage("OnTriggerEnter", water);
		go.SendMessage("OnTriggerEnter", plain);
		go.SendMessage("OnTriggerEnter", ui);

		Assert.Equal(new Collider[] { water, ui }, sensed.ToArray());
	}

	[Fact]
	public void SensorKeepsItsOwnBodyAndAnEmptyFilterPassesNothing()
	{
		GameObject go = new GameObject("Sensor");
		// A rigidbody added before the sensor is reused and made kinematic, not replaced or
		// doubled.
		Rigidbody own = go.AddComponent<Rigidbody>();
		EAISensor sensor = go.AddComponent<EAISensor>();
		List<Collider> sensed = new List<Collider>();
		sensor.onSensorEnter = sensed.Add;
		EngineHost.Step(1);

		Assert.Same(own, go.GetComponent<Rigidbody>());
		List<Rigidbody> bodies = new List<Rigidbody>();
		own.GetComponents<Rigidbody>(bodies);
		Assert.Single(bodies);
		Assert.True(own.isKinematic);
		// SetFilterMask is never called, so the filter is empty and even layer 0 is dropped.
		go.SendMessage("OnTriggerEnter", Body("Anything", 0));
		Assert.Empty(sensed);
	}
}
