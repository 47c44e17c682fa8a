/*
 * Builds the equipment catalog from a comma-separated resource when the singleton is first read,
 * and answers lookups by id, by type and by inventory, plus random picks for generated characters.
 * Each row fills an Item through its constructor and then through SetItemEffects. Inventories map
 * inventory ids to item ids, and lookups through them return clones that carry the inventory id,
 * leaving catalog entries untouched. The constants name event items and set bonus values used by
 * random selection and rewards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class ItemListingData : MonoBehaviour
{
  private const string TEXTASSET_PATH = "TextAssets/ItemListing";
  private const char DELIMITER = ',';
  public const string DEFAULT = "Default";
  public const string NOT_EQUIPPED = "NE";
  public const string NOT_APPLICABLE = "NA";
  public const string SANTA_HAT = "HG0001";
  public const string BATMAN_HEADGEAR = "HG0010";
  public const string BATMAN_UPPERBODY = "UB0010";
  public const string BATMAN_LOWERBODY = "LB0010";
  public const string BATMAN_FOOTGEAR = "FG0010";
  public const string PUMPKIN_HEADGEAR = "HG0011";
  public const string DRACULA_UPPERBODY = "UB0011";
  public const string DRACULA_LOWERBODY = "LB0011";
  public const string DRACULA_FOOTGEAR = "FG0011";
  public const float CYBORG_SET_DAMAGE_REDUCTION = 0.2f;
  public const float BATMAN_SET_SPECIAL_ATK_MULTIPLIER = 0.3f;
  public const float DRACULA_SET_LIFE_STEAL = 0.1f;
  private SaveData _saveData;
  
  private Dictionary<string, Item> items = new Dictionary<string, Item>();
  
  #region Static Members
  /// <summary>
  /// The default instance for ItemListingData.
  /// </summary>
  private static ItemListingData _instance = null;
  public static ItemListingData instance 
  { 
    get { return _instance ?? (_instance = new ItemListingData()); }
    set { _instance = value; }
  }
  #endregion
  
  #region Properties
  protected SaveData saveData 
  { 
    get { return _saveData ?? (_saveData = SaveData.instance); }
  }
  #endregion

  #region Constructors
  private ItemListingData()
  {
    Initialize();
  }
  #endregion
  
  // Initialize the member fields
  private void Initialize()
  {
    TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset; 
    string[] lines = textAsset.text.Split('\n');
    
    // Start at 1 to skip header line
    for (int i = 1; i < lines.Length; ++i) 
    {
      // Blank lines, such as the one after a trailing newline, are skipped so they never reach the
      // parsers.
      if(string.IsNullOrEmpty(lines[i])) continue;
      
      string[] values = lines[i].Split(DELIMITER);
      // The type column matches ItemType names case-insensitively.
      ItemType type = (ItemType)Enum.Parse(typeof(ItemType), values[2], true);
      Item item = new Item(
        values[0], 
        values[1], 
        type, 
        values[3], 
        values[4], 
        values[5], 
        values[6],
        int.Parse(values[7]),
        values[8],
        values[9],
        values[10],
        values[11]
      );
      
      // Effect numbers parse with the invariant culture so a decimal point reads the same in every
      // device locale. The two text columns turn a literal backslash-n into a real line break.
      item.SetItemEffects(
        float.Parse(values[12], CultureInfo.InvariantCulture),
        float.Parse(values[13], CultureInfo.InvariantCulture),
        float.Parse(values[14], CultureInfo.InvariantCulture),
        values[15].Replace(@"\n", "\n"),
        values[16],
        values[17],
        values[18].Replace(@"\n", "\n")
      );
      
      // Ids must be unique, because a repeated id in the file makes Add throw.
      items.Add(values[0], item);
    }
  }
  
  /// <summary>
  /// Get all items.
  /// </summary>
  public Dictionary<string, Item> GetItems()
  {
    return items;
  }
  
  /// <summary>
  /// Get all the items of specific type.
  /// </summary>
  public Dictionary<string, Item> GetTypeSpecificItems(ItemType type)
  {
    // A new dictionary is built on each call, so callers may change it without altering the
    // catalog, though the Item objects inside are the catalog's own.
    Dictionary<string, Item> typedItems = new Dictionary<string, Item>();
    
    foreach (KeyValuePair<string, Item> pair in items)
    {
      if (pair.Value.type == type)
      {
        typedItems.Add(pair.Key, pair.Value);
      }
    }
    
    return typedItems;
  }
  
  /// <summary>
  /// Get a specific item.
  /// </summary>
  /// <param name="id">Item ID.</param>
  /// <returns>The retrieved item.</returns> 
  public Item GetSpecificItem(string id)
  {
    // Unknown ids give null rather than throwing.
    if (items.ContainsKey(id)) { return items[id]; }
    return null;
  }
  
  /// <summary>
  /// Get all the items of specific type from an inventory.
  /// </summary>
  /// <param name="inventory">Inventory ID to item ID map.</param>
  /// <param name="type">Item type.</param>
  /// <returns>The retrieved items.</returns> 
  public Dictionary<string, Item> GetTypeSpecificItemsFromInventory(Dictionary<string, string> inventory, ItemType type)
  {
    Dictionary<string, Item> typedItems = new Dictionary<string, Item>();
    
    foreach (KeyValuePair<string, string> pair in inventory)
    {
      // Each inventory entry gets its own copy so inventoryId can be set per owned instance. Two
      // inventory slots holding the same item id yield two separate Items.
      Item clonedItem = new Item();
      // Every inventory value must be a catalog id, since GetSpecificItem returns null for others
      // and Clone reads fields from its argument.
      clonedItem.Clone(GetSpecificItem(pair.Value));
      if (clonedItem.type == type)
      {
        clonedItem.inventoryId = pair.Key;
        typedItems.Add(pair.Key, clonedItem);
      }
    }
    
    return typedItems;
  }
  
  /// <summary>
  /// Get a random item.
  /// </summary>
  /// <returns>The retrieved item.</returns> 
  public Item GetRandomItem()
  {
    // Event items are taken out so ordinary drops never include them. Batman pieces stay in the
    // pool.
    List<string> keys = new List<string>(items.Keys);
	keys.Remove(SANTA_HAT);
    keys.Remove(PUMPKIN_HEADGEAR);
    keys.Remove(DRACULA_UPPERBODY);
    keys.Remove(DRACULA_LOWERBODY);
    keys.Remove(DRACULA_FOOTGEAR);
    
    // During the Halloween event the three Dracula pieces come back with weight. With 40 remaining
    // keys, (int)(40 * 0.3f) is 12, so 36 extra entries make a 76-entry list in which a Dracula
    // piece comes up 36 times in 76.
    if (PlayerDataController.instance.isHalloweenEvent)
    {
      int weightCount = (int)(keys.Count * BATMAN_SET_SPECIAL_ATK_MULTIPLIER);
      for (int i = 0; i < weightCount; i ++)
      {
        keys.Add(DRACULA_UPPERBODY);
        keys.Add(DRACULA_LOWERBODY);
        keys.Add(DRACULA_FOOTGEAR);
      }
    }
    
    // Random.Range with int bounds excludes the upper bound, so every index drawn is valid as long
    // as the pool is not empty.
    string key = keys[UnityEngine.Random.Range(0, keys.Count)];
    return items[key];
  }  
  
  /// <summary>
  /// Get a random item of specific type.
  /// </summary>
  public Item GetRandomItem(ItemType type)
  {
    // Same exclusions as the untyped overload but with no Halloween weighting, so Dracula pieces
    // never come from this overload.
    List<string> keys = new List<string>(GetTypeSpecificItems(type).Keys);
	keys.Remove(SANTA_HAT);
    keys.Remove(PUMPKIN_HEADGEAR);
    keys.Remove(DRACULA_UPPERBODY);
    keys.Remove(DRACULA_LOWERBODY);
    keys.Remove(DRACULA_FOOTGEAR);
    string key = keys[UnityEngine.Random.Range(0, keys.Count)];
    
    while (key == SANTA_HAT)
    {
      key = keys[UnityEngine.Random.Range(0, keys.Count)];
    }
    
    return items[key];
  }
  
  /// <summary>
  /// Set random items to character to be set as enemy or mayor team.
  /// </summary>
  public void SetRandomItemsToCharacter(CharacterData cdata)
  {
    // Each slot independently gets a random item of its type about one time in four (Random.value
    // above 0.75) and DEFAULT otherwise.
    cdata.itemMap[ItemType.Headgear.ToString()] = UnityEngine.Random.value > 0.75f ? GetRandomItem(ItemType.Headgear).id : DEFAULT;
    cdata.itemMap[ItemType.UpperBody.ToString()] = UnityEngine.Random.value > 0.75f ? GetRandomItem(ItemType.UpperBody).id : DEFAULT;
    cdata.itemMap[ItemType.LowerBody.ToString()] = UnityEngine.Random.value > 0.75f ? GetRandomItem(ItemType.LowerBody).id : DEFAULT;
    cdata.itemMap[ItemType.Footgear.ToString()] = UnityEngine.Random.value > 0.75f ? GetRandomItem(ItemType.Footgear).id : DEFAULT;
  }
  
  public bool CheckIfSantaHatExistsInFieldMembers(Dictionary<string, string> inventory, List<CBaseCharacterController> fieldMembers)
  {
    for (int i = 0; i < fieldMembers.Count; i ++)
    {
      // The headgear slot holds an inventory id, which is mapped through inventory to an item id
      // before it is compared with SANTA_HAT. DEFAULT and ids absent from inventory are passed
      // over.
      string inventoryId = fieldMembers[i].cdata.itemMap[ItemType.Headgear.ToString()];
      if (inventoryId == DEFAULT) { continue; }
      
      if (inventory.ContainsKey(inventoryId))
      {
        string id = inventory[inventoryId];
        if (id == SANTA_HAT) { return true; }
      }
    }
    
    return false;
  }
  
  public int ApplySantaHatGoldBonus(int baseReward)
  {
    // Adds ten percent and rounds to the nearest whole number, so 100 becomes 110.
    return Mathf.RoundToInt(baseReward * 1.1f);
  }
  
  public bool CheckSet(params string[] setIDs)
  {
    // True only when at least two ids are given and every one equals the first. A single id or
    // none gives false.
    if (setIDs.Length < 2) { return false; }
    
    for (int i = 1; i < setIDs.Length; i ++)
    {
      if (setIDs[0] != setIDs[i]) { return false; }
    }
    
    return true;
  }
}

/// <summary>
/// Catalog entry for one wearable item. Identity, visuals and UMA slot data come from the
/// constructor, and combat stats and set data come from SetItemEffects.
/// </summary>
public class Item
{
  public string inventoryId;
  public string id;
  public string name;
  public ItemType type;
  public string prefabName;
  public string shopSpriteName;
  public string materialName;
  public string materialPath;
  public UMACharacterSlotRecipe slotRecipe;
  public string specialConditions;
  public string assetBundleName;
  
  public float attack;
  public float health;
  public float critical;
  public string specialEffect;
  
  public string setID;
  public string setName;
  public string setEffect;
  
  public Item() {}
  
  public Item(string id, string name, ItemType type, string prefabName, string shopSpriteName, string materialName, string materialPath, int slotNumber, string slotName, string slotOverlay, string specialConditions, string assetBundleName)
  {
    this.id = id;
    this.name = name;
    this.type = type;
    this.prefabName = prefabName;
    this.shopSpriteName = shopSpriteName;
    this.materialName = materialName;
    this.materialPath = materialPath;
    slotRecipe = new UMACharacterSlotRecipe(slotNumber, slotName, slotOverlay);
    this.specialConditions = specialConditions;
    this.assetBundleName = assetBundleName;
  }
  
  /// <summary>
  /// Localized texts are looked up by key: the item id for the name, the id plus "SE" for the
  /// special effect, and the same pattern on setID for the set texts.
  /// </summary>
  public string localizedName { get { return Localization.Get(id); } }
  public string localizedSpecialEffect { get { return Localization.Get(id + "SE"); } }
  public string localizedSetName { get { return Localization.Get(setID); } }
  public string localizedSetEffect { get { return Localization.Get(setID + "SE"); } }
  
  public void SetItemEffects(
    float attack, 
    float health, 
    float critical, 
    string specialEffect, 
    string setID, 
    string setName, 
    string setEffect
  )
  {
    this.attack = attack;
    this.health = health;
    this.critical = critical;
    this.specialEffect = specialEffect;
    this.setID = setID;
    this.setName = setName;
    this.setEffect = setEffect;
  }
  
  /// <summary>
  /// Copies every catalog field except inventoryId and assetBundleName, which keep their current
  /// values on this object.
  /// </summary>
  public void Clone(Item item)
  {
    id = item.id;
    name = item.name;
    type = item.type;
    prefabName = item.prefabName;
    shopSpriteName = item.shopSpriteName;
    materialName = item.materialName;
    materialPath = item.materialPath;
    slotRecipe = item.slotRecipe;
    attack = item.attack;
    health = item.health;
    critical = item.critical;
    specialEffect = item.specialEffect;
    setID = item.setID;
    setName = item.setName;
    setEffect = item.setEffect;
    specialConditions = item.specialConditions;
  }
  
  public Material GetMaterial()
  {
    // Loads a Material from Resources with materialPath and materialName joined with no separator,
    // so a folder path must end with its own slash.
    return Resources.Load<Material>(materialPath + materialName);
  }
}
