using UnityEngine;

/// <summary>
/// A piece worn on a character model (headgear, clothes, tattoos). Subclasses that sit on a bone
/// override AttachTo.
/// </summary>
public class CharacterItem : MonoBehaviour
{
	/// <summary>
	/// Shows the item and parents it to the character root.
	/// </summary>
	public virtual void AttachTo(Transform characterRoot, CharacterData characterData)
	{
		gameObject.SetActive(true);
		this.transform.SetParent(characterRoot);
	}
}
