using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry of a customization tab: a single item id, holding every inventory copy of it and whether
/// each copy is equipped (by any character). Shows the item's sprite, how many copies are still free
/// and, when it is worn by the current character, a selected border.
/// </summary>
public class ItemDisplay : MonoBehaviour
{
	public const string BORDER_PATH = "Border";
	public const string COUNT_LABEL_PATH = "CountLabel";
	public const string DISPLAY_SPRITE_PATH = "Textures/UI/";

	public Item item;
	public ItemType itemType;

	/// <summary>
	/// Inventory ID to equipped state of each copy of this item.
	/// </summary>
	public Dictionary<string, bool> items = new Dictionary<string, bool>();

	private string _currentItemEquippedInventoryID;
	/// <summary>
	/// The copy the current character wears, or null.
	/// </summary>
	public string currentItemEquippedInventoryID
	{
		get { return _currentItemEquippedInventoryID; }
		set { _currentItemEquippedInventoryID = value; }
	}

	#region Components
	private UI2DSprite _sprite;
	public UI2DSprite sprite
	{
		get { return _sprite ?? (_sprite = GetComponent<UI2DSprite>()); }
	}

	private GameObject _border;
	protected GameObject border
	{
		get { return _border ?? (_border = transform.Find(BORDER_PATH).gameObject); }
	}

	private UILabel _countLabel;
	protected UILabel countLabel
	{
		get { return _countLabel ?? (_countLabel = transform.Find(COUNT_LABEL_PATH).GetComponent<UILabel>()); }
	}

	public CharacterCustomizationManager ccManager
	{
		get { return CharacterCustomizationManager.instance; }
	}
	#endregion

	public void SetItemDisplay(Item item)
	{
		this.item = item;
		itemType = item.type;
		SetDisplaySprite();
		SetItemCountLabel();
	}

	/// <summary>
	/// Adds one inventory copy of this item, with whether it is already equipped.
	/// </summary>
	public void AddItem(string inventoryId, bool isEquipped)
	{
		items[inventoryId] = isEquipped;
		SetItemCountLabel();
	}

	public int GetAvailableItemsCount()
	{
		int count = 0;
		foreach (KeyValuePair<string, bool> pair in items)
		{
			if (!pair.Value)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The first copy nobody wears, or null when all are equipped.
	/// </summary>
	public string GetInventoryIDOfNextAvailableItem()
	{
		foreach (KeyValuePair<string, bool> pair in items)
		{
			if (!pair.Value)
			{
				return pair.Key;
			}
		}
		return null;
	}

	/// <summary>
	/// Records the worn copy in the current character's slot for this item type.
	/// </summary>
	public virtual void SaveAttachedItem(string inventoryId)
	{
		ccManager.currentCharacterData.SetItem(itemType, inventoryId);
	}

	/// <summary>
	/// Frees the copy the current character wore.
	/// </summary>
	public void SetUnequipped()
	{
		items[currentItemEquippedInventoryID] = false;
		currentItemEquippedInventoryID = null;
		SetItemCountLabel();
	}

	public void SetBorderAsSelected(bool isSelected)
	{
		border.SetActive(isSelected);
	}

	/// <summary>
	/// Shows the number of free copies, e.g. "x2".
	/// </summary>
	public void SetItemCountLabel()
	{
		countLabel.text = "x" + GetAvailableItemsCount();
	}

	/// <summary>
	/// Shows the item's shop sprite from "Textures/UI/" + the item type's folder (ItemDisplayUpperBody
	/// does the same for its own slot).
	/// </summary>
	protected virtual void SetDisplaySprite()
	{
		ShowDisplaySprite(Resources.Load<Sprite>(DISPLAY_SPRITE_PATH + itemType + "/" + item.shopSpriteName));
	}

	/// <summary>
	/// Shows the sprite at its own size, its longer side pinned to 75.
	/// </summary>
	protected void ShowDisplaySprite(Sprite displaySprite)
	{
		sprite.sprite2D = displaySprite;
		sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		sprite.MakePixelPerfect();
		if (sprite.width > sprite.height)
		{
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			sprite.width = 75;
		}
		else
		{
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			sprite.height = 75;
		}
	}

	/// <summary>
	/// Equips a free copy onto the current character; refused when no copy is free or the character
	/// already wears this item.
	/// </summary>
	public virtual void OnClick()
	{
		ItemDisplay worn = ccManager.currentCharacterItems[itemType.ToString()];
		if (GetAvailableItemsCount() <= 0 || (worn != null && worn.item != null && worn.item.id == item.id))
		{
			AudioManager.instance.play_sfx("Audio/SFX2.0/Delete Character", Vector3.zero, 1);
			Debug.LogError("All " + item.name + " have been equipped or it is already equipped");
			return;
		}
		ccManager.Equip(this);
		WearNextAvailableItem();
		ccManager.previewPanel.SetPreview(item);
	}

	/// <summary>
	/// Marks the next free copy as the one the current character wears and saves it. Called after
	/// the copy worn before was freed, so that one can be picked again.
	/// </summary>
	protected void WearNextAvailableItem()
	{
		currentItemEquippedInventoryID = GetInventoryIDOfNextAvailableItem();
		items[currentItemEquippedInventoryID] = true;
		SaveAttachedItem(currentItemEquippedInventoryID);
		SetItemCountLabel();
		SetBorderAsSelected(true);
	}
}
