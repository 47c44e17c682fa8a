/*
 * Sells a random reward for a fixed gold price. A click opens a yes/no confirmation. Only after
 * that popup closes with "yes" chosen does ApplyGacha charge gold and roll either an outfit item
 * or a pet. The reward is added to the player's inventory or pets, saved, and shown in an acquired
 * popup whose close handler restores the character view. Each popup hides the customization camera
 * while open, and the willBuyGacha and didClickStore flags carry the choice made in a button
 * callback into the matching close callback, which then decides what happens next.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemGachaManager : MonoBehaviour
{
	/// <summary>
	/// Gold charged per roll; the confirmation and insufficient-cash messages show this same value.
	/// </summary>
	private const int GACHA_PRICE = 5;

	private ItemListingData _itemListing;
	/// <summary>
	/// The ?? operator stores the singleton in the field on first read; while the instance is still
	/// null, each read tries the lookup again.
	/// </summary>
	protected ItemListingData itemListing
	{
		get{ return _itemListing ?? (_itemListing = ItemListingData.instance); }
	}

	private PlayerDataController _playerDataController;
	protected PlayerDataController playerDataController
	{
		get{ return _playerDataController ?? (_playerDataController = PlayerDataController.instance); }
	}

	/// <summary>
	/// Set by the confirmation's yes button and consumed by its close callback, so the purchase
	/// runs only after the confirmation popup is gone.
	/// </summary>
	private bool willBuyGacha;

	/// <summary>
	/// Nothing is deducted when gold is below the price: 4 gold against a price of 5 returns false,
	/// while 5 gold leaves 0 and refreshes the header cash display.
	/// </summary>
	private bool ApplyCost()
	{
		if (playerDataController.gold < GACHA_PRICE)
			return false;

		playerDataController.gold -= GACHA_PRICE;
		HeaderScript.instance.UpdateCash();
		return true;
	}

	/// <summary>
	/// Gold is taken before the roll, so every successful charge yields a reward; on failure no
	/// roll happens and the camera stays hidden while the insufficient-cash popup is shown.
	/// </summary>
	public void ApplyGacha()
	{
		if (!ApplyCost())
		{
			CharacterCustomizationManager.instance.characterCustomizationViewCamera.gameObject.SetActive(false);
			GenericPopupManager.instance.ShowInsufficientCashPopup(Localization.Get("YouNeed") + " " + GACHA_PRICE + " " + Localization.Get("Gold"), OnClickInsufficientCashOK, OnClickInsufficientCashStore, OnCloseInsufficientCashPopup, 0.1f);
			return;
		}

		// Random.value lies between 0 and 1, so about 80% of paid rolls give an outfit item and
		// the rest a pet.
		if (Random.value < 0.8f)
		{
			ApplyItemGacha();
		}
		else
		{
			ApplyPetGacha();
		}
	}

	/// <summary>
	/// Set when the store button is chosen in the insufficient-cash popup, so closing that popup
	/// leaves the customization camera off.
	/// </summary>
	private bool didClickStore;

	private void ApplyItemGacha()
	{
		Item resultItem = itemListing.GetRandomItem();
		playerDataController.AddItemToInventory(resultItem.id);
		playerDataController.SaveInventory();

		// Index 0 selects the won item's sprite, which the switch adds first; the four random
		// sprites added after it, one per clothing type, fill the rest of the list.
		int selectedImageIndex = 0;
		List<string> itemSpritePaths = new List<string>();
		switch (resultItem.type)
		{
			case ItemType.Headgear: itemSpritePaths.Add("Textures/UI/Headgear/" + resultItem.shopSpriteName); break;
			case ItemType.UpperBody: itemSpritePaths.Add("Textures/UI/UpperBody/" + resultItem.shopSpriteName); break;
			case ItemType.LowerBody: itemSpritePaths.Add("Textures/UI/LowerBody/" + resultItem.shopSpriteName); break;
			case ItemType.Footgear: itemSpritePaths.Add("Textures/UI/Footgear/" + resultItem.shopSpriteName); break;
		}

		Item extraItem = itemListing.GetRandomItem(ItemType.Headgear);
		itemSpritePaths.Add("Textures/UI/Headgear/" + extraItem.shopSpriteName);
		extraItem = itemListing.GetRandomItem(ItemType.UpperBody);
		itemSpritePaths.Add("Textures/UI/UpperBody/" + extraItem.shopSpriteName);
		extraItem = itemListing.GetRandomItem(ItemType.LowerBody);
		itemSpritePaths.Add("Textures/UI/LowerBody/" + extraItem.shopSpriteName);
		extraItem = itemListing.GetRandomItem(ItemType.Footgear);
		itemSpritePaths.Add("Textures/UI/Footgear/" + extraItem.shopSpriteName);

		// Each non-zero stat, then the special effect and set when they are not "NA", goes on its
		// own line with no leading newline; attack 3 and health 10 give "Attack + 3\nHealth + 10"
		// in the localized words.
		string itemEffect = string.Empty;

		if (resultItem.attack != 0)
		{
			itemEffect += Localization.Get("Attack") + " + " + resultItem.attack;
		}
		if (resultItem.health != 0)
		{
			if (itemEffect != string.Empty)
				itemEffect += "\n";
			itemEffect += Localization.Get("Health") + " + " + resultItem.health;
		}
		if (resultItem.critical != 0)
		{
			if (itemEffect != string.Empty)
				itemEffect += "\n";
			itemEffect += Localization.Get("CriticalChance") + " + " + resultItem.critical;
		}
		if (resultItem.specialEffect != "NA")
		{
			if (itemEffect != string.Empty)
				itemEffect += "\n";
			itemEffect += Localization.Get("Effect") + ": " + resultItem.localizedSpecialEffect;
		}

		if (resultItem.setName != "NA")
		{
			if (itemEffect != string.Empty)
				itemEffect += "\n";
			
			string setMessage = Localization.Get("Set") + ": " + resultItem.localizedSetName;
			// When the localized set text still contains the set ID, the raw setName is shown
			// instead; the item name below uses the same test with the item ID.
			if (setMessage.Contains(resultItem.setID))
			{
				itemEffect += Localization.Get("Set") + ": " + resultItem.setName;
			}
			else
			{
				itemEffect += setMessage;
			}
		}
		string itemName = string.Empty;
		if (resultItem.localizedName.Contains(resultItem.id))
		{
			itemName = resultItem.name;
		}
		else
		{
			itemName = resultItem.localizedName;
		}

		// Hidden here and shown again by OnGachaPopupClose.
		CharacterCustomizationManager.instance.characterCustomizationViewCamera.gameObject.SetActive(false);

		GenericPopupManager.instance.ShowItemGachaAcquiredPopup(Localization.Get("GetOutfit"), itemName, itemEffect, itemSpritePaths, selectedImageIndex, OnGachaPopupClose, 0.1f);
	}

	private void ApplyPetGacha()
	{
		// The pick is uniform over these eight entries, so an ID listed twice has a 2 in 8 chance
		// and one listed once a 1 in 8 chance.
		string[] pets = new string[]
		{
			"PT0002",
			"PT0002",
			"PT0005",
			"PT0005",
			"PT0006",
			"PT0007",
			"PT0007",
			"PT0008"
		};

		// Random.Range with integer bounds excludes the maximum, so the index runs from 0 to 7 and
		// covers every entry.
		Companion resultPet = PetListingData.instance.GetPetByID(pets[Random.Range(0,8)]);
		playerDataController.AddPet(resultPet.id);
		playerDataController.SaveOwnedPets();

		int selectedImageIndex = 0;
		List<string> itemSpritePaths = new List<string>();
		itemSpritePaths.Add("Textures/UI/" + resultPet.petManagerSpriteName);

		Item extraItem = itemListing.GetRandomItem(ItemType.Headgear);
		itemSpritePaths.Add("Textures/UI/Headgear/" + extraItem.shopSpriteName);
		extraItem = itemListing.GetRandomItem(ItemType.UpperBody);
		itemSpritePaths.Add("Textures/UI/UpperBody/" + extraItem.shopSpriteName);
		extraItem = itemListing.GetRandomItem(ItemType.LowerBody);
		itemSpritePaths.Add("Textures/UI/LowerBody/" + extraItem.shopSpriteName);
		extraItem = itemListing.GetRandomItem(ItemType.Footgear);
		itemSpritePaths.Add("Textures/UI/Footgear/" + extraItem.shopSpriteName);

		// Pet stats count only when above zero and are joined with commas on one line, unlike the
		// newline-separated item text; the special effect text is looked up under the pet's name
		// plus "Effect".
		string petEffect = string.Empty;

		if (resultPet.attack > 0)
		{
			petEffect += Localization.Get("Attack") + " + " + resultPet.attack;
		}
		if (resultPet.defence > 0)
		{
			if (petEffect != string.Empty)
				petEffect += ", ";
			petEffect += Localization.Get("Defence") + " + " + resultPet.defence;
		}
		if (resultPet.health > 0)
		{
			if (petEffect != string.Empty)
				petEffect += ", ";
			petEffect += Localization.Get("Health") + " + " + resultPet.health;
		}
		if (resultPet.stamina > 0)
		{
			if (petEffect != string.Empty)
				petEffect += ", ";
			petEffect += Localization.Get("Stamina") + " + " + resultPet.stamina;
		}
		if (resultPet.loyalty > 0)
		{
			if (petEffect != string.Empty)
				petEffect += ", ";
			petEffect += Localization.Get("Loyalty") + " + " + resultPet.loyalty;
		}
		if (resultPet.bravery > 0)
		{
			if (petEffect != string.Empty)
				petEffect += ", ";
			petEffect += Localization.Get("Bravery") + " + " + resultPet.bravery;
		}
		if (!string.IsNullOrEmpty(resultPet.specialEffect) && resultPet.specialEffect != "NA")
		{
			if (petEffect != string.Empty)
				petEffect += ", ";
			petEffect += Localization.Get(resultPet.name + "Effect");
		}

		CharacterCustomizationManager.instance.characterCustomizationViewCamera.gameObject.SetActive(false);

		GenericPopupManager.instance.ShowItemGachaAcquiredPopup(Localization.Get("GetOutfit"), resultPet.name, petEffect, itemSpritePaths, selectedImageIndex, OnGachaPopupClose, 0.1f);
	}

	/// <summary>
	/// Both reward popups use this: it restores the camera and reloads the active tab so the new
	/// item or pet appears there.
	/// </summary>
	private void OnGachaPopupClose()
	{
		CharacterCustomizationManager.instance.characterCustomizationViewCamera.gameObject.SetActive(true);
		CharacterCustomizationManager.instance.ReloadActiveTab();
	}

	private void OnConfirmationPopupYes()
	{
		willBuyGacha = true;
		GenericPopupManager.instance.HidePopup();
	}

	/// <summary>
	/// Runs on every close of the confirmation, whether or not yes was chosen, so the camera
	/// returns first and ApplyGacha may hide it again for its own popup. Clearing the flag before
	/// the call stops a later close from buying a second time.
	/// </summary>
	private void OnConfirmationPopupClosed()
	{
		CharacterCustomizationManager.instance.characterCustomizationViewCamera.gameObject.SetActive(true);
		if (willBuyGacha)
		{
			willBuyGacha = false;
			ApplyGacha();
		}
	}

	/// <summary>
	/// Ignored while the customization manager is loading. Nothing is charged here; the purchase
	/// waits for the confirmation's close callback.
	/// </summary>
	private void OnClick()
	{
		if (CharacterCustomizationManager.instance != null && CharacterCustomizationManager.instance.isLoading)
			return;
		
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);
		// disable character cloth
		CharacterCustomizationManager.instance.characterCustomizationViewCamera.gameObject.SetActive(false);
		GenericPopupManager.instance.ShowGenericYesNoPopup(Localization.Get("GetOutfit"), 
			Localization.Get("BuyOutfit") + " " + GACHA_PRICE + " " + Localization.Get("Gold"), 
			OnConfirmationPopupYes, 
			null, 
			OnConfirmationPopupClosed, 
			0.1f);
	}

	private void OnClickInsufficientCashOK()
	{
		MainMenuManager.instance.OnClickInsufficientCashOK();
	}

	private void OnClickInsufficientCashStore()
	{
		didClickStore = true;
		MainMenuManager.instance.OnClickInsufficientCashStore();
	}

	/// <summary>
	/// After a store click the camera stays off and the flag is reset for the next popup; otherwise
	/// the camera comes back. MainMenuManager is told of the close in both cases.
	/// </summary>
	private void OnCloseInsufficientCashPopup()
	{
		if (didClickStore)
		{
			didClickStore = false;
		}
		else
		{
			CharacterCustomizationManager.instance.characterCustomizationViewCamera.gameObject.SetActive(true);
		}
		MainMenuManager.instance.OnCloseInsufficientCashPopup();
	}
}
