using System.Collections;
using UnityEngine;

/// <summary>
/// A pet entry of the customization screen: one pet id, holding every owned copy of it. Equipping
/// brings the pet out next to the character in the customization view.
/// </summary>
public class ItemDisplayPet : ItemDisplay
{
	public const string PET_PREFABS_ASSET_BUNDLE = "pet-prefabs-bundle";
	// where the pet stands, relative to the character in the view
	public static readonly Vector3 PET_OFFSET = new Vector3(0.6f, 0f, 0f);

	private Companion _pet;
	public Companion pet
	{
		get { return _pet; }
		set { _pet = value; }
	}

	// the pet shown in the customization view; gone once the view destroys it
	public GameObject petInstance;

	public void SetItemDisplay(Companion pet)
	{
		this.pet = pet;
		SetDisplaySprite();
		SetItemCountLabel();
	}

	// update display sprite
	protected override void SetDisplaySprite()
	{
		ShowDisplaySprite(pet.GetSprite());
	}

	/// <summary>
	/// The character's pet is its copy's inventory ID.
	/// </summary>
	public override void SaveAttachedItem(string inventoryId)
	{
		ccManager.currentCharacterData.equippedPet = inventoryId;
	}

	public override void OnClick()
	{
		//check if no more available to attach
		ItemDisplayPet currentPet = (ItemDisplayPet)ccManager.currentCharacterItems["Pet"];
		if (GetAvailableItemsCount() <= 0 || (currentPet != null && currentPet.pet.id == pet.id))
		{
			AudioManager.instance.play_sfx("Audio/SFX2.0/Delete Character", Vector3.zero, 1);
			Debug.LogError("All " + pet.name + " have been equipped or it is already equipped");
			return;
		}

		// one pet at a time: the previous one is sent back first
		if (currentPet != null)
		{
			ccManager.UnequipPet();
		}
		ccManager.EquipPet(this);
		WearNextAvailableItem();

		ccManager.StartCoroutine(ShowPet());

		// update preview panel
		ccManager.previewPanel.SetPreview(pet);
	}

	IEnumerator ShowPet()
	{
		yield return ccManager.StartCoroutine(InstantiatePet());

		SetPetPosition();
	}

	/// <summary>
	/// Loads the pet's prefab from the pets' asset bundle the first time; later it is shown again.
	/// </summary>
	public IEnumerator InstantiatePet()
	{
		if (petInstance == null)
		{
			GameObject prefab = null;
			yield return SCAssetBundleLoader.instance.StartCoroutine(SCAssetBundleLoader.instance.LoadPrefab(PET_PREFABS_ASSET_BUNDLE, pet.prefabName, (loaded) => prefab = loaded));

			if (prefab != null)
			{
				petInstance = Instantiate(prefab);
			}
		}

		if (petInstance != null)
		{
			petInstance.SetActive(true);
		}
	}

	/// <summary>
	/// Puts the pet into the customization view beside the character, facing the same way.
	/// </summary>
	public void SetPetPosition()
	{
		// a pet whose prefab could not be loaded has nothing to place
		if (petInstance == null)
			return;

		petInstance.transform.SetParent(ccManager.characterCustomizationView.transform);
		petInstance.transform.localPosition = ccManager.currentCharacter.localPosition + PET_OFFSET;
		petInstance.transform.localRotation = ccManager.currentCharacter.localRotation;
	}
}
