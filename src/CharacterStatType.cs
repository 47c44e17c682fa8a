/// <summary>
/// Troop stat profile of a random character. The first five values are drawn at random, and each
/// one is a row of TextAssets/RandomCharacterStatListing (parsed case-sensitively).
/// </summary>
public enum CharacterStatType
{
	Balanced,
	Brawler,
	Tank,
	Runner,
	Loyalist
}
