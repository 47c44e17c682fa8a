/*
 * A pet that spawns beside the player and follows it through a state machine. Awake places it next
 * to the player, tunes the NavMeshAgent and builds chase, idle and avoid states. Update and
 * trigger contacts go to whichever state is current.
 */
using UnityEngine;

public class SpiderController : PetController
{
	void Awake()
	{
        // find the player
        GameObject player = GameObject.FindGameObjectWithTag("Player");
       
        // if found
        if (player)
        {
            // target the player
            targetCharacter = player.transform;
            targetCharacterController = targetCharacter.GetComponent<CPController>();
            
            // transform.right has length one, so the pet lands one unit to the player's left; a
            // player at the origin facing +Z gives (-1, 0, 0).
            transform.position = player.transform.position + -player.transform.right;
            transform.rotation = player.transform.rotation;
        }
        else
        {
        	Debug.LogError("Player not found");
        }
		
		// Runs even when no player was found, so the states are built either way.
		stoppingDistance = 2.0f;
		speed = 3.0f;
		navMeshAgent.acceleration = 16.0f;
		navMeshAgent.autoBraking = false;
		
		chaseState = new PetChaseState(this);
		idleState = new PetIdleState(this);
		avoidState = new PetAvoidState(this);
	}
	
	void Update()
	{
		// if there is an active state
		if (currentState != null)
		{
			// Does nothing while currentState is null.
			currentState.UpdateState();
		}
	}

	public override void PetOnTriggerEnter(Collider other)
	{
		if (currentState != null)
		{
			currentState.OnTriggerEnter(other);
		}
	}

	/// <summary>
	/// Collisions get no reaction; only trigger contacts reach the current state.
	/// </summary>
	public override void PetOnCollisionEnter(Collision collision)
	{
	}
}
