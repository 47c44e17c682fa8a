using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One fighter: a gang leader from TextAssets/CharacterListing or a team member made from one.
/// A team member's data is kept in SaveData under keys "character_" + uid + "_" + field.
/// </summary>
public class CharacterData
{
	public enum StatType
	{
		Attack,
		Defence,
		Health,
		Stamina,
		Loyalty,
		Bravery
	}

	#region Constants
	public const int STAT_COUNT = 6;
	/// <summary>
	/// Each level above 1 adds 10% of the base stat: a base of 20 gives 20 at level 1, 22 at level 2.
	/// </summary>
	public const float LEVEL_STAT_GROWTH = 0.1f;
	/// <summary>
	/// The stat value that fills a stat bar (GetCurrentLevelStatRatio 1).
	/// </summary>
	public const float MAX_STAT_VALUE = 100f;
	public const int MAX_STAT_UPGRADES = 10;
	public const float STAT_PER_UPGRADE = 2f;
	/// <summary>
	/// The n-th upgrade of a stat (n from 1) costs n * 100 cash.
	/// </summary>
	public const float STAT_UPGRADE_BASE_PRICE = 100f;
	#endregion

	#region Fields
	public string uid;
	public string userName;
	public string modelName;
	public string characterFirstName;
	public int gangIndex;
	public int level = 1;
	public bool didLevelUp = false;
	/// <summary>
	/// Level-1 stats, indexed by StatType.
	/// </summary>
	public float[] baseStats = new float[STAT_COUNT];
	/// <summary>
	/// Bought upgrades per StatType name.
	/// </summary>
	public Dictionary<string, int> statUpgrades = new Dictionary<string, int>();
	/// <summary>
	/// Equipped inventory ID per slot (the first six ItemType names); "Default" is an empty slot.
	/// </summary>
	public Dictionary<string, string> itemMap = new Dictionary<string, string>();

	private string _equippedPet = ItemListingData.NOT_EQUIPPED;
	/// <summary>
	/// Inventory ID of the equipped pet, or "NE".
	/// </summary>
	public string equippedPet
	{
		get { return _equippedPet; }
		set { _equippedPet = value; }
	}
	#endregion

	public CharacterData()
	{
		for (int i = 0; i < STAT_COUNT; i++)
		{
			statUpgrades.Add(((StatType)i).ToString(), 0);
		}
		for (int i = 0; i < 6; i++)
		{
			itemMap.Add(((ItemType)i).ToString(), ItemListingData.DEFAULT);
		}
	}

	#region Items and Pet
	public string GetItem(ItemType type)
	{
		return itemMap[type.ToString()];
	}

	public void SetItem(ItemType type, string inventoryId)
	{
		itemMap[type.ToString()] = inventoryId;
	}

	public void SaveItems()
	{
		SaveData.instance.SetDictionary<string>(SaveKey(uid, "itemMap"), itemMap);
	}

	public void SavePet()
	{
		SaveData.instance.SetString(SaveKey(uid, "equippedPet"), equippedPet);
	}
	#endregion

	public DBGender GetGenderFromModelName()
	{
		return CharacterListingData.instance.GetGenderOfModel(modelName);
	}

	#region Stats
	/// <summary>
	/// Base stat grown to the given level.
	/// </summary>
	private float GetLevelStat(StatType type, int atLevel)
	{
		return baseStats[(int)type] * (1f + (atLevel - 1) * LEVEL_STAT_GROWTH);
	}

	/// <summary>
	/// Base stat grown to the given level, plus bought upgrades.
	/// </summary>
	private float GetComputedStat(StatType type, int atLevel)
	{
		return GetLevelStat(type, atLevel) + statUpgrades[type.ToString()] * STAT_PER_UPGRADE;
	}

	/// <summary>
	/// The stat at the character's own level (upgrades left out) as a 0..1 share of MAX_STAT_VALUE.
	/// </summary>
	public float GetCurrentLevelStatRatio(StatType type)
	{
		return Mathf.Clamp01(GetLevelStat(type, level) / MAX_STAT_VALUE);
	}

	/// <summary>
	/// The stat at the player's level, with upgrades and the player's gacha bonus.
	/// </summary>
	public float GetTotalComputedStatFromUserLevelWithGacha(StatType type)
	{
		PlayerDataController pdata = PlayerDataController.instance;
		return GetComputedStat(type, pdata.userLevel) + pdata.GetGachaStat(type);
	}

	/// <summary>
	/// As GetTotalComputedStatFromUserLevelWithGacha, plus what the equipped items (attack, health)
	/// and the equipped pet (all six stats) give.
	/// </summary>
	public float GetTotalComputedStatFromUserLevelWithGachaAndItem(StatType type)
	{
		PlayerDataController pdata = PlayerDataController.instance;
		float stat = GetTotalComputedStatFromUserLevelWithGacha(type);

		for (int i = 0; i < 6; i++)
		{
			Item item = ItemListingData.instance.GetSpecificItem(pdata.GetItemIDFromItemCharacterMap(GetItem((ItemType)i), uid));
			if (item != null)
			{
				if (type == StatType.Attack) stat += item.attack;
				if (type == StatType.Health) stat += item.health;
			}
		}

		Companion pet = PetListingData.instance.GetPetByID(pdata.GetPetIDFromPetOwners(equippedPet, uid));
		if (pet != null)
		{
			switch (type)
			{
			case StatType.Attack:	stat += pet.attack; break;
			case StatType.Defence:	stat += pet.defence; break;
			case StatType.Health:	stat += pet.health; break;
			case StatType.Stamina:	stat += pet.stamina; break;
			case StatType.Loyalty:	stat += pet.loyalty; break;
			case StatType.Bravery:	stat += pet.bravery; break;
			}
		}

		return stat;
	}

	/// <summary>
	/// Cash price of the next single upgrade of this stat.
	/// </summary>
	public float GetStatUpgradePricePartition(StatType type)
	{
		return STAT_UPGRADE_BASE_PRICE * (statUpgrades[type.ToString()] + 1);
	}

	public bool IsStatUpgradeAvailable(StatType type)
	{
		return statUpgrades[type.ToString()] < MAX_STAT_UPGRADES;
	}

	/// <summary>
	/// Adds upgrades up to MAX_STAT_UPGRADES and saves them.
	/// </summary>
	public void AddStatUpgrade(StatType type, int amount)
	{
		statUpgrades[type.ToString()] = Math.Min(statUpgrades[type.ToString()] + amount, MAX_STAT_UPGRADES);
		SaveData.instance.SetDictionary<int>(SaveKey(uid, "statUpgrades"), statUpgrades);
	}
	#endregion

	#region Saving
	public static string SaveKey(string uid, string field)
	{
		return "character_" + uid + "_" + field;
	}

	/// <summary>
	/// Stores every field, so CharacterListingData.LoadCharacter can rebuild the character.
	/// </summary>
	public void Save()
	{
		SaveData saveData = SaveData.instance;
		saveData.SetInt(SaveKey(uid, "gangIndex"), gangIndex);
		saveData.SetString(SaveKey(uid, "userName"), userName);
		saveData.SetString(SaveKey(uid, "modelName"), modelName);
		saveData.SetInt(SaveKey(uid, "level"), level);
		saveData.SetList(SaveKey(uid, "baseStats"), new List<float>(baseStats));
		saveData.SetDictionary<int>(SaveKey(uid, "statUpgrades"), statUpgrades);
		SaveItems();
		SavePet();
	}
	#endregion
}
