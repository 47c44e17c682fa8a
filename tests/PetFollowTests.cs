/*
 * Checks the pet controllers' state machine against an object tagged Player. A pet added beside
 * the player finds it, starts at (-1,0,0), and idles. When the player moves away, the pet chases
 * and settles idle again about two units off. A trigger contact from the player switches it to
 * avoid until it is back in range, while other colliders and repeated contacts leave the state
 * unchanged. Without a Player-tagged object the pet logs an error and stays at the origin.
 */
using System;
using UnityEngine;
using Xunit;

// Pets placed beside the "Player" follow it and wait within their stopping distance.
public class PetFollowTests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so each test starts with a new player and a fresh
	/// engine.
	/// </summary>
	public PetFollowTests()
	{
		GameStart.NewPlayer();
	}

	static CPController Player()
	{
		GameObject go = new GameObject("Hero");
		// The pets find the player by this tag; the object's name plays no part.
		go.tag = "Player";
		// The collider is what the avoid test passes to OnTriggerEnter.
		go.AddComponent<CapsuleCollider>();
		return go.AddComponent<CPController>();
	}

	static float Distance(PetController pet, CPController player)
	{
		return Vector3.Distance(pet.transform.position, player.transform.position);
	}

	[Theory]
	[InlineData(typeof(PigController))]
	[InlineData(typeof(SpiderController))]
	[InlineData(typeof(UnicornController))]
	public void PetChasesThePlayerAndWaitsWithinItsStoppingDistance(Type petType)
	{
		CPController player = Player();
		PetController pet = (PetController)new GameObject("Pet").AddComponent(petType);

		Assert.Same(player, pet.targetCharacterController);
		Assert.Equal(new Vector3(-1, 0, 0), pet.transform.position);
		EngineHost.Step(1);
		Assert.Same(pet.idleState, pet.currentState);

		player.transform.position = new Vector3(10, 0, 0);
		// Moving the player ten units along x puts the pet into chase within two frames.
		EngineHost.Step(2);
		Assert.Same(pet.chaseState, pet.currentState);
		Assert.True(EngineHost.RunUntil(() => pet.currentState == pet.idleState, 600));
		// 9 units at 3 per second.
		Assert.InRange(Time.time, 2.9f, 3.3f);
		// The pet stops just inside two units from the player.
		Assert.InRange(Distance(pet, player), 1.9f, 2.0f);

		Vector3 waitingAt = pet.transform.position;
		// Thirty more frames with nothing moving show that the idle pet does not drift.
		EngineHost.Step(30);
		Assert.Equal(waitingAt, pet.transform.position);
		Assert.Same(pet.idleState, pet.currentState);
	}

	[Fact]
	public void PlayerWalkingIntoThePetMakesItStepAside()
	{
		CPController player = Player();
		PetController pet = new GameObject("Pig").AddComponent<PigController>();
		pet.gameObject.AddComponent<BoxCollider>();
		EngineHost.Step(1);

		// Something else entering the trigger changes nothing.
		pet.gameObject.SendMessage("OnTriggerEnter", new GameObject("Crate").AddComponent<BoxCollider>());
		Assert.Same(pet.idleState, pet.currentState);

		// The player is placed half a unit from the pet, well inside its stopping distance.
		player.transform.position = new Vector3(-0.5f, 0, 0);
		pet.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
		Assert.Same(pet.avoidState, pet.currentState);
		// Entering again while stepping aside changes nothing either.
		pet.gameObject.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
		Assert.Same(pet.avoidState, pet.currentState);

		Assert.True(EngineHost.RunUntil(() => pet.currentState == pet.idleState, 600));
		Assert.InRange(Distance(pet, player), 1.9f, 2.0f);
		// The pet ends up on the side away from the player, so it stepped back rather than
		// through.
		Assert.True(pet.transform.position.x < player.transform.position.x);
		EngineHost.Step(10);
		Assert.Same(pet.idleState, pet.currentState);
	}

	[Fact]
	public void WithNoPlayerThePetLogsTheErrorAndStaysPut()
	{
		PetController pet = null;
		// Collects the log output while the pet is added and ten frames run.
		string log = UiTest.Capture(() =>
		{
			pet = new GameObject("Spider").AddComponent<SpiderController>();
			EngineHost.Step(10);
		});

		Assert.Contains("Player not found", log);
		Assert.Null(pet.targetCharacter);
		Assert.Same(pet.idleState, pet.currentState);
		// The pet stays at the origin instead of taking the offset it gets beside a player.
		Assert.Equal(Vector3.zero, pet.transform.position);
	}
}
