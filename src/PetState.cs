using UnityEngine;

/// <summary>
/// One state of a pet: what it does each frame and when something enters its trigger.
/// </summary>
public abstract class PetState
{
	protected const float ARRIVED_DISTANCE = 0.05f;//How near a distance counts as reached

	protected PetController pet;

	public PetState(PetController pet)
	{
		this.pet = pet;
	}

	/// <summary>
	/// Distance from the pet to its target.
	/// </summary>
	protected float targetDistance
	{
		get { return Vector3.Distance(pet.transform.position, pet.targetCharacter.position); }
	}

	public abstract void UpdateState();

	/// <summary>
	/// The target walking into the pet makes it step aside.
	/// </summary>
	public virtual void OnTriggerEnter(Collider other)
	{
		if (pet.targetCharacter != null && other.transform == pet.targetCharacter)
		{
			pet.currentState = pet.avoidState;
		}
	}
}
