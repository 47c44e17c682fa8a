using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The slot recipes of each character model (TextAssets/UMACharacterRecipeListing): the default slot and
/// overlay it wears at each slot number, and the base mesh that can replace a slot.
/// </summary>
public class UMACharacterRecipeListingData
{
	private const string TEXTASSET_PATH = "TextAssets/UMACharacterRecipeListing";
	private const string DEFAULT_RECIPE = "Default";
	private const string BASE_MESH_RECIPE = "BaseMesh";

	// Keyed by recipe kind, model name and slot number.
	private Dictionary<string, UMACharacterSlotRecipe> recipes = new Dictionary<string, UMACharacterSlotRecipe>();

	#region Static Members
	private static UMACharacterRecipeListingData _instance = null;
	public static UMACharacterRecipeListingData instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UMACharacterRecipeListingData();
			}
			return _instance;
		}
	}
	#endregion

	#region Constructors
	private UMACharacterRecipeListingData()
	{
		TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset;
		string[] lines = textAsset.text.Split('\n');

		// Start at 1 to skip the header: modelName,recipe,slotNumber,slotName,overlayName
		for (int i = 1; i < lines.Length; ++i)
		{
			if (string.IsNullOrEmpty(lines[i].Trim())) continue;

			string[] values = lines[i].Trim().Split(',');
			int slotNumber = int.Parse(values[2]);
			recipes.Add(GetKey(values[1], values[0], slotNumber), new UMACharacterSlotRecipe(slotNumber, values[3], values[4]));
		}
	}
	#endregion

	private string GetKey(string recipe, string modelName, int slotNumber)
	{
		return recipe + "/" + modelName + "/" + slotNumber;
	}

	/// <summary>
	/// The model's default slot at slotNumber, or null when it has none.
	/// </summary>
	public UMACharacterSlotRecipe GetDefaultSlotRecipe(string modelName, int slotNumber)
	{
		UMACharacterSlotRecipe recipe;
		recipes.TryGetValue(GetKey(DEFAULT_RECIPE, modelName, slotNumber), out recipe);
		return recipe;
	}

	/// <summary>
	/// The model's base mesh for slotNumber, or null when it has none.
	/// </summary>
	public UMACharacterSlotRecipe GetBaseMeshSlotRecipe(string modelName, int slotNumber)
	{
		UMACharacterSlotRecipe recipe;
		recipes.TryGetValue(GetKey(BASE_MESH_RECIPE, modelName, slotNumber), out recipe);
		return recipe;
	}
}
