/*
 * Runs the pet store panel. It lists the pets from PetListingData and lets the player step through
 * them with arrows while a 3D cylinder turns 15 degrees per pet. For each pet it shows stats,
 * owned count and price. Awake caches UI nodes, hooks the four buttons and starts loading the 3D
 * view, which ShowPetPanel needs. The main button either buys the current pet through a confirm
 * popup or shows how to unlock it. While a popup is up the pet camera is off, and the popup close
 * callbacks turn it back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetManager : MonoBehaviour
{
	/// <summary>
	/// Holds the first PetManager to wake; later instances still set themselves up but do not
	/// replace it.
	/// </summary>
	public static PetManager instance;
	private Collider leftArrowCollider;
	private Collider rightArrowCollider;
	/// <summary>
	/// True between ShowPetPanel and HidePetPanel.
	/// </summary>
	public bool isActive = false;
	
	private GameObject petViewContainer = null;
	private GameObject petViewCamera = null;
	private Transform petCylinder = null;
	private GameObject petPanel = null;
	private UILabel setAsActivePetLabel = null;
	private UIButton backButton = null;
	private UIButton leftArrowButton = null;
	private UIButton rightArrowButton = null;
	private GameObject petDetails = null;
	private UILabel petName = null;
	private UILabel attack = null;
	private UILabel defence = null;
	private UILabel health = null;
	private UILabel stamina = null;
	private UILabel loyalty = null;
	private UILabel bravery = null;
	private UILabel specialEffectLabel = null;
	private UILabel specialEffect = null;
	private UILabel owned = null;
	private GameObject cost = null;
	private UILabel price = null;
	private GameObject cashSprite = null;
	private GameObject goldSprite = null;
	
	/// <summary>
	/// Copied from PetListingData in Awake so pets can be addressed by position; ShowPetPanel reads
	/// pets[0], so it needs at least one pet.
	/// </summary>
	private List<Companion> pets;
	private int currentPetIndex;

	private PlayerDataController _playerDataController;
	/// <summary>
	/// Resolved on first use and cached, so PlayerDataController.instance must exist by the time a
	/// pet is shown or bought.
	/// </summary>
	protected PlayerDataController playerDataController {
		get {
			return _playerDataController ?? (_playerDataController = PlayerDataController.instance);
		}
	}

	private SCAssetBundleLoader _assetBundleLoader;
	/// <summary>
	/// Looks up the scene object named AssetBundleLoader once and caches its loader component.
	/// </summary>
	protected SCAssetBundleLoader assetBundleLoader {
		get {
			return _assetBundleLoader ?? (_assetBundleLoader = GameObject.Find("AssetBundleLoader").GetComponent<SCAssetBundleLoader>());
		}
	}
	
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		
		// Paths are relative to this object; a renamed node makes Find return null and the chained
		// call throw.
		petPanel = transform.Find("PetPanel").gameObject;
		setAsActivePetLabel = transform.Find("PetPanel/BottomAnchor/SetAsActivePetButton/SetAsActivePetLabel").GetComponent<UILabel>();
		backButton = transform.Find("PetPanel/BottomAnchor/CloseButton/CloseButtonIcon").GetComponent<UIButton>();
		leftArrowButton = transform.Find("PetPanel/RightAnchor/Arrows/ArrowLeft").GetComponent<UIButton>();
		rightArrowButton = transform.Find("PetPanel/RightAnchor/Arrows/ArrowRight").GetComponent<UIButton>();
		leftArrowCollider = leftArrowButton.GetComponent<Collider>();
		rightArrowCollider = rightArrowButton.GetComponent<Collider>();
		petDetails = transform.Find("PetPanel/LeftAnchor/PetDetails").gameObject;
		petName = transform.Find("PetPanel/LeftAnchor/PetDetails/Name").GetComponent<UILabel>();
		attack = transform.Find("PetPanel/LeftAnchor/PetDetails/BonusStat/Attack").GetComponent<UILabel>();
		defence = transform.Find("PetPanel/LeftAnchor/PetDetails/BonusStat/Defence").GetComponent<UILabel>();
		health = transform.Find("PetPanel/LeftAnchor/PetDetails/BonusStat/Health").GetComponent<UILabel>();
		stamina = transform.Find("PetPanel/LeftAnchor/PetDetails/BonusStat/Stamina").GetComponent<UILabel>();
		loyalty = transform.Find("PetPanel/LeftAnchor/PetDetails/BonusStat/Loyalty").GetComponent<UILabel>();
		bravery = transform.Find("PetPanel/LeftAnchor/PetDetails/BonusStat/Bravery").GetComponent<UILabel>();
		specialEffectLabel = transform.Find("PetPanel/LeftAnchor/PetDetails/SpecialEffectLabel").GetComponent<UILabel>();
		specialEffect = transform.Find("PetPanel/LeftAnchor/PetDetails/SpecialEffectLabel/SpecialEffect").GetComponent<UILabel>();
		owned = transform.Find("PetPanel/LeftAnchor/PetDetails/OwnedLabel/Owned").GetComponent<UILabel>();
		cost = transform.Find("PetPanel/LeftAnchor/PetDetails/Cost").gameObject;
		price = transform.Find("PetPanel/LeftAnchor/PetDetails/Cost/Price").GetComponent<UILabel>();
		goldSprite = transform.Find("PetPanel/LeftAnchor/PetDetails/Cost/GoldSprite").gameObject;
		cashSprite = transform.Find("PetPanel/LeftAnchor/PetDetails/Cost/CashSprite").gameObject;
		pets = new List<Companion>(PetListingData.instance.GetPets().Values);
		
		// Each handler added here is removed in OnDestroy from the same button list, so both
		// places must change together.
		EventDelegate.Add(setAsActivePetLabel.GetComponent<UIButton>().onClick, OnClickSetAsActivePet);
		EventDelegate.Add(backButton.onClick, OnClickBack);
		EventDelegate.Add(leftArrowButton.onClick, OnClickLeft);
		EventDelegate.Add(rightArrowButton.onClick, OnClickRight);
		
		// petViewContainer, petViewCamera and petCylinder stay null until this coroutine finishes.
		StartCoroutine(LoadPetManagerView());
	}
	
	private void OnDestroy()
	{
		EventDelegate.Remove(setAsActivePetLabel.GetComponent<UIButton>().onClick, OnClickSetAsActivePet);
		EventDelegate.Remove(backButton.onClick, OnClickBack);
		EventDelegate.Remove(leftArrowButton.onClick, OnClickLeft);
		EventDelegate.Remove(rightArrowButton.onClick, OnClickRight);
	}
	
	#region Views
	
	private IEnumerator LoadPetManagerView()
	{		
		// Waits for the bundle load; OnPetManagerViewLoaded instantiates the prefab before the
		// lookup below.
		yield return StartCoroutine(assetBundleLoader.LoadPrefab("pet-manager-view-bundle", "PetManagerView", OnPetManagerViewLoaded));
		
		// Lets the frame end before searching the scene for the new instance.
		yield return new WaitForEndOfFrame();
		
		// Unity names instantiated copies with a (Clone) suffix, which is how the instance made in
		// OnPetManagerViewLoaded is found.
		petViewContainer = GameObject.Find("PetManagerView(Clone)").transform.Find("Container").gameObject;
		petViewCamera = petViewContainer.transform.Find("Camera").gameObject;
		
		petCylinder = petViewContainer.transform.Find("Cylinder");
	}
	
	private void OnPetManagerViewLoaded(GameObject prefab)
	{
		GameObject.Instantiate(prefab);
	}
	
	#endregion
	
	#region Show/Hide Popup
	
	/// <summary>
	/// Needs LoadPetManagerView to have finished. Starting at index 0 with zero rotation keeps the
	/// cylinder's angle at 15 degrees times currentPetIndex, e.g. index 3 is 45 degrees.
	/// </summary>
	public void ShowPetPanel()
	{
		isActive = true;
		
		petViewContainer.SetActive(true);
		petPanel.gameObject.SetActive(true);
		
		// The customization camera is off while the pet view is up; HidePetPanel turns it back on.
		CharacterCustomizationManager.instance.characterCustomizationViewCamera.enabled = false;

		currentPetIndex = 0;
		petCylinder.rotation = Quaternion.identity;
		SetPetDetails(pets[currentPetIndex]);

		UpdateArrows();
		UpdateSetActivePetButton();
	}
	
	public void HidePetPanel()
	{
		isActive = false;
		
		petViewContainer.SetActive(false);
		petPanel.gameObject.SetActive(false);
		
		CharacterCustomizationManager.instance.characterCustomizationViewCamera.enabled = true;
	}
	
	/// <summary>
	/// The price block reads pets[currentPetIndex] through CheckIfCanBuy, not the argument, so
	/// callers set the index to this pet first.
	/// </summary>
	public void SetPetDetails(Companion pet)
	{
		petDetails.SetActive(true);

		petName.text = Localization.Get(pet.name);
		// n0 gives grouped digits without decimals, for example 1234 shows as 1,234 in an English
		// culture.
		attack.text = pet.attack.ToString("n0");
		defence.text = pet.defence.ToString("n0");
		health.text = pet.health.ToString("n0");
		stamina.text = pet.stamina.ToString("n0");
		loyalty.text = pet.loyalty.ToString("n0");
		bravery.text = pet.bravery.ToString("n0");

		// An empty effect or the literal NA hides the whole effect row.
		if (!string.IsNullOrEmpty(pet.specialEffect) && pet.specialEffect != "NA")
		{
			specialEffectLabel.gameObject.SetActive(true);
			
			var specialEffectLocalized = Localization.Get(pet.name + "Effect");
			
			// A result equal to the key is treated as a missing translation, so the raw
			// specialEffect text is shown instead.
			if (specialEffectLocalized == pet.name + "Effect")
			{
				specialEffect.text = pet.specialEffect;
			}
			else
			{
				specialEffect.text = specialEffectLocalized;
			}
		}
		else
		{
			specialEffectLabel.gameObject.SetActive(false);
		}
		
		// Also refreshes after a purchase, since BuySuccess calls this method again.
		owned.text = playerDataController.CountSpecificKindOfPetOwned(pet.id).ToString();
		
		if (CheckIfCanBuy())
		{
			cost.SetActive(true);
			
			// Cash wins when both prices are positive; c0 formats as currency with no decimal
			// places.
			if (pet.costCash > 0)
			{
				cashSprite.SetActive(true);
				goldSprite.SetActive(false);
				
				price.text = pet.costCash.ToString("c0");
			}
			else if (pet.costGold > 0)
			{
				cashSprite.SetActive(false);
				goldSprite.SetActive(true);
				
				price.text = pet.costGold.ToString("n0");
			}
		}
		else
		{
			cost.SetActive(false);
		}
	}

	private void RotateLeft()
	{
		// Snaps instantly by 15 degrees, so OnFinishRotation runs in the same call.
		petCylinder.transform.rotation = Quaternion.Euler(new Vector3(0, petCylinder.transform.eulerAngles.y - 15, 0));

		OnFinishRotation();
	}
	
	private void RotateRight()
	{
		petCylinder.transform.rotation = Quaternion.Euler(new Vector3(0, petCylinder.transform.eulerAngles.y + 15, 0));

		OnFinishRotation();
	}

	private void EnableArrowsCollider(bool enabled)
	{
		leftArrowCollider.enabled = enabled;
		rightArrowCollider.enabled = enabled;
	}

	/// <summary>
	/// With 4 pets, index 0 hides the left arrow and index 3 hides the right; a single pet hides
	/// both.
	/// </summary>
	private void UpdateArrows()
	{
		if (currentPetIndex - 1 < 0)
		{
			leftArrowButton.gameObject.SetActive(false);
		}
		else
		{
			leftArrowButton.gameObject.SetActive(true);
		}
		
		if (currentPetIndex + 1 >= pets.Count)
		{
			rightArrowButton.gameObject.SetActive(false);
		}
		else
		{
			rightArrowButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Pets with a cash or gold price show Buy; pets with neither show Unlock.
	/// </summary>
	private void UpdateSetActivePetButton()
	{
		if (CheckIfCanBuy())
		{
			setAsActivePetLabel.text = Localization.Get("Buy");
		}
		else
		{
			setAsActivePetLabel.text = Localization.Get("Unlock");
		}
	}
	
	private bool CheckIfPetIsOwned()
	{
		return playerDataController.IsKindOfPetOwned(pets[currentPetIndex].id);
	}
	
	/// <summary>
	/// Both prices at zero means the pet can only be unlocked, not bought.
	/// </summary>
	private bool CheckIfCanBuy()
	{
		return pets[currentPetIndex].costCash > 0 || pets[currentPetIndex].costGold > 0;
	}
	
	private void Buy()
	{
		// Both balances must cover both prices; e.g. costCash 500 with cash 300 goes to the else
		// branch.
		if (playerDataController.cash >= pets[currentPetIndex].costCash && playerDataController.gold >= pets[currentPetIndex].costGold)
		{
			string content;

			if (pets[currentPetIndex].costCash > 0)
			{
				content = Localization.Get("Buy") + " " + pets[currentPetIndex].name + " " + Localization.Get("For") + " " + pets[currentPetIndex].costCash.ToString("c0");
			}
			else
			{
				content = Localization.Get("Buy") + " " + pets[currentPetIndex].name + " " + Localization.Get("For") + " "  + pets[currentPetIndex].costGold + " " + Localization.Get("Gold");
			}

			// Hidden while the popup shows; OnBuyConfirmationPopupClosed restores it.
			petViewCamera.SetActive(false);

			GenericPopupManager.instance.ShowGenericYesNoPopup(
				Localization.Get("BuyPet"),
				content,
				OnClickBuyConfirmationYes,
				null,
				OnBuyConfirmationPopupClosed,
				0.1f
			);
		}
		else
		{
			// When both balances fall short, only the cash message is shown because of the
			// else-if.
			if (playerDataController.cash < pets[currentPetIndex].costCash)
			{
				petViewCamera.SetActive(false);

				GenericPopupManager.instance.ShowGenericOKPopup(
					Localization.Get("InsufficientCash"),
					Localization.Get("YouNeed") + " " + pets[currentPetIndex].costCash.ToString("c0") + " " + pets[currentPetIndex].name,
					Color.red,
					null,
					OnPopupOKClosed,
					0.1f
				);

				Debug.LogError("Insufficient Cash");
			}
			else if (playerDataController.gold < pets[currentPetIndex].costGold)
			{
				petViewCamera.SetActive(false);

				GenericPopupManager.instance.ShowGenericOKPopup(
					Localization.Get("InsufficientGold"),
					Localization.Get("YouNeed") + " " + pets[currentPetIndex].costGold + Localization.Get("Gold")+ " " + pets[currentPetIndex].name,
					Color.red,
					null,
					OnPopupOKClosed,
					0.1f
				);
				
				Debug.LogError("Insufficient Gold");
			}
		}
	}
	
	/// <summary>
	/// Reached only from OnBuyConfirmationPopupClosed after Yes. Both prices are subtracted, the
	/// one not charged being zero.
	/// </summary>
	private void BuySuccess()
	{
		playerDataController.cash -= pets[currentPetIndex].costCash;
		playerDataController.gold -= pets[currentPetIndex].costGold;
		playerDataController.AddPet(pets[currentPetIndex].id);
		// Saved right after adding so the new pet is stored.
		playerDataController.SaveOwnedPets();

		HeaderScript.instance.UpdateCash();
		// Re-renders details so the Owned count includes the new pet.
		SetPetDetails(pets[currentPetIndex]);

		// SetPetDetails leaves the camera alone, so it is hidden again here for the reward popup;
		// OnPopupOKClosed restores it.
		petViewCamera.SetActive(false);
		
		// Collects the positive bonuses as a comma-separated list, e.g. attack 5 and health 10
		// give "Attack + 5, Health + 10"; zero stats are left out.
		string message = string.Empty;
		
		if (pets[currentPetIndex].attack > 0)
		{
			message += Localization.Get("Attack") + " + " + pets[currentPetIndex].attack;
		}
		
		if (pets[currentPetIndex].defence > 0)
		{
			if (message != string.Empty)
			{
				message += ", ";
			}
			
			message += Localization.Get("Defence") + " + " + pets[currentPetIndex].defence;
		}
		
		if (pets[currentPetIndex].health > 0)
		{
			if (message != string.Empty)
			{
				message += ", ";
			}
			
			message += Localization.Get("Health") + " + " + pets[currentPetIndex].health;
		}
		
		if (pets[currentPetIndex].stamina > 0)
		{
			if (message != string.Empty)
			{
				message += ", ";
			}
			
			message += Localization.Get("Stamina") + " + " + pets[currentPetIndex].stamina;
		}
		
		if (pets[currentPetIndex].loyalty > 0)
		{
			if (message != string.Empty)
			{
				message += ", ";
			}
			
			message += Localization.Get("Loyalty") + " + " + pets[currentPetIndex].loyalty;
		}
		
		if (pets[currentPetIndex].bravery > 0)
		{
			if (message != string.Empty)
			{
				message += ", ";
			}
			
			message += Localization.Get("Bravery") + " + " + pets[currentPetIndex].bravery;
		}
		
		if (!string.IsNullOrEmpty(pets[currentPetIndex].specialEffect) && pets[currentPetIndex].specialEffect != "NA")
		{
			if (message != string.Empty)
			{
				message += ", ";
			}
			
			string specialEffectLocalized = Localization.Get(pets[currentPetIndex].name + "Effect");
			
			if (specialEffectLocalized == pets[currentPetIndex].name + "Effect")
			{
				message += pets[currentPetIndex].specialEffect;
			}
			else
			{
				message += specialEffectLocalized;
			}
		}
		
		GenericPopupManager.instance.ShowDailyRewardClaimWithSpritePopup(
			Localization.Get("ReceivedPet"),
			Localization.Get("AcquiredPet"),
			Localization.Get(pets[currentPetIndex].name),
			message,
			pets[currentPetIndex].GetSprite(),
			0.1f,
			OnPopupOKClosed
		);
	}
	
	#endregion
	
	#region Callbacks
	
	/// <summary>
	/// Runs right after each rotation snap: re-enables the arrows disabled by the click and
	/// refreshes the panel for the new index.
	/// </summary>
	private void OnFinishRotation()
	{
		SetPetDetails(pets[currentPetIndex]);

		EnableArrowsCollider(true);
		UpdateArrows();
		UpdateSetActivePetButton();
	}
	
	public void OnClickLeft()
	{
		AudioManager.instance.play_sfx(
			"Audio/SFX/Button1",
			Vector3.zero,
			1.0f
		);
		
		// Hidden arrows normally prevent this; the guard still keeps the index at or above zero.
		if (currentPetIndex - 1 < 0)
		{
			Debug.LogError("Out of bounds");
			return;
		}
		
		currentPetIndex--;
		// Arrows and details stay off until OnFinishRotation, reached through RotateLeft, turns
		// them back on.
		EnableArrowsCollider(false);
		petDetails.SetActive(false);
		RotateLeft();
	}
	
	public void OnClickRight()
	{
		AudioManager.instance.play_sfx(
			"Audio/SFX/Button1",
			Vector3.zero,
			1.0f
		);

		// Keeps the index at or below pets.Count - 1.
		if (currentPetIndex + 1 >= pets.Count)
		{
			Debug.LogError("Out of bounds");
			return;
		}
		
		currentPetIndex++;
		EnableArrowsCollider(false);
		petDetails.SetActive(false);
		RotateRight();
	}

	/// <summary>
	/// Buys when the pet has a price, otherwise shows its unlockMethod text in an OK popup.
	/// </summary>
	public void OnClickSetAsActivePet()
	{
		AudioManager.instance.play_sfx(
			"Audio/SFX/Button1",
			Vector3.zero,
			1.0f
		);

		if (CheckIfCanBuy())
		{
			Buy();
		}
		else
		{
			petViewCamera.SetActive(false);

			GenericPopupManager.instance.ShowGenericOKPopup(
				Localization.Get("UnlockMethod"),
				pets[currentPetIndex].unlockMethod,
				Color.red,
				null,
				OnPopupOKClosed,
				0.1f
			);
		}
	}

	public void OnClickBack()
	{
		AudioManager.instance.play_sfx(
			"Audio/SFX/Button1",
			Vector3.zero,
			1.0f
		);

		// The back button closes through MainMenuManager rather than calling HidePetPanel here.
		MainMenuManager.instance.HidePetStorePopup();
		CharacterCustomizationManager.instance.ReloadActiveTab();
	}
	
	#region Popup Callbacks
	
	/// <summary>
	/// Set only by the Yes button and cleared before BuySuccess, so closing the confirm popup any
	/// other way buys nothing.
	/// </summary>
	private bool willBuyPet = false;
	
	private void OnClickBuyConfirmationYes()
	{
		willBuyPet = true;
		// The purchase waits for OnBuyConfirmationPopupClosed, which checks the flag set here.
		GenericPopupManager.instance.HidePopup();
	}

	private void OnBuyConfirmationPopupClosed()
	{
		petViewCamera.SetActive(true);

		if (willBuyPet)
		{
			// Cleared first so a later close cannot buy the pet a second time.
			willBuyPet = false;
			BuySuccess();
		}
	}
	
	/// <summary>
	/// Shared close handler for the OK and reward popups; restores the pet camera hidden before
	/// each popup opened.
	/// </summary>
	private void OnPopupOKClosed()
	{
		petViewCamera.SetActive(true);

		GenericPopupManager.instance.HidePopup();
	}
	
	#endregion
	
	#endregion
}
