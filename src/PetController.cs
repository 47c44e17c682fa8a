using UnityEngine;

/// <summary>
/// Base of the pets that follow the player around the field. A subclass finds its target and
/// builds its chase, idle and avoid states in Awake and runs the current state in Update; the pet
/// starts idle.
/// </summary>
public class PetController : MonoBehaviour
{
	#region Target
	public Transform targetCharacter;//The character the pet follows
	public CPController targetCharacterController;
	#endregion

	#region Movement
	public float stoppingDistance;//The pet waits once this close to its target
	public float speed;

	private NavMeshAgent _navMeshAgent = null;
	/// <summary>
	/// Ready before any Awake runs: found on the pet, or added when the pet has none.
	/// </summary>
	public NavMeshAgent navMeshAgent
	{
		get
		{
			if (_navMeshAgent == null)
			{
				_navMeshAgent = GetComponent<NavMeshAgent>();
				if (_navMeshAgent == null)
				{
					_navMeshAgent = gameObject.AddComponent<NavMeshAgent>();
				}
			}
			return _navMeshAgent;
		}
	}
	#endregion

	#region States
	public PetState chaseState;
	public PetState idleState;
	public PetState avoidState;
	public PetState currentState;
	#endregion

	protected void Start()
	{
		currentState = idleState;
	}

	protected void OnTriggerEnter(Collider other)
	{
		PetOnTriggerEnter(other);
	}

	protected void OnCollisionEnter(Collision collision)
	{
		PetOnCollisionEnter(collision);
	}

	public virtual void PetOnTriggerEnter(Collider other)
	{
	}

	public virtual void PetOnCollisionEnter(Collision collision)
	{
	}
}
