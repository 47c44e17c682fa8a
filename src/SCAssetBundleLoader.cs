/*
 * Drives asset bundle downloading and loading for the game. At startup it waits for Unity's cache
 * to be ready, fetches a per-platform CSV of bundle details and offers an update when the server
 * version is newer than the cached one. It then initializes AssetBundleManager and loads the
 * bundles the next scene needs. The object persists across scenes: on every scene load it finds
 * the DownloadScreen object and picks a loading routine from the previous and next scene names
 * held by TransitionManager. Each routine awaits bundle requests one at a time, reports progress
 * to the download screen, and stops once OnLoadingError has raised hasLoadingError; the flag is
 * cleared on the way out, so a retry from the error popup starts fresh. The static
 * loadedAssetBundles list records bundles left loaded, the next loading pass unloads them first,
 * and smaller coroutines load single assets of one type into a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;
using UMA;

/// <summary>
/// A single live instance is kept in instance. Awake destroys any later copy, and Initialize marks
/// the survivor DontDestroyOnLoad.
/// </summary>
public class SCAssetBundleLoader : MonoBehaviour {
	public static SCAssetBundleLoader instance;
	/// <summary>
	/// Set from the result of the details download in CheckRequirements: true when the CSV request
	/// returned without error, false otherwise.
	/// </summary>
	public static bool isConnectedToInternet;
	/// <summary>
	/// Set by ProcessAssetBundleDetails when the CSV's version is greater than the cached manifest
	/// version. If the CSV request fails it keeps its earlier value.
	/// </summary>
	public bool isNewVersion;
	/// <summary>
	/// Checked before each load to decide whether Initialize must run first.
	/// </summary>
	private bool isInitialized;

	private DownloadScreenManager downloadScreen;
	private PlayerDataController _playerDataController;
	protected PlayerDataController playerDataController {
		// Fetched from PlayerDataController.instance on first use and cached. While that instance
		// is still null, each access tries again.
		get { return _playerDataController ?? (_playerDataController = PlayerDataController.instance); }
	}

	// FOR RESETTING
	[Header("Reset Data")]
	[SerializeField]
	private bool willDeleteAllData;
	/// <summary>
	/// Inspector toggles. When set, Awake wipes all saved data through SaveData and empties Unity's
	/// asset bundle cache, so bundles must be downloaded again.
	/// </summary>
	[SerializeField]
	private bool clearCache;
	
	/// <summary>
	/// Key/value pairs from the downloaded details CSV, such as version, size and
	/// game_event_version. Filled by ParseAssetBundleDetails.
	/// </summary>
	public Dictionary<string, string> assetBundleDetails = new Dictionary<string, string>();

	/// <summary>
	/// Bundles left loaded by the last loading routine. It is static, so every instance shares it.
	/// LoadAssetBundles unloads everything listed before the next routine runs.
	/// </summary>
	private static List<string> loadedAssetBundles = new List<string>();
	/// <summary>
	/// Raised by OnLoadingError and checked after each awaited request. Whoever sees it resets it
	/// to false before bailing out, so later passes are not stopped by a stale error.
	/// </summary>
	private bool hasLoadingError;
	/// <summary>
	/// Holds the last error text passed to OnLoadingError.
	/// </summary>
	private string loadingErrorMsg;
	/// <summary>
	/// Carries the yes/no choice from OnClickYes or OnClickNo to the popup close callbacks, which
	/// reset it afterwards.
	/// </summary>
	private bool didClickYes;
	
	/// <summary>
	/// The reset toggles run before the singleton check, so even a copy that is about to be
	/// destroyed applies them.
	/// </summary>
	void Awake() {
		if(willDeleteAllData) {
			SaveData.instance.DeleteAll();
		}

		if(clearCache) {
			Caching.CleanCache();
		}

		// Singleton
		if(instance == null) {
			instance = this;
		}
		else {
			// Destroying the copy at once during Awake means its Start coroutine never begins, so
			// only the first instance runs the startup check.
			DestroyImmediate(gameObject);
		}
	}

	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so the whole startup check can span many
	/// frames.
	/// </summary>
	IEnumerator Start() {
		yield return StartCoroutine(CheckRequirements());
	}

	/// <summary>
	/// Fires in each newly loaded scene because Initialize keeps this object alive. The download
	/// screen reference from the old scene is replaced before loading starts.
	/// </summary>
	void OnLevelWasLoaded() {
		SetDownloadScreen();

		StartCoroutine("StartLoading");
	}
	
	IEnumerator CheckRequirements() {
		SetDownloadScreen();

		// Polls once per frame for up to 16 seconds of real time. realtimeSinceStartup keeps
		// counting even when Time.timeScale is 0.
		var cacheWaitStartTime = Time.realtimeSinceStartup;
		while (!Caching.ready) {
			yield return new WaitForEndOfFrame();

			if (Time.realtimeSinceStartup - cacheWaitStartTime > 16) {
				break;
			}
		}

		// Still not ready after the timeout: show the quitting popup and skip both the version
		// check and the loading.
		if(!Caching.ready) {
			Debug.LogError("Caching not ready. Quitting game.");
			OnCachingError();
			yield break;
		}

		// Check if there is a new version
		yield return StartCoroutine(DownloadAssetBundleDetails((result) => {
			isConnectedToInternet = result;
		}));
		if(isNewVersion) {
			// Loading does not start here. OnUpdatePopupClosed starts it once the popup closes,
			// whatever the answer.
			GenericPopupManager.instance.ShowGenericYesNoPopup("NOTICE",
			                                                   "Update available. Would you like to download it now?",
			                                                   OnClickYes,
			                                                   OnClickNo,
			                                                   OnUpdatePopupClosed);
		}
		else {
			yield return StartCoroutine("StartLoading");
		}
	}

	#region ASSET BUNDLE DETAILS
	/// <summary>
	/// Looks the screen up by object name in the current scene. Scenes without one leave
	/// downloadScreen null, and LoadAssetBundles then stops before any routine that writes progress
	/// to it.
	/// </summary>
	private void SetDownloadScreen() {
		GameObject ds = GameObject.Find("DownloadScreen");
		if(ds != null) {
			downloadScreen = ds.GetComponent<DownloadScreenManager>();
		}
		else {
			downloadScreen = null;
		}
	}

	/// <summary>
	/// Fetches assetbundledetails.csv from the server's per-platform folder and reports success
	/// through the callback. The details are parsed only on success.
	/// </summary>
	private IEnumerator DownloadAssetBundleDetails(Action<bool> onConnectionTestFinished) {
		// Make request
		string url = AssetBundleManager.serverURL + Utility.GetPlatformName() + "/assetbundledetails.csv";
		WWW www = new WWW(url);
		yield return www;

		// Show result
		if(www.error != null) {
			onConnectionTestFinished(false);
		}
		else {
			// Parsing happens before the callback, so isNewVersion is already settled when
			// CheckRequirements reads it.
			ProcessAssetBundleDetails(www.text);

			onConnectionTestFinished(true);
		}
	}

	private void ProcessAssetBundleDetails(string text) {
		ParseAssetBundleDetails(text);

		// Parse details
		int cachedVersion = playerDataController.cachedAssetBundleManifestVersion;
		int version = cachedVersion;
		// Set flag if version is newer
		if(assetBundleDetails.ContainsKey("version") && int.TryParse(assetBundleDetails["version"], out version) && version > cachedVersion) {
			isNewVersion = true;
		}
		else {
			isNewVersion = false;
		}

		// Save unpacked size
		float assetBundlesUnpackedSize = 0;
		// A missing or unparsable size leaves the stored unpacked size as it was.
		if(assetBundleDetails.ContainsKey("size") && float.TryParse(assetBundleDetails["size"], out assetBundlesUnpackedSize)) {
			playerDataController.assetBundlesUnpackedSize = assetBundlesUnpackedSize;
		}

		int gameEventVersion = 1;
		// Same pattern. The stored game event version changes only when the key is present and
		// parses as an int, and TryParse overwrites the initial 1 either way.
		if(assetBundleDetails.ContainsKey("game_event_version") && int.TryParse(assetBundleDetails["game_event_version"], out gameEventVersion)) {
			playerDataController.gameEventVersion = gameEventVersion;
		}
	}

	/// <summary>
	/// Expects one key,value pair per line. Trimming the whole text first drops a trailing newline,
	/// and trimming each field drops the \r of Windows line ends, so version,4\r\n becomes key
	/// version and value 4. Fields after the second are ignored. A line with no comma has no second
	/// field and makes the index throw, and Add throws on a key already in the dictionary.
	/// </summary>
	private void ParseAssetBundleDetails(string text) {
		string[] splitText = text.Trim().Split('\n');
		for(int i = 0; i < splitText.Length; i++) {
			string[] detailRaw = splitText[i].Split(',');
			assetBundleDetails.Add(detailRaw[0].Trim(), detailRaw[1].Trim());
		}
	}
	#endregion
	
	/// <summary>
	/// Runs Initialize, then the scene-specific loading. An error during manifest loading ends the
	/// pass here and leaves the retry to the error popup.
	/// </summary>
	IEnumerator StartLoading() {
		yield return StartCoroutine(Initialize());

		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}

		yield return StartCoroutine(LoadAssetBundles());
	}

	void InitializeSourceURL() {
		string serverURL = AssetBundleManager.serverURL;
		
		// With an empty server URL the error is only logged, and the source URL is not set.
		if (string.IsNullOrEmpty(serverURL)) {
			Debug.LogError("Server URL could not be found.");
		} else {
			AssetBundleManager.SetSourceAssetBundleURL(serverURL);
		}
	}

	// Initialize the downloading url and AssetBundleManifest object.
	protected IEnumerator Initialize() {
		// Don't destroy this gameObject as we depend on it to run the loading script.
		DontDestroyOnLoad(gameObject);
		
		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		InitializeSourceURL();

		// OnLoadingError is handed over as the error callback. Whenever it runs, it raises
		// hasLoadingError, which StartLoading and LoadAssetBundles check once this coroutine
		// returns.
		AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize(OnLoadingError);

		// A null operation means there is nothing to wait for, so the coroutine ends at once.
		if (request != null) {
			yield return StartCoroutine(request);
		}
	}

	/// <summary>
	/// Picks the loading routine for the current transition. Unloading first releases what the
	/// previous routine left loaded, and the chosen routine refills loadedAssetBundles.
	/// </summary>
	public IEnumerator LoadAssetBundles() {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}

		// Unload all loaded asset bundles
		yield return StartCoroutine(UnloadAssetBundles(loadedAssetBundles));

		// Every routine below writes progress and a final message to downloadScreen. Without it,
		// nothing is loaded and no transition is made.
		if(downloadScreen == null) {
			yield break;
		}

		// Branches are tested in order and the first match wins. stageselect to a stage scene is
		// caught by its own branch before the one testing prevLoadedScene.Contains("stage"), which
		// would also match stageselect; both load the same bundles. Scene pairs that match no test
		// load nothing.
		if(Application.loadedLevelName == "RequiredAssetBundlesDownloader") {
			yield return StartCoroutine(LoadRequiredAssetBundles());
		}
		else if(TransitionManager.instance.prevLoadedScene.ToLower() == "openingscreen" &&
			TransitionManager.instance.sceneToBeLoaded.ToLower() == "mainmenu") {
			yield return StartCoroutine(LoadMainMenuAssetBundles());
		}
		else if(TransitionManager.instance.prevLoadedScene.ToLower() == "stageselect" &&
				TransitionManager.instance.sceneToBeLoaded.ToLower().Contains("stage")) {
			yield return StartCoroutine(LoadGameSceneAssetBundles());
		}
		else if(TransitionManager.instance.prevLoadedScene.ToLower().Contains("stage") &&
		        TransitionManager.instance.sceneToBeLoaded.ToLower().Contains("stage")) {
			yield return StartCoroutine(LoadGameSceneAssetBundles());
		}
		else if(TransitionManager.instance.prevLoadedScene.ToLower() == "stageselect" &&
				TransitionManager.instance.sceneToBeLoaded.ToLower().Contains("district")) {
			yield return StartCoroutine(LoadExerciseSceneAssetBundles());
		}
		else if(TransitionManager.instance.prevLoadedScene.ToLower() == "arena" &&
				TransitionManager.instance.sceneToBeLoaded.ToLower().Contains("stage")) {
			yield return StartCoroutine(LoadArenaAssetBundles());
		}
		else if(TransitionManager.instance.prevLoadedScene.ToLower() == "loginscreen" &&
		        TransitionManager.instance.sceneToBeLoaded.ToLower() == "mainmenu") {
			yield return StartCoroutine(LoadFirstTimePlayingAssetBundles());
		}
	}

	/// <summary>
	/// Used in the RequiredAssetBundlesDownloader scene. It loads one named asset from each
	/// required bundle in turn while the download screen shows progress, then moves to
	/// OpeningScreen.
	/// </summary>
	public IEnumerator LoadRequiredAssetBundles() {
		float elapsedTime = 0;
		float totalElapsedTime = 0;
		float startTime = Time.realtimeSinceStartup;

		startTime = Time.realtimeSinceStartup;
		string assetBundleName = "title-page-bundle";
		string assetName = "title_bg1";
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		// A null request ends the whole routine with no message and no transition.
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);

		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}

		// Elapsed time covers the request only; the frame waits that follow are not counted.
		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();

		startTime = Time.realtimeSinceStartup;
		assetBundleName = "char-half-body-sprite-bundle";
		assetName = "halfbody_alex";
		request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}
		
		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();

		startTime = Time.realtimeSinceStartup;
		assetBundleName = "clan-logo-bundle";
		assetName = "clanLogo_Alex";
		request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Sprite), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}
		
		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();

		startTime = Time.realtimeSinceStartup;
		assetBundleName = "audio-sfx-bundle";
		assetName = "aaahh";
		request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(AudioClip), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}
		
		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();

		startTime = Time.realtimeSinceStartup;
		assetBundleName = "audio-bgm-bundle";
		assetName = "Donnybrook";
		request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(AudioClip), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}
		
		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();

		// Stage and district bundles are unloaded right after their asset loads, so they are never
		// added to this list.
		loadedAssetBundles.Clear();
		// Twenty stages. For example, i = 3 loads asset Stage3 from stage3-bundle.
		for(int i = 1; i <= 20; i++) {
			startTime = Time.realtimeSinceStartup;
			assetBundleName = "stage" + i + "-bundle";
			assetName = "Stage" + i;
			request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);
			
			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
			AssetBundleManager.UnloadAssetBundle(assetBundleName);
			yield return new WaitForEndOfFrame();
		}

		// Eight districts. For example, i = 2 loads District2 from exercise-district2-bundle.
		for(int i = 1; i <= 8; i++) {
			startTime = Time.realtimeSinceStartup;
			assetBundleName = "exercise-district" + i + "-bundle";
			assetName = "District" + i;
			request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);
			
			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
			AssetBundleManager.UnloadAssetBundle(assetBundleName);
			yield return new WaitForEndOfFrame();
		}

		startTime = Time.realtimeSinceStartup;
		assetBundleName = "pet-prefabs-bundle";
		assetName = "Kitty";
		request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}
		
		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();
		AssetBundleManager.UnloadAssetBundle(assetBundleName);
		yield return new WaitForEndOfFrame();

		startTime = Time.realtimeSinceStartup;
		assetBundleName = "pet-manager-view-bundle";
		assetName = "PetManagerView";
		request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}
		
		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();
		AssetBundleManager.UnloadAssetBundle(assetBundleName);
		yield return new WaitForEndOfFrame();

		// Items
		foreach(KeyValuePair<string, Item> item in ItemListingData.instance.GetItems()) {
			startTime = Time.realtimeSinceStartup;
			assetBundleName = item.Value.assetBundleName;
			assetName = item.Value.slotRecipe.slotName;
			request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);
			
			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}

			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}
			
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		// Gang Members
		foreach(KeyValuePair<string, string> charMap in SCAssetBundleListingData.instance.charAssetAndAssetBundleNameMapping) {
			startTime = Time.realtimeSinceStartup;
			assetBundleName = charMap.Value;
			assetName = charMap.Key;
			request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);

			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}

			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}

			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		// Item and gang member bundles are released together here, one per frame.
		yield return StartCoroutine(UnloadAssetBundles(loadedAssetBundles));

		// The total is the sum of the per-request times, so frame waits and the one-second pause
		// are left out.
		downloadScreen.SetLoadingMessage("Loading complete. Total loading time: " + totalElapsedTime + " seconds.");
		yield return new WaitForSeconds(1f);
		TransitionManager.instance.TransitionTo("OpeningScreen");
	}

	/// <summary>
	/// Used on the loginscreen to mainmenu transition. It loads gang scene bundles the way
	/// LoadMainMenuAssetBundles does, but without the cache check, then goes to the scene
	/// TransitionManager is waiting to load.
	/// </summary>
	public IEnumerator LoadFirstTimePlayingAssetBundles() {
		float elapsedTime = 0;
		float totalElapsedTime = 0;
		float startTime = Time.realtimeSinceStartup;

		// Load Scene
		string assetBundleName;
		string assetName;
		AssetBundleLoadAssetOperation request;
		// A first name of Ninja loads the scene bundle of each character at indexes 0 to 10. Any
		// other name loads only the player's own gang scene. Example: first name Ninja gives
		// bundle gang-scene-ninja-bundle and asset Scene_Ninja.
		if(CharacterListingData.instance.GetCharacterByIndex(playerDataController.gangIndex).characterFirstName == "Ninja") {
			for(int i = 0; i < 11; i++) {
				startTime = Time.realtimeSinceStartup;
				string firstName = CharacterListingData.instance.GetCharacterByIndex(i).characterFirstName;
				assetBundleName = "gang-scene-" + firstName.ToLower() + "-bundle";
				assetName = "Scene_" + firstName;
				request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
				
				if(request == null) {
					yield break;
				}
				yield return StartCoroutine(request);

				if(hasLoadingError) {
					hasLoadingError = false;
					yield break;
				}

				elapsedTime = Time.realtimeSinceStartup - startTime;
				totalElapsedTime += elapsedTime;
				yield return new WaitForEndOfFrame();
				AssetBundleManager.UnloadAssetBundle(assetBundleName);
				yield return new WaitForEndOfFrame();
			}
		}
		else {
			string firstName = CharacterListingData.instance.GetCharacterByIndex(playerDataController.gangIndex).characterFirstName;
			assetBundleName = "gang-scene-" + firstName.ToLower() + "-bundle";
			assetName = "Scene_" + firstName;
			request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);

			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
			AssetBundleManager.UnloadAssetBundle(assetBundleName);
			yield return new WaitForEndOfFrame();
		}

		downloadScreen.SetLoadingMessage("Loading complete. Total loading time: " + totalElapsedTime + " seconds.");
		yield return StartCoroutine(UnloadAssetBundles(loadedAssetBundles));
		yield return new WaitForSeconds(1f);
		TransitionManager.instance.TransitionTo(TransitionManager.instance.sceneToBeLoaded);
	}

	/// <summary>
	/// Used on the openingscreen to mainmenu transition. It fetches missing gang scene bundles,
	/// then loads the team members' slot bundles and keeps them loaded for the menu.
	/// </summary>
	public IEnumerator LoadMainMenuAssetBundles() {
		float elapsedTime = 0;
		float totalElapsedTime = 0;
		float startTime = Time.realtimeSinceStartup;

		// Load Scene
		string assetBundleName;
		string assetName;
		AssetBundleLoadAssetOperation request;
		if(CharacterListingData.instance.GetCharacterByIndex(playerDataController.gangIndex).characterFirstName == "Ninja") {
			for(int i = 0; i < 11; i++) {
				startTime = Time.realtimeSinceStartup;
				string firstName = CharacterListingData.instance.GetCharacterByIndex(i).characterFirstName;
				assetBundleName = "gang-scene-" + firstName.ToLower() + "-bundle";
				assetName = "Scene_" + firstName;
				// Loads only when the bundle is not cached at the stored manifest version; the
				// cache key is the base download URL plus the bundle name. Cached bundles are
				// skipped, and their time is not added to the total.
				if(!Caching.IsVersionCached(AssetBundleManager.GetAssetBundleBaseDownloadingURL(assetBundleName) + assetBundleName, playerDataController.cachedAssetBundleManifestVersion)) {
					request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
					
					if(request == null) {
						yield break;
					}
					yield return StartCoroutine(request);

					if(hasLoadingError) {
						hasLoadingError = false;
						yield break;
					}
					
					elapsedTime = Time.realtimeSinceStartup - startTime;
					totalElapsedTime += elapsedTime;
					yield return new WaitForEndOfFrame();
					AssetBundleManager.UnloadAssetBundle(assetBundleName);
					yield return new WaitForEndOfFrame();
				}
			}
		}
		else {
			string firstName = CharacterListingData.instance.GetCharacterByIndex(playerDataController.gangIndex).characterFirstName;
			assetBundleName = "gang-scene-" + firstName.ToLower() + "-bundle";
			assetName = "Scene_" + firstName;
			if(!Caching.IsVersionCached(AssetBundleManager.GetAssetBundleBaseDownloadingURL(assetBundleName) + assetBundleName, playerDataController.cachedAssetBundleManifestVersion)) {
				request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
				
				if(request == null) {
					yield break;
				}
				yield return StartCoroutine(request);

				if(hasLoadingError) {
					hasLoadingError = false;
					yield break;
				}
				
				elapsedTime = Time.realtimeSinceStartup - startTime;
				totalElapsedTime += elapsedTime;
				yield return new WaitForEndOfFrame();
				AssetBundleManager.UnloadAssetBundle(assetBundleName);
				yield return new WaitForEndOfFrame();
			}
		}

		// Gang Members
		loadedAssetBundles.Clear();
		// Team members' slot bundles stay loaded and are recorded so the next pass unloads them.
		for(int i = 0; i < playerDataController.GetTeamMembersCount; i++) {
			startTime = Time.realtimeSinceStartup;
			assetBundleName = SCAssetBundleListingData.instance.GetAssetBundleName(playerDataController.GetMember(i).modelName);
			// The asset name is the slot name of the model's default recipe at index 0 plus _Slot.
			// For example, slot name Body gives Body_Slot.
			assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(playerDataController.GetMember(i).modelName, 0).slotName + "_Slot";
			request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);

			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}
			
			SlotDataAsset asset = request.GetAsset<SlotDataAsset>();
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		downloadScreen.SetLoadingMessage("Loading complete. Total loading time: " + totalElapsedTime + " seconds.");
		yield return new WaitForSeconds(1f);
		TransitionManager.instance.TransitionTo(TransitionManager.instance.sceneToBeLoaded);
	}

	/// <summary>
	/// Loads slot bundles for the active members and the stage's opponents, then loads the stage
	/// scene from its bundle.
	/// </summary>
	public IEnumerator LoadGameSceneAssetBundles() {
		float elapsedTime = 0;
		float totalElapsedTime = 0;
		float startTime = Time.realtimeSinceStartup;

		// Load Gang Members
		loadedAssetBundles.Clear();
		// Only active members are loaded here, not the whole team.
		for(int i = 0; i < playerDataController.GetActiveMembersCount; i++) {
			startTime = Time.realtimeSinceStartup;
			string assetBundleName = SCAssetBundleListingData.instance.GetAssetBundleName(playerDataController.GetActiveMember(i).modelName);
			string assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(playerDataController.GetActiveMember(i).modelName, 0).slotName + "_Slot";
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);

			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}
			
			SlotDataAsset asset = request.GetAsset<SlotDataAsset>();
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		// Load Opponents
		Stage currentStage = StageListingData.instance.GetCurrentStage();

		// Leader stages add the leader's model. Every stage then loads two minion models.
		if(currentStage.isLeader) {
			startTime = Time.realtimeSinceStartup;
			string assetBundleName = SCAssetBundleListingData.instance.GetAssetBundleName(currentStage.modelName);
			string assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(currentStage.modelName, 0).slotName + "_Slot";
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);

			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}
			
			SlotDataAsset asset = request.GetAsset<SlotDataAsset>();
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		for(int i = 1; i <= 2; i++) {
			startTime = Time.realtimeSinceStartup;
			// Minion model names are the stage model name plus Minion1 and Minion2.
			string modelName = currentStage.modelName + "Minion" + i;
			string assetBundleName = SCAssetBundleListingData.instance.GetAssetBundleName(modelName);
			string assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(modelName, 0).slotName + "_Slot";
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);
			
			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}
			
			SlotDataAsset asset = request.GetAsset<SlotDataAsset>();
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		downloadScreen.SetLoadingMessage("Loading complete. Total loading time: " + totalElapsedTime + " seconds.");
		yield return new WaitForSeconds(1f);
		// The slot bundles stay loaded into the stage. StartLoadingGameScene adds the stage bundle
		// to the same list.
		StartLoadingGameScene(TransitionManager.instance.sceneToBeLoaded);
	}

	/// <summary>
	/// Same steps as LoadGameSceneAssetBundles, except that the opponents come from the team of
	/// MultiplayerManager's selected opponent.
	/// </summary>
	public IEnumerator LoadArenaAssetBundles() {
		float elapsedTime = 0;
		float totalElapsedTime = 0;
		float startTime = Time.realtimeSinceStartup;

		// Load Gang Members
		loadedAssetBundles.Clear();
		for(int i = 0; i < playerDataController.GetActiveMembersCount; i++) {
			startTime = Time.realtimeSinceStartup;
			string assetBundleName = SCAssetBundleListingData.instance.GetAssetBundleName(playerDataController.GetActiveMember(i).modelName);
			string assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(playerDataController.GetActiveMember(i).modelName, 0).slotName + "_Slot";
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);

			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}
			
			SlotDataAsset asset = request.GetAsset<SlotDataAsset>();
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		// Load Opponents
		Opponent opponent = MultiplayerManager.instance.selectedOpponent;
		for(int i = 0; i < opponent.team.Count; i++) {
			startTime = Time.realtimeSinceStartup;
			string assetBundleName = SCAssetBundleListingData.instance.GetAssetBundleName(opponent.team[i].modelName);
			string assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(opponent.team[i].modelName, 0).slotName + "_Slot";
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
			
			if(request == null) {
				yield break;
			}
			yield return StartCoroutine(request);

			if(hasLoadingError) {
				hasLoadingError = false;
				yield break;
			}
			
			if(!loadedAssetBundles.Contains(assetBundleName)) {
				loadedAssetBundles.Add(assetBundleName);
			}
			
			SlotDataAsset asset = request.GetAsset<SlotDataAsset>();
			elapsedTime = Time.realtimeSinceStartup - startTime;
			totalElapsedTime += elapsedTime;
			yield return new WaitForEndOfFrame();
		}

		downloadScreen.SetLoadingMessage("Loading complete. Total loading time: " + totalElapsedTime + " seconds.");
		yield return new WaitForSeconds(1f);
		StartLoadingGameScene(TransitionManager.instance.sceneToBeLoaded);
	}

	/// <summary>
	/// Only the main member's slot bundle is loaded before the district scene.
	/// </summary>
	public IEnumerator LoadExerciseSceneAssetBundles() {
		float elapsedTime = 0;
		float totalElapsedTime = 0;
		float startTime = Time.realtimeSinceStartup;

		loadedAssetBundles.Clear();
		startTime = Time.realtimeSinceStartup;
		string assetBundleName = SCAssetBundleListingData.instance.GetAssetBundleName(playerDataController.GetMainMember.modelName);
		string assetName = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(playerDataController.GetMainMember.modelName, 0).slotName + "_Slot";
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(SlotDataAsset), OnDownloadProgressChanged, OnLoadingProgressChanged, OnLoadingError);
		
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);

		if(hasLoadingError) {
			hasLoadingError = false;
			yield break;
		}
		
		if(!loadedAssetBundles.Contains(assetBundleName)) {
			loadedAssetBundles.Add(assetBundleName);
		}

		elapsedTime = Time.realtimeSinceStartup - startTime;
		totalElapsedTime += elapsedTime;
		yield return new WaitForEndOfFrame();

		downloadScreen.SetLoadingMessage("Loading complete. Total loading time: " + totalElapsedTime + " seconds.");
		yield return new WaitForSeconds(1f);
		StartLoadingExerciseScene(TransitionManager.instance.sceneToBeLoaded);
	}

	/// <summary>
	/// Shows a hash of the bundle name from UMAUtils.StringToHash rather than the name itself. It
	/// needs downloadScreen, which LoadAssetBundles checks before any routine runs.
	/// </summary>
	private void OnDownloadProgressChanged(string assetBundleName, float progress) {
		downloadScreen.UpdateProgress("Downloading: " + UMAUtils.StringToHash(assetBundleName), progress);
	}

	/// <summary>
	/// Same as the download handler, but labelled for the loading phase.
	/// </summary>
	private void OnLoadingProgressChanged(string assetBundleName, float progress) {
		downloadScreen.UpdateProgress("Loading: " + UMAUtils.StringToHash(assetBundleName), progress);
	}

	/// <summary>
	/// Unloads one bundle per frame and waits one more frame at the end. The list itself is left
	/// unchanged, so callers clear it before refilling.
	/// </summary>
	public IEnumerator UnloadAssetBundles(List<string> assetBundleNames) {
		for(int i = 0; i < assetBundleNames.Count; i++) {
			AssetBundleManager.UnloadAssetBundle(assetBundleNames[i]);
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Error callback for manifest and bundle loads. It only raises the flag and opens the popup.
	/// The running routine notices the flag at its next check and stops, and the popup's close
	/// callback then chooses between retry and leaving.
	/// </summary>
	private void OnLoadingError(string errorMsg) {
		hasLoadingError = true;
		loadingErrorMsg = errorMsg;
		Debug.LogError("[SCAssetBundleLoader] Loading Error: " + errorMsg);
		GenericPopupManager.instance.ShowGenericYesNoPopup("ERROR",
		                                                   "Failed to download required files! Please try again.",
		                                                   OnClickYes,
		                                                   OnClickNo,
		                                                   OnDownloadErrorPopupClosed);
	}

	/// <summary>
	/// Shown when the cache never became ready. Closing it quits the application.
	/// </summary>
	private void OnCachingError() {
		GenericPopupManager.instance.ShowGenericOKPopup("ERROR",
		                                                "Something went wrong!\nCannot save files on device.\nThe game will now quit.\nPlease restart the game.",
		                                                Color.red,
		                                                null,
		                                                OnCachingErrorPopupClosed);
	}

	/// <summary>
	/// Disk space popup that, like the caching one, quits the application when closed.
	/// </summary>
	private void OnInsufficientDiskSpaceError() {
		GenericPopupManager.instance.ShowGenericOKPopup("ERROR",
		                                                "Insufficient Space!\nFailed to download required files.\nPlease free up some space.",
		                                                Color.red,
		                                                null,
		                                                OnCachingErrorPopupClosed);
	}

	/// <summary>
	/// The close callbacks read didClickYes, so the choice is recorded before the popup is hidden.
	/// </summary>
	private void OnClickYes() {
		didClickYes = true;

		GenericPopupManager.instance.HidePopup();
	}

	private void OnClickNo() {
		didClickYes = false;

		GenericPopupManager.instance.HidePopup();
	}

	/// <summary>
	/// Reached only after the update prompt, which needed isNewVersion to be true; that in turn
	/// required the version key to exist and parse, so int.Parse succeeds here. Yes stores the
	/// server version as the cached one. No keeps the old version, so the next launch asks again.
	/// Loading starts either way.
	/// </summary>
	private void OnUpdatePopupClosed() {
		if(didClickYes) {
			Debug.LogError("Replacing cached version " + playerDataController.cachedAssetBundleManifestVersion + " with " + int.Parse(assetBundleDetails["version"]));
			playerDataController.cachedAssetBundleManifestVersion = int.Parse(assetBundleDetails["version"]);
		}

		didClickYes = false;
		StartCoroutine("StartLoading");
	}

	/// <summary>
	/// Yes retries the whole pass from StartLoading. No goes back to openingscreen, except in the
	/// downloader scene, where the application quits instead.
	/// </summary>
	private void OnDownloadErrorPopupClosed() {
		if(didClickYes) {
			StartCoroutine("StartLoading");
		}
		else {
			if(Application.loadedLevelName != "RequiredAssetBundlesDownloader") {
				TransitionManager.instance.TransitionTo("openingscreen");
			}
			else {
				Debug.LogError("QUIT");
				Application.Quit();
			}
		}

		// Reset so that a later popup does not inherit this answer.
		didClickYes = false;
	}

	private void OnCachingErrorPopupClosed() {
		Application.Quit();
	}

	/// <summary>
	/// Loads a prefab, instantiates a copy and passes the copy to the callback. This LoadAssetAsync
	/// overload gets no progress or error callbacks, so it neither updates the download screen nor
	/// raises hasLoadingError. When the prefab is null, the callback is not called at all.
	/// </summary>
	protected IEnumerator InstantiateGameObjectAsync(string assetBundleName, string assetName, Action<GameObject> onCharacterLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		GameObject prefab = request.GetAsset<GameObject>();
		if(prefab != null) {
			GameObject clone = UnityEngine.Object.Instantiate(prefab);
			
			if (onCharacterLoaded != null) {
				onCharacterLoaded(clone);
			}
		}

		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}

	public void LoadGangMember(string assetBundleName, string assetName, Action<GameObject> onCharacterLoaded) {
		// Each load keeps its own callback, so loads that overlap each reach their own caller.
		StartCoroutine(InstantiateGameObjectAsync(assetBundleName, assetName, onCharacterLoaded));
	}
	
	/// <summary>
	/// Same steps for a SlotDataAsset, handing over the loaded asset itself. The caller gets no
	/// call when the request is null or the asset is missing.
	/// </summary>
	public IEnumerator LoadSlot(string assetBundleName, string slotName, Action<SlotDataAsset> onSlotLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, slotName, typeof(SlotDataAsset));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		SlotDataAsset slot = request.GetAsset<SlotDataAsset>();
		if(slot != null) {
			if (onSlotLoaded != null) {
				onSlotLoaded(slot);
				onSlotLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// Overlay counterpart of LoadSlot: the callback receives the OverlayDataAsset only when the
	/// load produced one.
	/// </summary>
	public IEnumerator LoadOverlay(string assetBundleName, string overlayName, Action<OverlayDataAsset> onOverlayLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, overlayName, typeof(OverlayDataAsset));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		OverlayDataAsset overlay = request.GetAsset<OverlayDataAsset>();
		if(overlay != null) {
			if (onOverlayLoaded != null) {
				onOverlayLoaded(overlay);
				onOverlayLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// Hands over the prefab asset without instantiating it, unlike InstantiateGameObjectAsync.
	/// </summary>
	public IEnumerator LoadPrefab(string assetBundleName, string prefabName, Action<GameObject> onPrefabLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, prefabName, typeof(GameObject));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		GameObject prefab = request.GetAsset<GameObject>();
		if(prefab != null) {
			if (onPrefabLoaded != null) {
				onPrefabLoaded(prefab);
				onPrefabLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// Requests the asset as Texture, so the callback gets a Texture reference.
	/// </summary>
	public IEnumerator LoadTexture(string assetBundleName, string textureName, Action<Texture> onTextureLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, textureName, typeof(Texture));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		Texture texture = request.GetAsset<Texture>();
		if(texture != null) {
			if (onTextureLoaded != null) {
				onTextureLoaded(texture);
				onTextureLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// Same as LoadTexture, but typed as Texture2D for callers that need the concrete type.
	/// </summary>
	public IEnumerator LoadTexture2D(string assetBundleName, string textureName, Action<Texture2D> onTextureLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, textureName, typeof(Texture2D));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		Texture2D texture = request.GetAsset<Texture2D>();
		if(texture != null) {
			if (onTextureLoaded != null) {
				onTextureLoaded(texture);
				onTextureLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// Sprite loader: the callback runs only when a Sprite of that name was found.
	/// </summary>
	public IEnumerator LoadSprite(string assetBundleName, string spriteName, Action<Sprite> onSpriteLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, spriteName, typeof(Sprite));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		Sprite sprite = request.GetAsset<Sprite>();
		if(sprite != null) {
			if (onSpriteLoaded != null) {
				onSpriteLoaded(sprite);
				onSpriteLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// AudioClip loader with the same null-skip behaviour as the other single-asset loaders.
	/// </summary>
	public IEnumerator LoadAudioClip(string assetBundleName, string audioClipName, Action<AudioClip> onAudioClipLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, audioClipName, typeof(AudioClip));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		AudioClip audioClip = request.GetAsset<AudioClip>();
		if(audioClip != null) {
			if (onAudioClipLoaded != null) {
				onAudioClipLoaded(audioClip);
				onAudioClipLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}
	
	/// <summary>
	/// TextAsset loader; a missing asset leaves the callback uncalled.
	/// </summary>
	public IEnumerator LoadTextAsset(string assetBundleName, string textAssetName, Action<TextAsset> onTextAssetLoaded) {
		if(!isInitialized) {
			yield return StartCoroutine(Initialize());
		}
		
		float startTime = Time.realtimeSinceStartup;
		
		AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, textAssetName, typeof(TextAsset));
		if(request == null) {
			yield break;
		}
		yield return StartCoroutine(request);
		
		TextAsset textAsset = request.GetAsset<TextAsset>();
		if(textAsset != null) {
			if (onTextAssetLoaded != null) {
				onTextAssetLoaded(textAsset);
				onTextAssetLoaded = null;
			}
		}
		
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}

	/// <summary>
	/// Maps a stage scene name to its bundle and loads the scene from it. Names containing
	/// Recruitment map to stage 0, which uses stage1-bundle and asset Stage0-Recruitment. Otherwise
	/// the number starts after the first five characters, so Stage12 gives 12. A name containing an
	/// n anywhere also loses its last character, so Stage7n gives 7. A non-numeric remainder makes
	/// Int32.Parse throw.
	/// </summary>
	public void StartLoadingGameScene(string sceneName) {
		int stageNumber;

		if(sceneName.Contains("Recruitment")) {
			stageNumber = 0;
		}
		else {
			if(sceneName.Contains("n")) {
				stageNumber = Int32.Parse(sceneName.Substring(5, sceneName.Length - 6));
			}
			else {
				stageNumber = Int32.Parse(sceneName.Substring(5));
			}
		}

		string assetBundleName = "stage" + stageNumber + "-bundle";
		if(stageNumber == 0) {
			assetBundleName = "stage1-bundle";
		}
		
		string assetName = sceneName;
		if(stageNumber == 0) {
			assetName = "Stage0-Recruitment";
		}

		// Recorded so that the next LoadAssetBundles pass unloads the stage bundle.
		if(!loadedAssetBundles.Contains(assetBundleName)) {
			loadedAssetBundles.Add(assetBundleName);
		}

		// start the asyncrounous scene loading opearation here.
		AssetBundleManager.LoadLevelAsync(assetBundleName, assetName, false);
	}

	/// <summary>
	/// Loads a scene by name with activation held back. Unity holds progress at 0.9 until
	/// activation is allowed, so the loop waits for that point, fades the camera fully over 0.1
	/// seconds, waits 0.2 seconds, then lets the scene switch in.
	/// </summary>
	IEnumerator LoadNewScene(string sceneName) {
		AsyncOperation async = Application.LoadLevelAsync(sceneName);
		async.allowSceneActivation = false;
		
		// wait for scene to be loaded
		while (async.progress < 0.9f) {
			yield return null;
		}
		
		// fade out screen
		iTween.CameraFadeTo(1f, 0.1f);
		yield return new WaitForSeconds(0.2f);
		
		// swithc to new scene when everything is finished
		async.allowSceneActivation = true;
		
		while (!async.isDone) {
			yield return null;
		}
	}

	/// <summary>
	/// Reads the number after the first eight characters, as in District3, which gives
	/// exercise-district3-bundle. The scene name itself is the asset name.
	/// </summary>
	public void StartLoadingExerciseScene(string sceneName) {
		int districtNumber = Int32.Parse(sceneName.Substring(8));
		string assetBundleName = "exercise-district" + districtNumber + "-bundle";

		// Recorded so that the next LoadAssetBundles pass unloads the district bundle.
		loadedAssetBundles.Add(assetBundleName);

		// start the asyncrounous scene loading opearation here.
		AssetBundleManager.LoadLevelAsync(assetBundleName, sceneName, false);
	}
}
