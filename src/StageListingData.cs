using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Every stage of TextAssets/StageListing (one per gang, and the recruitment stage 0, which belongs
/// to no gang: gangIndex -1), and the player's run of stages in the order
/// PlayerDataController.stageArrangements gives.
/// </summary>
public class StageListingData
{
	private const string TEXTASSET_PATH = "TextAssets/StageListing";

	private Dictionary<int, Stage> stagesByGang = new Dictionary<int, Stage>();
	private List<Stage> stages = new List<Stage>();
	private Stage currentStage = null;

	#region Static Members
	private static StageListingData _instance = null;
	public static StageListingData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new StageListingData();
			}
			return _instance;
		}
	}
	#endregion

	#region Constructors
	private StageListingData()
	{
		TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset;
		string[] lines = textAsset.text.Split('\n');

		// Start at 1 to skip the header: gangIndex,name,sceneName,modelName,isLeader,recommendedStatType,recommendedStatValue
		for (int i = 1; i < lines.Length; ++i)
		{
			if (string.IsNullOrEmpty(lines[i])) continue;

			string[] values = lines[i].Split(',');
			Stage stage = new Stage(
				int.Parse(values[0]),
				values[1],
				values[2],
				values[3],
				bool.Parse(values[4]),
				(CharacterData.StatType)Enum.Parse(typeof(CharacterData.StatType), values[5]),
				int.Parse(values[6])
			);
			stagesByGang.Add(stage.gangIndex, stage);
		}

		Initialize();
	}
	#endregion

	/// <summary>
	/// Rebuilds the stage order from the player's stage arrangement and clears the current stage.
	/// </summary>
	public void Initialize()
	{
		stages = new List<Stage>();
		List<int> arrangement = PlayerDataController.instance.stageArrangements;
		for (int i = 0; i < arrangement.Count; i++)
		{
			stages.Add(stagesByGang[arrangement[i]]);
		}
		currentStage = null;
	}

	/// <summary>
	/// The stage at this place in the player's order.
	/// </summary>
	public Stage GetStage(int index)
	{
		return stages[index];
	}

	/// <summary>
	/// The stage last set by SetCurrentStage, or null.
	/// </summary>
	public Stage GetCurrentStage()
	{
		return currentStage;
	}

	/// <summary>
	/// Picks the listed stage whose scene has this name; an unlisted scene leaves no current stage.
	/// </summary>
	public void SetCurrentStage(string sceneName)
	{
		currentStage = null;
		foreach (Stage stage in stagesByGang.Values)
		{
			if (stage.sceneName == sceneName)
			{
				currentStage = stage;
				break;
			}
		}
	}
}
