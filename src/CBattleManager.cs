using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the battle field: the members on the field, which one the player controls, and switching
/// between them.
/// </summary>
public class CBattleManager : MonoBehaviour
{
	#region Static Members
	private static CBattleManager _instance = null;
	/// <summary>
	/// The battle manager of the loaded battle scene.
	/// </summary>
	public static CBattleManager GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(CBattleManager)) as CBattleManager;
		}
		return _instance;
	}
	#endregion

	public CPController activePlayer;//The member the player controls
	public GameAmbience gameAmbience;
	public List<CBaseCharacterController> fieldMembers = new List<CBaseCharacterController>();//Members on the field, set in the scene
	public float switchDuration = 0.5f;//Seconds a switch takes

	private bool _isSwitching = false;
	public bool isSwitching
	{
		get { return _isSwitching; }
	}

	public List<CBaseCharacterController> GetFieldMembers()
	{
		return fieldMembers;
	}

	/// <summary>
	/// Switches control to another field member; isSwitching stays true until the switch is done.
	/// </summary>
	public void SwitchCharacterPersistent(CPController player)
	{
		StopCoroutine("SwitchCharacterCoroutine");
		_isSwitching = true;
		StartCoroutine("SwitchCharacterCoroutine", player);
	}

	IEnumerator SwitchCharacterCoroutine(CPController player)
	{
		float t = 0;
		while ((t += Time.deltaTime) < switchDuration)
		{
			yield return null;
		}
		activePlayer = player;
		_isSwitching = false;
	}
}
