using UnityEngine;

/// <summary>
/// Base of the fighters on the field; each carries its character's data.
/// </summary>
public class CBaseCharacterController : S3MonoBehaviour
{
	public CharacterData cdata;
}
