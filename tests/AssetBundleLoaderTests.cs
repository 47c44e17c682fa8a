/*
 * Drives the game's boot and its scene transitions frame by frame through EngineHost, then checks
 * which popups appeared and which asset bundles the download screen reported. RunUntil is the
 * single stepping loop. On each frame it records the download screen's progress label whenever the
 * text changes, so BundlesShown can later match each server file's hashed name against everything
 * shown. Tests that alter the server first call UseServerCopy, which points the server URL
 * variable at a temp copy, and Dispose clears that variable afterwards. Every test starts from
 * Boot or BootToOpeningScreenWithATeam.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using UnityEngine;
using Xunit;

/// <summary>
/// The boot from RequiredAssetBundlesDownloader and the transitions through the loading scene, run
/// through the example's scenes against the asset-bundle server folder (or a temp copy of it).
/// </summary>
public class AssetBundleLoaderTests : IDisposable
{
	// Every progress text the download screen showed, frame by frame.
	readonly List<string> progress = new List<string>();
	/// <summary>
	/// UseServerCopy reassigns this to the copied folder, so later file edits and BundlesShown act
	/// on the files actually being served.
	/// </summary>
	string serverFolder = Path.Combine(AppContext.BaseDirectory, "AssetBundleServer", Utility.GetPlatformName());

	public void Dispose()
	{
		// The environment variable is process-wide and the tests share one process, so without
		// this a later test would still be served an earlier test's temp copy.
		Environment.SetEnvironmentVariable(AssetBundleManager.SERVER_URL_VARIABLE, null);
	}

	/// <summary>Serves a temp copy of the server folder, which the test may change.</summary>
	void UseServerCopy()
	{
		// A fresh GUID folder per call keeps copies from different tests apart. The copy sits one
		// level below root, just as serverFolder sits below AssetBundleServer.
		string root = Path.Combine(Path.GetTempPath(), "bundle-server-" + Guid.NewGuid().ToString("N"));
		string copy = Path.Combine(root, Utility.GetPlatformName());
		Directory.CreateDirectory(copy);
		// Only top-level files are copied, because GetFiles is not recursive here.
		foreach (string file in Directory.GetFiles(serverFolder))
		{
			File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
		}
		serverFolder = copy;
		// The URL names root, not the platform folder, and ends with a slash.
		Environment.SetEnvironmentVariable(AssetBundleManager.SERVER_URL_VARIABLE, "file://" + root + "/");
	}

	void Boot()
	{
		// Boot starts from a new player. Launch alone, as used after GameStart.Restart, keeps the
		// saved player, which is how the cache test sees a later launch.
		GameStart.NewPlayer();
		Launch();
	}

	void Launch()
	{
		BootScenes.Register();
		EngineHost.LoadScene(BootScenes.FIRST_SCENE);
	}

	bool RunUntil(Func<bool> condition, int frames = 10000)
	{
		// The progress label is sampled before the condition on every frame. A text is added only
		// when it is non-empty and differs from the last entry, so a label held for many frames
		// gives one entry. The result is false when the condition never holds within the frame
		// limit, which the 300- and 600-frame negative checks rely on.
		return EngineHost.RunUntil(() =>
		{
			GameObject screen = GameObject.Find("DownloadScreen");
			string text = screen == null ? "" : screen.GetComponent<DownloadScreenManager>().progressLabel.text;
			if (text != "" && (progress.Count == 0 || progress[progress.Count - 1] != text))
			{
				progress.Add(text);
			}
			return condition();
		}, frames);
	}

	bool InScene(string scene)
	{
		return Application.loadedLevelName == scene;
	}

	/// <summary>The bundles whose progress was shown with this prefix ("Downloading: " or "Loading: ").</summary>
	HashSet<string> BundlesShown(string prefix)
	{
		HashSet<string> bundles = new HashSet<string>();
		// The trailing space after the hash stops one file's hash from matching the start of a
		// longer one.
		foreach (string file in Directory.GetFiles(serverFolder).Select(Path.GetFileName))
		{
			if (progress.Any(text => text.StartsWith(prefix + UMA.UMAUtils.StringToHash(file) + " ")))
			{
				bundles.Add(file);
			}
		}
		return bundles;
	}

	GenericPopupManager Popup()
	{
		GenericPopupManager popup = UnityEngine.Object.FindObjectOfType(typeof(GenericPopupManager)) as GenericPopupManager;
		// Returning null until the popup is shown makes RunUntil(() => Popup() != null) wait for
		// it to open, not merely to exist.
		return popup != null && popup.isShown ? popup : null;
	}

	void Press(string button)
	{
		// This needs a shown popup, since Popup() is null otherwise. Callers therefore wait for it
		// first, then send OnClick to the child named "Yes" or "No".
		Popup().yesNoButton.transform.Find(button).gameObject.SendMessage("OnClick");
	}

	/// <summary>
	/// Loads the scene and waits a second, as a player would: the loader's run for that scene (it runs on
	/// every level load) must end before a transition starts another.
	/// </summary>
	void GoTo(string scene)
	{
		EngineHost.LoadScene(scene);
		EngineHost.StepSeconds(1);
	}

	void BootToOpeningScreenWithATeam()
	{
		Boot();
		Assert.True(RunUntil(() => InScene("OpeningScreen")));
		// The extra second lets the loader's run for OpeningScreen finish. A gang index and one
		// member then give the team that later transitions load.
		EngineHost.StepSeconds(1);
		PlayerDataController.instance.gangIndex = 0;
		PlayerDataController.instance.AddMember(0);
		progress.Clear();
	}

	[Fact]
	public void BootLoadsEveryRequiredBundleWithProgressThenOpeningScreen()
	{
		Boot();
		string message = null;
		// The message is captured inside the lambda, so it holds the first non-empty text of the
		// loading message label.
		Assert.True(RunUntil(() => (message = GameObject.Find("DownloadScreen").GetComponent<DownloadScreenManager>().loadingMessageLabel.text) != ""));
		Assert.StartsWith("Loading complete. Total loading time: ", message);
		Assert.True(RunUntil(() => InScene("OpeningScreen")));

		// Gang-scene bundles are left out because they load only on transitions, as the mainmenu
		// theory expects. The details file is not a bundle.
		HashSet<string> required = new HashSet<string>(Directory.GetFiles(serverFolder).Select(Path.GetFileName)
			.Where(file => file != AssetBundleManager.DETAILS_FILE_NAME && !file.StartsWith("gang-scene-")));
		Assert.Equal(required, BundlesShown("Downloading: "));
		// With the server's details file untouched, the saved manifest version is expected to be
		// 1.
		Assert.Equal(1, PlayerDataController.instance.cachedAssetBundleManifestVersion);
	}

	[Fact]
	public void NewerVersionAsksFirstAndYesRaisesTheSavedVersion()
	{
		UseServerCopy();
		// A version of 2, above the saved 1, makes boot ask before downloading, so no progress has
		// been recorded yet.
		File.WriteAllText(Path.Combine(serverFolder, AssetBundleManager.DETAILS_FILE_NAME), "version,2\nsize,48.5\ngame_event_version,1\n");
		Boot();
		Assert.True(RunUntil(() => Popup() != null));
		Assert.Equal("NOTICE", Popup().HeaderText.text);
		Assert.Equal("Update available. Would you like to download it now?", Popup().BodyText.text);
		Assert.Empty(progress);

		Press("Yes");
		Assert.True(RunUntil(() => InScene("OpeningScreen")));
		Assert.Equal(2, PlayerDataController.instance.cachedAssetBundleManifestVersion);
		// After a restart the raised version is still 2, so accepting the update saved it.
		GameStart.Restart();
		Assert.Equal(2, PlayerDataController.instance.cachedAssetBundleManifestVersion);
	}

	[Fact]
	public void ALaterLaunchLoadsFromTheCacheAndAnAcceptedUpdateDownloadsAgain()
	{
		UseServerCopy();
		Boot();
		Assert.True(RunUntil(() => InScene("OpeningScreen")));

		// Restart without NewPlayer keeps the saved player, so this launch is expected to load
		// bundles from the cache and show no downloads.
		GameStart.Restart();
		progress.Clear();
		Launch();
		Assert.True(RunUntil(() => InScene("OpeningScreen")));
		Assert.Empty(BundlesShown("Downloading: "));
		Assert.Contains("clan-logo-bundle", BundlesShown("Loading: "));

		// Raising the version again makes the next accepted update download bundles afresh.
		File.WriteAllText(Path.Combine(serverFolder, AssetBundleManager.DETAILS_FILE_NAME), "version,2\n");
		GameStart.Restart();
		Launch();
		Assert.True(RunUntil(() => Popup() != null));
		Press("Yes");
		Assert.True(RunUntil(() => InScene("OpeningScreen")));
		Assert.Contains("clan-logo-bundle", BundlesShown("Downloading: "));
	}

	[Fact]
	public void NewerVersionNoKeepsTheSavedVersionAndStillLoads()
	{
		UseServerCopy();
		File.WriteAllText(Path.Combine(serverFolder, AssetBundleManager.DETAILS_FILE_NAME), "version,2\n");
		Boot();
		Assert.True(RunUntil(() => Popup() != null));

		Press("No");
		Assert.True(RunUntil(() => InScene("OpeningScreen")));
		// Declining keeps the saved version at 1, yet boot still reaches the opening screen.
		Assert.Equal(1, PlayerDataController.instance.cachedAssetBundleManifestVersion);
	}

	[Fact]
	public void MissingBundleShowsTheErrorAndYesRetries()
	{
		UseServerCopy();
		string bundle = Path.Combine(serverFolder, "clan-logo-bundle");
		// The bundle is renamed rather than deleted, so it can be restored before pressing Yes to
		// retry. The 300 frames confirm that boot waits on the error popup.
		File.Move(bundle, bundle + ".away");
		Boot();
		Assert.True(RunUntil(() => Popup() != null));
		Assert.Equal("ERROR", Popup().HeaderText.text);
		Assert.Equal("Failed to download required files! Please try again.", Popup().BodyText.text);
		Assert.False(RunUntil(() => InScene("OpeningScreen"), 300));

		File.Move(bundle + ".away", bundle);
		Press("Yes");
		Assert.True(RunUntil(() => InScene("OpeningScreen")));
	}

	[Fact]
	public void MissingBundleNoQuitsOnTheFirstScene()
	{
		UseServerCopy();
		// A bundle missing during boot plus "No" asks to quit while still on the first scene.
		File.Delete(Path.Combine(serverFolder, "stage7-bundle"));
		Boot();
		Assert.True(RunUntil(() => Popup() != null));

		Press("No");
		Assert.True(RunUntil(() => EngineHost.QuitRequested, 300));
		Assert.True(InScene(BootScenes.FIRST_SCENE));
	}

	[Fact]
	public void MissingBundleNoElsewhereReturnsToTheOpeningScreen()
	{
		UseServerCopy();
		BootToOpeningScreenWithATeam();
		// The bundle is removed only after boot succeeded, so the failure comes on the transition
		// to mainmenu. There "No" goes back to OpeningScreen instead of quitting.
		File.Delete(Path.Combine(serverFolder, "gang-scene-alex-bundle"));
		TransitionManager.instance.TransitionTo("mainmenu", true);
		Assert.True(RunUntil(() => Popup() != null));
		Assert.Equal("ERROR", Popup().HeaderText.text);

		Press("No");
		Assert.True(RunUntil(() => InScene("OpeningScreen"), 300));
		Assert.False(EngineHost.QuitRequested);
	}

	/// <summary>
	/// Coming from OpeningScreen also loads the team's member bundle, while coming from loginscreen
	/// loads only the gang scene.
	/// </summary>
	[Theory]
	[InlineData("OpeningScreen", "gang-scene-alex-bundle,char-alex-bundle")]
	[InlineData("loginscreen", "gang-scene-alex-bundle")]
	public void ToMainMenuLoadsTheGangSceneAndFromTheOpeningScreenTheTeam(string from, string bundles)
	{
		BootToOpeningScreenWithATeam();
		GoTo(from);
		TransitionManager.instance.TransitionTo("mainmenu", true);
		Assert.True(RunUntil(() => InScene("mainmenu")));
		Assert.Equal(new HashSet<string>(bundles.Split(',')), BundlesShown("Loading: "));
	}

	[Theory]
	[InlineData("stageselect", "Stage3", "char-joey-bundle")]
	[InlineData("Stage3", "Stage4", "char-jiro-bundle")]
	public void ToAStageLoadsTheTeamAndTheStageGangThenTheStageLevel(string from, string stage, string opponents)
	{
		BootToOpeningScreenWithATeam();
		// The active members load, though the team lists another first.
		CharacterData tyler = PlayerDataController.instance.AddMember(1);
		PlayerDataController.instance.kActiveTeamMembers = new List<string> { tyler.uid };
		GoTo(from);
		StageListingData.instance.SetCurrentStage(stage);
		TransitionManager.instance.TransitionTo(stage, true);
		Assert.True(RunUntil(() => InScene(stage)));
		Assert.Equal(new HashSet<string> { "char-tyler-bundle", opponents }, BundlesShown("Loading: "));
	}

	[Fact]
	public void OverlappingGangMemberLoadsEachReachTheirOwnCaller()
	{
		BootToOpeningScreenWithATeam();
		SCAssetBundleLoader loader = GameObject.Find("AssetBundleLoader").GetComponent<SCAssetBundleLoader>();
		GameObject alex = null, tyler = null;
		// Both loads start on the same frame, before either finishes, and each callback must
		// receive the clone of its own prefab.
		loader.LoadGangMember("gang-scene-alex-bundle", "Scene_Alex", loaded => alex = loaded);
		loader.LoadGangMember("gang-scene-tyler-bundle", "Scene_Tyler", loaded => tyler = loaded);
		Assert.True(RunUntil(() => alex != null && tyler != null, 600));
		Assert.Equal("Scene_Alex(Clone)", alex.name);
		Assert.Equal("Scene_Tyler(Clone)", tyler.name);
	}

	[Fact]
	public void StageSelectToADistrictLoadsTheMainMemberThenTheDistrictLevel()
	{
		BootToOpeningScreenWithATeam();
		GoTo("stageselect");
		TransitionManager.instance.TransitionTo("District2", true);
		Assert.True(RunUntil(() => InScene("District2")));
		Assert.Equal(new HashSet<string> { "char-alex-bundle" }, BundlesShown("Loading: "));
	}

	[Fact]
	public void ArenaToAStageLoadsTheTeamAndTheOpponentsTeam()
	{
		BootToOpeningScreenWithATeam();
		GoTo("arena");
		Opponent opponent = new Opponent();
		// This opponent's single member is expected to need char-ninja-bundle, next to the
		// player's char-alex-bundle.
		opponent.team.Add(CharacterListingData.instance.GetCharacterByIndex(13));
		MultiplayerManager.instance.selectedOpponent = opponent;
		TransitionManager.instance.TransitionTo("Stage5", true);
		Assert.True(RunUntil(() => InScene("Stage5")));
		Assert.Equal(new HashSet<string> { "char-alex-bundle", "char-ninja-bundle" }, BundlesShown("Loading: "));
	}

	[Fact]
	public void APairNoBranchNamesLoadsNothing()
	{
		BootToOpeningScreenWithATeam();
		GoTo("stageselect");
		TransitionManager.instance.TransitionTo("mainmenu", true);
		// Going from stageselect to mainmenu reaches the loading scene within 5 frames. It then
		// stays there for 600 frames without leaving and without showing any progress text.
		Assert.True(RunUntil(() => InScene(TransitionManager.LOADING_SCENE), 5));
		Assert.False(RunUntil(() => !InScene(TransitionManager.LOADING_SCENE) || progress.Count > 0, 600));
	}
}
