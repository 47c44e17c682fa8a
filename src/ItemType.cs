/// <summary>
/// Equipment slots. The first six values are the slot keys of CharacterData.itemMap (by name);
/// pets have their own slot. Parsed case-insensitively from TextAssets/ItemListing.
/// </summary>
public enum ItemType
{
	Headgear,
	UpperBody,
	LowerBody,
	Footgear,
	Tattoo,
	Accessory
}
