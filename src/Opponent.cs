using System.Collections.Generic;

/// <summary>
/// A multiplayer opponent and the team it fields.
/// </summary>
public class Opponent
{
	public List<CharacterData> team = new List<CharacterData>();
}
