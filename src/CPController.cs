using UnityEngine;

/// <summary>
/// A player-side character on the battle field.
/// </summary>
public class CPController : CBaseCharacterController
{
	#region Controllers
	public MonoBehaviour[] controllers = new MonoBehaviour[0];//Input and movement scripts that drive this character

	/// <summary>
	/// Turns the scripts that drive this character on or off, e.g. while a screen takes over.
	/// </summary>
	public void SetControllersEnabled(bool enable)
	{
		for (int i = 0; i < controllers.Length; i++)
		{
			controllers[i].enabled = enable;
		}
	}
	#endregion

	#region Special attack elements
	/// <summary>
	/// Moves this character's object and everything under it to the given layer, so a camera that
	/// culls by that layer shows it.
	/// </summary>
	public void SetSpecialAttackElementsLayer(int layer)
	{
		Transform[] elements = GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < elements.Length; i++)
		{
			elements[i].gameObject.layer = layer;
		}
	}
	#endregion

	#region Unlocked animation
	/// <summary>
	/// Shows off the move: the animator is triggered with the move's id.
	/// </summary>
	public void SetUnlockedAnimation(AttackData attackData)
	{
		if (animator != null)
		{
			animator.SetTrigger(attackData.id);
		}
	}

	/// <summary>
	/// Ends the show-off and sends the animator back to idle.
	/// </summary>
	public void StopUnlockedAnimation()
	{
		if (animator != null)
		{
			animator.SetTrigger("Idle");
		}
	}
	#endregion
}
