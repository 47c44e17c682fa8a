using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The 14 gang leaders of TextAssets/CharacterListing, and the characters made from them.
/// </summary>
public class CharacterListingData
{
	private const string TEXTASSET_PATH = "TextAssets/CharacterListing";

	private List<CharacterData> leaders = new List<CharacterData>();
	private Dictionary<string, DBGender> modelGenders = new Dictionary<string, DBGender>();

	#region Static Members
	private static CharacterListingData _instance = null;
	public static CharacterListingData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new CharacterListingData();
			}
			return _instance;
		}
	}
	#endregion

	#region Properties
	private SaveData _saveData;
	protected SaveData saveData
	{
		get { return _saveData ?? (_saveData = SaveData.instance); }
	}
	#endregion

	#region Constructors
	private CharacterListingData()
	{
		TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset;
		string[] lines = textAsset.text.Split('\n');

		// Start at 1 to skip the header: gangIndex,firstName,modelName,gender,then the six stats
		// in StatType order. Rows are in gang index order.
		for (int i = 1; i < lines.Length; ++i)
		{
			if (string.IsNullOrEmpty(lines[i])) continue;

			string[] values = lines[i].Split(',');
			CharacterData leader = new CharacterData();
			leader.gangIndex = int.Parse(values[0]);
			leader.characterFirstName = values[1];
			leader.userName = values[1];
			leader.modelName = values[2];
			leader.uid = values[2];
			for (int j = 0; j < CharacterData.STAT_COUNT; j++)
			{
				leader.baseStats[j] = float.Parse(values[4 + j], CultureInfo.InvariantCulture);
			}

			modelGenders.Add(leader.modelName, (DBGender)Enum.Parse(typeof(DBGender), values[3]));
			leaders.Add(leader);
		}
	}
	#endregion

	public CharacterData GetCharacterByIndex(int index)
	{
		return leaders[index];
	}

	/// <summary>
	/// The gender of the leader whose model name starts this one, so "CatwomanMinion1" is the
	/// Catwoman leader's gender. Unknown models are male.
	/// </summary>
	public DBGender GetGenderOfModel(string modelName)
	{
		foreach (KeyValuePair<string, DBGender> pair in modelGenders)
		{
			if (modelName.StartsWith(pair.Key))
			{
				return pair.Value;
			}
		}
		return DBGender.Male;
	}

	/// <summary>
	/// The character saved under this uid, or null when none was saved.
	/// </summary>
	public CharacterData LoadCharacter(string uid)
	{
		if (!saveData.HasKey(CharacterData.SaveKey(uid, "gangIndex")))
		{
			return null;
		}

		CharacterData cdata = CopyOfLeader(saveData.GetInt(CharacterData.SaveKey(uid, "gangIndex")));
		cdata.uid = uid;
		cdata.userName = saveData.GetString(CharacterData.SaveKey(uid, "userName"));
		cdata.modelName = saveData.GetString(CharacterData.SaveKey(uid, "modelName"));
		cdata.level = saveData.GetInt(CharacterData.SaveKey(uid, "level"), 1);
		cdata.baseStats = saveData.GetList<float>(CharacterData.SaveKey(uid, "baseStats")).ToArray();

		Dictionary<string, int> statUpgrades = saveData.GetDictionary<int>(CharacterData.SaveKey(uid, "statUpgrades"));
		foreach (KeyValuePair<string, int> pair in statUpgrades)
		{
			cdata.statUpgrades[pair.Key] = pair.Value;
		}
		Dictionary<string, string> itemMap = saveData.GetDictionary<string>(CharacterData.SaveKey(uid, "itemMap"));
		foreach (KeyValuePair<string, string> pair in itemMap)
		{
			cdata.itemMap[pair.Key] = pair.Value;
		}
		cdata.equippedPet = saveData.GetString(CharacterData.SaveKey(uid, "equippedPet"), ItemListingData.NOT_EQUIPPED);

		return cdata;
	}

	/// <summary>
	/// A new saved member of the gang, with the leader's model and stats.
	/// </summary>
	public CharacterData CreateCharacter(int gangIndex, string uid, string userName)
	{
		CharacterData cdata = CopyOfLeader(gangIndex);
		cdata.uid = uid;
		cdata.userName = userName;
		cdata.Save();
		return cdata;
	}

	/// <summary>
	/// A minion of the player's gang (of a random gang while none is chosen): model leader model +
	/// "Minion1" or "Minion2", each leader stat scaled by a random troop profile's percentage.
	/// Saved only when save is true; unsaved ones serve as enemies.
	/// </summary>
	public CharacterData CreateRandomCharacter(string uid, string userName, bool save)
	{
		int gangIndex = PlayerDataController.instance.gangIndex;
		if (gangIndex < 0)
		{
			gangIndex = UnityEngine.Random.Range(0, leaders.Count);
		}

		CharacterData cdata = CopyOfLeader(gangIndex);
		cdata.uid = uid;
		cdata.userName = userName;
		cdata.modelName = leaders[gangIndex].modelName + "Minion" + UnityEngine.Random.Range(1, 3);

		CharacterStatsInfo statInfo = RandomCharacterStatListingData.instance.GetRandomCharacterStatInfo();
		for (int i = 0; i < CharacterData.STAT_COUNT; i++)
		{
			cdata.baseStats[i] = leaders[gangIndex].baseStats[i] * statInfo.GetStatPercentage((CharacterData.StatType)i) / 100f;
		}

		if (save)
		{
			cdata.Save();
		}
		return cdata;
	}

	private CharacterData CopyOfLeader(int gangIndex)
	{
		CharacterData leader = leaders[gangIndex];
		CharacterData cdata = new CharacterData();
		cdata.gangIndex = leader.gangIndex;
		cdata.characterFirstName = leader.characterFirstName;
		cdata.userName = leader.userName;
		cdata.modelName = leader.modelName;
		cdata.uid = leader.uid;
		cdata.baseStats = (float[])leader.baseStats.Clone();
		return cdata;
	}

	#region Character Customization
	public const string CHARACTER_CUSTOMIZATION_UMA_NAME = "CharacterCustomization_";

	/// <summary>
	/// Builds the character's UMA model (its default recipe and equipped items) for the customization
	/// view, or null when the scene has no UMA maker.
	/// </summary>
	public GameObject InstantiateCharacterCustomizationUMACharacter(CharacterData cdata)
	{
		if (UMAMakerLegacy.instance == null)
		{
			return null;
		}
		return UMAMakerLegacy.instance.GenerateUMA(CHARACTER_CUSTOMIZATION_UMA_NAME + cdata.uid, cdata);
	}

	/// <summary>
	/// Keeps the new model hidden until UMAMakerLegacy has swapped its shaders (two frames after it
	/// was generated), so it is never seen half set up.
	/// </summary>
	public IEnumerator SetupCharacterCustomizationUMACharacter(GameObject uma, CharacterData cdata)
	{
		uma.SetActive(false);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		uma.SetActive(true);
	}
	#endregion
}
