using UnityEngine;

/// <summary>
/// The pet backs away from its target to the stopping distance, then goes idle.
/// </summary>
public class PetAvoidState : PetState
{
	public PetAvoidState(PetController pet) : base(pet)
	{
	}

	public override void UpdateState()
	{
		if (pet.targetCharacter == null) return;

		if (targetDistance >= pet.stoppingDistance - ARRIVED_DISTANCE)
		{
			pet.currentState = pet.idleState;
			return;
		}
		// The point at the stopping distance from the target on the pet's side.
		Vector3 away = (pet.transform.position - pet.targetCharacter.position).normalized;
		pet.navMeshAgent.speed = pet.speed;
		pet.navMeshAgent.stoppingDistance = 0;
		pet.navMeshAgent.SetDestination(pet.targetCharacter.position + away * pet.stoppingDistance);
	}

	public override void OnTriggerEnter(Collider other)
	{
		// Already stepping aside.
	}
}
