/*
 * Loads per-characteristic stat percentages from a comma-separated resource into a map keyed by
 * CharacterStatType, built when the singleton is first read. It returns one entry by type, by stat
 * or at random. CharacterStatsInfo holds the six percentages of one row and maps a
 * CharacterData.StatType to the matching value.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class RandomCharacterStatListingData
{
	#region Filepaths
	private const string TEXTASSET_PATH = "TextAssets/RandomCharacterStatListing";
	#endregion

	/// <summary>
	/// Random picks cover enum values 0 to 4 only, so the first five CharacterStatType values must
	/// all have rows.
	/// </summary>
	private const int troopCharacteristicCount = 5;

	#region Private Static Variables
	private static RandomCharacterStatListingData _instance;
	#endregion

	#region ======================================================== Private Member Variables =============================================
	// Stats data map
	private Dictionary<CharacterStatType, CharacterStatsInfo> _characterStatInfoMap = new Dictionary<CharacterStatType, CharacterStatsInfo>();
	#endregion

	#region ======================================================== Public Properties ====================================================
	public Dictionary<CharacterStatType, CharacterStatsInfo> characterStatInfoMap { get { return _characterStatInfoMap; } }
	#endregion

	#region ======================================================== Public Static Methods ================================================
	/// <summary>
	/// The default instance for RandomCharacterStatListingData.
	/// </summary>
	public static RandomCharacterStatListingData instance 
	{ 
		get { return _instance ?? (_instance = new RandomCharacterStatListingData()); }
		set { _instance = value; }
	}
	#endregion

	#region ======================================================== Private Methods ======================================================
	/// <summary>
	/// Initialize the member fields.
	/// </summary>
	private void Init()
	{
		// Parse stats file
		TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset;
		string[] lines = textAsset.text.Split('\n');
		// Clearing first means the map holds only the rows from this parse.
		_characterStatInfoMap.Clear();
		for (int i = 1; i < lines.Length; ++i)
		{
			if(string.IsNullOrEmpty(lines[i])) continue;
			string[] values = lines[i].Split(',');

			// Column 0 must be an exact CharacterStatType name. Columns 1 to 6 are attack,
			// defence, health, stamina, loyalty and bravery, parsed with the invariant culture so
			// a decimal point reads the same in every locale.
			CharacterStatType type = (CharacterStatType) Enum.Parse(typeof(CharacterStatType), values[0]);
			CharacterStatsInfo characterStatInfo = new CharacterStatsInfo(
				type,
				float.Parse(values[1], CultureInfo.InvariantCulture),
				float.Parse(values[2], CultureInfo.InvariantCulture),
				float.Parse(values[3], CultureInfo.InvariantCulture),
				float.Parse(values[4], CultureInfo.InvariantCulture),
				float.Parse(values[5], CultureInfo.InvariantCulture),
				float.Parse(values[6], CultureInfo.InvariantCulture)
			);

			// A type listed twice makes Add throw.
			_characterStatInfoMap.Add(type, characterStatInfo);
		}
	}
	#endregion

	#region ======================================================== Public Methods =======================================================
	/// <summary>
	/// Constructs the RandomCharacterStatListingData class.
	/// </summary>
	private RandomCharacterStatListingData()
	{
		Init();
	}

	public CharacterStatsInfo GetRandomCharacterStatInfo()
	{
		// Random.Range(0, 5) with int bounds returns 0 to 4, which is cast straight to
		// CharacterStatType and looked up. A missing row throws KeyNotFoundException.
		return _characterStatInfoMap[(CharacterStatType) UnityEngine.Random.Range(0, troopCharacteristicCount)];
	}

	public CharacterStatsInfo GetCharacterStatInfo(CharacterStatType type)
	{
		return characterStatInfoMap[type];
	}

	public float GetCharacterStatInfoPercentage(CharacterStatType type, CharacterData.StatType statType)
	{
		// Throws for a type without a row. A stat type outside the six handled cases yields 0.
		return characterStatInfoMap[type].GetStatPercentage(statType);
	}
	#endregion
}

/// <summary>
/// One row's stat percentages. The parameterless constructor leaves every field at its default.
/// </summary>
public class CharacterStatsInfo
{
	#region ======================================================== Member Variables =====================================================
	public CharacterStatType type;
	public float atkPercentage, defPercentage, healthPercentage, staminaPercentage, loyaltyPercentage, braveryPercentage;
	#endregion

	#region ======================================================== Public Methods =======================================================
	public CharacterStatsInfo()
	{
	}

	public CharacterStatsInfo(CharacterStatType type, float atk, float def, float health, float stamina, float loyalty, float bravery)
	{
		this.type = type; 
		this.atkPercentage = atk;
		this.defPercentage = def;
		this.healthPercentage = health;
		this.staminaPercentage = stamina;
		this.loyaltyPercentage = loyalty;
		this.braveryPercentage = bravery;
	}

	/// <summary>
	/// Each stat maps to its own field. The constructor takes loyalty before bravery, matching the
	/// file's column order.
	/// </summary>
	public float GetStatPercentage(CharacterData.StatType type)
	{
		switch(type)
		{
		case CharacterData.StatType.Attack:				return atkPercentage;
		case CharacterData.StatType.Defence:			return defPercentage;
		case CharacterData.StatType.Health:				return healthPercentage;
		case CharacterData.StatType.Stamina:			return staminaPercentage;
		case CharacterData.StatType.Bravery:			return braveryPercentage;
		case CharacterData.StatType.Loyalty:			return loyaltyPercentage;	
		default:										return 0;
		}
	}
	#endregion
}
