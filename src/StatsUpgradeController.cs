using UnityEngine;

/// <summary>
/// The stats upgrade screen. Screens opened from it (character customization, the stage's recommended
/// stat popup) work on its current character.
/// </summary>
public class StatsUpgradeController : MonoSingleton<StatsUpgradeController>
{
	public CharacterData currentCharacter;
}
