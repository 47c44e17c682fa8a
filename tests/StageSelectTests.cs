/*
 * Builds the stage select scene in code whenever the engine loads "stageselect", starts a player
 * at a given stage, and drives the screen through clicks, map taps and stepped frames. The tests
 * check labels, popups and the scene the transition manager is sent to. BuildScreen fills the
 * screen manager's fields and the fields screen and popup that every test reads, so StartPlayer
 * must register and open the scene before any other helper is used. OpenScreen waits until the
 * screen takes clicks and has stopped animating and moving. Select and PopupClick step fixed times
 * after each click so animations settle before the caller asserts.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The stage select screen with two district pages (four points on the first), the district
/// popup, bet popup, store popup, stat upgrade panel and the generic popup, as its scene holds them.
/// Taps on the map come through the mouse; buttons get NGUI's OnClick.
/// </summary>
public class StageSelectTests
{
	/// <summary>
	/// Set by BuildScreen on each load of the scene, so after GameStart.Restart and OpenScreen it
	/// refers to the new screen.
	/// </summary>
	StageSelectScreenManagerV2 screen;
	GenericPopupManager popup;
	/// <summary>
	/// Only the first page gets an image, and the district popup's sprite is compared to this exact
	/// object by reference.
	/// </summary>
	Sprite district1Image = new Sprite { name = "district1" };

	/// <summary>
	/// Read through the singleton on each use rather than kept in a field.
	/// </summary>
	PlayerDataController pdata { get { return PlayerDataController.instance; } }

	// Where the scene puts the first page's dot.
	static readonly Vector3 DOT_START = new Vector3(-25, -40, 0);

	/// <summary>
	/// Makes a map point under a page, named so that Select can reach it by path. The frame starts
	/// inactive. The cost label's text is the bet the popup opens with: Challenge's "2000" gives a
	/// reward of 4000, and two BetDown clicks bring it to 1000. In these tests lineupIndex and
	/// trueSIndex always receive the same value.
	/// </summary>
	MapPoint Point(string name, Transform page, int lineupIndex, int trueSIndex, string cost)
	{
		MapPoint point = UiTest.Add<MapPoint>(name, page);
		point.frame = UiTest.Obj("Frame", point.transform, false);
		point.glow = UiTest.Add<UI2DSprite>("Glow", point.transform);
		point.ui2dSprite = point.gameObject.AddComponent<UI2DSprite>();
		point.lblCost = UiTest.Add<UILabel>("Cost", point.transform);
		point.lblCost.text = cost;
		point.lineupIndex = lineupIndex;
		point.trueSIndex = trueSIndex;
		return point;
	}

	/// <summary>
	/// Adds a district page under the screen at x along the map, carrying the name, description and
	/// image that the district popup shows. The name is also the object name in click paths such as
	/// "StageSelect/Harbor District/...".
	/// </summary>
	Transform Page(string name, string description, Sprite image, float x)
	{
		PagePointManager page = UiTest.Add<PagePointManager>(name, screen.transform);
		page.transform.localPosition = new Vector3(x, 0, 0);
		page.districtName = name;
		page.districtDescription = description;
		page.districtImage = image;
		return page.transform;
	}

	/// <summary>
	/// Runs as the scene builder on each load of "stageselect". It creates the asset bundle loader
	/// and the generic popup, then a tagged map collider for taps. Next comes the screen with two
	/// pages and four first-page points, the separate stage-0 district and point, and every panel
	/// the screen's fields refer to.
	/// </summary>
	void BuildScreen()
	{
		UiTest.Add<SCAssetBundleLoader>("AssetBundleLoader", null);
		BootScenes.BuildPopup();
		popup = GenericPopupManager.instance;
		GameObject map = UiTest.Obj("Map");
		map.tag = "Map";
		map.layer = 18;
		// The deselect test relies on TapMap's press hitting this collider rather than a point.
		map.AddComponent<BoxCollider>().size = new Vector3(20, 20, 1);

		screen = UiTest.Add<StageSelectScreenManagerV2>("StageSelect", null);
		StageSelectScreenManagerV2 s = screen;
		s.uiCamera = UiTest.Add<Camera>("UICamera", null);
		// Placed at z = -10, so the camera, looking along +z, sees the pages and the map at z = 0.
		s.uiCamera.transform.position = new Vector3(0, 0, -10);
		Transform page1 = Page("Harbor District", "Where it starts.", district1Image, 0);
		s.pagePoints.Add(page1);
		// The second page sits 20 units to the right and has no points and no image.
		s.pagePoints.Add(Page("Market District", "Old streets.", null, 20));
		s.mapPoints.Add(Point("Mission:Target", page1, 0, 0, "1000"));
		s.mapPoints.Add(Point("Mission:Challenge", page1, 1, 1, "2000"));
		s.mapPoints.Add(Point("Mission:Daily", page1, 2, 2, "1000"));
		s.mapPoints.Add(Point("FightClub:Match", page1, 3, 3, "1000"));
		// Stage 0 uses its own district and point, kept outside pagePoints and mapPoints. The
		// stage-0 test expects mapPoints to hold only mapZero once the screen has started.
		s.districtZero = Page("Recruitment Yard", "Prove yourself.", null, 0);
		s.mapZero = Point("Mission:Recruitment", s.districtZero, 0, 0, "1000");

		Transform t = s.transform;
		s.pageDots = UiTest.Obj("PageDots", t);
		s.activeDot = UiTest.Obj("ActiveDot", s.pageDots.transform);
		// Tests compare the dot with this start to check that opening on the first page leaves it
		// in place.
		s.activeDot.transform.localPosition = DOT_START;
		s.arrows = UiTest.Obj("Arrows", t, false);
		s.backButton = UiTest.Button("Back", t, s.ReturnToMainMenu).gameObject;
		s.proceedButton = UiTest.Button("Proceed", t, s.Proceed).gameObject;
		// Hidden when built; the tests expect selecting a point to show it and a tap on the map to
		// hide it again.
		s.proceedButton.SetActive(false);
		s.pagePointShade = UiTest.Obj("PagePointShade", t, false);
		s.shade = UiTest.Obj("Shade", t, false);
		s.header = UiTest.Add<HeaderScript>("Header", null);
		s.header.goldLabel = UiTest.Add<UILabel>("Gold", s.header.transform);
		s.header.cashLabel = UiTest.Add<UILabel>("Cash", s.header.transform);
		s.locationLabel = UiTest.Obj("Location", t);
		s.districtPopUp = UiTest.Obj("DistrictPopUp", t, false);
		s.districtName = UiTest.Add<UILabel>("Name", s.districtPopUp.transform);
		s.districtDescription = UiTest.Add<UILabel>("Description", s.districtPopUp.transform);
		s.districtImage = UiTest.Add<UI2DSprite>("Image", s.districtPopUp.transform);
		s.districtArrowL = UiTest.Obj("DistrictArrowL", t);
		s.districtArrowR = UiTest.Obj("DistrictArrowR", t);
		s.betPopUp = UiTest.Obj("BetPopUp", t, false);
		s.betAmount = UiTest.Add<UILabel>("Bet", s.betPopUp.transform);
		s.lowerBet = UiTest.Add<UILabel>("Lower", s.betPopUp.transform);
		s.upperBet = UiTest.Add<UILabel>("Upper", s.betPopUp.transform);
		s.reward = UiTest.Add<UILabel>("Reward", s.betPopUp.transform);
		// The bet buttons sit under BetPopUp, so their click paths are
		// "StageSelect/BetPopUp/BetUp" and "StageSelect/BetPopUp/BetDown".
		UiTest.Button("BetUp", s.betPopUp.transform, s.IncreaseBetAmount);
		UiTest.Button("BetDown", s.betPopUp.transform, s.DecreaseBetAmount);

		// Built inactive; the Store choice of the Insufficient Cash popup is expected to open it
		// with the bucks panel showing.
		s.storePopUp = UiTest.Add<UI2DSprite>("StorePopUp", t, false).gameObject;
		s.bucksPanel = UiTest.Obj("BucksPanel", s.storePopUp.transform);
		s.goldPanel = UiTest.Obj("GoldPanel", s.storePopUp.transform);
		s.bucksItems = new List<GameObject>();
		s.goldItems = new List<GameObject>();
		// Two slots: the store test checks that the second bucks item is moved onto the second
		// position, (1, -1, 0).
		for (int i = 0; i < 2; i++)
		{
			s.itemPositions.Add(UiTest.Obj("ItemPosition" + i, s.storePopUp.transform).transform);
			s.itemPositions[i].position = new Vector3(i, -1, 0);
			s.bucksItems.Add(UiTest.Add<UI2DSprite>("Bucks" + i, s.bucksPanel.transform).gameObject);
			s.goldItems.Add(UiTest.Add<UI2DSprite>("Gold" + i, s.goldPanel.transform).gameObject);
		}

		// Built inactive; the Upgrade choice of the recommended-stat popup is expected to show it.
		StatsUpgradeController stats = UiTest.Add<StatsUpgradeController>("StatsUpgrade", t, false);
		for (int i = 0; i < CharacterData.STAT_COUNT; i++)
		{
			CharacterData.StatType type = (CharacterData.StatType)i;
			stats.statLabels[i] = UiTest.Add<UILabel>(type + "Stat", stats.transform);
			stats.priceLabels[i] = UiTest.Add<UILabel>(type + "Price", stats.transform);
			// type is a fresh variable on each pass, so each button's lambda calls UpgradeStats
			// with its own stat. The button names come from the enum, for example "HealthUpgrade".
			UiTest.Button(type + "Upgrade", stats.transform, () => screen.UpgradeStats(type));
		}
		s.statsUpgradeController = stats;
	}

	/// <summary>A player past stage 0 (unless stage0) with one active member of gang 0.</summary>
	void StartPlayer(int stageLevel, bool stage0 = false)
	{
		GameStart.NewPlayer();
		// The boot has already fetched the server's bundles (version 1), so the loader asks nothing.
		pdata.cachedAssetBundleManifestVersion = 1;
		// With stage0 set, the new player keeps its starting state, and the screen is expected to
		// open on the recruitment district.
		if (!stage0)
		{
			pdata.gangIndex = 0;
			pdata.AddMember(0, "Max Power");
			pdata.isStage0 = false;
			pdata.stageLevel = stageLevel;
		}
		// Registering the builder before loading makes the load run BuildScreen, which sets screen
		// and popup for this test instance.
		EngineHost.RegisterScene("stageselect", BuildScreen);
		OpenScreen();
	}

	void OpenScreen()
	{
		EngineHost.LoadScene("stageselect");
		// Waits, up to a limit of 2000, until the screen accepts clicks and no animation or page
		// move is running, so every test begins from a settled screen.
		Assert.True(EngineHost.RunUntil(() => screen.enableClick && !screen.isAnimating && !screen.isMoving, 2000));
	}

	void Click(string path)
	{
		// GameObject.Find returns only active objects, so a path to a hidden object fails here;
		// unlike UiTest.Click, no collider is checked.
		GameObject.Find(path).SendMessage("OnClick");
	}

	void Select(string point)
	{
		Click("StageSelect/Harbor District/" + point);
		// The 0.7 s wait lets the selection's popups finish changing before the caller asserts.
		EngineHost.StepSeconds(0.7f);
	}

	void PopupClick(string path)
	{
		// Transform.Find also finds inactive children under the popup panel; the 0.2 s step gives
		// the popup time to respond to the click.
		popup.popupPanel.Find(path).gameObject.SendMessage("OnClick");
		EngineHost.StepSeconds(0.2f);
	}

	void TapMap()
	{
		// Press on one step and release on the next, so the screen sees the button go down and up
		// on separate frames.
		EngineHost.SetMouse(new Vector3(3, 3, 0));
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step();
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step();
	}

	[Fact]
	public void NewPlayerOpensOnTheFirstDistrictAndStage0GoesThroughLoading()
	{
		// With stage0 the screen opens on the recruitment district, with only mapZero in
		// mapPoints.
		StartPlayer(0, true);
		Assert.True(screen.districtPopUp.activeSelf);
		Assert.Equal("Recruitment Yard", screen.districtName.text);
		Assert.Equal("Prove yourself.", screen.districtDescription.text);
		Assert.Equal(new List<MapPoint> { screen.mapZero }, screen.mapPoints);

		Click("StageSelect/Recruitment Yard/Mission:Recruitment");
		Assert.Same(screen.mapZero, screen.selectedPoint);
		// Registers the boot scenes before proceeding, since the test then waits for the loading
		// scene and the stage-0 scene to load.
		BootScenes.Register();
		screen.proceedButton.SendMessage("OnClick");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == TransitionManager.LOADING_SCENE, 10));
		Assert.Equal("Stage0-Recruitment", TransitionManager.instance.sceneToBeLoaded);
		Assert.Equal(1, pdata.selectedStageDistrict);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Stage0-Recruitment", 3000));
	}

	[Fact]
	public void SelectBetTapBackAndProceedToTheTargetStageWhichIsSelectedNextTime()
	{
		StartPlayer(3);
		Assert.Equal("Harbor District", screen.districtName.text);
		Assert.Same(district1Image, screen.districtImage.sprite2D);
		Assert.Equal(DOT_START, screen.activeDot.transform.localPosition);

		Select("Mission:Target");
		Assert.True(screen.betPopUp.activeSelf && screen.proceedButton.activeSelf);
		Assert.False(screen.districtPopUp.activeSelf);
		Assert.Equal("1000", screen.betAmount.text);
		Assert.Equal("2000", screen.upperBet.text);
		Assert.Equal("1500", screen.reward.text);

		// A tap on the empty map clears the selection and hides Proceed at once; the district
		// popup comes back only after 0.5 s.
		TapMap();
		Assert.Null(screen.selectedPoint);
		Assert.False(screen.proceedButton.activeSelf);
		EngineHost.StepSeconds(0.5f);
		Assert.True(screen.districtPopUp.activeSelf);
		Assert.True(EngineHost.RunUntil(() => !screen.isAnimating, 120));

		// A member strong enough for any stage: no recommended-stat question.
		pdata.userLevel = 100;
		Select("Mission:Target");
		screen.proceedButton.SendMessage("OnClick");
		Assert.False(popup.isShown);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == TransitionManager.LOADING_SCENE, 10));
		string stage = StageListingData.instance.GetStage(0).sceneName;
		Assert.Equal(stage, TransitionManager.instance.sceneToBeLoaded);
		Assert.Same(StageListingData.instance.GetStage(0), StageListingData.instance.GetCurrentStage());

		// Restarting and reopening checks that the stage just chosen is preselected with its bet
		// popup shown, still on the first page.
		GameStart.Restart();
		EngineHost.RegisterScene("stageselect", BuildScreen);
		OpenScreen();
		Assert.Same(screen.mapPoints[0], screen.selectedPoint);
		Assert.True(screen.betPopUp.activeSelf);
		Assert.Equal(DOT_START, screen.activeDot.transform.localPosition);
	}

	[Fact]
	public void BetMovesBy1000Between1000And10000AndAChallengePaysDouble()
	{
		StartPlayer(3);
		// Challenge opens at its cost of 2000 with a reward of 4000, twice the bet. Two BetDown
		// clicks reach the 1000 floor, where the lower label is empty.
		Select("Mission:Challenge");
		Assert.Equal("4000", screen.reward.text);
		Click("StageSelect/BetPopUp/BetDown");
		Click("StageSelect/BetPopUp/BetDown");
		Assert.Equal("1000", screen.betAmount.text);
		Assert.Equal("", screen.lowerBet.text);
		Assert.Equal("2000", screen.reward.text);
		// From 1000, nine clicks reach 10000. The tenth checks that the ceiling holds, with an
		// empty upper label and 9000 as the lower label.
		for (int i = 0; i < 10; i++)
		{
			Click("StageSelect/BetPopUp/BetUp");
		}
		Assert.Equal("10000", screen.betAmount.text);
		Assert.Equal("", screen.upperBet.text);
		Assert.Equal("9000", screen.lowerBet.text);
		Assert.Equal("20000", screen.reward.text);
	}

	[Fact]
	public void APointWithNoCostKeepsTheBetLabelAtTheFloor()
	{
		StartPlayer(3);
		// The label is set before selecting. With the point's cost set to "0", BetDown is expected
		// to leave the bet at 1000.
		screen.betAmount.text = "1000";
		screen.mapPoints[2].lblCost.text = "0";
		Select("Mission:Daily");
		Click("StageSelect/BetPopUp/BetDown");
		Assert.Equal("1000", screen.betAmount.text);
	}

	[Fact]
	public void AChallengeTakesTheBetOrOffersTheStore()
	{
		StartPlayer(3);
		// 1500 cash is below the 2000 bet, so Proceed shows the Insufficient Cash popup instead of
		// starting the stage.
		pdata.cash = 1500;
		Select("Mission:Challenge");
		screen.proceedButton.SendMessage("OnClick");
		Assert.True(popup.isShown);
		Assert.Equal("Insufficient Cash", popup.HeaderText.text);
		PopupClick("OKStoreButton/Store");
		Assert.True(screen.storePopUp.activeSelf && screen.bucksPanel.activeSelf);
		Assert.False(screen.goldPanel.activeSelf);
		Assert.Equal(screen.itemPositions[1].position, screen.bucksItems[1].transform.position);
		screen.ShowGoldItems();
		EngineHost.Step();
		Assert.True(screen.goldPanel.activeSelf);
		Assert.False(screen.bucksPanel.activeSelf);
		screen.HideStorePopUp();

		// With 2500 cash the 2000 bet is taken, leaving 500, and the challenge scene loads.
		pdata.cash = 2500;
		screen.proceedButton.SendMessage("OnClick");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Stage_ChallengeMode", 10));
		Assert.Equal(500, pdata.cash);
	}

	[Fact]
	public void ATargetBelowTheRecommendedStatAsksYesOrUpgrade()
	{
		StartPlayer(3);
		// 250 cash covers one Health upgrade at 100, leaving 150. After that upgrade the next
		// price label reads 200.
		pdata.cash = 250;
		Select("Mission:Target");
		screen.proceedButton.SendMessage("OnClick");
		Stage stage = StageListingData.instance.GetStage(0);
		Assert.True(popup.isShown);
		Assert.StartsWith("Recommended " + stage.recommendedStatType + ": " + stage.recommendedStatValue, popup.BodyText.text);

		PopupClick("YesNoUpgradeButton/Upgrade");
		Assert.True(screen.statsUpgradeController.gameObject.activeSelf);
		CharacterData member = pdata.GetActiveMember(0);
		Click("StageSelect/StatsUpgrade/HealthUpgrade");
		Assert.Equal(150, pdata.cash);
		Assert.Equal(1, member.statUpgrades["Health"]);
		Assert.Equal("200", screen.statsUpgradeController.priceLabels[(int)CharacterData.StatType.Health].text);

		// With Defence already at the maximum number of upgrades, a click costs nothing and shows
		// the Upgrade Maxed popup even with 5000 cash.
		member.AddStatUpgrade(CharacterData.StatType.Defence, CharacterData.MAX_STAT_UPGRADES);
		pdata.cash = 5000;
		Click("StageSelect/StatsUpgrade/DefenceUpgrade");
		Assert.Equal(5000, pdata.cash);
		Assert.Equal("Upgrade Maxed", popup.HeaderText.text);
		PopupClick("OKButton");

		// The panel is hidden by hand; after that, Proceed asks again, and Yes goes on through the
		// loading scene to stage 0's scene.
		screen.statsUpgradeController.gameObject.SetActive(false);
		screen.proceedButton.SendMessage("OnClick");
		PopupClick("YesNoUpgradeButton/Yes");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == TransitionManager.LOADING_SCENE, 10));
		Assert.Equal(stage.sceneName, TransitionManager.instance.sceneToBeLoaded);
	}

	[Fact]
	public void MatchDailyAndGdapPointsLoadTheirOwnScenes()
	{
		// Each row pairs a first-page point with the scene it is expected to reach. The Stage3 row
		// also turns on GDAP mode for the Target point.
		string[,] cases = { { "FightClub:Match", "Stage_MatchFight" }, { "Mission:Daily", "District1" }, { "Mission:Target", "Stage3" } };
		for (int i = 0; i < cases.GetLength(0); i++)
		{
			StartPlayer(3);
			pdata.isGDAPMode = cases[i, 1] == "Stage3";
			// Set two days back before selecting; the Daily row expects District1.
			pdata.dailyMatchTime = System.DateTime.Now.AddDays(-2);
			Select(cases[i, 0]);
			screen.StartProceed();
			EngineHost.Step(2);
			// A scene reached through the loading scene is read from the transition manager's
			// target, and any other scene from the loaded level name.
			string reached = Application.loadedLevelName == TransitionManager.LOADING_SCENE ? TransitionManager.instance.sceneToBeLoaded : Application.loadedLevelName;
			Assert.Equal(cases[i, 1], reached);
		}
	}

	[Fact]
	public void BackGoesToTheMainMenu()
	{
		StartPlayer(3);
		Click("StageSelect/Back");
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "mainmenu", 30));
	}
}
