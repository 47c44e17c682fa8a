using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Every attack move and the level that unlocks it, read from the attack listing.
/// </summary>
public class AttackListingData
{
	private const string TEXTASSET_PATH = "TextAssets/AttackListing";
	private const char DELIMITER = ',';

	private Dictionary<int, AttackData> unlockMap = new Dictionary<int, AttackData>();

	#region Static Members
	private static AttackListingData _instance = null;
	public static AttackListingData instance
	{
		get { return _instance ?? (_instance = new AttackListingData()); }
	}
	#endregion

	#region Constructors
	private AttackListingData()
	{
		Initialize();
	}
	#endregion

	// Columns: id, name key, description key, technique, multiplier, unlock level
	private void Initialize()
	{
		TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset;
		string[] lines = textAsset.text.Split('\n');
		// Start at 1 to skip header line
		for (int i = 1; i < lines.Length; ++i)
		{
			string line = lines[i].Trim();
			if (string.IsNullOrEmpty(line)) continue;

			string[] values = line.Split(DELIMITER);
			AttackData attackData = new AttackData(
				values[0],
				values[1],
				values[2],
				values[3],
				float.Parse(values[4], CultureInfo.InvariantCulture),
				int.Parse(values[5])
			);
			// One move per unlock level; Add throws on a second.
			unlockMap.Add(attackData.unlockLevel, attackData);
		}
	}

	/// <summary>
	/// The move that reaching this level unlocks, or null when the level unlocks none.
	/// </summary>
	public AttackData CheckUnlockedAttackData(int level)
	{
		AttackData attackData;
		if (unlockMap.TryGetValue(level, out attackData))
		{
			return attackData;
		}
		return null;
	}
}
