using UnityEngine;

/// <summary>
/// The pet waits by its target until the target walks out of the stopping distance.
/// </summary>
public class PetIdleState : PetState
{
	public PetIdleState(PetController pet) : base(pet)
	{
	}

	public override void UpdateState()
	{
		if (pet.targetCharacter == null) return;

		if (targetDistance > pet.stoppingDistance + ARRIVED_DISTANCE)
		{
			pet.currentState = pet.chaseState;
		}
	}
}
