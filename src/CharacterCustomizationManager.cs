/*
 * Runs the character customization screen: it shows the current character as a UMA model, lists
 * the player's owned headgear, upper body, lower body, footgear and pets in tabs, and lets the
 * player equip or remove them. Opening the screen starts a coroutine that loads the assets for the
 * owned items, builds the character, then fills the headgear tab. Each tab lazily builds one
 * display per distinct item id and caches the inventory entries it listed, adding new entries when
 * the inventory count grows. The slot map currentCharacterItems tracks the display equipped per
 * slot, and leaving through the back button writes the choices to the character data, inventory
 * map and pet owners. Disabling the screen destroys the character model and clears the slot map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterCustomizationManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it pointing at the first.
	/// </summary>
	public static CharacterCustomizationManager instance;
	/// <summary>
	/// Inspector values for these references are overwritten in Awake by fixed child-path lookups
	/// and Resources loads.
	/// </summary>
	public GameObject characterCustomizationView;
	public Camera characterCustomizationViewCamera;
	/// <summary>
	/// Points at the transform of the spawned UMA model under the view container; OnDisable and
	/// SetCurrentCharacter destroy it, and ShowHeadgears does nothing while it is null.
	/// </summary>
	[HideInInspector]
	public Transform currentCharacter;
	[HideInInspector]
	public CharacterData currentCharacterData;
	[HideInInspector]
	public UMACharacter currentUMACharacter;
	public ItemPreviewPanel previewPanel;
	public ItemToCharacterStatDetailsPanel itemToCharacterStatDetailsPanel;
	public GameObject comingSoonOverlay;
	public UILabel itemGachaButton;
	public GameObject petStoreButton;
	public GameObject spinner;
	[HideInInspector]
	public bool isLoading;

	//Tabs
	public GameObject headgearTab;
	public UILabel headgearTabLabel;
	public GameObject headgearsContainer;
	public GameObject itemDisplayHeadgearPrefab;
	/// <summary>
	/// Display lists persist across enable and disable, since OnDisable destroys only the model and
	/// its attachments, so reopening the screen reuses the displays already built.
	/// </summary>
	public List<ItemDisplayHeadgear> itemDisplayHeadgears = new List<ItemDisplayHeadgear>();

	public GameObject upperBodyTab;
	public UILabel upperBodyTabLabel;
	public GameObject upperBodyContainer;
	public GameObject itemDisplayUpperBodyPrefab;
	public List<ItemDisplayUpperBody> itemDisplayUpperBodies = new List<ItemDisplayUpperBody>();

	public GameObject lowerBodyTab;
	public UILabel lowerBodyTabLabel;
	public GameObject lowerBodyContainer;
	public GameObject itemDisplayLowerBodyPrefab;
	public List<ItemDisplayLowerBody> itemDisplayLowerBodies = new List<ItemDisplayLowerBody>();

	public GameObject footgearTab;
	public UILabel footgearTabLabel;
	public GameObject footgearsContainer;
	public GameObject itemDisplayFootgearPrefab;
	public List<ItemDisplayFootgear> itemDisplayFootgears = new List<ItemDisplayFootgear>();

	public GameObject petTab;
	public UILabel petTabLabel;
	public GameObject petsContainer;
	public GameObject itemDisplayPetPrefab;
	public List<ItemDisplayPet> itemDisplayPets = new List<ItemDisplayPet>();


	/// <summary>
	/// Only one tab is shown at a time; HideActiveTab and the Show methods switch between them, and
	/// the per-tab Unequip overload picks its slot from this value.
	/// </summary>
	public enum ActiveTab
	{
		Headgear,
		UpperBody,
		LowerBody,
		Footgear,
		Pet
	}

	/// <summary>
	/// Starts as Headgear, the enum's zero value, so HideActiveTab before any Show call targets the
	/// headgear container.
	/// </summary>
	private ActiveTab activeTab;
	/// <summary>
	/// Cached per-tab listings of inventory entries; null until the tab is first shown, then
	/// refreshed only when the inventory count for that type grows past the cached count.
	/// </summary>
	private Dictionary<string, Item> itemsHeadgear, itemsUpperBody, itemsLowerBody, itemsFootgear;
	private Dictionary<string, Companion> itemsPet;

	private ItemListingData _itemListing;
	/// <summary>
	/// Fetches the listing singleton on first access and keeps it, so a listing created later than
	/// that first access is not picked up.
	/// </summary>
	protected ItemListingData itemListing
	{
		get { return _itemListing ?? (_itemListing = ItemListingData.instance); }
	}

	private Dictionary<string, Item> _items;
	/// <summary>
	/// Awake fills this cache directly, so the lazy branch only matters if it is read before Awake
	/// runs.
	/// </summary>
	protected Dictionary<string, Item> items
	{
		get { return _items ?? (_items = itemListing.GetItems()); }
	}
	/// <summary>
	/// Passes through to PlayerDataController on every access; values are item ids, keyed by
	/// inventory entry, as LoadRequiredAssets looks up item.Value with GetSpecificItem.
	/// </summary>
	protected Dictionary<string, string> inventory
	{
		get { return playerDataController.inventory; }
	}
	protected Dictionary<string, string> itemCharacterMap
	{
		get { return playerDataController.itemCharacterMap; }
	}

	private Dictionary<string, ItemDisplay> _currentCharacterItems; //string is itemtype
	/// <summary>
	/// Slot key to the display currently equipped there, or null for an empty slot.
	/// </summary>
	public Dictionary<string, ItemDisplay> currentCharacterItems
	{
		get
		{
			if (_currentCharacterItems == null)
			{
				_currentCharacterItems = new Dictionary<string, ItemDisplay>();
				// Keys are the names of ItemType values 0 through 5, the same range OnDisable and
				// SaveCurrentCharacterEquippedItemsOnInventory loop over, so all three must change
				// together.
				for (int i = 0; i < 6; i++)
				{
					_currentCharacterItems.Add(((ItemType)i).ToString(), null);
				}
				// The pet slot has no ItemType, so it uses the literal key "Pet", which the pet
				// methods index directly.
				_currentCharacterItems.Add("Pet", null);
			}
			return _currentCharacterItems;
		}
	}

	private PlayerDataController _playerDataController;
	/// <summary>
	/// Same lazy singleton caching as itemListing.
	/// </summary>
	protected PlayerDataController playerDataController
	{
		get { return _playerDataController ?? (_playerDataController = PlayerDataController.instance); }
	}
	private UMAMakerLegacy _umaMaker;
	/// <summary>
	/// Found by scene object name once and cached; if no object named "UMAKit Legacy" exists, the
	/// first access throws.
	/// </summary>
	public UMAMakerLegacy umaMaker
	{
		get { return _umaMaker ?? (_umaMaker = GameObject.Find("UMAKit Legacy").GetComponent<UMAMakerLegacy>()); }
	}

	#region MonoBehaviour functions
	/// <summary>
	/// Must run before OnEnable, because the setup coroutine and OnDisable use the view, panels and
	/// containers found here.
	/// </summary>
	void Awake()
	{
		// A second manager does not replace the first, so instance keeps pointing at the original.
		if (instance == null)
			instance = this;

		// Preloads the items cache so later reads skip the lazy path.
		_items = itemListing.GetItems();

		// An empty or missing inventory is seeded with the single headgear entry "HG0001" before
		// any tab lists it.
		if (inventory == null || inventory.Count == 0)
		{
			playerDataController.AddItemToInventory("HG0001");
		}
		
		// The view lives outside this object's hierarchy, so it is found by scene name; its
		// "Container" child is what gets toggled and holds the model.
		characterCustomizationView = GameObject.Find("CharacterCustomizationView").transform.Find("Container").gameObject;
		characterCustomizationViewCamera = characterCustomizationView.transform.Find("Camera").GetComponent<Camera>();
		previewPanel = transform.Find("LeftAnchor/ItemMenu/PreviewPanel").GetComponent<ItemPreviewPanel>();
		itemToCharacterStatDetailsPanel = transform.Find("RightAnchor/ItemToCharacterStatDetailsPanel").GetComponent<ItemToCharacterStatDetailsPanel>();
		comingSoonOverlay = transform.Find("LeftAnchor/ItemMenu/ComingSoon").gameObject;
		itemGachaButton = transform.Find("BottomAnchor/ItemGachaButton/ItemGachaLabel").GetComponent<UILabel>();
		petStoreButton = transform.Find("BottomAnchor/PetStoreButton").gameObject;
		spinner = transform.Find("LeftAnchor/SpinnerSprite").gameObject;

		#region Item Tabs
		//Headgear Tabs
		headgearTab = transform.Find("LeftAnchor/ItemMenu/HeadgearTab").gameObject;
		headgearTabLabel = transform.Find("LeftAnchor/ItemMenu/HeadgearTab/Label").GetComponent<UILabel>();
		headgearsContainer= transform.Find("LeftAnchor/ItemMenu/ItemsPanel/Headgears").gameObject;
		// Prefabs are loaded from Resources and instantiated per distinct item the first time a
		// tab needs them.
		itemDisplayHeadgearPrefab = Resources.Load<GameObject>("Prefabs/UI/ItemDisplayHeadgear");

		//Upper Body Tabs
		upperBodyTab = transform.Find("LeftAnchor/ItemMenu/UpperBodyTab").gameObject;
		upperBodyTabLabel = transform.Find("LeftAnchor/ItemMenu/UpperBodyTab/Label").GetComponent<UILabel>();
		upperBodyContainer = transform.Find("LeftAnchor/ItemMenu/ItemsPanel/UpperBodies").gameObject;
		itemDisplayUpperBodyPrefab = Resources.Load<GameObject>("Prefabs/UI/ItemDisplayUpperBody");

		//Lower Body Tabs
		lowerBodyTab = transform.Find("LeftAnchor/ItemMenu/LowerBodyTab").gameObject;
		lowerBodyTabLabel = transform.Find("LeftAnchor/ItemMenu/LowerBodyTab/Label").GetComponent<UILabel>();
		lowerBodyContainer = transform.Find("LeftAnchor/ItemMenu/ItemsPanel/LowerBodies").gameObject;
		itemDisplayLowerBodyPrefab = Resources.Load<GameObject>("Prefabs/UI/ItemDisplayLowerBody");

		//Footgear Tabs
		footgearTab = transform.Find("LeftAnchor/ItemMenu/FootgearTab").gameObject;
		footgearTabLabel = transform.Find("LeftAnchor/ItemMenu/FootgearTab/Label").GetComponent<UILabel>();
		footgearsContainer = transform.Find("LeftAnchor/ItemMenu/ItemsPanel/Footgears").gameObject;
		itemDisplayFootgearPrefab = Resources.Load<GameObject>("Prefabs/UI/ItemDisplayFootgear");

		//Pet Tabs
		petTab = transform.Find("LeftAnchor/ItemMenu/PetTab").gameObject;
		petTabLabel = transform.Find("LeftAnchor/ItemMenu/PetTab/Label").GetComponent<UILabel>();
		petsContainer = transform.Find("LeftAnchor/ItemMenu/ItemsPanel/Pets").gameObject;
		itemDisplayPetPrefab = Resources.Load<GameObject>("Prefabs/UI/ItemDisplayPet");
		#endregion
	}

	void Start()
	{
	}

	/// <summary>
	/// Each enable rebuilds the character from StatsUpgradeController's current character, so
	/// reopening shows whichever character is selected at that moment.
	/// </summary>
	void OnEnable()
	{
		// Keeps the main menu from taking focus while this screen is open.
		if (MainMenuManager.instance != null)
			MainMenuManager.instance.canSetFocus = false;

		// The coroutine waits until the end of the frame before doing its work, so the view below
		// is already active when loading starts.
		StartCoroutine(SetupCharacterCustomizationScreen());
		characterCustomizationView.SetActive(true);
	}

	/// <summary>
	/// Tears down what SetupCharacterCustomizationScreen built, so the next enable starts from an
	/// empty view.
	/// </summary>
	void OnDisable()
	{
		// Resets the tab that was open, because the next setup opens on headgear and would
		// otherwise leave the old container visible.
		HideActiveTab();

		if (characterCustomizationView != null)
			characterCustomizationView.SetActive(false);
		if (currentCharacter != null)
		{
			// Empties every slot of the map, mirroring its keys: ItemType 0 through 5 and "Pet".
			for (int i = 0; i <= 5; i++)
			{
				currentCharacterItems[((ItemType)i).ToString()] = null;
			}
			currentCharacterItems["Pet"] = null;
			// Inactive children are included, so hidden headgear attachments are also removed.
			CharacterItemHeadgear[] characterItems = characterCustomizationView.GetComponentsInChildren<CharacterItemHeadgear>(true);
			for (int i = 0; i < characterItems.Length; i++)
			{
				// The child named "Prem_Headgear_01" is kept; every other headgear attachment is
				// destroyed.
				if (characterItems[i].name != "Prem_Headgear_01")
					Destroy(characterItems[i].gameObject);
			}

			// Pet instances spawned by InstantiateEquippedPet live under the view and are
			// destroyed with it.
			PetController[] petControllers = characterCustomizationView.GetComponentsInChildren<PetController>(true);
			for (int i = 0; i < petControllers.Length; i++)
			{
				Destroy(petControllers[i].gameObject);
			}
			// The character data reference is dropped too, so anything that reads
			// currentCharacterData after this, such as a save, must run before disable.
			Destroy(currentCharacter.gameObject);
			currentCharacter = null;
			currentCharacterData = null;
		}
	}
	#endregion

	#region setup

	/// <summary>
	/// Click handlers return early while isLoading is true, so tab switches and back presses are
	/// ignored for the whole setup.
	/// </summary>
	public IEnumerator SetupCharacterCustomizationScreen()
	{
		isLoading = true;

		// Defers the work until the end of the frame that started the coroutine.
		yield return new WaitForEndOfFrame();

		spinner.SetActive(true);
		previewPanel.ClearPreview();
		itemToCharacterStatDetailsPanel.ClearAll();

		//Create define current character item instance
		yield return StartCoroutine(LoadRequiredAssets(StatsUpgradeController.instance.currentCharacter));

		// Runs after the asset load so the owned items' recipes are available when the model is
		// built.
		yield return StartCoroutine(SetCurrentCharacter(StatsUpgradeController.instance.currentCharacter));

		// Always opens on the headgear tab, which sets activeTab to Headgear.
		ShowHeadgears();

		spinner.SetActive(false);

		// isLoading stays true for two more frame ends after the list is shown before clicks are
		// accepted.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		isLoading = false;
	}

	/// <summary>
	/// The parameter shadows the field of the same name; ReloadActiveTabCoroutine passes the
	/// field's current value.
	/// </summary>
	public IEnumerator LoadRequiredAssets(CharacterData currentCharacterData)
	{
		//equip character with current items

		yield return StartCoroutine(umaMaker.LoadRequiredAssets(currentCharacterData, true));

		// Keyed by item id rather than inventory entry, so several copies of one item load it
		// once; for example, three entries that all map to one headgear id yield one load.
		Dictionary<string, Item> ownedItems = new Dictionary<string, Item>();
		foreach (KeyValuePair<string, string> item in playerDataController.inventory)
		{
			// A duplicate item id skips the lookup entirely, including the paired-item checks
			// below.
			if (!ownedItems.ContainsKey(item.Value))
			{
				Item ownedItem = itemListing.GetSpecificItem(item.Value);
				ownedItems.Add(item.Value, ownedItem);

				// Owning the item with id UB0009 also loads GL0009, and UB0010 also loads GL0010,
				// even though those ids need not be in the inventory.
				if (ownedItem.id == "UB0009" && !ownedItems.ContainsKey("GL0009"))
				{
					ownedItems.Add("GL0009", itemListing.GetSpecificItem("GL0009"));
				}
				else if (ownedItem.id == "UB0010" && !ownedItems.ContainsKey("GL0010"))
				{
					ownedItems.Add("GL0010", itemListing.GetSpecificItem("GL0010"));
				}
			}
		}

		// Hands the deduplicated set to the UMA maker, which loads assets for those items.
		yield return StartCoroutine(umaMaker.LoadAllItems(ownedItems));
	}

	/// <summary>
	/// Replaces any existing model; also called from setup with the character chosen elsewhere.
	/// </summary>
	public IEnumerator SetCurrentCharacter(CharacterData currentCharacterData)
	{
		// The old model is destroyed before the data is swapped, so the view never holds two
		// characters.
		if (currentCharacter != null)
		{
			Destroy(currentCharacter.gameObject);
		}

		this.currentCharacterData = currentCharacterData;
		// Yields a frame end between destroying the old model and creating the new one.
		yield return new WaitForEndOfFrame();

		GameObject uma =
			CharacterListingData.instance
				.InstantiateCharacterCustomizationUMACharacter(currentCharacterData);

		// If no model is created, the coroutine stops before currentCharacter, currentUMACharacter
		// and the stat panel are set.
		if (uma == null)
			yield break;

		yield return StartCoroutine(CharacterListingData.instance.SetupCharacterCustomizationUMACharacter(uma, currentCharacterData));

		uma.transform.SetParent(characterCustomizationView.transform);
		// Fixed local pose under the view container, relative to the view's camera.
		uma.transform.localPosition = new Vector3(-0.44f, -0.9f, 2.36f);
		uma.transform.localEulerAngles = new Vector3(18f, 170f, 0f);

		// Sets animIndex to 0 and fires startAnim on the model's Animator, so the prefab must
		// carry an Animator with those parameters.
		Animator animator = uma.GetComponent<Animator>();
		animator.SetInteger("animIndex", 0);
		animator.SetTrigger("startAnim");
		// currentUMACharacter is what Equip and Unequip call into; it must belong to the same
		// object as currentCharacter.
		currentUMACharacter = uma.GetComponent<UMACharacter>();
		currentCharacter = uma.transform;

		//set current character stats on ItemToCharacterStatDetailsPanel
		itemToCharacterStatDetailsPanel.SetCharacter(this.currentCharacterData);
	}

	/// <summary>
	/// Marks the pet display holding the character's equipped pet entry and spawns that pet in the
	/// view.
	/// </summary>
	void SetCurrentCharacterPet()
	{
		string currentItemEquipped = currentCharacterData.equippedPet;
		// "NE" compared without case, or an empty value, means no pet is equipped, and the slot is
		// left unchanged.
		if (!String.IsNullOrEmpty(currentItemEquipped) && currentItemEquipped.ToLower() != "NE".ToLower())
		{
			for (int i = 0; i < itemDisplayPets.Count; i++)
			{
				if (itemDisplayPets[i].items.ContainsKey(currentItemEquipped))
				{
					currentCharacterItems["Pet"] = itemDisplayPets[i];
					currentCharacterItems["Pet"].currentItemEquippedInventoryID = currentItemEquipped;

					// Only the first display whose entries contain the pet's entry id is used; the
					// spawn runs as its own coroutine and finishes after this method returns.
					StartCoroutine(InstantiateEquippedPet(itemDisplayPets[i]));
					break;
				}
			}
		}
	}

	IEnumerator InstantiateEquippedPet(ItemDisplayPet petToInstantiate)
	{
		yield return StartCoroutine(petToInstantiate.InstantiatePet());

		petToInstantiate.SetPetPosition();
	}

	/// <summary>
	/// Links the character's saved item for one slot to the display that holds that inventory
	/// entry, for the selection border and preview in the Show methods.
	/// </summary>
	void SetCurrentCharacterItems(ItemType type) 
	{
		string currentItemEquipped = String.Empty;

		// ItemType values outside these four branches set nothing.
		if (type == ItemType.Headgear)
		{
			currentItemEquipped = currentCharacterData.GetItem(ItemType.Headgear);
			// "Default" in any letter case, or an empty value, means nothing equipped; the slot
			// then keeps whatever display it already held.
			if (!String.IsNullOrEmpty(currentItemEquipped) && currentItemEquipped.ToLower() != "Default".ToLower())
			{
				for (int i = 0; i < itemDisplayHeadgears.Count; i++)
				{
					// Displays hold entries keyed by inventory id, so this finds the display whose
					// item copy is the one the character wears; if none holds it, the slot is not
					// changed.
					if (itemDisplayHeadgears[i].items.ContainsKey(currentItemEquipped))
					{
						currentCharacterItems[ItemType.Headgear.ToString()] = itemDisplayHeadgears[i];
						currentCharacterItems[ItemType.Headgear.ToString()].currentItemEquippedInventoryID = currentItemEquipped;

						break;
					}
				}
			}
		}
		else if (type == ItemType.UpperBody)
		{
			currentItemEquipped = currentCharacterData.GetItem(ItemType.UpperBody);
			if (!String.IsNullOrEmpty(currentItemEquipped) && currentItemEquipped.ToLower() != "Default".ToLower())
			{
				for (int i = 0; i < itemDisplayUpperBodies.Count; i++)
				{
					if (itemDisplayUpperBodies[i].items.ContainsKey(currentItemEquipped))
					{
						currentCharacterItems[ItemType.UpperBody.ToString()] = itemDisplayUpperBodies[i];
						currentCharacterItems[ItemType.UpperBody.ToString()].currentItemEquippedInventoryID = currentItemEquipped;
						
						break;
					}
				}
			}
		}
		else if (type == ItemType.LowerBody)
		{
			currentItemEquipped = currentCharacterData.GetItem(ItemType.LowerBody);
			if (!String.IsNullOrEmpty(currentItemEquipped) && currentItemEquipped.ToLower() != "Default".ToLower())
			{
				for (int i = 0; i < itemDisplayLowerBodies.Count; i++)
				{
					if (itemDisplayLowerBodies[i].items.ContainsKey(currentItemEquipped))
					{
						currentCharacterItems[ItemType.LowerBody.ToString()] = itemDisplayLowerBodies[i];
						currentCharacterItems[ItemType.LowerBody.ToString()].currentItemEquippedInventoryID = currentItemEquipped;
						
						break;
					}
				}
			}
		}
		else if (type == ItemType.Footgear)
		{
			currentItemEquipped = currentCharacterData.GetItem(ItemType.Footgear);
			if (!String.IsNullOrEmpty(currentItemEquipped) && currentItemEquipped.ToLower() != "Default".ToLower())
			{
				for (int i = 0; i < itemDisplayFootgears.Count; i++)
				{
					if (itemDisplayFootgears[i].items.ContainsKey(currentItemEquipped))
					{
						currentCharacterItems[ItemType.Footgear.ToString()] = itemDisplayFootgears[i];
						currentCharacterItems[ItemType.Footgear.ToString()].currentItemEquippedInventoryID = currentItemEquipped;
						
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Loops over a copied key list so the dictionary can be written during the loop; every slot,
	/// pet included, becomes null.
	/// </summary>
	void ClearCurrentCharacterItems() 
	{
		foreach (string itemKey in currentCharacterItems.Keys.ToList()) {
			currentCharacterItems[itemKey] = null;
		}
	}

	/// <summary>
	/// Records the character's uid against every non-"Default" equipped inventory ID for slots 0 to
	/// 5, then saves the inventory. The pet owner is updated only if the pet ID is already a key in
	/// petOwners; the owner table is saved either way, so a released pet stays released.
	/// </summary>
	void SaveCurrentCharacterEquippedItemsOnInventory()
	{
		for (int i = 0; i <= 5; i++)
		{
			string currentItemEquipped = currentCharacterData.GetItem((ItemType)i);
			if (currentItemEquipped.ToLower() != "Default".ToLower())
			{
				itemCharacterMap[currentItemEquipped] = currentCharacterData.uid;
			}
		}

		playerDataController.SaveInventory();

		if (playerDataController.petOwners.ContainsKey(currentCharacterData.equippedPet))
		{
			playerDataController.petOwners[currentCharacterData.equippedPet] = currentCharacterData.uid;
		}
		playerDataController.SaveOwnedPets();
	}
	#endregion
	#region character shower functions

	// set any items to the character shower
	public void Equip(ItemDisplay itemDisplay)
	{
		//Play Character Customization SFX
		AudioManager.instance.play_sfx("Audio/SFX2.0/Add Character", Vector3.zero, 1);

		// Swaps items within one slot: the old display's recipe and special conditions are read
		// first, because ResetCurrentCharacterItem sets the slot to null.
		if(currentCharacterItems[itemDisplay.itemType.ToString()] != null)
		{
			UMACharacterSlotRecipe umaSlotRecipe = currentCharacterItems[itemDisplay.itemType.ToString()].item.slotRecipe;
			string specialConditions = currentCharacterItems[itemDisplay.itemType.ToString()].item.specialConditions;
			// Clearing the old display also marks its inventory entry "NE" in itemCharacterMap and
			// sets the character's slot to "Default".
			ResetCurrentCharacterItem(itemDisplay.itemType);

			currentUMACharacter.Equip(itemDisplay.item.slotRecipe, itemDisplay.item.specialConditions, umaSlotRecipe, specialConditions);
		}
		else
		{
			ResetCurrentCharacterItem(itemDisplay.itemType);
			currentUMACharacter.Equip(itemDisplay.item.slotRecipe, itemDisplay.item.specialConditions);
		}

		// The new display becomes the slot's occupant only after the model has been updated.
		currentCharacterItems[itemDisplay.itemType.ToString()] = itemDisplay;
	}

	//UnEquipping on tab removal, not for a single item
	public void Unequip()
	{
		// Removes the item in the slot matching the open tab.
		switch (activeTab)
		{
			case ActiveTab.Headgear:
				// Each tab passes its own fixed slot number to the default-recipe lookup: 5 for
				// headgear, 6 upper body, 7 lower body, 8 footgear.
				Unequip(ItemType.Headgear, 5);
				break;
			case ActiveTab.UpperBody:
				Unequip(ItemType.UpperBody, 6);
				break;
			case ActiveTab.LowerBody:
				Unequip(ItemType.LowerBody, 7);
				break;
			case ActiveTab.Footgear:
				Unequip(ItemType.Footgear, 8);
				break;
			case ActiveTab.Pet:
				UnequipPet();
				break;
		}
	}

	/// <summary>
	/// Does nothing, not even the sound, if the slot is already empty.
	/// </summary>
	public void Unequip(ItemType type, int slotNumber)
	{
		if(currentCharacterItems[type.ToString()] == null)
		{
			return;
		}

		//Play Character Customization SFX
		AudioManager.instance.play_sfx("Audio/SFX2.0/Remove Character", Vector3.zero, 1);

		// Looks up the model's default recipe for this slot by model name and slot number.
		UMACharacterSlotRecipe umaSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(currentCharacterData.modelName, slotNumber);
		// A default counts only when it exists and neither its slot name nor overlay name is "NA";
		// then the item is removed and the default put on in its place.
		if (umaSlotRecipe != null && umaSlotRecipe.slotName != "NA" && umaSlotRecipe.overlayName != "NA")
		{
			// The third argument false is passed only on this branch, before the default recipe is
			// equipped.
			currentUMACharacter.Unequip(currentCharacterItems[type.ToString()].item.slotRecipe, currentCharacterItems[type.ToString()].item.specialConditions, false);
			currentUMACharacter.Equip(umaSlotRecipe, string.Empty);
		}
		else
		{
			currentUMACharacter.Unequip(currentCharacterItems[type.ToString()].item.slotRecipe, currentCharacterItems[type.ToString()].item.specialConditions);
		}

		// Resetting last keeps the display reachable for the recipe reads above.
		ResetCurrentCharacterItem(type);
		itemToCharacterStatDetailsPanel.ClearGivenStat();
	}


	/// <summary>
	/// Clears one slot: marks the equipped inventory entry as unowned by any character, resets the
	/// display's look and writes "Default" to the character data.
	/// </summary>
	void ResetCurrentCharacterItem(ItemType type) 
	{
		if (currentCharacterItems[type.ToString()] != null) 
		{
			string currentItemEquipped = currentCharacterItems[type.ToString()].currentItemEquippedInventoryID;

			// "NE" is the value SaveCurrentCharacterEquippedItemsOnInventory later overwrites with
			// the character uid for items still equipped.
			itemCharacterMap[currentItemEquipped] = "NE";
			currentCharacterItems[type.ToString()].SetUnequipped();
			currentCharacterItems[type.ToString()].SetBorderAsSelected(false);
			currentCharacterItems[type.ToString()] = null;

			// Only runs if the slot held a display, so an empty slot leaves the character's saved
			// item as it was.
			currentCharacterData.SetItem(type, "Default");
		}
	}

	//functions for pets
	public void EquipPet(ItemDisplayPet itemDisplay)
	{
		//Play Character Customization SFX
		AudioManager.instance.play_sfx("Audio/SFX2.0/Add Character", Vector3.zero, 1);

		// Only records the display in the pet slot; the pet owner table and the character's
		// equippedPet are not written here.
		currentCharacterItems["Pet"] = itemDisplay;
	}

	public void UnequipPet()
	{
		// An empty pet slot is a no-op.
		if (currentCharacterItems["Pet"] == null)
		{
			return;
		}

		string currentItemEquipped = currentCharacterItems["Pet"].currentItemEquippedInventoryID;
		
		// Frees the pet entry in the owner table and hides its spawned instance rather than
		// destroying it; OnDisable destroys pet instances.
		playerDataController.petOwners[currentItemEquipped] = "NE";
		((ItemDisplayPet)currentCharacterItems["Pet"]).petInstance.gameObject.SetActive(false);
		currentCharacterItems["Pet"].SetUnequipped();
		currentCharacterItems["Pet"].SetBorderAsSelected(false);
		currentCharacterItems["Pet"] = null;

		// "NE" is the value SetCurrentCharacterPet treats as no pet.
		currentCharacterData.equippedPet = "NE";

		itemToCharacterStatDetailsPanel.ClearGivenStat();
	}
	#endregion
	#region Headgears
	/// <summary>
	/// Toggling this object runs OnEnable or OnDisable, which build or tear down the screen.
	/// </summary>
	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Matches by item id, not inventory entry, so all copies of one item share one display;
	/// returns null when no display exists yet.
	/// </summary>
	private ItemDisplayHeadgear GetItemDisplayHeadgearUniqueInstance(Item item)
	{
		for (int i = 0; i < itemDisplayHeadgears.Count; i++)
		{
			if (itemDisplayHeadgears[i].item.id == item.id)
			{
				return itemDisplayHeadgears[i];
			}
		}

		return null;
	}

	private ItemDisplayUpperBody GetItemDisplayUpperBodyUniqueInstance(Item item)
	{
		for (int i = 0; i < itemDisplayUpperBodies.Count; i++)
		{
			if (itemDisplayUpperBodies[i].item.id == item.id)
			{
				return itemDisplayUpperBodies[i];
			}
		}

		return null;
	}

	private ItemDisplayLowerBody GetItemDisplayLowerBodyUniqueInstance(Item item)
	{
		for (int i = 0; i < itemDisplayLowerBodies.Count; i++)
		{
			if (itemDisplayLowerBodies[i].item.id == item.id)
			{
				return itemDisplayLowerBodies[i];
			}
		}

		return null;
	}

	private ItemDisplayFootgear GetItemDisplayFootgearUniqueInstance(Item item)
	{
		for (int i = 0; i < itemDisplayFootgears.Count; i++)
		{
			if (itemDisplayFootgears[i].item.id == item.id)
			{
				return itemDisplayFootgears[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Same as the item lookups but matching on the companion's id.
	/// </summary>
	private ItemDisplayPet GetItemDisplayPetUniqueInstance(Companion pet)
	{
		for (int i = 0; i < itemDisplayPets.Count; i++)
		{
			if (itemDisplayPets[i].pet.id == pet.id)
			{
				return itemDisplayPets[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Unlike the other Show methods, this one returns at once when no character model exists,
	/// leaving activeTab unchanged.
	/// </summary>
	void ShowHeadgears()
	{
		// SetCurrentCharacter can stop without setting currentCharacter, and this guard covers
		// that case.
		if (currentCharacter == null)
			return;

		#region Tab
		activeTab = ActiveTab.Headgear;
		headgearsContainer.SetActive(true);
		previewPanel.ClearPreview();
		itemToCharacterStatDetailsPanel.ClearGivenStat();
		comingSoonOverlay.SetActive(false);
		// Active tab labels use size 30 and white; HideActiveTab sets them back to 28 and gray.
		headgearTabLabel.fontSize = 30;
		headgearTabLabel.color = Color.white;
		#endregion
		// The pet store button is shown only on the pet tab.
		petStoreButton.SetActive(false);
		#region Create Item Displays
		// First visit: lists every headgear entry in the inventory and builds displays.
		if (itemsHeadgear == null)
		{
			
			itemsHeadgear = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.Headgear);

			foreach (KeyValuePair<string, Item> itemPair in itemsHeadgear)
			{
				// A second copy of an item already shown is added to that display instead of
				// creating a new one.
				ItemDisplayHeadgear existingItem = GetItemDisplayHeadgearUniqueInstance(itemPair.Value);
				if (existingItem == null)
				{
					GameObject itemDisplayGO = Instantiate(itemDisplayHeadgearPrefab);
					itemDisplayGO.transform.SetParent(headgearsContainer.transform);
					itemDisplayGO.transform.localScale = Vector3.one;
					// Each display is given a 90 by 90 sprite.
					itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

					ItemDisplayHeadgear itemDisplay = itemDisplayGO.GetComponent<ItemDisplayHeadgear>();
					itemDisplay.SetItemDisplay(itemPair.Value);
					// The key goes to the display along with whether that entry is currently
					// equipped.
					itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

					itemDisplayHeadgears.Add(itemDisplay);
				}
				else
				{
					existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
				}
			}
		}
		// Refreshes only when the inventory holds more headgear than the cache; for example, 3
		// cached and 4 in the inventory re-reads all 4 and adds the one new key, while equal or
		// smaller counts keep the cache as it is.
		if (itemsHeadgear.Count < playerDataController.GetItemTypeCountInInventory(ItemType.Headgear))
		{
			Dictionary<string, Item> newItems = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.Headgear);
			foreach (KeyValuePair<string, Item> itemPair in newItems)
			{
				if (!itemsHeadgear.ContainsKey(itemPair.Key))
				{
					// New copies of an item already displayed join that display; new item ids get
					// a new display.
					ItemDisplayHeadgear existingItem = GetItemDisplayHeadgearUniqueInstance(itemPair.Value);
					if (existingItem == null)
					{
						GameObject itemDisplayGO = Instantiate(itemDisplayHeadgearPrefab);
						itemDisplayGO.transform.SetParent(headgearsContainer.transform);
						itemDisplayGO.transform.localScale = Vector3.one;
						itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

						ItemDisplayHeadgear itemDisplay = itemDisplayGO.GetComponent<ItemDisplayHeadgear>();
						itemDisplay.SetItemDisplay(itemPair.Value);
						itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

						itemDisplayHeadgears.Add(itemDisplay);
					}
					else
					{
						existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
					}
				}
			}

			// The fresh listing replaces the cache so the next count comparison uses the new size.
			itemsHeadgear = newItems;
		}
		#endregion

		#region Setup Item Display Header Selection
		// Clears every border so only the equipped display is highlighted below.
		for (int i = 0; i < itemDisplayHeadgears.Count; i++)
		{
			itemDisplayHeadgears[i].SetBorderAsSelected(false);
		}
		#endregion
		//UI Cursorsetup on current character headgear
		SetCurrentCharacterItems(ItemType.Headgear);	//UI Cursor	
		// With nothing equipped, previews the first display that is active; this method never
		// hides headgear displays, so any existing display qualifies.
		if (currentCharacterItems[ItemType.Headgear.ToString()] == null)
		{
			bool isItemToShowPreviewFound = false;
			for (int i = 0; i < itemDisplayHeadgears.Count; i++)
			{
				if (itemDisplayHeadgears[i].gameObject.activeSelf)
				{
					previewPanel.SetPreview(itemDisplayHeadgears[i].item);
					isItemToShowPreviewFound = true;
					break;
				}
			}
			// No active display at all: clear both panels and show the coming soon overlay, which
			// each Show method hides again at its start.
			if (!isItemToShowPreviewFound)
			{
				previewPanel.ClearPreview();
				itemToCharacterStatDetailsPanel.ClearGivenStat();
				comingSoonOverlay.SetActive(true);
			}
		}
		else
		{
			previewPanel.SetPreview(currentCharacterItems[ItemType.Headgear.ToString()].item);
			currentCharacterItems[ItemType.Headgear.ToString()].SetBorderAsSelected(true);
		}
		
		// Tells the NGUI table to lay out its children again, since displays may have been added.
		headgearsContainer.GetComponent<UITable>().repositionNow = true;
	}

	/// <summary>
	/// Same flow as ShowHeadgears, without the null-character guard, plus a gender filter on the
	/// displays.
	/// </summary>
	void ShowUpperBodies()
	{
		#region Tab
		activeTab = ActiveTab.UpperBody;
		upperBodyContainer.SetActive(true);
		previewPanel.ClearPreview();
		itemToCharacterStatDetailsPanel.ClearGivenStat();
		comingSoonOverlay.SetActive(false);
		upperBodyTabLabel.fontSize = 30;
		upperBodyTabLabel.color = Color.white;
		#endregion
		petStoreButton.SetActive(false);
		#region Create Item Displays
		if (itemsUpperBody == null)
		{
			itemsUpperBody = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.UpperBody);

			foreach (KeyValuePair<string, Item> itemPair in itemsUpperBody)
			{
				ItemDisplayUpperBody existingItem = GetItemDisplayUpperBodyUniqueInstance(itemPair.Value);
				if (existingItem == null)
				{
					GameObject itemDisplayGO = Instantiate(itemDisplayUpperBodyPrefab);
					itemDisplayGO.transform.SetParent(upperBodyContainer.transform);
					itemDisplayGO.transform.localScale = Vector3.one;
					itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

					ItemDisplayUpperBody itemDisplay = itemDisplayGO.GetComponent<ItemDisplayUpperBody>();
					itemDisplay.SetItemDisplay(itemPair.Value);
					itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

					itemDisplayUpperBodies.Add(itemDisplay);
				}
				else
				{
					existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
				}
			}
		}

		// Refresh on a count increase only, as in ShowHeadgears.
		if (itemsUpperBody.Count < playerDataController.GetItemTypeCountInInventory(ItemType.UpperBody))
		{
			Dictionary<string, Item> newItems = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.UpperBody);
			foreach (KeyValuePair<string, Item> itemPair in newItems)
			{
				if (!itemsUpperBody.ContainsKey(itemPair.Key))
				{
					ItemDisplayUpperBody existingItem = GetItemDisplayUpperBodyUniqueInstance(itemPair.Value);
					if (existingItem == null)
					{
						GameObject itemDisplayGO = Instantiate(itemDisplayUpperBodyPrefab);
						itemDisplayGO.transform.SetParent(upperBodyContainer.transform);
						itemDisplayGO.transform.localScale = Vector3.one;
						itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

						ItemDisplayUpperBody itemDisplay = itemDisplayGO.GetComponent<ItemDisplayUpperBody>();
						itemDisplay.SetItemDisplay(itemPair.Value);
						itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

						itemDisplayUpperBodies.Add(itemDisplay);
					}
					else
					{
						existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
					}
				}
			}

			itemsUpperBody = newItems;
		}
		#endregion

		#region Setup Item Display Header Selection
		for (int i = 0; i < itemDisplayUpperBodies.Count; i++)
		{
			itemDisplayUpperBodies[i].SetBorderAsSelected(false);
			// For a female model, displays whose item setID is "NA" are hidden; all others are
			// shown, so switching characters shows them again.
			if (currentCharacterData.GetGenderFromModelName() == DBGender.Female && itemDisplayUpperBodies[i].item.setID == "NA")
			{
				itemDisplayUpperBodies[i].gameObject.SetActive(false);
			}
			else
			{
				itemDisplayUpperBodies[i].gameObject.SetActive(true);
			}
		}
		#endregion

		// The fallback preview below skips displays the gender filter hid.
		SetCurrentCharacterItems(ItemType.UpperBody);	//UI Cursor
		if (currentCharacterItems[ItemType.UpperBody.ToString()] == null)
		{
			bool isItemToShowPreviewFound = false;
			for (int i = 0; i < itemDisplayUpperBodies.Count; i++)
			{
				if (itemDisplayUpperBodies[i].gameObject.activeSelf)
				{
					previewPanel.SetPreview(itemDisplayUpperBodies[i].item);
					isItemToShowPreviewFound = true;
					break;
				}
			}
			if (!isItemToShowPreviewFound)
			{
				previewPanel.ClearPreview();
				itemToCharacterStatDetailsPanel.ClearGivenStat();
				comingSoonOverlay.SetActive(true);
			}
		}
		else
		{
			previewPanel.SetPreview(currentCharacterItems[ItemType.UpperBody.ToString()].item);
			currentCharacterItems[ItemType.UpperBody.ToString()].SetBorderAsSelected(true);
		}
		upperBodyContainer.GetComponent<UITable>().repositionNow = true;
	}

	/// <summary>
	/// Same flow as ShowUpperBodies for lower body items.
	/// </summary>
	void ShowLowerBodies()
	{
		#region Tab
		activeTab = ActiveTab.LowerBody;
		lowerBodyContainer.SetActive(true);
		previewPanel.ClearPreview();
		itemToCharacterStatDetailsPanel.ClearGivenStat();
		comingSoonOverlay.SetActive(false);
		lowerBodyTabLabel.fontSize = 30;
		lowerBodyTabLabel.color = Color.white;
		#endregion
		petStoreButton.SetActive(false);
		#region Create Item Displays
		if (itemsLowerBody == null)
		{
			itemsLowerBody = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.LowerBody);

			foreach (KeyValuePair<string, Item> itemPair in itemsLowerBody)
			{
				ItemDisplayLowerBody existingItem = GetItemDisplayLowerBodyUniqueInstance(itemPair.Value);
				if (existingItem == null)
				{
					GameObject itemDisplayGO = Instantiate(itemDisplayLowerBodyPrefab);
					itemDisplayGO.transform.SetParent(lowerBodyContainer.transform);
					itemDisplayGO.transform.localScale = Vector3.one;
					itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

					ItemDisplayLowerBody itemDisplay = itemDisplayGO.GetComponent<ItemDisplayLowerBody>();
					itemDisplay.SetItemDisplay(itemPair.Value);
					itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

					itemDisplayLowerBodies.Add(itemDisplay);
				}
				else
				{
					existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
				}
			}
		}

		if (itemsLowerBody.Count < playerDataController.GetItemTypeCountInInventory(ItemType.LowerBody))
		{
			Dictionary<string, Item> newItems = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.LowerBody);
			foreach (KeyValuePair<string, Item> itemPair in newItems)
			{
				if (!itemsLowerBody.ContainsKey(itemPair.Key))
				{
					ItemDisplayLowerBody existingItem = GetItemDisplayLowerBodyUniqueInstance(itemPair.Value);
					if (existingItem == null)
					{
						GameObject itemDisplayGO = Instantiate(itemDisplayLowerBodyPrefab);
						itemDisplayGO.transform.SetParent(lowerBodyContainer.transform);
						itemDisplayGO.transform.localScale = Vector3.one;
						itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

						ItemDisplayLowerBody itemDisplay = itemDisplayGO.GetComponent<ItemDisplayLowerBody>();
						itemDisplay.SetItemDisplay(itemPair.Value);
						itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

						itemDisplayLowerBodies.Add(itemDisplay);
					}
					else
					{
						existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
					}
				}
			}

			itemsLowerBody = newItems;
		}
		#endregion

		#region Setup Item Display Header Selection
		for (int i = 0; i < itemDisplayLowerBodies.Count; i++)
		{
			itemDisplayLowerBodies[i].SetBorderAsSelected(false);
			// Same female filter on setID "NA" as the upper body tab.
			if (currentCharacterData.GetGenderFromModelName() == DBGender.Female && itemDisplayLowerBodies[i].item.setID == "NA")
			{
				itemDisplayLowerBodies[i].gameObject.SetActive(false);
			}
			else
			{
				itemDisplayLowerBodies[i].gameObject.SetActive(true);
			}
		}
		#endregion

		SetCurrentCharacterItems(ItemType.LowerBody);	//UI Cursor
		if (currentCharacterItems[ItemType.LowerBody.ToString()] == null)
		{
			bool isItemToShowPreviewFound = false;
			for (int i = 0; i < itemDisplayLowerBodies.Count; i++)
			{
				if (itemDisplayLowerBodies[i].gameObject.activeSelf)
				{
					previewPanel.SetPreview(itemDisplayLowerBodies[i].item);
					isItemToShowPreviewFound = true;
					break;
				}
			}
			if (!isItemToShowPreviewFound)
			{
				previewPanel.ClearPreview();
				itemToCharacterStatDetailsPanel.ClearGivenStat();
				comingSoonOverlay.SetActive(true);
			}
		}
		else
		{
			previewPanel.SetPreview(currentCharacterItems[ItemType.LowerBody.ToString()].item);
			currentCharacterItems[ItemType.LowerBody.ToString()].SetBorderAsSelected(true);
		}
		lowerBodyContainer.GetComponent<UITable>().repositionNow = true;
	}

	/// <summary>
	/// Same flow as ShowUpperBodies for footgear.
	/// </summary>
	void ShowFootgears()
	{
		#region Tab
		activeTab = ActiveTab.Footgear;
		footgearsContainer.SetActive(true);
		previewPanel.ClearPreview();
		itemToCharacterStatDetailsPanel.ClearGivenStat();
		comingSoonOverlay.SetActive(false);
		footgearTabLabel.fontSize = 30;
		footgearTabLabel.color = Color.white;
		#endregion
		petStoreButton.SetActive(false);
		#region Create Item Displays
		if (itemsFootgear == null)
		{
			itemsFootgear = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.Footgear);

			foreach (KeyValuePair<string, Item> itemPair in itemsFootgear)
			{
				ItemDisplayFootgear existingItem = GetItemDisplayFootgearUniqueInstance(itemPair.Value);
				if (existingItem == null)
				{
					GameObject itemDisplayGO = Instantiate(itemDisplayFootgearPrefab);
					itemDisplayGO.transform.SetParent(footgearsContainer.transform);
					itemDisplayGO.transform.localScale = Vector3.one;
					itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

					ItemDisplayFootgear itemDisplay = itemDisplayGO.GetComponent<ItemDisplayFootgear>();
					itemDisplay.SetItemDisplay(itemPair.Value);
					itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

					itemDisplayFootgears.Add(itemDisplay);
				}
				else
				{
					existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
				}
			}
		}

		if (itemsFootgear.Count < playerDataController.GetItemTypeCountInInventory(ItemType.Footgear))
		{
			Dictionary<string, Item> newItems = itemListing.GetTypeSpecificItemsFromInventory(inventory, ItemType.Footgear);
			foreach (KeyValuePair<string, Item> itemPair in newItems)
			{
				if (!itemsFootgear.ContainsKey(itemPair.Key))
				{
					ItemDisplayFootgear existingItem = GetItemDisplayFootgearUniqueInstance(itemPair.Value);
					if (existingItem == null)
					{
						GameObject itemDisplayGO = Instantiate(itemDisplayFootgearPrefab);
						itemDisplayGO.transform.SetParent(footgearsContainer.transform);
						itemDisplayGO.transform.localScale = Vector3.one;
						itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

						ItemDisplayFootgear itemDisplay = itemDisplayGO.GetComponent<ItemDisplayFootgear>();
						itemDisplay.SetItemDisplay(itemPair.Value);
						itemDisplay.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));

						itemDisplayFootgears.Add(itemDisplay);
					}
					else
					{
						existingItem.AddItem(itemPair.Key, playerDataController.IsItemEquipped(itemPair.Key));
					}
				}
			}

			itemsFootgear = newItems;
		}
		#endregion

		#region Setup Item Display Header Selection
		for (int i = 0; i < itemDisplayFootgears.Count; i++)
		{
			itemDisplayFootgears[i].SetBorderAsSelected(false);
			// Same female filter on setID "NA" as the other body tabs.
			if (currentCharacterData.GetGenderFromModelName() == DBGender.Female && itemDisplayFootgears[i].item.setID == "NA")
			{
				itemDisplayFootgears[i].gameObject.SetActive(false);
			}
			else
			{
				itemDisplayFootgears[i].gameObject.SetActive(true);
			}
		}
		#endregion

		SetCurrentCharacterItems(ItemType.Footgear);	//UI Cursor
		if (currentCharacterItems[ItemType.Footgear.ToString()] == null)
		{
			bool isItemToShowPreviewFound = false;
			for (int i = 0; i < itemDisplayFootgears.Count; i++)
			{
				if (itemDisplayFootgears[i].gameObject.activeSelf)
				{
					previewPanel.SetPreview(itemDisplayFootgears[i].item);
					isItemToShowPreviewFound = true;
					break;
				}
			}
			if (!isItemToShowPreviewFound)
			{
				previewPanel.ClearPreview();
				itemToCharacterStatDetailsPanel.ClearGivenStat();
				comingSoonOverlay.SetActive(true);
			}
		}
		else
		{
			previewPanel.SetPreview(currentCharacterItems[ItemType.Footgear.ToString()].item);
			currentCharacterItems[ItemType.Footgear.ToString()].SetBorderAsSelected(true);
		}
		footgearsContainer.GetComponent<UITable>().repositionNow = true;
	}

	/// <summary>
	/// Pets follow the same build, refresh and select flow as items, but come from the player's
	/// owned pets instead of the inventory.
	/// </summary>
	void ShowPets()
	{
		#region Tab
		activeTab = ActiveTab.Pet;
		petsContainer.SetActive(true);
		previewPanel.ClearPreview();
		itemToCharacterStatDetailsPanel.ClearGivenStat();
		comingSoonOverlay.SetActive(false);
		petTabLabel.fontSize = 30;
		petTabLabel.color = Color.white;
		// The pet store button is shown only while this tab is open; every other Show method hides
		// it.
		petStoreButton.SetActive(true);
		#endregion
		#region Create Item Displays
		if (itemsPet == null)
		{
			// Built from the pet listing and the player's owned pets; keys are passed to
			// IsPetEquipped as pet entries.
			itemsPet = PetListingData.instance.GetOwnedPets(playerDataController.ownedPets);

			foreach (KeyValuePair<string, Companion> itemPair in itemsPet)
			{
				ItemDisplayPet existingItem = GetItemDisplayPetUniqueInstance(itemPair.Value);
				if (existingItem == null)
				{
					GameObject itemDisplayGO = Instantiate(itemDisplayPetPrefab);
					itemDisplayGO.transform.SetParent(petsContainer.transform);
					itemDisplayGO.transform.localScale = Vector3.one;
					itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

					ItemDisplayPet itemDisplay = itemDisplayGO.GetComponent<ItemDisplayPet>();
					// The pet is set on the display directly, since
					// GetItemDisplayPetUniqueInstance compares pet ids.
					itemDisplay.pet = itemPair.Value;
					itemDisplay.SetItemDisplay(itemPair.Value);
					itemDisplay.AddItem(itemPair.Key, playerDataController.IsPetEquipped(itemPair.Key));

					itemDisplayPets.Add(itemDisplay);
				}
				else
				{
					existingItem.AddItem(itemPair.Key, playerDataController.IsPetEquipped(itemPair.Key));
				}
			}
		}

		// Refreshes when the owned pet count exceeds the cached count, as the item tabs do.
		if (itemsPet.Count < playerDataController.OwnedPetsCount())
		{
			Dictionary<string, Companion> newItems = PetListingData.instance.GetOwnedPets(playerDataController.ownedPets);
			foreach (KeyValuePair<string, Companion> itemPair in newItems)
			{
				if (!itemsPet.ContainsKey(itemPair.Key))
				{
					ItemDisplayPet existingItem = GetItemDisplayPetUniqueInstance(itemPair.Value);
					if (existingItem == null)
					{
						GameObject itemDisplayGO = Instantiate(itemDisplayPetPrefab);
						itemDisplayGO.transform.SetParent(petsContainer.transform);
						itemDisplayGO.transform.localScale = Vector3.one;
						itemDisplayGO.GetComponent<UI2DSprite>().SetDimensions(90, 90);

						ItemDisplayPet itemDisplay = itemDisplayGO.GetComponent<ItemDisplayPet>();
						itemDisplay.pet = itemPair.Value;
						itemDisplay.SetItemDisplay(itemPair.Value);
						itemDisplay.AddItem(itemPair.Key, playerDataController.IsPetEquipped(itemPair.Key));

						itemDisplayPets.Add(itemDisplay);
					}
					else
					{
						existingItem.AddItem(itemPair.Key, playerDataController.IsPetEquipped(itemPair.Key));
					}
				}
			}

			itemsPet = newItems;
		}
		#endregion

		#region Setup Item Display Header Selection
		for (int i = 0; i < itemDisplayPets.Count; i++)
		{
			itemDisplayPets[i].SetBorderAsSelected(false);
		}
		#endregion
		
		// Also spawns the equipped pet's model, so each visit to this tab starts another spawn
		// coroutine.
		SetCurrentCharacterPet();	//UI Cursor
		if (currentCharacterItems["Pet"] == null)
		{
			bool isItemToShowPreviewFound = false;
			for (int i = 0; i < itemDisplayPets.Count; i++)
			{
				if (itemDisplayPets[i].gameObject.activeSelf)
				{
					previewPanel.SetPreview(itemDisplayPets[i].pet);
					isItemToShowPreviewFound = true;
					break;
				}
			}
			if (!isItemToShowPreviewFound)
			{
				previewPanel.ClearPreview();
				itemToCharacterStatDetailsPanel.ClearGivenStat();
				comingSoonOverlay.SetActive(true);
			}
		}
		else
		{
			// The slot holds an ItemDisplay, so it is cast to reach the pet for the preview.
			previewPanel.SetPreview(((ItemDisplayPet)currentCharacterItems["Pet"]).pet);
			currentCharacterItems["Pet"].SetBorderAsSelected(true);
		}
		
		petsContainer.GetComponent<UITable>().repositionNow = true;
	}

	/// <summary>
	/// Undoes only the Show method styling for the current activeTab; it does not clear the panels
	/// or the pet store button.
	/// </summary>
	void HideActiveTab()
	{
		switch (activeTab)
		{
			case ActiveTab.Headgear:
				headgearsContainer.SetActive(false);
				headgearTabLabel.fontSize = 28;
				headgearTabLabel.color = Color.gray;
				break;
			case ActiveTab.UpperBody:
				upperBodyContainer.SetActive(false);
				upperBodyTabLabel.fontSize = 28;
				upperBodyTabLabel.color = Color.gray;
				break;
			case ActiveTab.LowerBody:
				lowerBodyContainer.SetActive(false);
				lowerBodyTabLabel.fontSize = 28;
				lowerBodyTabLabel.color = Color.gray;
				break;
			case ActiveTab.Footgear:
				footgearsContainer.SetActive(false);
				footgearTabLabel.fontSize = 28;
				footgearTabLabel.color = Color.gray;
				break;
			case ActiveTab.Pet:
				petsContainer.SetActive(false);
				petTabLabel.fontSize = 28;
				petTabLabel.color = Color.gray;
				break;
		}
	}

	/// <summary>
	/// Called after items are added elsewhere so the open tab picks them up.
	/// </summary>
	public void ReloadActiveTab()
	{
		StartCoroutine(ReloadActiveTabCoroutine());
	}

	/// <summary>
	/// Loads what the newly added items need, as the screen's opening does, before the tab lists
	/// them; isLoading blocks clicks meanwhile.
	/// </summary>
	IEnumerator ReloadActiveTabCoroutine()
	{
		isLoading = true;
		yield return StartCoroutine(LoadRequiredAssets(currentCharacterData));
		isLoading = false;

		// Re-showing the active tab takes the count-increase path that adds displays for the new
		// entries.
		switch (activeTab)
		{
			case ActiveTab.Headgear:
				ShowHeadgears();
				break;
			case ActiveTab.UpperBody:
				ShowUpperBodies();
				break;
			case ActiveTab.LowerBody:
				ShowLowerBodies();
				break;
			case ActiveTab.Footgear:
				ShowFootgears();
				break;
			case ActiveTab.Pet:
				ShowPets();
				break;
		}
	}

	#endregion

	#region click events
	/// <summary>
	/// Ignored while loading; clicking the already open tab does nothing, not even the sound.
	/// </summary>
	public void OnClickHeadgearTab()
	{
		if (isLoading)
			return;
		// Hide must run before Show, since Show does not hide the previous container.
		if (activeTab != ActiveTab.Headgear)
		{
			//Play UI SFX
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);
			HideActiveTab();
			ShowHeadgears();
		}
	}

	public void OnClickUpperBodyTab()
	{
		if (isLoading)
			return;
		if (activeTab != ActiveTab.UpperBody)
		{
			//Play UI SFX
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);
			HideActiveTab();
			ShowUpperBodies();
		}
	}

	public void OnClickLowerBodyTab()
	{
		if (isLoading)
			return;
		if (activeTab != ActiveTab.LowerBody)
		{
			//Play UI SFX
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);
			HideActiveTab();
			ShowLowerBodies();
		}
	}

	public void OnClickFootgearTab()
	{
		if (isLoading)
			return;
		if (activeTab != ActiveTab.Footgear)
		{
			//Play UI SFX
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);
			HideActiveTab();
			ShowFootgears();
		}
	}

	public void OnClickPetTab()
	{
		if (isLoading)
			return;
		if (activeTab != ActiveTab.Pet)
		{
			//Play UI SFX
			AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);
			HideActiveTab();
			ShowPets();
		}
	}

	/// <summary>
	/// Removes the item in the open tab's slot.
	/// </summary>
	public void OnClickUnEquip()
	{
		if (isLoading)
			return;

		Unequip();
	}

	/// <summary>
	/// Saves only if a character model exists; the popup is hidden either way.
	/// </summary>
	public void OnClickBack()
	{
		if (isLoading)
			return;

		//Play UI SFX
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);

		//reset character customizer
		if (currentCharacter != null)
		{
			// Saving runs before the popup is hidden; if hiding disables this object, OnDisable
			// would then clear currentCharacterData and destroy the model.
			Debug.LogError("Saving equipments...");
			//update character items table
			currentCharacterData.SaveItems();
			currentCharacterData.SavePet();
  
			//update inventory
			SaveCurrentCharacterEquippedItemsOnInventory();
		}
		// The popup is closed through the main menu manager rather than by Hide.
		MainMenuManager.instance.HideCharacterCustomizationPopup();
	}
	#endregion

	/// <summary>
	/// Gives the player one copy of every listed item and pet, saves both and lists them.
	/// </summary>
	public void CheatAddAllItemsAndPets()
	{
		// Adds one entry per listed item id, so calling it twice gives two copies of each.
		foreach (KeyValuePair<string, Item> item in items)
		{
			playerDataController.AddItemToInventory(item.Key);
		}
		playerDataController.SaveInventory();

		foreach (KeyValuePair<string, Companion> pet in PetListingData.instance.GetPets())
		{
			playerDataController.AddPet(pet.Key);
		}
		playerDataController.SaveOwnedPets();
		// The active tab reloads assets for the new items and then lists them through the
		// count-increase refresh.
		ReloadActiveTab();
	}
}
