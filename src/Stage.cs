/// <summary>
/// A boss stage of a gang's district, one row of TextAssets/StageListing.
/// </summary>
public class Stage
{
	/// <summary>
	/// Key of StageListingData's stagesByGang, so each listing row needs its own gangIndex; a
	/// repeated one makes Dictionary.Add throw while loading.
	/// </summary>
	public int gangIndex;
	public string name;
	/// <summary>
	/// StageListingData.SetCurrentStage picks the stage by this name.
	/// </summary>
	public string sceneName;
	public string modelName;
	public bool isLeader;
	public CharacterData.StatType recommendedStatType;
	public int recommendedStatValue;

	/// <summary>
	/// Parameters follow the StageListing column order.
	/// </summary>
	public Stage(int gangIndex, string name, string sceneName, string modelName, bool isLeader, CharacterData.StatType recommendedStatType, int recommendedStatValue)
	{
		this.gangIndex = gangIndex;
		this.name = name;
		this.sceneName = sceneName;
		this.modelName = modelName;
		this.isLeader = isLeader;
		this.recommendedStatType = recommendedStatType;
		this.recommendedStatValue = recommendedStatValue;
	}
}
