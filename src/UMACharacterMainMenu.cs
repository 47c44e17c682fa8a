using UnityEngine;

/// <summary>
/// The UMA character made for the main menu.
/// </summary>
public class UMACharacterMainMenu : UMACharacter
{
}
