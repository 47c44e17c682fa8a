using UnityEngine;

/// <summary>
/// Base of every character on the battle field; holds the character's data record.
/// </summary>
public class CBaseCharacterController : S3MonoBehaviour
{
	public CharacterData cdata;
}
