/*
 * Activates a tattoo object and parents it to the character's head bone at a local position and
 * rotation set in the inspector.
 */
using UnityEngine;

public class Tattoo : CharacterItem
{
	#region Path

	private const string HEAD_PATH = "mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head";

	#endregion

	#region Inspector attributes

	[SerializeField] private Vector3 position;
	[SerializeField] private Vector3 rotation;

	#endregion

	public override void AttachTo(Transform characterRoot, CharacterData characterData)
	{
		gameObject.SetActive(true);
		Transform head = characterRoot.Find(HEAD_PATH);
		this.transform.SetParent(head);
		this.transform.localPosition = position;
		// The serialized rotation holds Euler angles in degrees.
		this.transform.localRotation = Quaternion.Euler(rotation);
	}
}
