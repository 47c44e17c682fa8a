/*
 * Shows a character's total stats in six "BaseStat" labels and, in the matching "UpgradeStat"
 * labels, the bonus an item or pet would add. SetCharacter fills the base column. SetItemGivenStat
 * and SetPetGivenStat first clear and then fill the bonus column, so bonuses from one preview
 * never mix with another's. ClearAll empties both columns and the name.
 */
using UnityEngine;

public class ItemToCharacterStatDetailsPanel : MonoBehaviour
{
	private UILabel characterName;
	private UILabel currentAttack;
	private UILabel currentDefence;
	private UILabel currentHealth;
	private UILabel currentStamina;
	private UILabel currentLoyalty;
	private UILabel currentBravery;
	private UILabel itemAttack;
	private UILabel itemDefence;
	private UILabel itemHealth;
	private UILabel itemStamina;
	private UILabel itemLoyalty;
	private UILabel itemBravery;

	private ItemListingData _itemListing;
	protected ItemListingData itemListing
	{
		get{ return _itemListing ?? (_itemListing = ItemListingData.instance); }
	}

	private CharacterData cdata;

	/// <summary>
	/// Labels are found by child paths such as "Attack/BaseStat"; each of the six stat objects
	/// needs both a BaseStat and an UpgradeStat child.
	/// </summary>
	void Awake()
	{
		characterName = transform.Find("Name").GetComponent<UILabel>();
		currentAttack = transform.Find("Attack/BaseStat").GetComponent<UILabel>();
		currentDefence = transform.Find("Defence/BaseStat").GetComponent<UILabel>();
		currentHealth = transform.Find("Health/BaseStat").GetComponent<UILabel>();
		currentStamina = transform.Find("Stamina/BaseStat").GetComponent<UILabel>();
		currentLoyalty = transform.Find("Loyalty/BaseStat").GetComponent<UILabel>();
		currentBravery = transform.Find("Bravery/BaseStat").GetComponent<UILabel>();

		itemAttack = transform.Find("Attack/UpgradeStat").GetComponent<UILabel>();
		itemDefence = transform.Find("Defence/UpgradeStat").GetComponent<UILabel>();
		itemHealth = transform.Find("Health/UpgradeStat").GetComponent<UILabel>();
		itemStamina = transform.Find("Stamina/UpgradeStat").GetComponent<UILabel>();
		itemLoyalty = transform.Find("Loyalty/UpgradeStat").GetComponent<UILabel>();
		itemBravery = transform.Find("Bravery/UpgradeStat").GetComponent<UILabel>();
	}

	/// <summary>
	/// Each value is the level-based total including gacha, rounded by Mathf.RoundToInt, which
	/// sends exact halves to the even number: 12.5 shows as 12 and 13.5 as 14.
	/// </summary>
	public void SetCharacter(CharacterData cdata)
	{
		this.cdata = cdata;

		characterName.text = cdata.userName;
		currentAttack.text =Mathf.RoundToInt(cdata.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Attack)).ToString();
		currentDefence.text =Mathf.RoundToInt(cdata.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Defence)).ToString();
		currentHealth.text =Mathf.RoundToInt(cdata.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Health)).ToString();
		currentStamina.text =Mathf.RoundToInt(cdata.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Stamina)).ToString();
		currentLoyalty.text =Mathf.RoundToInt(cdata.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Loyalty)).ToString();
		currentBravery.text =Mathf.RoundToInt(cdata.GetTotalComputedStatFromUserLevelWithGacha(CharacterData.StatType.Bravery)).ToString();
	}

	/// <summary>
	/// Items fill only attack and health; the other bonus labels stay empty after the clear. A stat
	/// of zero or less shows nothing, while attack 5 shows "+5".
	/// </summary>
	public void SetItemGivenStat(Item item)
	{
		ClearGivenStat();
		if (item.attack > 0)
		{
			itemAttack.text = "+" + item.attack;
		}
		if (item.health > 0)
		{
			itemHealth.text = "+" + item.health;
		}
	}

	/// <summary>
	/// Each of the six pet stats gets a "+" label only when it is above zero.
	/// </summary>
	public void SetPetGivenStat(Companion pet)
	{
		ClearGivenStat();
		if (pet.attack > 0)
		{
			itemAttack.text = "+" + pet.attack;
		}
		if (pet.defence > 0)
		{
			itemDefence.text = "+" + pet.defence;
		}
		if (pet.health > 0)
		{
			itemHealth.text = "+" + pet.health;
		}
		if (pet.stamina > 0)
		{
			itemStamina.text = "+" + pet.stamina;
		}
		if (pet.loyalty > 0)
		{
			itemLoyalty.text = "+" + pet.loyalty;
		}
		if (pet.bravery > 0)
		{
			itemBravery.text = "+" + pet.bravery;
		}
	}

	/// <summary>
	/// Clears only the bonus column, leaving the character's name and stats in place.
	/// </summary>
	public void ClearGivenStat()
	{
		itemAttack.text = string.Empty;
		itemDefence.text = string.Empty;
		itemHealth.text = string.Empty;
		itemStamina.text = string.Empty;
		itemLoyalty.text = string.Empty;
		itemBravery.text = string.Empty;
	}

	public void ClearAll()
	{
		characterName.text = string.Empty;
		currentAttack.text = string.Empty;
		currentDefence.text = string.Empty;
		currentHealth.text = string.Empty;
		currentStamina.text = string.Empty;
		currentLoyalty.text = string.Empty;
		currentBravery.text = string.Empty;
		itemAttack.text = string.Empty;
		itemDefence.text = string.Empty;
		itemHealth.text = string.Empty;
		itemStamina.text = string.Empty;
		itemLoyalty.text = string.Empty;
		itemBravery.text = string.Empty;
	}
}
