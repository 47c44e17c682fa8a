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

	/// <summary>
	/// The store the insufficient-cash popup's Store button leads to; set by the scene.
	/// </summary>
	public GameObject storePopup;

	private bool willShowStore;

	/// <summary>
	/// OK only closes the popup; the screen that showed it restores its own view in its close callback.
	/// </summary>
	public void OnClickInsufficientCashOK()
	{
		GenericPopupManager.instance.HidePopup();
	}

	/// <summary>
	/// The store opens once the popup has closed (OnCloseInsufficientCashPopup), not over it.
	/// </summary>
	public void OnClickInsufficientCashStore()
	{
		willShowStore = true;
		GenericPopupManager.instance.HidePopup();
	}

	public void OnCloseInsufficientCashPopup()
	{
		if (willShowStore)
		{
			willShowStore = false;
			storePopup.SetActive(true);
		}
	}

	/// <summary>
	/// Closes the pet store over the customization screen (its Back button then reloads the tab).
	/// </summary>
	public void HidePetStorePopup()
	{
		PetManager.instance.HidePetPanel();
	}
	#endregion

	#region Inspector
	/// <summary>
	/// Filled by the scene; PlayerDataController seeds its unlock flags from the values.
	/// </summary>
	public Dictionary<string, UnlockableCharacterData> unlockableCharacterDataMap = new Dictionary<string, UnlockableCharacterData>();
	#endregion

	#region Main Menu Characters
	/// <summary>
	/// A character standing on the main menu. Screens that borrow it (the gamble table) move it
	/// away and bring it back to mainMenuPos / mainMenuRot.
	/// </summary>
	public class MainMenuCharacter
	{
		public GameObject gameObject;
		public Vector3 mainMenuPos;
		public Quaternion mainMenuRot;

		private Animator _animator;
		private Animator animator
		{
			get
			{
				if(_animator == null)
				{
					_animator = gameObject.GetComponent<Animator>();
				}
				return _animator;
			}
		}

		/// <summary>
		/// Back to the main menu's idle loop.
		/// </summary>
		public void PlayAnimation()
		{
			PlayAnimation(CharacterAnimationType.Idle);
		}

		public void PlayAnimation(CharacterAnimationType animationType)
		{
			animator.SetInteger("animIndex", (int)animationType);
			animator.SetTrigger("startAnim");
		}
	}

	/// <summary>
	/// Set by the scene, in seat order.
	/// </summary>
	public List<MainMenuCharacter> mainMenuCharacters = new List<MainMenuCharacter>();

	/// <summary>
	/// Cleared while another screen (customization, gamble) is open, so taps there don't focus a
	/// main-menu character.
	/// </summary>
	public bool canSetFocus = true;
	#endregion
}
