using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts and restarts the game for a test: a fresh engine over the test's own PlayerPrefs file,
/// and the game's static singletons dropped, as a new launch would find them.
/// </summary>
static class GameStart
{
	static readonly Type[] Listings =
	{
		typeof(CharacterListingData), typeof(StageListingData), typeof(ItemListingData), typeof(PetListingData),
		typeof(NameListingData), typeof(DialogListingData), typeof(ExerciseListingData),
		typeof(RandomCharacterStatListingData), typeof(MainMenuCharacterAnimationListingData), typeof(GameListingData)
	};

	static string prefsPath;

	/// <summary>
	/// A new player: an empty PlayerPrefs file in a new temp folder, English system language.
	/// </summary>
	public static void NewPlayer(SystemLanguage language = SystemLanguage.English)
	{
		string dir = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		prefsPath = Path.Combine(dir, "playerprefs.txt");
		Restart(language);
	}

	/// <summary>
	/// Quits and launches again over the same PlayerPrefs file.
	/// </summary>
	public static void Restart(SystemLanguage language = SystemLanguage.English)
	{
		PlayerPrefs.Save();
		EngineHost.Reset();
		EngineHost.PlayerPrefsPath = prefsPath;
		EngineHost.SystemLanguage = language;
		EngineHost.SeedRandom(1234);
		PlayerDataController.instance = null;
		PromotionManager.currentPromotion = null;
		foreach (Type listing in Listings)
		{
			listing.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		// The loader's static list of bundles to unload starts empty in a new process.
		((System.Collections.Generic.List<string>)typeof(SCAssetBundleLoader).GetField("loadedAssetBundles", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
	}
}
