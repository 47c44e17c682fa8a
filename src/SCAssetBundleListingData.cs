using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Which asset bundle holds each character model (TextAssets/SCAssetBundleListing), and the character
/// asset of each model (its default first slot, "<slotName>_Slot") mapped to that bundle.
/// </summary>
public class SCAssetBundleListingData
{
	private const string TEXTASSET_PATH = "TextAssets/SCAssetBundleListing";

	private Dictionary<string, string> modelAssetBundleNames = new Dictionary<string, string>();

	private Dictionary<string, string> _charAssetAndAssetBundleNameMapping;
	/// <summary>
	/// Character asset name to asset bundle name, for every listed model.
	/// </summary>
	public Dictionary<string, string> charAssetAndAssetBundleNameMapping
	{
		get
		{
			if (_charAssetAndAssetBundleNameMapping == null)
			{
				_charAssetAndAssetBundleNameMapping = new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> model in modelAssetBundleNames)
				{
					string assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(model.Key, 0).slotName + "_Slot";
					_charAssetAndAssetBundleNameMapping[assetName] = model.Value;
				}
			}
			return _charAssetAndAssetBundleNameMapping;
		}
	}

	#region Static Members
	private static SCAssetBundleListingData _instance = null;
	public static SCAssetBundleListingData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SCAssetBundleListingData();
			}
			return _instance;
		}
	}
	#endregion

	#region Constructors
	private SCAssetBundleListingData()
	{
		TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset;
		string[] lines = textAsset.text.Split('\n');

		// Start at 1 to skip the header: modelName,assetBundleName
		for (int i = 1; i < lines.Length; ++i)
		{
			if (string.IsNullOrEmpty(lines[i].Trim())) continue;

			string[] values = lines[i].Trim().Split(',');
			modelAssetBundleNames.Add(values[0], values[1]);
		}
	}
	#endregion

	public string GetAssetBundleName(string modelName)
	{
		return modelAssetBundleNames[modelName];
	}
}
