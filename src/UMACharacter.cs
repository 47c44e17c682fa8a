using UnityEngine;
using UMA;

/// <summary>
/// A character model built by UMAMakerLegacy. Clothes are put on and taken off its own avatar through
/// the maker, so the model's pairing rules and the items' special conditions apply.
/// </summary>
public class UMACharacter : MonoBehaviour
{
	public CharacterData cdata;

	private UMADynamicAvatar _umaDynamicAvatar;
	public UMADynamicAvatar umaDynamicAvatar
	{
		get { return _umaDynamicAvatar ?? (_umaDynamicAvatar = GetComponent<UMADynamicAvatar>()); }
	}

	protected UMAMakerLegacy umaMaker
	{
		get { return UMAMakerLegacy.instance; }
	}

	public void SetCharacterData(CharacterData cdata)
	{
		this.cdata = cdata;
	}

	#region Equipment
	/// <summary>
	/// Puts the slot on and applies its special conditions, then rebuilds the avatar.
	/// </summary>
	public void Equip(UMACharacterSlotRecipe slotRecipe, string specialConditions)
	{
		umaMaker.SetCloth(umaDynamicAvatar, umaDynamicAvatar.umaData, slotRecipe, cdata, specialConditions, true);
	}

	/// <summary>
	/// Takes the previous piece off (undoing its special conditions) before the new one goes on; the
	/// avatar is rebuilt once, after both.
	/// </summary>
	public void Equip(UMACharacterSlotRecipe slotRecipe, string specialConditions, UMACharacterSlotRecipe previousSlotRecipe, string previousSpecialConditions)
	{
		umaMaker.RemoveCloth(umaDynamicAvatar, umaDynamicAvatar.umaData, previousSlotRecipe, cdata, previousSpecialConditions, false);
		umaMaker.SetCloth(umaDynamicAvatar, umaDynamicAvatar.umaData, slotRecipe, cdata, specialConditions, true);
	}

	public void Unequip(UMACharacterSlotRecipe slotRecipe, string specialConditions)
	{
		Unequip(slotRecipe, specialConditions, true);
	}

	/// <summary>
	/// Takes the slot off and undoes its special conditions; willUpdateAvatar false leaves the rebuild
	/// to a following Equip.
	/// </summary>
	public void Unequip(UMACharacterSlotRecipe slotRecipe, string specialConditions, bool willUpdateAvatar)
	{
		umaMaker.RemoveCloth(umaDynamicAvatar, umaDynamicAvatar.umaData, slotRecipe, cdata, specialConditions, willUpdateAvatar);
	}
	#endregion
}
