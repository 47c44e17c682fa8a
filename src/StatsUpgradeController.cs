using UnityEngine;

/// <summary>
/// The stat upgrade panel: for each of the six stats (indexed by CharacterData.StatType) the
/// current character's total stat and the cash price of its next upgrade. Screens that sell an
/// upgrade call UpdateElement for that stat afterwards.
/// </summary>
public class StatsUpgradeController : MonoSingleton<StatsUpgradeController>
{
	public UILabel[] statLabels = new UILabel[CharacterData.STAT_COUNT];
	public UILabel[] priceLabels = new UILabel[CharacterData.STAT_COUNT];

	private CharacterData _currentCharacter;
	/// <summary>
	/// The character being upgraded; the player's main member until another is set.
	/// </summary>
	public CharacterData currentCharacter
	{
		get { return _currentCharacter ?? (_currentCharacter = PlayerDataController.instance.GetMainMember); }
		set { _currentCharacter = value; }
	}

	void OnEnable()
	{
		for (int i = 0; i < CharacterData.STAT_COUNT; i++)
		{
			UpdateElement((CharacterData.StatType)i);
		}
	}

	/// <summary>
	/// A maxed stat shows "Max" instead of a price.
	/// </summary>
	public void UpdateElement(CharacterData.StatType type)
	{
		statLabels[(int)type].text = Mathf.RoundToInt(currentCharacter.GetTotalComputedStatFromUserLevelWithGachaAndItem(type)).ToString();
		priceLabels[(int)type].text = currentCharacter.IsStatUpgradeAvailable(type) ? Mathf.RoundToInt(currentCharacter.GetStatUpgradePricePartition(type)).ToString("n0") : Localization.Get("Max");
	}
}
