/*
 * Runs a paged stage-selection map in which each page is a district of map points, and a district
 * counts as open once stageLevel / 5 reaches its page index. Start loads character sprites and
 * hides the points. It then either sweeps to the newest district or restores the last chosen point
 * at once. Update handles clicks on the map backdrop, SelectPoint and the pop-up handlers respond
 * to choices, and Proceed checks stats or cash before a coroutine picks the scene to load. The
 * isAnimating, isMoving and isAnimatingBetPopUp flags are set and cleared by the coroutines and
 * gate input while tweens play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DialogToolkit;
using UnityEngine;

public class StageSelectScreenManagerV2 : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to run Start; later instances leave it unchanged.
	/// </summary>
	public static StageSelectScreenManagerV2 instance;
	/// <summary>
	/// One transform per district page; the container slides to pagePoints[dotIndex].localPosition,
	/// and in stage 0 this list is cut down to districtZero alone.
	/// </summary>
	public List<Transform> pagePoints = new List<Transform>();
	/// <summary>
	/// In stage 0 this holds only mapZero; the index of the chosen point is saved as
	/// latestMapPointIndex and read back by ShowRecentMapPoint.
	/// </summary>
	public List<MapPoint> mapPoints = new List<MapPoint>();
	public List<StageSelectCharacter> mainMissionEnemiesList = new List<StageSelectCharacter>();
	public List<Transform> itemPositions = new List<Transform>();
	public bool isShowingDistrict = true;
	/// <summary>
	/// Filled in load order by OnTempGlitchSpriteLoaded.
	/// </summary>
	public List<Sprite> tempGlitchSprites = new List<Sprite>();
	public List<string> tempGlitchNames = new List<string>();
	public Transform districtZero;
	public MapPoint mapZero;
	[HideInInspector] public MapPoint selectedPoint;
	[HideInInspector] public GameObject pageDots, activeDot, mapDetails, arrows;
	[HideInInspector] public Vector3 dotStartPos;
	[HideInInspector] public UIButton leftArrow, rightArrow;
	[HideInInspector] public GameObject backButton;
	[HideInInspector] public GameObject proceedButton;
	[HideInInspector] public GameObject pagePointShade;
	[HideInInspector] public bool enableClick;
	[HideInInspector] public Camera uiCamera;
	/// <summary>
	/// Local position of the page container for the current district; UnselectMapPoints slides back
	/// to it.
	/// </summary>
	[HideInInspector] public Vector3 defaultPosition;
	/// <summary>
	/// Index of the district page on show; it also sets the active dot's x offset and the scene
	/// name for daily missions.
	/// </summary>
	[HideInInspector] public int dotIndex;
	[HideInInspector] public bool isMoving;
	/// <summary>
	/// While true, Update ignores map clicks.
	/// </summary>
	[HideInInspector] public bool isAnimating;
	[HideInInspector] public bool hasSelectedMapPoint;
	[HideInInspector] public HeaderScript header;
	[HideInInspector] public GameObject locationLabel;
	Vector3 currentTouchPos;
	[HideInInspector] public GameObject storePopUp;
	[HideInInspector] public GameObject goldPanel;
	[HideInInspector] public GameObject bucksPanel;
	[HideInInspector] public List<GameObject> bucksItems;
	[HideInInspector] public List<GameObject> goldItems;
	[HideInInspector] public GameObject shade;
	[HideInInspector] public GameObject districtPopUp;
	Vector3 defaultDistrictPopUpLocalPos;
	[HideInInspector] public UILabel districtName, districtDescription;
	[HideInInspector] public UI2DSprite districtImage;
	[HideInInspector] public GameObject districtArrowL, districtArrowR;
	[HideInInspector] public UILabel lowerBet, betAmount, upperBet, reward;
	[HideInInspector] public GameObject betPopUp;
	[HideInInspector] public bool isBetting;
	[HideInInspector] public bool isAnimatingBetPopUp;
	[HideInInspector] public Stage selectedStage;
	[HideInInspector] public StatsUpgradeController statsUpgradeController;
	protected PlayerDataController _pdataController;
	/// <summary>
	/// Taken from PlayerDataController.instance on first use and cached.
	/// </summary>
	public PlayerDataController pdataController
	{ get { return _pdataController ?? (_pdataController = PlayerDataController.instance); } }
	/// <summary>
	/// The scene must hold an object with this exact name carrying the loader; the lookup runs once
	/// and is cached.
	/// </summary>
	protected SCAssetBundleLoader assetBundleLoader
	{ get { return _assetBundleLoader ?? (_assetBundleLoader = GameObject.Find("AssetBundleLoader").GetComponent<SCAssetBundleLoader>()); } }
	SCAssetBundleLoader _assetBundleLoader;
	/// <summary>
	/// Set by the pop-up button handlers and read by the matching close callbacks, so the choice is
	/// kept until the pop-up has closed.
	/// </summary>
	bool didClickStore, didClickYes, didClickUpgrade;

	#region "MonoBehaviour methods"
	void Awake()
	{

	}

	IEnumerator Start()
	{
		if (instance == null)
			instance = this;

		// iTween fades the camera to amount 0 over one second.
		iTween.CameraFadeTo(iTween.Hash("amount", 0, "time", 1f));

		// Waits for every sprite load before touching the pop-up and map points, so the rest of
		// Start runs on a later frame.
		yield return StartCoroutine(LoadGlitchSpritesFromAssetbundle());

		// Saved so ShowRecentMapPoint can put the district pop-up back after its offset move.
		defaultDistrictPopUpLocalPos = districtPopUp.transform.localPosition;

		// Points start invisible; the opening transition or ShowRecentMapPoint makes them opaque
		// again.
		for (int i = 0; i < mapPoints.Count; i++)
		{
			mapPoints [i].SetSpriteAlpha(0);
		}

		// Stage 0 shows a single district and point, so all later indexing into these lists sees
		// only that entry.
		if (pdataController.isStage0)
		{
			mapPoints.Clear();
			mapPoints.Add(mapZero);
			pagePoints.Clear();
			pagePoints.Add(districtZero);
		}

		defaultPosition = transform.localPosition;
		// Runs while dotIndex is still 0; ShowRecentMapPoint and the opening sweep call it again
		// after changing dotIndex.
		CheckArrows();
		// Captured before the branch below. Move and ShowRecentMapPoint place the active dot 50
		// units per page from this point.
		dotStartPos = activeDot.transform.localPosition;

		// A negative saved index means no point has been chosen yet; a new district also takes the
		// sweep so that it can be announced.
		if (pdataController.latestMapPointIndex < 0 || pdataController.isNewDistrict)
		{
			StartCoroutine(OpeningTransitionCoroutine());
		}
		else
		{
			ShowRecentMapPoint();
		}

		HideInactivePages();

		pdataController.adsStatBonusMultiplier = 1;

		// Leaving a match clears the multiplayer flag and drops the Photon connection.
		if (MultiplayerManager.isMultiplayer)
		{
			MultiplayerManager.isMultiplayer = false;
			PhotonNetwork.Disconnect();
		}
	}

	/// <summary>
	/// Fourteen loads from the same bundle run one after another, each waiting for the previous
	/// one; tempGlitchNames is not filled here.
	/// </summary>
	IEnumerator LoadGlitchSpritesFromAssetbundle()
	{
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_alex", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_tyler", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_joey", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_jiro", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_allie", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_zodiac", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_joe", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_jose", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_oscar", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_jollie", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_patrick", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_mother", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_cat", OnTempGlitchSpriteLoaded));
		yield return StartCoroutine(assetBundleLoader.LoadSprite("char-half-body-sprite-bundle", "halfbody_ninja", OnTempGlitchSpriteLoaded));
	}

	void OnTempGlitchSpriteLoaded(Sprite sprite)
	{
		tempGlitchSprites.Add(sprite);
	}

	void Update()
	{
		RaycastHit hit;
		// Only bit 18 is set, so the raycast hits only colliders on layer 18.
		int layerMask = 1 << 18;
		// A press counts only when no tween or page move is running, the current district is
		// unlocked (stageLevel 12 / 5 = 2 opens pages 0 to 2), and the ray hits a collider tagged
		// Map.
		if (Input.GetMouseButtonDown(0) && !isAnimating && !isMoving && pdataController.stageLevel / 5 >= dotIndex && Physics.Raycast(uiCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, layerMask) && hit.collider.transform.CompareTag("Map") && !isAnimating && !isAnimatingBetPopUp)
		{
			// With a point selected, a backdrop click drops the selection, hides the bet pop-up
			// and brings back the district pop-up, unless a generic pop-up is open.
			if (hasSelectedMapPoint && !GenericPopupManager.instance.isShown)
			{
				UnselectMapPoints();
				HideBetPopUp();
				ShowDistrictPopUp();
			}
			else
			{
				currentTouchPos = Input.mousePosition;
			}
		}

		if (Input.GetKeyDown(KeyCode.Space))
		{
			// Adds 4 to stageLevel while it is below five per page, clears the tutorial flag and
			// reloads this scene; with 8 pages it is raised no further once it reaches 40 or more.
			if (pdataController.stageLevel < pagePoints.Count * 5)
				pdataController.stageLevel += 4;

			pdataController.isTutorial = false;
			TransitionManager.instance.TransitionTo("stageselect");
		}

		if (Input.GetKeyDown(KeyCode.T))
		{
			// Backdates the last daily match by one day so that ShowMapPoints shows the Match
			// point again.
			pdataController.dailyMatchTime = System.DateTime.Now.AddDays(-1);
		}

		if (Input.GetKeyDown(KeyCode.D))
		{
			GenericPopupManager.instance.ShowNewDistrictPopup(districtName.text, 0.1f);
		}
	}
	#endregion
	
	#region Public Methods
	public void CheckArrows()
	{
		// The left arrow is hidden on the first district; the right one shows for indexes 0 to 6
		// and never in stage 0.
		districtArrowL.SetActive(dotIndex != 0);
		districtArrowR.SetActive(dotIndex <= 6 && !pdataController.isStage0);
	}

	public void HidePointDetails()
	{
		// Every point except the selected one is dimmed to 0.3 alpha, loses its frame, stops
		// blinking and is deactivated; with selectedPoint null, every point is hidden.
		HideBetPopUp();
		for (int i = 0; i < mapPoints.Count; i++)
		{
			if (selectedPoint != mapPoints [i])
			{
				mapPoints [i].SetSpriteAlpha(0.3f);
				mapPoints [i].frame.SetActive(false);
				StaticUtilities.SetGameObjectActive(mapPoints [i], false);
				mapPoints [i].StopBlinking();
			}
		}
	}

	public void ShowMapPoints()
	{
		// Tutorial and stage 0 show only the first point.
		if (pdataController.isTutorial || pdataController.isStage0)
		{
			mapPoints [0].gameObject.SetActive(true);
			if (selectedPoint != mapPoints [0])
			{
				StartCoroutine("SetTransparentCoroutine", mapPoints [0].glow);
			}
		}
		else
		{
			for (int i = 0; i < mapPoints.Count; i++)
			{
				// Cleared points are not reactivated here, so they stay as HidePointDetails left
				// them.
				if (!mapPoints [i].isCleared)
				{
					mapPoints [i].gameObject.SetActive(true);
					// A point whose name contains Match appears only after a full day has passed
					// since dailyMatchTime; a match played 23 hours ago keeps it hidden.
					if (mapPoints [i].gameObject.name.Contains("Match"))
					{
						var matchTime = pdataController.dailyMatchTime;
						var elapsedTime = System.DateTime.Now.Subtract(matchTime);
						mapPoints [i].gameObject.SetActive((elapsedTime >= System.TimeSpan.FromDays(1)));
					}
				} 
				// Glows of unselected points start fading after 0.2 seconds.
				if (selectedPoint != mapPoints [i])
				{
					StartCoroutine("SetTransparentCoroutine", mapPoints [i].glow);
				}
			}
		}
	}

	/// <summary>
	/// Sets hasSelectedMapPoint so that the next backdrop click in Update unselects the point, and
	/// hides the district pop-up.
	/// </summary>
	public void SelectPoint(MapPoint mPoint)
	{
		shade.SetActive(true);
		selectedPoint = mPoint;
		SetOpaque(mPoint.glow);
		hasSelectedMapPoint = true;
		mPoint.SetSpriteAlpha(1);
		HideDistrictPopUp();
	}

	/// <summary>
	/// Sweeps to the newest district and hides the header, back button and location label for 0.7
	/// seconds. It then makes the map point sprites opaque one per frame before setting
	/// enableClick.
	/// </summary>
	IEnumerator OpeningTransitionCoroutine()
	{
		ShowLatestDistrict();
		header.gameObject.SetActive(false);
		backButton.gameObject.SetActive(false);
		locationLabel.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.7f);
		header.gameObject.SetActive(true);
		backButton.gameObject.SetActive(true);

		for (int i = 0; i < mapPoints.Count; i++)
		{
			SetOpaque(mapPoints [i].ui2dSprite);
			yield return new WaitForEndOfFrame();
		}
		enableClick = true;
	}

	public void SetTransparent(UI2DSprite sprite)
	{
		StartCoroutine("SetTransparentCoroutine", sprite);
	}
	
	/// <summary>
	/// The loop runs within one call and never yields, so the sprite ends at alpha 1 in the same
	/// frame, whatever its starting value.
	/// </summary>
	public void SetOpaque(UI2DSprite sprite)
	{
		while (sprite.alpha < 0.5f)
		{
			sprite.alpha += Time.deltaTime * 2;
		}
		sprite.alpha = 1;
	}
	#endregion
	
	#region Coroutines
	/// <summary>
	/// Raises alpha by 2 per second, yielding each frame, until it passes 0.5, then snaps it to 1;
	/// starting from 0 this takes about 0.25 seconds.
	/// </summary>
	IEnumerator FadeInCoroutine(UI2DSprite sprite)
	{
		float speed = 2;
		while (sprite.alpha < 0.5f)
		{
			sprite.alpha += Time.deltaTime * speed;
			yield return new WaitForEndOfFrame();
		}
		sprite.alpha = 1;
	}

	/// <summary>
	/// Waits 0.2 seconds, then lowers alpha by 5 per second until it is at or below 0.1, leaving
	/// the last value in place.
	/// </summary>
	IEnumerator SetTransparentCoroutine(UI2DSprite sprite)
	{
		float speed = 5;
		
		yield return new WaitForSeconds(0.2f);
		while (sprite.alpha > 0.1f)
		{
			sprite.alpha -= Time.deltaTime * speed;
			yield return new WaitForEndOfFrame();
		}
		
	}
	#endregion
	#region Proceed

	/// <summary>
	/// Only Target missions check stats, and the check is skipped while the upgrade panel is open.
	/// A failed check opens a pop-up whose buttons set the flags that OnProceedPopupClose reads.
	/// </summary>
	public void Proceed()
	{
		if (selectedPoint.gameObject.name == "Mission:Target")
		{
			//check if the stat is within the recommended stat value
			if (statsUpgradeController.gameObject.activeSelf || CheckIfStatIsWithinRecommended())
			{
				enableClick = false;
				StartProceed();
			}
			else
			{
				// The message reads selectedStage, which CheckIfStatIsWithinRecommended has just
				// set.
				GenericPopupManager.instance.ShowRecommendedStatPopup(
					Localization.Get("Recommended") + " " + Localization.Get(selectedStage.recommendedStatType.ToString()) + ": " + selectedStage.recommendedStatValue + "\n" + Localization.Get("ProceedAnyway"),
					OnClickProceedYes,
					OnClickProceedNo,
					OnClickProceedUpgrade,
					OnProceedPopupClose,
					0.1f);
			}
		}
		else
		{
			enableClick = false;
			StartProceed();
		}
	}

	/// <summary>
	/// Stage 0 skips the bet. Challenge missions first charge the bet shown in betAmount, and
	/// int.Parse throws if that label does not hold an integer.
	/// </summary>
	public void StartProceed()
	{
		string selectedPointName = selectedPoint.gameObject.name;
		if (pdataController.isStage0)
		{
			// Stopping by name first means only one string-started proceed coroutine runs, even if
			// this is called twice.
			StopCoroutine("StartProceedCoroutine");
			StartCoroutine("StartProceedCoroutine");
			return;
		}

		if (selectedPointName == "Mission:Challenge")
		{
			int currentBet = int.Parse(betAmount.text);
			// With 2,000 cash and a 5,000 bet, the pop-up asks for 3,000 more, formatted as
			// currency with no decimals; clicks are re-enabled because nothing proceeds.
			if (pdataController.cash < currentBet)
			{
				didClickStore = false;
				GenericPopupManager.instance.ShowInsufficientCashPopup(
					Localization.Get("YouNeed") + " " + ((currentBet - pdataController.cash).ToString("C0")) + " more to bet",
					OnClickInsufficientCashOK,
					OnClickInsufficientCashStore,
					OnCloseInSufficientCashPopup,
					0.1f);
				enableClick = true;
			}
			else
			{
				// The cash is deducted before the scene transition starts.
				pdataController.cash -= currentBet;
				HeaderScript.instance.UpdateCash();
				StopCoroutine("StartProceedCoroutine");
				StartCoroutine("StartProceedCoroutine");
			}
		}
		else
		{
			StopCoroutine("StartProceedCoroutine");
			StartCoroutine("StartProceedCoroutine");
		}
	}

	IEnumerator StartProceedCoroutine()
	{
		// The chosen point is the newest stage when dotIndex times five plus its lineup index
		// equals stageLevel; dotIndex 2 and lineupIndex 3 match stageLevel 13.
		pdataController.isLatestStage = ((dotIndex * 5) + selectedPoint.lineupIndex) == pdataController.stageLevel;
		yield return new WaitForEndOfFrame();

		AudioManager.instance.play_bgm("Audio/BGM/City Ambience");
		// Stored 1-based, so page 0 becomes district 1.
		pdataController.selectedStageDistrict = dotIndex + 1;

		if (pdataController.isGDAPMode)
		{
			string targetStage = "Stage3";
			StageListingData.instance.SetCurrentStage(targetStage);
			TransitionManager.instance.TransitionTo(targetStage, true);
		}
		else if (pdataController.isStage0)
		{
			string targetStage = "Stage0-Recruitment";
			StageListingData.instance.SetCurrentStage(targetStage);
			TransitionManager.instance.TransitionTo(targetStage, true);
		}
		else
		{
			string selectedPointName = selectedPoint.gameObject.name;
			// Saved so that the next visit can restore this point through ShowRecentMapPoint.
			pdataController.latestMapPointIndex = mapPoints.IndexOf(selectedPoint);
			switch (selectedPointName)
			{
				case "FightClub:Match":
					TransitionManager.instance.TransitionTo("Stage_MatchFight");
					break;
				case "Mission:Daily":
					// For example, dotIndex 2 loads the District3 scene.
					TransitionManager.instance.TransitionTo("District" + (dotIndex + 1), true);
					break;
				case "Mission:Challenge":
					TransitionManager.instance.TransitionTo("Stage_ChallengeMode");
					break;
				default:
					// Any other name is looked up by trueSIndex and set as the current stage
					// before loading.
					string targetStage = StageListingData.instance.GetStage(selectedPoint.trueSIndex).sceneName;
					StageListingData.instance.SetCurrentStage(targetStage);
					TransitionManager.instance.TransitionTo(targetStage, true);
					break;
			}
		}
	}

	public void OnClickInsufficientCashOK()
	{
		GenericPopupManager.instance.HidePopup();
	}

	/// <summary>
	/// Only records the choice; the store opens from the close callback.
	/// </summary>
	public void OnClickInsufficientCashStore()
	{
		GenericPopupManager.instance.HidePopup();
		didClickStore = true;
	}

	/// <summary>
	/// Opens the store on the bucks panel; isAnimating stays true until ShowBucksCoroutine clears
	/// it about 0.2 seconds later.
	/// </summary>
	public void OnCloseInSufficientCashPopup()
	{
		if (didClickStore)
		{
			isAnimating = true;
			storePopUp.SetActive(true);
			ShowBucksItems();
		}
	}

	#endregion

	#region "Move"
	/// <summary>
	/// Fills the district pop-up fields for dotIndex, tinting the image dark red and translucent
	/// when the district is locked. It slides the page container over 0.3 seconds and moves the
	/// active dot 50 units per page, so dotIndex 3 gives dotStartPos.x + 150. isMoving blocks
	/// clicks for 0.5 seconds.
	/// </summary>
	public void Move()
	{
		districtName.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtName;
		districtDescription.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtDescription;
		districtImage.sprite2D = pagePoints [dotIndex].GetComponent<PagePointManager>().districtImage;
		districtImage.color = pdataController.stageLevel / 5 >= dotIndex ? Color.white : new Color(0.529412f, 0, 0, 0.509804f);

		StopAllBlinking();
		isMoving = true;

		// When arriving from the main menu, the current scene is stored as prevLoadedScene instead
		// of playing the swoosh.
		if (TransitionManager.instance.CheckIfFromMainMenu())
			TransitionManager.instance.prevLoadedScene = Application.loadedLevelName;
		else
			AudioManager.instance.play_sfx("Audio/SFX/UISwoosh", Vector3.zero);

		activeDot.transform.localPosition = new Vector3(dotStartPos.x + (50 * dotIndex), dotStartPos.y, dotStartPos.z);
		iTween.MoveTo(
			gameObject, 
			iTween.Hash(
				"position", 
				pagePoints [dotIndex].localPosition, 
				"islocal", 
				true, 
				"time", 0.3f, 
				"easeType", "easeOutQuad"
			)
		);
		// Stored so that UnselectMapPoints slides back here.
		defaultPosition = pagePoints [dotIndex].localPosition;
		HideInactivePages();

		StartCoroutine(AllowMove());
	}

	IEnumerator AllowMove()
	{
		yield return new WaitForSeconds(0.5f);
		isMoving = false;
	}

	/// <summary>
	/// At most the current page is active, and only when it is unlocked; with stageLevel 7 and
	/// dotIndex 2, 7 / 5 = 1 is below 2, so every page is hidden.
	/// </summary>
	public void HideInactivePages()
	{
		for (int i = 0; i < pagePoints.Count; i++)
		{
			if (i == dotIndex && PlayerDataController.instance.stageLevel / 5 >= dotIndex)
			{
				pagePoints [i].gameObject.SetActive(true);
			}
			else
			{
				pagePoints [i].gameObject.SetActive(false);
			}
		}
	}
	#endregion
	#region "Districtpopup"
	public void ShowDistrictPopUp()
	{
		StartCoroutine("ShowDistrictPopUpCoroutine");
	}

	/// <summary>
	/// Fills the pop-up fields, unselects points and waits 0.4 seconds, which covers the 0.3 second
	/// slide that UnselectMapPoints starts. It then slides the pop-up in from 4 units to the right,
	/// and isAnimating blocks clicks for the next 0.6 seconds.
	/// </summary>
	IEnumerator ShowDistrictPopUpCoroutine()
	{
		districtName.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtName;
		districtDescription.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtDescription;
		districtImage.sprite2D = pagePoints [dotIndex].GetComponent<PagePointManager>().districtImage;
		districtImage.color = pdataController.stageLevel / 5 >= dotIndex ? Color.white : new Color(0.529412f, 0, 0, 0.509804f);

		UnselectMapPoints();
		float t = 0;
		while ((t += Time.deltaTime) < 0.4f)
		{
			yield return new WaitForEndOfFrame();
		}
		isShowingDistrict = true;
		isAnimating = true;
		Vector3 districtPos = districtPopUp.transform.position;
		districtPopUp.transform.position = districtPos + (Vector3.right * 4);
		iTween.MoveTo(districtPopUp, districtPos, 0.3f);
		districtPopUp.SetActive(true);
		t = 0;
		while ((t += Time.deltaTime) < 0.6f)
		{
			yield return new WaitForEndOfFrame();
		}
		isAnimating = false;
	}

	public void ShowLatestDistrict()
	{
		StartCoroutine("ShowLatestDistrictCoroutine");
	}

	/// <summary>
	/// After 0.3 seconds, advances dotIndex while the next district is unlocked; with stageLevel 12
	/// it stops at 2, because 12 / 5 = 2 is below 3. Each step calls Move, so the dot and
	/// defaultPosition end on the last district reached.
	/// </summary>
	IEnumerator ShowLatestDistrictCoroutine()
	{
		yield return new WaitForSeconds(0.3f);
		Move();
		while (pdataController.stageLevel / 5 >= dotIndex + 1)
		{
			dotIndex++;
			CheckArrows();
			Move();
		}
		districtName.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtName;
		districtDescription.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtDescription;
		districtImage.sprite2D = pagePoints [dotIndex].GetComponent<PagePointManager>().districtImage;
		districtImage.color = pdataController.stageLevel / 5 >= dotIndex ? Color.white : new Color(0.529412f, 0, 0, 0.509804f);

		UnselectMapPoints();
		float t = 0;
		while ((t += Time.deltaTime) < 0.4f)
		{
			yield return new WaitForEndOfFrame();
		}
		isShowingDistrict = true;
		isAnimating = true;
		Vector3 districtPos = districtPopUp.transform.position;
		districtPopUp.transform.position = districtPos + (Vector3.right * 4);
		iTween.MoveTo(districtPopUp, districtPos, 0.3f);
		districtPopUp.SetActive(true);
		t = 0;
		while ((t += Time.deltaTime) < 0.6f)
		{
			yield return new WaitForEndOfFrame();
		}
		isAnimating = false;
		// The announcement shows once, because the flag is cleared here.
		if (pdataController.isNewDistrict)
		{
			GenericPopupManager.instance.ShowNewDistrictPopup(districtName.text, 0.1f);
			pdataController.isNewDistrict = false;
		}
	}

	/// <summary>
	/// Restores the saved point with zero-length moves. dotIndex comes from latestMapPointIndex /
	/// 4, so index 9 opens page 2. The dot, page and pop-up are placed at once, then the saved
	/// point receives an OnClick message as if it had been tapped.
	/// </summary>
	public void ShowRecentMapPoint()
	{
		backButton.SetActive(true);
		dotIndex = pdataController.latestMapPointIndex / 4;
		CheckArrows();
		districtName.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtName;
		districtDescription.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtDescription;
		districtImage.sprite2D = pagePoints [dotIndex].GetComponent<PagePointManager>().districtImage;
		districtImage.color = pdataController.stageLevel / 5 >= dotIndex ? Color.white : new Color(0.529412f, 0, 0, 0.509804f);
		StopAllBlinking();
		isMoving = false;
		activeDot.transform.localPosition = new Vector3(dotStartPos.x + (50 * dotIndex), dotStartPos.y, dotStartPos.z);
		defaultPosition = pagePoints [dotIndex].localPosition;
		HideInactivePages();
		districtName.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtName;
		districtDescription.text = pagePoints [dotIndex].GetComponent<PagePointManager>().districtDescription;
		districtImage.sprite2D = pagePoints [dotIndex].GetComponent<PagePointManager>().districtImage;
		districtImage.color = pdataController.stageLevel / 5 >= dotIndex ? Color.white : new Color(0.529412f, 0, 0, 0.509804f);

		isShowingDistrict = true;
		isAnimating = true;
		Vector3 districtPos = districtPopUp.transform.position;
		districtPopUp.transform.position = districtPos + (Vector3.right * 4);
		// This is a zero-time move, and the local position is then reset to the saved default, so
		// the pop-up ends where Start found it.
		iTween.MoveTo(districtPopUp, districtPos, 0);
		districtPopUp.SetActive(true);
		isAnimating = false;
		// latestMapPointIndex must be a valid index into mapPoints.
		mapPoints [pdataController.latestMapPointIndex].SendMessage("OnClick");
		districtPopUp.transform.localPosition = defaultDistrictPopUpLocalPos;
		for (int i = 0; i < mapPoints.Count; i++)
			SetOpaque(mapPoints [i].ui2dSprite);
		enableClick = true;
	}

	public void HideDistrictPopUp()
	{
		districtPopUp.SetActive(false);
		isShowingDistrict = false;
	}

	/// <summary>
	/// Clears selectedPoint before HidePointDetails so that no point is spared from hiding.
	/// ShowMapPoints then reactivates the eligible points, and every point is finally set to full
	/// alpha.
	/// </summary>
	public void UnselectMapPoints()
	{
		iTween.MoveTo(
			gameObject,
			iTween.Hash(
				"position",
				defaultPosition,
				"islocal",
				true,
				"time",
				0.3f,
				"easeType",
				"easeOutQuad"
			)
		);
		pageDots.SetActive(true);
		pagePointShade.SetActive(false);
		arrows.SetActive(false);
		proceedButton.SetActive(false);
		selectedPoint = null;
		HidePointDetails();
		ShowMapPoints();
		hasSelectedMapPoint = false;
		for (int i = 0; i < mapPoints.Count; i++)
		{
			mapPoints [i].SetSpriteAlpha(1);
		}
	}

	public void StopAllBlinking()
	{
		for (int i = 0; i < mapPoints.Count; i++)
			mapPoints [i].StopBlinking();
	}
	#endregion

	public void ReturnToMainMenu()
	{
		StartCoroutine(ReturnToMainMenuCoroutine());
	}

	/// <summary>
	/// The tweens run for one second, but the scene change is requested after about 0.1 seconds.
	/// </summary>
	IEnumerator ReturnToMainMenuCoroutine()
	{
		iTween.MoveTo(header.gameObject, header.transform.position + (Vector3.right * 4), 1);
		iTween.MoveTo(uiCamera.transform.gameObject, uiCamera.transform.position - (Vector3.right * 3), 1);
		iTween.MoveTo(backButton, backButton.transform.position + (Vector3.right * 4), 1);
		iTween.MoveTo(locationLabel, locationLabel.transform.position + (Vector3.right * 4), 1);
		float t = 0;
		while ((t += Time.deltaTime) < 0.1f)
		{
			yield return new WaitForEndOfFrame();
		}

		TransitionManager.instance.TransitionTo("mainmenu");
	}

	#region "Store"
	public void ShowBucksItems()
	{
		StopCoroutine("ShowBucksCoroutine");	
		StartCoroutine("ShowBucksCoroutine");
	}

	public void ShowGoldItems()
	{
		StopCoroutine("ShowGoldCoroutine");
		StartCoroutine("ShowGoldCoroutine");
	}

	/// <summary>
	/// Fades the store in, moves the items to x = 2.5, shows the bucks panel and places each bucks
	/// item in its slot, fading it up from 0.25. goldItems and itemPositions need at least as many
	/// entries as bucksItems.
	/// </summary>
	IEnumerator ShowBucksCoroutine()
	{
		header.EnableHeaderButtons(false);
		StartCoroutine(FadeInCoroutine(storePopUp));
		MoveItemsRight();
		goldPanel.SetActive(false);
		bucksPanel.SetActive(true);
		for (int i = 0; i < bucksItems.Count; i++)
		{
			bucksItems [i].GetComponent<UI2DSprite>().alpha = 0.25f;
			goldItems [i].transform.position = new Vector3(2.5f, goldItems [i].transform.position.y, goldItems [i].transform.position.z);
			iTween.MoveTo(bucksItems [i], itemPositions [i].position, 0);
			StartCoroutine(MakeOpaqueCoroutine(bucksItems [i].GetComponent<UI2DSprite>()));
		}
		float t = 0;
		while ((t += Time.deltaTime) < 0.2f)
		{
			yield return new WaitForEndOfFrame();
		}
		isAnimating = false;
	}

	/// <summary>
	/// Same steps for gold; itemPositions needs at least as many entries as goldItems.
	/// </summary>
	IEnumerator ShowGoldCoroutine()
	{
		header.EnableHeaderButtons(false);
		StartCoroutine(FadeInCoroutine(storePopUp));
		MoveItemsRight();
		bucksPanel.SetActive(false);
		goldPanel.SetActive(true);
		for (int i = 0; i < goldItems.Count; i++)
		{
			goldItems [i].GetComponent<UI2DSprite>().alpha = 0.25f;
			iTween.MoveTo(goldItems [i], itemPositions [i].position, 0);
			StartCoroutine(MakeOpaqueCoroutine(goldItems [i].GetComponent<UI2DSprite>()));
		}
		float t = 0;
		while ((t += Time.deltaTime) < 0.2f)
		{
			yield return new WaitForEndOfFrame();
		}
		isAnimating = false;
	}

	/// <summary>
	/// Activates the object and lerps its sprite alpha from 0 to 1 over 0.1 seconds, then sets it
	/// to exactly 1.
	/// </summary>
	IEnumerator FadeInCoroutine(GameObject go)
	{
		go.SetActive(true);
		float duration = 0.1f; // seconds taken to fade this.
		float t = 0;
		UI2DSprite sprite = go.GetComponent<UI2DSprite>();
		while ((t += Time.deltaTime) <= duration)
		{
			sprite.alpha = Mathf.Lerp(0, 1, t / duration);
			yield return new WaitForEndOfFrame();
		}
		sprite.alpha = 1;
	}

	/// <summary>
	/// Lerps alpha from 1 towards 0 over 0.1 seconds, stopping on the last frame inside that
	/// window.
	/// </summary>
	IEnumerator FadeOutCoroutine(GameObject go)
	{
		go.SetActive(true);
		float duration = 0.1f; // seconds taken to fade this.
		float t = 0;
		UI2DSprite sprite = go.GetComponent<UI2DSprite>();
		while ((t += Time.deltaTime) <= duration)
		{
			sprite.alpha = Mathf.Lerp(1, 0, t / duration);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Puts every gold and bucks item at world x 2.5, keeping y and z; bucksItems needs at least as
	/// many entries as goldItems.
	/// </summary>
	void MoveItemsRight()
	{
		for (int i = 0; i < goldItems.Count; i++)
		{
			goldItems [i].transform.position = new Vector3(2.5f, goldItems [i].transform.position.y, goldItems [i].transform.position.z);
			bucksItems [i].transform.position = new Vector3(2.5f, bucksItems [i].transform.position.y, bucksItems [i].transform.position.z);
		}
	}

	/// <summary>
	/// Each frame closes deltaTime * 2.5 of the remaining gap; at 60 frames a second, 0.25 rises to
	/// about 0.281 in the first frame.
	/// </summary>
	IEnumerator MakeOpaqueCoroutine(UI2DSprite sprite)
	{
		while (sprite.alpha < 1)
		{
			sprite.alpha = Mathf.Lerp(sprite.alpha, 1, Time.deltaTime * 2.5f);
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Turns the header buttons back on, undoing the disable done by the show coroutines.
	/// </summary>
	public void HideStorePopUp()
	{
		header.EnableHeaderButtons(true);
		storePopUp.SetActive(false);
	}

	#endregion

	#region "Change Bet Amount"
	/// <summary>
	/// Steps the bet up by 1000 to a cap of 10000; at the cap the value stays and the upper label
	/// is blanked. The reward is twice the bet for Challenge matches and 1.5 times otherwise, so
	/// 9000 rises to 10000 with a reward of 20000 or 15000.
	/// </summary>
	public void IncreaseBetAmount()
	{
		int upperLimit = 10000;
		int betStep = 1000;
		int currentBet = int.Parse(betAmount.text);
		if (currentBet < upperLimit)
		{
			currentBet += betStep;
			pdataController.currentFightCost = currentBet;
			iTween.PunchPosition(betAmount.gameObject, betAmount.transform.up * -0.1f, 0.25f);
			iTween.PunchPosition(lowerBet.gameObject, lowerBet.transform.up * -0.1f, 0.25f);
			iTween.PunchPosition(upperBet.gameObject, upperBet.transform.up * -0.1f, 0.25f);
			iTween.PunchScale(reward.gameObject, Vector3.one * 0.1f, 0.5f);
		}

		betAmount.text = currentBet.ToString("#");
		selectedPoint.lblCost.text = currentBet.ToString("#");

		upperBet.text = currentBet < upperLimit ? (currentBet + betStep).ToString("#") : string.Empty;
		lowerBet.text = (currentBet - betStep).ToString();

		pdataController.currentFightReward = Mathf.RoundToInt(currentBet * (pdataController.matchType == PlayerDataController.MatchType.Challenge ? 2.0f : 1.5f));
		reward.text = pdataController.currentFightReward.ToString("#");
	}

	/// <summary>
	/// Steps the bet down by 1000 to a floor of 1000, where the lower label is blanked; 2000 falls
	/// to 1000 with a reward of 2000 or 1500.
	/// </summary>
	public void DecreaseBetAmount()
	{
		int lowerLimit = 1000;
		int betStep = 1000;
		int currentBet = int.Parse(betAmount.text);
		if (currentBet > lowerLimit)
		{
			currentBet -= betStep;
			pdataController.currentFightCost = currentBet;
			iTween.PunchPosition(betAmount.gameObject, betAmount.transform.up * 0.1f, 0.25f);
			iTween.PunchPosition(lowerBet.gameObject, lowerBet.transform.up * 0.1f, 0.25f);
			iTween.PunchPosition(upperBet.gameObject, upperBet.transform.up * 0.1f, 0.25f);
			iTween.PunchScale(reward.gameObject, Vector3.one * 0.1f, 0.5f);
		}

		betAmount.text = currentBet.ToString("#");
		selectedPoint.lblCost.text = currentBet.ToString();
		lowerBet.text = currentBet > lowerLimit ? (currentBet - betStep).ToString() : string.Empty;
		upperBet.text = (currentBet + betStep).ToString();

		pdataController.currentFightReward = Mathf.RoundToInt(currentBet * (pdataController.matchType == PlayerDataController.MatchType.Challenge ? 2.0f : 1.5f));
		reward.text = pdataController.currentFightReward.ToString("#");
	}
	
	public void ShowBetPopUp()
	{
		StartCoroutine(ShowBetPopUpCoroutine());
	}
	
	/// <summary>
	/// Slides the pop-up in from 4 units to the left over 0.2 seconds. A saved nonzero
	/// currentFightCost refills the labels within the 1000 to 10000 range, and the flags block map
	/// clicks for 0.4 seconds.
	/// </summary>
	IEnumerator ShowBetPopUpCoroutine()
	{
		isBetting = true;
		isAnimating = true;
		isAnimatingBetPopUp = true;
		Vector3 betPos = betPopUp.transform.position;
		betPopUp.transform.position = betPos + (Vector3.right * -4);
		iTween.MoveTo(betPopUp, betPos, 0.2f);
		betPopUp.SetActive(true);

		if (pdataController.currentFightCost != 0)
		{
			int currentBet = pdataController.currentFightCost;
			betAmount.text = currentBet.ToString();

			if (currentBet > 1000)
			{
				lowerBet.text = (currentBet - 1000).ToString();
			}
			else
			{
				lowerBet.text = string.Empty;
			}

			if (currentBet < 10000)
			{
				upperBet.text = (currentBet + 1000).ToString();
			}
			else
			{
				upperBet.text = string.Empty;
			}

			pdataController.currentFightReward = Mathf.RoundToInt(currentBet * (pdataController.matchType == PlayerDataController.MatchType.Challenge ? 2.0f : 1.5f));
			reward.text = pdataController.currentFightReward.ToString("#");
		}
		yield return new WaitForSeconds(0.4f);
		isAnimating = false;
		isAnimatingBetPopUp = false;
	}
	
	public void HideBetPopUp()
	{
		StartCoroutine(HideBetPopUpCoroutine());
	}
	
	/// <summary>
	/// The pop-up is deactivated and returned to its start in the same frame the move begins, so it
	/// vanishes at once; isAnimating still blocks clicks for 0.6 seconds.
	/// </summary>
	IEnumerator HideBetPopUpCoroutine()
	{
		isAnimating = true;
		Vector3 betPos = betPopUp.transform.position;
		iTween.MoveTo(betPopUp, betPos + (Vector3.right * -2), 0.5f);
		betPopUp.SetActive(false);
		betPopUp.transform.position = betPos;
		yield return new WaitForSeconds(0.6f);
		isBetting = false;
		isAnimating = false;
	}
	#endregion
	
	/// <summary>
	/// The button must carry a BoxCollider; toggling it turns clicks on or off, while SetState
	/// shows the matching Normal or Disabled look.
	/// </summary>
	public void SetButtonEnable(UIButton button, bool enable)
	{
		if (enable)
		{	
			button.GetComponent<BoxCollider>().enabled = true;
			button.SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			button.GetComponent<BoxCollider>().enabled = false;
			button.SetState(UIButtonColor.State.Disabled, true);
		}
	}

	//find the max value of a stat in the active players
	//used to check if the max value of the stat is still lower than the recommended
	public int GetMaxSpecificStatFromActivePlayers(CharacterData.StatType type)
	{
		// Returns 0 when there are no active members, so any positive recommendation then fails.
		int maxValue = 0;
		for (int i = 0; i < pdataController.GetActiveMembersCount; i++)
		{
			int currentValue = Mathf.RoundToInt(pdataController.GetActiveMember(i).GetTotalComputedStatFromUserLevelWithGachaAndItem(type));
			if (currentValue > maxValue)
			{
				maxValue = currentValue;
			}
		}
		return maxValue;
	}

	/// <summary>
	/// As a side effect, sets the current stage from the selected point and caches it in
	/// selectedStage. Returns true when the best active member meets the value; a best of 49
	/// against 50 returns false.
	/// </summary>
	public bool CheckIfStatIsWithinRecommended()
	{
		string targetStage = StageListingData.instance.GetStage(selectedPoint.trueSIndex).sceneName;
		StageListingData.instance.SetCurrentStage(targetStage);
		selectedStage = StageListingData.instance.GetCurrentStage();
		int maxValue = GetMaxSpecificStatFromActivePlayers(selectedStage.recommendedStatType);

		if (maxValue < selectedStage.recommendedStatValue)
		{
			return false;
		}
		else
		{
			return true;
		}

	}

	public void OnClickProceedYes()
	{
		didClickYes = true;
		didClickUpgrade = false;
		GenericPopupManager.instance.HidePopup();
	}

	public void OnClickProceedNo()
	{
		didClickYes = false;
		didClickUpgrade = false;

		GenericPopupManager.instance.HidePopup();
	}

	public void OnClickProceedUpgrade()
	{
		didClickYes = false;
		didClickUpgrade = true;

		GenericPopupManager.instance.HidePopup();
	}

	/// <summary>
	/// Yes reruns StartProceed without the stat check, Upgrade opens the upgrade panel, and No
	/// changes nothing.
	/// </summary>
	public void OnProceedPopupClose()
	{
		if (didClickYes)
		{
			StartProceed();
		}
		else if (didClickUpgrade)
		{
			EnableUpgradesPopup(true);
		}
	}

	public void EnableUpgradesPopup(bool enabled)
	{
		// While this panel is active, Proceed skips the stat check.
		StaticUtilities.SetGameObjectActive(statsUpgradeController, enabled);
	}

	/// <summary>
	/// Cash is checked before the upgrade limit, so a maxed stat with too little cash shows the
	/// cash pop-up. A successful upgrade adds one level and deducts the rounded price.
	/// </summary>
	public void UpgradeStats(CharacterData.StatType type)
	{
		CharacterData data = statsUpgradeController.currentCharacter;
		int upgradeCost = Mathf.RoundToInt(data.GetStatUpgradePricePartition(type));
		if (pdataController.cash < upgradeCost)
		{
			didClickStore = false;
			GenericPopupManager.instance.ShowInsufficientCashPopup(
				Localization.Get("YouNeed") + " " + ((upgradeCost - pdataController.cash).ToString("C0")) + " " + Localization.Get("MoreToUpgrade"),
				OnClickInsufficientCashOK,
				OnClickInsufficientCashStore,
				OnCloseInSufficientCashPopup,
				0.1f);
			return;
		}
		if (data.IsStatUpgradeAvailable(type))
		{
			pdataController.cash -= upgradeCost;
			data.AddStatUpgrade(type, 1);
			statsUpgradeController.UpdateElement(type);
			HeaderScript.instance.UpdateCash();
		}
		else
		{
			GenericPopupManager.instance.ShowGenericOKPopup(Localization.Get("UpgradeMaxed"), Localization.Get("UpgradeMaxedDesc"), Color.red, 0.1f);
		}
	}
}
