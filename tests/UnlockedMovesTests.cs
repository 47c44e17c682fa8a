/*
 * Drives the after-battle unlocked-moves screen through a simulated engine, frame by frame and
 * second by second. Each test builds members with Member and wires a battle scene and the screen
 * with BuildScene. It then calls CheckUnlockedMove2 and steps time, reading the labels, layers,
 * rotations and the battle's active player. Drag and the OK button's OnClick are the only inputs,
 * and the stageselect scene sets a flag that marks the screen's end. The expected texts show that
 * levels 5 and 10 unlock a move, while levels 6 and 7 unlock nothing.
 */
using UnityEngine;
using Xunit;

// After a battle, each levelled-up field member whose new level unlocks a move is shown with it.
public class UnlockedMovesTests
{
	Light sceneLight;
	CBattleManager battle;
	FixCameraFollow battleCamera;
	JoyStickController joyStick;
	UnlockedMovesController screen;
	SButton dragArea;
	UIButton okButton;
	UIWidget blackCover;
	Transform movesCamera;
	bool stageSelectBuilt;

	public UnlockedMovesTests()
	{
		GameStart.NewPlayer();
		// xUnit builds a new instance for each test, so stageSelectBuilt starts false in every
		// test and only turns true once the screen hands over to stage select.
		EngineHost.RegisterScene("stageselect", () => stageSelectBuilt = true);
	}

	static CPController Member(string name, int level, bool didLevelUp)
	{
		GameObject go = new GameObject(name);
		// The child is named Model because the tests read the member's layer from it, not from the
		// root object.
		UiTest.Obj("Model", go.transform);
		CPController p = go.AddComponent<CPController>();
		p.cdata = new CharacterData();
		p.cdata.userName = name;
		p.cdata.level = level;
		// An unlock is shown only when both the level and the level-up flag qualify: a level-10
		// member with didLevelUp false unlocks nothing in the no-unlock test.
		p.cdata.didLevelUp = didLevelUp;
		return p;
	}

	// The battle scene as it stands when the battle ends; the screen is built as its scene holds it.
	void BuildScene(params CPController[] members)
	{
		sceneLight = new GameObject("Light").AddComponent<Light>();
		sceneLight.cullingMask = 1;

		battle = new GameObject("BattleManager").AddComponent<CBattleManager>();
		battle.gameAmbience = battle.gameObject.AddComponent<GameAmbience>();
		// The first member starts out as the one in play, so the tests with a non-unlocking first
		// member rely on the screen switching members before it shows a move.
		battle.activePlayer = members[0];
		battle.fieldMembers.AddRange(members);

		EndScreenManager endScreen = new GameObject("EndScreen").AddComponent<EndScreenManager>();
		battleCamera = new GameObject("BattleCamera").AddComponent<FixCameraFollow>();
		battleCamera.target = members[0].transform;
		battleCamera.SetDifference(new Vector3(0, 3, -6));
		endScreen.fixCameraFollow = battleCamera;

		joyStick = new GameObject("JoyStick").AddComponent<JoyStickController>();
		UiTest.Add<BoxCollider>("Stick", joyStick.transform);

		GameObject root = new GameObject("UnlockedMoves");
		UiTest.Add<FixCameraFollow>("Camera", root.transform);
		movesCamera = UiTest.Obj("UnlockedMovesCamera", root.transform).transform;
		// The moves camera starts inactive, so the first test can see the screen turn it on once
		// the move is shown.
		movesCamera.gameObject.SetActive(false);
		Transform uiRoot = UiTest.Obj("UI Root", root.transform).transform;
		blackCover = UiTest.Add<UISprite>("BlackCover", uiRoot);
		UIWidget shade = UiTest.Add<UISprite>("Shade", uiRoot);
		shade.gameObject.SetActive(false);
		Transform topRight = UiTest.Obj("TopRightAnchor", uiRoot).transform;
		foreach (string label in new string[] { "message", "name", "strength", "description", "technique" })
		{
			UiTest.Add<UILabel>(label, topRight);
		}
		dragArea = UiTest.Add<SButton>("InvisibleButton", uiRoot);
		dragArea.gameObject.AddComponent<BoxCollider>();
		okButton = UiTest.Add<UIButton>("OkButton", uiRoot);
		okButton.gameObject.AddComponent<BoxCollider>();

		screen = root.AddComponent<UnlockedMovesController>();
		screen.invisibleButton = dragArea;
		screen.topRightAnchorTrans = topRight;
		screen.messageLabel = Label("message");
		screen.shadeSprite = shade;
		screen.blackCoverSprite = blackCover;
		screen.unlockedMovesCameraTrans = movesCamera;
		screen.uiRoot = uiRoot;
		screen.unlockedMoveTransform = uiRoot;
		EventDelegate.Add(okButton.onClick, screen.OnClickOk);
		// One frame lets the screen's startup run, so the assertions that follow see it hidden and
		// the light's culling mask already changed.
		EngineHost.Step(1);
	}

	UILabel Label(string name)
	{
		return screen.topRightAnchorTrans.Find(name).GetComponent<UILabel>();
	}

	static void AssertColor(Color expected, Color actual)
	{
		// Each channel is compared to three decimal places, because computed colours such as 0.75
		// need not come out exact in float arithmetic.
		Assert.Equal(expected.r, actual.r, 3);
		Assert.Equal(expected.g, actual.g, 3);
		Assert.Equal(expected.b, actual.b, 3);
		Assert.Equal(expected.a, actual.a, 3);
	}

	void Drag(float fromX, float toX)
	{
		EngineHost.SetMouse(new Vector3(fromX, 300, 0));
		dragArea.SendMessage("OnMouseDown");
		EngineHost.SetMouse(new Vector3(toX, 300, 0));
		// The frame between moving the mouse and releasing it lets the screen read the new
		// position while the button is still held.
		EngineHost.Step(1);
		dragArea.SendMessage("OnMouseUp");
	}

	[Fact]
	public void EachUnlockedMoveIsShownInTurnThenStageSelectFollows()
	{
		CPController alex = Member("Alex", 5, true);
		CPController bo = Member("Bo", 10, true);
		CPController cy = Member("Cy", 7, true);
		BuildScene(alex, bo, cy);
		Assert.False(screen.gameObject.activeSelf);
		// The shift binds tighter than the OR, so this is 1 | (1 << layer): the light keeps its
		// original bit and gains the UnlockedMoves2 layer bit.
		Assert.Equal(1 | 1 << LayerMask.NameToLayer("UnlockedMoves2"), sceneLight.cullingMask);

		Assert.True(screen.CheckUnlockedMove2());
		Assert.True(screen.gameObject.activeSelf);
		Assert.False(joyStick.GetComponentInChildren<BoxCollider>().enabled);
		EngineHost.StepSeconds(0.7f);
		Assert.Equal(1f, blackCover.alpha);
		EngineHost.StepSeconds(3f);

		// The active player's move: 1.5 times, a quarter of the way from white to red.
		Assert.True(movesCamera.gameObject.activeSelf);
		Assert.Equal("Alex has unlocked a new move!", Label("message").text);
		Assert.Equal("Flying Kick", Label("name").text);
		Assert.Equal("150%", Label("strength").text);
		AssertColor(new Color(1f, 0.75f, 0.75f, 1f), Label("strength").color);
		Assert.Equal("A leaping kick followed by two quick jabs.", Label("description").text);
		Assert.Equal("Combo Strike", Label("technique").text);
		Assert.Equal(1f, Label("name").alpha, 2);
		Assert.Equal(25, alex.transform.Find("Model").gameObject.layer);

		// A drag 20 px to the left turns the character by 20 * 10 / 60 degrees.
		Drag(100, 80);
		Assert.Equal(20f / 6f, alex.eulerAngles.y, 2);

		// Sixty idle frames show that the screen waits for OK and never advances to the next
		// member on its own.
		EngineHost.Step(60);
		Assert.True(screen.gameObject.activeSelf);
		Assert.Same(alex, battle.activePlayer);

		okButton.SendMessage("OnClick");
		Assert.True(EngineHost.RunUntil(() => battle.isSwitching, 5));
		// The OK collider stays off while the members switch, so a second click can't start
		// another switch.
		Assert.False(okButton.GetComponent<BoxCollider>().enabled);
		Assert.True(EngineHost.RunUntil(() => !battle.isSwitching, 120));
		EngineHost.Step(2);
		Assert.True(okButton.GetComponent<BoxCollider>().enabled);

		// The next member: three times reads full red, texts typed out over half a second.
		Assert.Same(bo, battle.activePlayer);
		Assert.Equal(Vector3.zero, bo.eulerAngles);
		// Right after the switch the technique text is still only partly typed, and it reads in
		// full after a further 0.6 seconds.
		Assert.True(Label("technique").text.Length < "Power Strike".Length);
		EngineHost.StepSeconds(0.6f);
		// Built from the localised string, so the check holds whatever the UnlockedNewMove entry
		// reads.
		Assert.Equal("Bo " + Localization.Get("UnlockedNewMove"), Label("message").text);
		Assert.Equal("300%", Label("strength").text);
		AssertColor(Color.red, Label("strength").color);
		Assert.Equal("Power Strike", Label("technique").text);

		// Cy reached level 7, which unlocks nothing, so Bo's OK ends the screen.
		okButton.SendMessage("OnClick");
		EngineHost.Step(1);
		Assert.False(screen.gameObject.activeSelf);
		// Up to 600 frames are allowed for the hand-over to stage select.
		Assert.True(EngineHost.RunUntil(() => stageSelectBuilt, 600));
	}

	[Fact]
	public void WithNoUnlockedMoveStageSelectFollowsAtOnce()
	{
		CPController alex = Member("Alex", 6, true);
		CPController bo = Member("Bo", 10, false);
		BuildScene(alex, bo);

		// Alex levelled up to 6, which unlocks nothing, and Bo did not level up, so the check
		// fails and the screen never opens.
		Assert.False(screen.CheckUnlockedMove2());
		Assert.False(screen.didUnlock);
		Assert.False(screen.gameObject.activeSelf);
		// Every field member is moved to the screen's layer, levelled up or not.
		Assert.Equal(25, bo.transform.Find("Model").gameObject.layer);
		Assert.True(EngineHost.RunUntil(() => stageSelectBuilt, 600));
	}

	[Fact]
	public void TheDragTurnsTheMemberWhoseUnlockIsShown()
	{
		// Rin levelled up to a level that unlocks nothing, ahead of Taro and Mika who unlocked.
		CPController rin = Member("Rin", 7, true);
		CPController taro = Member("Taro", 5, true);
		CPController mika = Member("Mika", 10, true);
		BuildScene(rin, taro, mika);

		Assert.True(screen.CheckUnlockedMove2());
		// 4.5 seconds covers the fade and the switch from Rin to Taro before Taro's move is shown.
		EngineHost.StepSeconds(4.5f);
		Assert.Equal("Taro " + Localization.Get("UnlockedNewMove"), Label("message").text);
		Drag(100, 80);
		Assert.Equal(20f / 6f, taro.eulerAngles.y, 2);
		Assert.Equal(0f, rin.eulerAngles.y);
	}

	[Fact]
	public void AnotherMembersUnlockSwitchesToItBeforeShowing()
	{
		CPController alex = Member("Alex", 3, false);
		CPController bo = Member("Bo", 5, true);
		BuildScene(alex, bo);

		Assert.True(screen.CheckUnlockedMove2());
		EngineHost.StepSeconds(0.7f);
		// At 0.7 seconds the switch has begun but Alex is still the active player, so the move
		// isn't shown before Bo takes over.
		Assert.True(battle.isSwitching);
		Assert.Same(alex, battle.activePlayer);
		EngineHost.StepSeconds(3.5f);
		Assert.Same(bo, battle.activePlayer);
		Assert.Equal("Bo " + Localization.Get("UnlockedNewMove"), Label("message").text);

		okButton.SendMessage("OnClick");
		EngineHost.Step(1);
		Assert.False(screen.gameObject.activeSelf);
		Assert.True(EngineHost.RunUntil(() => stageSelectBuilt, 600));
	}
}
