using UnityEngine;

/// <summary>
/// The pet runs after its target and goes idle once within the stopping distance.
/// </summary>
public class PetChaseState : PetState
{
	public PetChaseState(PetController pet) : base(pet)
	{
	}

	public override void UpdateState()
	{
		if (pet.targetCharacter == null) return;

		if (targetDistance <= pet.stoppingDistance + ARRIVED_DISTANCE)
		{
			pet.currentState = pet.idleState;
			return;
		}
		pet.navMeshAgent.speed = pet.speed;
		pet.navMeshAgent.stoppingDistance = pet.stoppingDistance;
		pet.navMeshAgent.SetDestination(pet.targetCharacter.position);
	}
}
