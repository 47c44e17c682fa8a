using UnityEngine;
using System.Collections.Generic;

public class MainMenuManager : MonoSingleton<MainMenuManager>
{
	#region Nested Types
	/// <summary>
	/// Animations a main-menu character can play; TextAssets/MainMenuCharacterAnimationListing
	/// names them exactly.
	/// </summary>
	public enum CharacterAnimationType
	{
		Idle,
		Wave,
		Cheer,
		Laugh,
		Taunt,
		Sad
	}

	/// <summary>
	/// A character that can be unlocked on the main menu, keyed by name.
	/// </summary>
	public class UnlockableCharacterData
	{
		public string name;
	}
	#endregion

	#region Popups
	/// <summary>
	/// Closes the character customization screen (after its Back button saved the outfit) and lets
	/// taps focus main-menu characters again.
	/// </summary>
	public void HideCharacterCustomizationPopup()
	{
		CharacterCustomizationManager.instance.Hide();
		canSetFocus = true;
	}
	#endregion

	#region Inspector
	/// <summary>
	/// Filled by the scene; PlayerDataController seeds its unlock flags from the values.
	/// </summary>
	public Dictionary<string, UnlockableCharacterData> unlockableCharacterDataMap = new Dictionary<string, UnlockableCharacterData>();
	#endregion
}
