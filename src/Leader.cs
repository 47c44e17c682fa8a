/// <summary>
/// The gang leaders, by gang index (the order of TextAssets/CharacterListing). Team buttons keep one
/// as their GangID and cast it to the index.
/// </summary>
public enum Leader
{
	Alex,
	Tyler,
	Joey,
	Jiro,
	Allie,
	Zodiac,
	Joe,
	Jose,
	Oscar,
	Jollie,
	Patrick,
	Mother,
	Cat,
	Ninja
}
