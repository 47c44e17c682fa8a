using UnityEngine;

/// <summary>
/// The UMA character made for fights (players and enemies).
/// </summary>
public class UMACharacterGameScene : UMACharacter
{
}
