/// <summary>
/// Gender of a character model; parsed by name from TextAssets/NameListing and TextAssets/CharacterListing.
/// </summary>
public enum DBGender
{
	Male,
	Female
}
