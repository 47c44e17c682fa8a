/*
 * Tests the two gang selection screens. Each test starts a new player with a fixed random seed,
 * registers a builder that creates the screen's objects in code, loads the scene, and drives it
 * with OnClick messages and stepped time. A click is expected to set pdata.gangIndex and, once the
 * screen's animation ends, to load "loginscreen". The login scene's builder only counts loads, so
 * a test can check that the load happened exactly once. The first screen has ten icons with
 * outlines and detail panels plus a Select object with two attack clips; the second has twelve
 * panels and team buttons that the manager places on them.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The two team select screens, clicked as NGUI delivers clicks (OnClick on the button's object).
/// </summary>
public class TeamSelectTests
{
	/// <summary>
	/// Counted by the loginscreen builder and reset to zero in Start.
	/// </summary>
	int loginScreenLoads;

	PlayerDataController pdata { get { return PlayerDataController.instance; } }

	void Start(string scene, System.Action build)
	{
		GameStart.NewPlayer();
		// A fixed seed, so any random choice the screens make, such as the clip that Select plays,
		// is the same on each run.
		EngineHost.SeedRandom(7);
		loginScreenLoads = 0;
		EngineHost.RegisterScene("loginscreen", () => loginScreenLoads++);
		EngineHost.RegisterScene(scene, build);
		EngineHost.LoadScene(scene);
		// One step runs the scene's first frame before the test acts.
		EngineHost.Step();
	}

	#region First screen
	CharacterSelectManager manager;
	GameObject select;

	void BuildFirstScreen()
	{
		manager = new GameObject("CharacterSelectManager").AddComponent<CharacterSelectManager>();
		manager.characterIcons = new List<GameObject>();
		manager.characterDetails = new List<GameObject>();
		manager.dummy = new GameObject("dummy");
		for (int i = 0; i < 10; i++)
		{
			GameObject icon = new GameObject("character_" + i);
			// The same details object is kept in characterDetails, so the manager and the icon
			// refer to one panel.
			icon.AddComponent<CharacterSelectButtonScript>().characterDetails = new GameObject("details_" + i);
			UiTest.Obj("outline", icon.transform);
			manager.characterIcons.Add(icon);
			manager.characterDetails.Add(icon.GetComponent<CharacterSelectButtonScript>().characterDetails);
		}
		select = new GameObject("Select");
		CharacterSelectButtonScript button = select.AddComponent<CharacterSelectButtonScript>();
		button.anim = select.AddComponent<Animation>();
		// The clip names match the attack sound names, since the test looks up the animation state
		// by the name of the playing sound's clip.
		button.clips = new[] { new AnimationClip { name = "Punch" }, new AnimationClip { name = "Kick" } };
		select.AddComponent<SoundController>().attackSounds = new[] { new AudioClip { name = "Punch" }, new AudioClip { name = "Kick" } };
	}

	[Fact]
	public void FirstScreenPicksTheClickedGangAndSelectPlaysAClipThenGoesToLogin()
	{
		Start("characterselect", BuildFirstScreen);
		manager.characterIcons[3].SendMessage("OnClick");

		Assert.Equal(3, pdata.gangIndex);
		Assert.False(manager.dummy.activeSelf);
		for (int i = 0; i < 10; i++)
		{
			Assert.Equal(i == 3, manager.characterIcons[i].transform.FindChild("outline").gameObject.activeSelf);
			Assert.Equal(i == 3, manager.characterDetails[i].activeSelf);
		}

		select.SendMessage("OnClick");
		Animation anim = select.GetComponent<Animation>();
		Assert.True(anim.isPlaying);
		AudioClip sound = select.GetComponent<AudioSource>().clip;
		Assert.NotNull(anim[sound.name]);

		// A second Select half way through changes nothing: the scene goes once, at the clip's end.
		EngineHost.StepSeconds(0.5f);
		select.SendMessage("OnClick");
		Assert.Same(sound, select.GetComponent<AudioSource>().clip);
		// After 0.95 s in all, the scene has not yet changed; the next 0.1 s crosses the point
		// where the login scene loads.
		EngineHost.StepSeconds(0.45f);
		Assert.Equal("characterselect", Application.loadedLevelName);
		EngineHost.StepSeconds(0.1f);
		Assert.Equal("loginscreen", Application.loadedLevelName);
		// Another second with the count still at 1 shows that the second Select did not queue a
		// further load.
		EngineHost.StepSeconds(1f);
		Assert.Equal(1, loginScreenLoads);
	}
	#endregion

	#region Second screen
	CharacterSelectManagerV2 managerV2;
	List<Vector3> panelPositions = new List<Vector3>();

	void BuildSecondScreen()
	{
		managerV2 = new GameObject("CharacterSelectManagerV2").AddComponent<CharacterSelectManagerV2>();
		managerV2.characterButtons = new List<GameObject>();
		managerV2.characterPanels = new List<GameObject>();
		managerV2.statBars = new List<GameObject>();
		managerV2.characterSelectLabel = new GameObject("Label").AddComponent<UILabel>();
		managerV2.block = new GameObject("Block");
		managerV2.block.SetActive(false);
		for (int i = 0; i < 12; i++)
		{
			GameObject panel = new GameObject("Panel" + i);
			// The panels are stacked one unit apart. Their starting world positions are recorded
			// so the test can check that each panel comes back to rest there after sliding in.
			panel.transform.localPosition = new Vector3(0, i * -1f, 0);
			managerV2.characterPanels.Add(panel);
			panelPositions.Add(panel.transform.position);

			GameObject button = new GameObject("Team" + i);
			// The cast gives Leader values 0 to 11. The buttons start inactive, and the test
			// expects the manager to show them.
			button.AddComponent<CharacterSelectButtonScriptV2>().GangID = (Leader)i;
			UiTest.Add<UILabel>("Name", button.transform);
			GameObject stats = UiTest.Obj("Stats", button.transform);
			for (int s = 0; s < 4; s++)
			{
				UiTest.Add<UISlider>("Stat" + s, stats.transform);
			}
			button.SetActive(false);
			managerV2.characterButtons.Add(button);
		}
	}

	int DeviceOffset()
	{
		// Gives the first two hex digits of the device ID, 0 to 255. Panel i is expected to hold
		// button (offset + i) % 12; for an ID starting "a3" the offset is 163, so panel 0 holds
		// button 163 % 12 = 7.
		return int.Parse(SystemInfo.deviceUniqueIdentifier.Substring(0, 2), NumberStyles.HexNumber);
	}

	[Fact]
	public void SecondScreenTypesTheHeadingSlidesInTheTeamsAndAClickGoesToLogin()
	{
		Start("characterselectv2", BuildSecondScreen);
		string heading = Localization.Get("ChooseTeam");
		List<string> typed = new List<string>();
		Assert.True(EngineHost.RunUntil(() =>
		{
			string text = managerV2.characterSelectLabel.text;
			// Records each distinct label text. A heading typed one letter at a time from empty
			// gives Length + 1 entries, with the first five letters at index 5.
			if (typed.Count == 0 || typed[typed.Count - 1] != text)
				typed.Add(text);
			return text == heading;
		}, 600));
		Assert.Equal(heading.Length + 1, typed.Count);
		Assert.Equal(heading.Substring(0, 5), typed[5]);

		// The wait ends when panel 11 is back in place; half a second more lets the buttons
		// settle.
		Assert.True(EngineHost.RunUntil(() => Vector3.Distance(managerV2.characterPanels[11].transform.position, panelPositions[11]) < 0.001f, 600));
		EngineHost.StepSeconds(0.5f);
		int offset = DeviceOffset();
		for (int i = 0; i < 12; i++)
		{
			GameObject button = managerV2.characterButtons[(offset + i) % 12];
			Assert.Same(managerV2.characterPanels[i].transform, button.transform.parent);
			Assert.True(button.activeInHierarchy);
			Assert.True(Vector3.Distance(managerV2.characterPanels[i].transform.position, panelPositions[i]) < 0.001f);

			int gang = (offset + i) % 12;
			CharacterData leader = CharacterListingData.instance.GetCharacterByIndex(gang);
			UISlider[] bars = button.transform.FindChild("Stats").GetComponentsInChildren<UISlider>();
			// Bar 0 shows Attack and bar 3 shows Stamina, each as a ratio for the leader's current
			// level.
			Assert.Equal(leader.GetCurrentLevelStatRatio(CharacterData.StatType.Attack), bars[0].value);
			Assert.Equal(leader.GetCurrentLevelStatRatio(CharacterData.StatType.Stamina), bars[3].value);
			Assert.Equal(Localization.Get("Gang" + gang), button.transform.FindChild("Name").GetComponent<UILabel>().text);
		}

		managerV2.characterButtons[5].SendMessage("OnClick");
		Assert.Equal(5, pdata.gangIndex);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "loginscreen", 120));
		Assert.Equal(1, loginScreenLoads);
	}

	[Fact]
	public void PanelsSlideOutOneByOneBeforeLogin()
	{
		Start("characterselectv2", BuildSecondScreen);
		Assert.True(EngineHost.RunUntil(() => managerV2.characterPanels[11].activeSelf, 600));
		EngineHost.StepSeconds(1f);

		managerV2.characterButtons[0].SendMessage("OnClick");
		// Panel 0 leaves while panel 11 is still on, and panel 10 goes later. All of this happens
		// before the login scene loads.
		Assert.True(EngineHost.RunUntil(() => !managerV2.characterPanels[0].activeSelf, 10));
		Assert.True(managerV2.characterPanels[11].activeSelf);
		Assert.True(EngineHost.RunUntil(() => !managerV2.characterPanels[10].activeSelf, 120));
		Assert.Equal("characterselectv2", Application.loadedLevelName);
	}
	#endregion
}
