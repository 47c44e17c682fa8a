/*
 * Shows one selected item or pet in a preview panel: a sprite scaled to 140 units on its longer
 * side, a name, an effect list and, for items, set text. The two SetPreview overloads write to the
 * same labels and each keeps its own cached target, nulling the other's, so switching between an
 * item and a pet always redraws. Each call forwards the chosen item or pet to the stat details
 * panel. ClearPreview empties the labels and both caches.
 */
using UnityEngine;

public class ItemPreviewPanel : MonoBehaviour
{
	private UI2DSprite itemSprite;
	private UILabel itemName;
	private UILabel itemEffects;
	private UILabel setEffects;


	void Awake()
	{
		// Children are found by these exact names; Transform.Find returns null for a missing name,
		// and the GetComponent call on it then throws.
		itemSprite = transform.Find("SelectedItemSprite").GetComponent<UI2DSprite>();
		itemName = transform.Find("ItemName").GetComponent<UILabel>();
		itemEffects = transform.Find("ItemEffects").GetComponent<UILabel>();
		setEffects = transform.Find("SetEffects").GetComponent<UILabel>();
	}

	private Item currentItem;

	public void SetPreview(Item item)
	{
		// Reselecting the same item skips the rebuild; ClearPreview and a pet preview reset this so
		// the next call always redraws.
		if (currentItem == item)
			return;

		currentItem = item;
		currentPet = null;

		string path = string.Empty;
		switch (item.type)
		{
			case ItemType.Headgear: path = "Textures/UI/Headgear/" + item.shopSpriteName; break;
			case ItemType.UpperBody: path = "Textures/UI/UpperBody/" + item.shopSpriteName; break;
			case ItemType.LowerBody: path = "Textures/UI/LowerBody/" + item.shopSpriteName; break;
			case ItemType.Footgear: path = "Textures/UI/Footgear/" + item.shopSpriteName; break;
		}

		// MakePixelPerfect under Free aspect first gives the sprite its native size, then the
		// longer side is locked and set to 140 so the other follows the ratio; a 200 by 100 sprite
		// becomes 140 by 70, and a square one takes the height branch.
		itemSprite.sprite2D = Resources.Load<Sprite>(path);
		itemSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		itemSprite.MakePixelPerfect();
		if(itemSprite.width>itemSprite.height) //base stats on width
		{
			itemSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			itemSprite.width = 140;
		}
		else
		{
			itemSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			itemSprite.height = 140; 
		}

		// A localized name that still contains the item ID is replaced by the raw name.
		if (item.localizedName.Contains(item.id))
		{
			itemName.text = item.name;
		}
		else
		{
			itemName.text = item.localizedName;
		}

		// Each non-zero stat and a special effect other than "NA" gets its own line.
		string itemEffect = string.Empty;
		if (item.attack != 0)
		{
			itemEffect += Localization.Get("Attack") + " + " + item.attack;
		}
		if (item.health != 0)
		{
			if (itemEffect != string.Empty)
				itemEffect += "\n";
			itemEffect += Localization.Get("Health") + " + " + item.health;
		}
		if (item.critical != 0)
		{
			if (itemEffect != string.Empty)
				itemEffect += "\n";
			itemEffect += Localization.Get("CriticalChance") + " + " + item.critical;
		}
		if (item.specialEffect != "NA")
		{
			if (itemEffect != string.Empty)
				itemEffect += "\n";
			itemEffect += Localization.Get("Effect") + ": " + item.localizedSpecialEffect;
		}
		itemEffects.text = itemEffect;

		// Set text goes to its own label; when the localized set name or set effect still contains
		// the set ID, the raw setName or setEffect is shown instead. The set effect part starts
		// with a newline, placing it below the set name.
		string setMessage = string.Empty;
		if(item.setName != "NA")
		{
			string setNameMessage = Localization.Get("Set") + ": " + item.localizedSetName;
			if(setNameMessage.Contains(item.setID))
			{
				setMessage += Localization.Get("Set") + ": " + item.setName;
			}
			else
			{
				setMessage += setNameMessage;
			}
		}
		if (item.setEffect != "NA")
		{
			string setEffectMessage = "\n" + Localization.Get("SetEffect") + ":\n" +  item.localizedSetEffect;
			if(setEffectMessage.Contains(item.setID))
			{
				setMessage += "\n" + Localization.Get("SetEffect") + ":\n" +  item.setEffect;
			}
			else
			{
				setMessage += setEffectMessage;
			}
		}
		setEffects.text = setMessage;

		// Keeps the stat details panel in step with whatever the preview shows.
		CharacterCustomizationManager.instance.itemToCharacterStatDetailsPanel.SetItemGivenStat(currentItem);
	}

	/// <summary>
	/// Cached apart from currentItem; each overload nulls the other's cache.
	/// </summary>
	private Companion currentPet;

	public void SetPreview(Companion pet)
	{
		if (currentPet == pet)
			return;

		currentPet = pet;
		currentItem = null;

		string path = "Textures/UI/" + pet.petManagerSpriteName;

		itemSprite.sprite2D = Resources.Load<Sprite>(path);
		itemSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		itemSprite.MakePixelPerfect();
		if(itemSprite.width>itemSprite.height) //base stats on width
		{
			itemSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			itemSprite.width = 140;
		}
		else
		{
			itemSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			itemSprite.height = 140; 
		}

		itemName.text = pet.name;

		// Only stats above zero are listed, each on its own line, and the special effect text is
		// looked up under the pet's name plus "Effect".
		string petEffect = string.Empty;
		if (pet.attack > 0)
		{
			petEffect += Localization.Get("Attack") + " + " + pet.attack;
		}
		if (pet.defence > 0)
		{
			if (petEffect != string.Empty)
				petEffect += "\n";
			petEffect += Localization.Get("Defence") + " + " + pet.defence;
		}
		if (pet.health > 0)
		{
			if (petEffect != string.Empty)
				petEffect += "\n";
			petEffect += Localization.Get("Health") + " + " + pet.health;
		}
		if (pet.stamina > 0)
		{
			if (petEffect != string.Empty)
				petEffect += "\n";
			petEffect += Localization.Get("Stamina") + " + " + pet.stamina;
		}
		if (pet.loyalty > 0)
		{
			if (petEffect != string.Empty)
				petEffect += "\n";
			petEffect += Localization.Get("Loyalty") + " + " + pet.loyalty;
		}
		if (pet.bravery > 0)
		{
			if (petEffect != string.Empty)
				petEffect += "\n";
			petEffect += Localization.Get("Bravery") + " + " + pet.bravery;
		}
		if (!string.IsNullOrEmpty(pet.specialEffect) && pet.specialEffect != "NA")
		{
			if (petEffect != string.Empty)
				petEffect += ", ";
			petEffect += Localization.Get(pet.name + "Effect");
		}
		itemEffects.text = petEffect;

		// Pets have no set, so any set text left by a previous item is cleared.
		setEffects.text = string.Empty;

		CharacterCustomizationManager.instance.itemToCharacterStatDetailsPanel.SetPetGivenStat(currentPet);
	}

	/// <summary>
	/// Resetting both caches lets the next SetPreview redraw even when it is given the object shown
	/// before.
	/// </summary>
	public void ClearPreview()
	{
		itemSprite.sprite2D = null;
		itemName.text = string.Empty;
		itemEffects.text = string.Empty;
		setEffects.text = string.Empty;
		currentItem = null;
		currentPet = null;
	}
}
