using UnityEngine;

/// <summary>
/// A pet: its catalogue entry from TextAssets/PetListing, or, with inventoryID set, one owned copy.
/// </summary>
public class Companion
{
	public string inventoryID;
	public string id;
	public string name;
	public string prefabName;
	public string petManagerSpriteName;
	public string unlockMethod;
	public int costCash;
	public int costGold;

	public float attack;
	public float defence;
	public float health;
	public float stamina;
	public float loyalty;
	public float bravery;
	public string specialEffect;

	public Companion() {}

	public Companion(string id, string name, string prefabName, string petManagerSpriteName, string unlockMethod, int costCash, int costGold)
	{
		this.id = id;
		this.name = name;
		this.prefabName = prefabName;
		this.petManagerSpriteName = petManagerSpriteName;
		this.unlockMethod = unlockMethod;
		this.costCash = costCash;
		this.costGold = costGold;
	}

	public void SetPetEffects(float attack, float defence, float health, float stamina, float loyalty, float bravery, string specialEffect)
	{
		this.attack = attack;
		this.defence = defence;
		this.health = health;
		this.stamina = stamina;
		this.loyalty = loyalty;
		this.bravery = bravery;
		this.specialEffect = specialEffect;
	}

	/// <summary>
	/// Copies the catalogue fields; inventoryID is left alone.
	/// </summary>
	public void Clone(Companion pet)
	{
		id = pet.id;
		name = pet.name;
		prefabName = pet.prefabName;
		petManagerSpriteName = pet.petManagerSpriteName;
		unlockMethod = pet.unlockMethod;
		costCash = pet.costCash;
		costGold = pet.costGold;
		SetPetEffects(pet.attack, pet.defence, pet.health, pet.stamina, pet.loyalty, pet.bravery, pet.specialEffect);
	}

	/// <summary>
	/// The pet's picture in the store and its popups (Resources "Textures/UI/" + petManagerSpriteName);
	/// null when there is none.
	/// </summary>
	public Sprite GetSprite()
	{
		return Resources.Load<Sprite>("Textures/UI/" + petManagerSpriteName);
	}
}
