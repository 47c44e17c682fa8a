/*
 * Builds in code the part of the main menu that the pet store tests drive: the popup, the header
 * labels, the main menu with a closed store popup, the customization screen and the pet store
 * panel. Each object's children are created under fixed paths before the component that owns them
 * is added. Buttons are wired with NGUI's EventDelegate. Tests then act through Click and Answer,
 * which send OnClick and step frames, and read results through PetLabel and PetShown.
 */
using System;
using UMA;
using UnityEngine;

/// <summary>
/// The main menu's part the gacha and the pet store sit on, as the scene holds it: header, popup,
/// main menu with its store, the customization part (BuildCustomization, with
/// the gacha button's ItemGachaManager and the pet store button wired) and the pet store popup.
/// </summary>
class MenuScene
{
	/// <summary>
	/// The customization screen from BuildCustomization, which holds the pet store button this
	/// scene wires.
	/// </summary>
	public CharacterCustomizationManager customization;
	public PetManager petStore;
	/// <summary>
	/// Deactivated at build time, so the store popup starts closed.
	/// </summary>
	public GameObject storePopup;

	public GenericPopupManager popup { get { return GenericPopupManager.instance; } }
	/// <summary>
	/// The GameObject of whatever camera the customization manager holds as its view camera.
	/// </summary>
	public GameObject viewCamera { get { return customization.characterCustomizationViewCamera.gameObject; } }

	/// <summary>
	/// The main menu's part the customization screen uses, as the scene holds it: the bundle loader that
	/// survived the boot, the UMA kit, the stats upgrade screen with its current character, the
	/// customization view and the (closed) customization screen with its buttons wired.
	/// </summary>
	public static CharacterCustomizationManager BuildCustomization(CharacterData character)
	{
		new GameObject("AssetBundleLoader").AddComponent<SCAssetBundleLoader>();

		GameObject kit = new GameObject("UMAKit Legacy");
		UMAMakerLegacy maker = kit.AddComponent<UMAMakerLegacy>();
		maker.generator = kit.AddComponent<UMAGeneratorBase>();
		maker.slotLibraray = kit.AddComponent<SlotLibrary>();
		maker.overlayLibrary = kit.AddComponent<OverlayLibrary>();
		maker.raceLibrary = kit.AddComponent<RaceLibrary>();
		maker.raceLibrary.raceElementList = new[] { new RaceData { raceName = "HumanMale" }, new RaceData { raceName = "HumanFemale" } };

		GameObject statsUpgrade = new GameObject("StatsUpgrade");
		// The object stays inactive while the component is added and its labels are filled, so in
		// Unity the component's Awake runs only at SetActive(true), with the current character and
		// every label already in place.
		statsUpgrade.SetActive(false);
		StatsUpgradeController stats = statsUpgrade.AddComponent<StatsUpgradeController>();
		stats.currentCharacter = character;
		// One stat label and one price label per stat slot; statLabels and priceLabels must
		// already be arrays at least STAT_COUNT long.
		for (int i = 0; i < CharacterData.STAT_COUNT; i++)
		{
			stats.statLabels[i] = new GameObject("Stat" + i).AddComponent<UILabel>();
			stats.priceLabels[i] = new GameObject("Price" + i).AddComponent<UILabel>();
		}
		statsUpgrade.SetActive(true);

		GameObject view = new GameObject("CharacterCustomizationView");
		// The view's container starts inactive, with a Camera created under it.
		UiTest.At(view, "Container").SetActive(false);
		UiTest.At(view, "Container/Camera", typeof(Camera));

		GameObject screen = new GameObject("CharacterCustomization");
		// Kept inactive, as a closed customization screen is, so the components added below do not
		// wake until the screen is shown.
		screen.SetActive(false);
		UiTest.At(screen, "LeftAnchor/ItemMenu/PreviewPanel/SelectedItemSprite", typeof(UI2DSprite));
		foreach (string child in new[] { "ItemName", "ItemEffects", "SetEffects" })
			UiTest.At(screen, "LeftAnchor/ItemMenu/PreviewPanel/" + child, typeof(UILabel));
		UiTest.At(screen, "LeftAnchor/ItemMenu/PreviewPanel", typeof(ItemPreviewPanel));
		UiTest.At(screen, "RightAnchor/ItemToCharacterStatDetailsPanel/Name", typeof(UILabel));
		foreach (string stat in new[] { "Attack", "Defence", "Health", "Stamina", "Loyalty", "Bravery" })
		{
			UiTest.At(screen, "RightAnchor/ItemToCharacterStatDetailsPanel/" + stat + "/BaseStat", typeof(UILabel));
			UiTest.At(screen, "RightAnchor/ItemToCharacterStatDetailsPanel/" + stat + "/UpgradeStat", typeof(UILabel));
		}
		UiTest.At(screen, "RightAnchor/ItemToCharacterStatDetailsPanel", typeof(ItemToCharacterStatDetailsPanel));
		UiTest.At(screen, "LeftAnchor/ItemMenu/ComingSoon");
		UiTest.At(screen, "BottomAnchor/ItemGachaButton/ItemGachaLabel", typeof(UILabel));
		UiTest.At(screen, "BottomAnchor/ItemGachaButton", typeof(ItemGachaManager));
		UiTest.At(screen, "BottomAnchor/PetStoreButton", typeof(UIButton));
		UiTest.At(screen, "LeftAnchor/SpinnerSprite");
		string[] tabs = { "Headgear", "UpperBody", "LowerBody", "Footgear", "Pet" };
		string[] panels = { "Headgears", "UpperBodies", "LowerBodies", "Footgears", "Pets" };
		for (int i = 0; i < tabs.Length; i++)
		{
			UiTest.At(screen, "LeftAnchor/ItemMenu/" + tabs[i] + "Tab/Label", typeof(UILabel));
			UiTest.At(screen, "LeftAnchor/ItemMenu/" + tabs[i] + "Tab", typeof(UIButton));
			UiTest.At(screen, "LeftAnchor/ItemMenu/ItemsPanel/" + panels[i], typeof(UITable)).SetActive(false);
		}
		UiTest.At(screen, "BottomAnchor/UnEquipButton", typeof(UIButton));
		UiTest.At(screen, "BottomAnchor/BackButton", typeof(UIButton));
		CharacterCustomizationManager manager = screen.AddComponent<CharacterCustomizationManager>();
		// Each Wire adds the handler to that button's onClick list, so a Click that sends OnClick
		// to the button reaches the manager.
		Wire(screen, "LeftAnchor/ItemMenu/HeadgearTab", manager.OnClickHeadgearTab);
		Wire(screen, "LeftAnchor/ItemMenu/UpperBodyTab", manager.OnClickUpperBodyTab);
		Wire(screen, "LeftAnchor/ItemMenu/LowerBodyTab", manager.OnClickLowerBodyTab);
		Wire(screen, "LeftAnchor/ItemMenu/FootgearTab", manager.OnClickFootgearTab);
		Wire(screen, "LeftAnchor/ItemMenu/PetTab", manager.OnClickPetTab);
		Wire(screen, "BottomAnchor/UnEquipButton", manager.OnClickUnEquip);
		Wire(screen, "BottomAnchor/BackButton", manager.OnClickBack);
		// One frame for the new objects before the manager is handed back.
		EngineHost.Step();
		return manager;
	}

	/// <summary>
	/// A path that is missing, or that has no UIButton, throws a NullReferenceException, so a
	/// layout mistake shows up while the scene is being built.
	/// </summary>
	static void Wire(GameObject screen, string path, EventDelegate.Callback handler)
	{
		EventDelegate.Add(screen.transform.Find(path).GetComponent<UIButton>().onClick, handler);
	}

	public MenuScene()
	{
		BootScenes.BuildPopup();
		HeaderScript header = new GameObject("Header").AddComponent<HeaderScript>();
		header.goldLabel = UiTest.Add<UILabel>("Gold", header.transform);
		header.cashLabel = UiTest.Add<UILabel>("Cash", header.transform);

		MainMenuManager menu = new GameObject("MainMenu").AddComponent<MainMenuManager>();
		// The store popup is created under the main menu and deactivated before the menu takes its
		// reference.
		storePopup = UiTest.At(menu.gameObject, "StorePopup");
		storePopup.SetActive(false);
		menu.storePopup = storePopup;

		// The screen is built around a new member who is also added to the player data.
		customization = BuildCustomization(PlayerDataController.instance.AddMember(1, "Rocco"));

		GameObject store = new GameObject("PetStore");
		GameObject panel = UiTest.At(store, "PetPanel");
		UiTest.At(store, "PetPanel/BottomAnchor/SetAsActivePetButton/SetAsActivePetLabel", typeof(UILabel), typeof(UIButton));
		UiTest.At(store, "PetPanel/BottomAnchor/CloseButton/CloseButtonIcon", typeof(UIButton));
		UiTest.At(store, "PetPanel/RightAnchor/Arrows/ArrowLeft", typeof(UIButton), typeof(BoxCollider));
		UiTest.At(store, "PetPanel/RightAnchor/Arrows/ArrowRight", typeof(UIButton), typeof(BoxCollider));
		foreach (string label in new[] { "Name", "BonusStat/Attack", "BonusStat/Defence", "BonusStat/Health", "BonusStat/Stamina",
			"BonusStat/Loyalty", "BonusStat/Bravery", "SpecialEffectLabel", "SpecialEffectLabel/SpecialEffect", "OwnedLabel/Owned", "Cost/Price" })
			UiTest.At(store, "PetPanel/LeftAnchor/PetDetails/" + label, typeof(UILabel));
		UiTest.At(store, "PetPanel/LeftAnchor/PetDetails/Cost/GoldSprite");
		UiTest.At(store, "PetPanel/LeftAnchor/PetDetails/Cost/CashSprite");
		// The panel is closed only after all its children exist, so the store stays hidden until
		// ShowPetPanel opens it.
		panel.SetActive(false);
		petStore = store.AddComponent<PetManager>();
		// Wired here rather than in BuildCustomization, because the store exists only in this
		// scene; the click also still goes to any other handlers on the button.
		EventDelegate.Add(customization.transform.Find("BottomAnchor/PetStoreButton").GetComponent<UIButton>().onClick, petStore.ShowPetPanel);
		EngineHost.Step();
	}

	/// <summary>
	/// The player opens the customization screen and waits for it to load.
	/// </summary>
	public void OpenCustomization()
	{
		customization.Show();
		// Waits until loading ends, with a limit of 600 steps, and throws on timeout so the test
		// fails here rather than at a later assert.
		if (!EngineHost.RunUntil(() => !customization.isLoading, 600))
			throw new TimeoutException("customization screen still loading");
	}

	/// <summary>
	/// A tap as NGUI delivers it, on a path under the customization screen or the pet store, then a
	/// few frames.
	/// </summary>
	public void Click(string path)
	{
		// The customization screen is searched first; a path missing from both gives a
		// NullReferenceException on the next line.
		Transform t = customization.transform.Find(path) ?? petStore.transform.Find(path);
		t.gameObject.SendMessage("OnClick");
		// Three frames after the tap before the caller reads the UI.
		EngineHost.Step(3);
	}

	/// <summary>
	/// A popup button ("OK", "Yes", "No", "Store"), then the frames the popup's closing takes.
	/// </summary>
	public void Answer(string button)
	{
		// OK goes to the lone OK button when it is shown; any other answer is looked up under the
		// yes/no pair if that pair is shown, and otherwise under the OK/Store pair. For example,
		// Answer("OK") while only the OK/Store pair is up reaches that pair's OK child.
		GameObject target = popup.okButton.activeSelf && button == "OK" ? popup.okButton
			: popup.yesNoButton.activeSelf ? popup.yesNoButton.transform.Find(button).gameObject
			: popup.okStoreButton.transform.Find(button).gameObject;
		target.SendMessage("OnClick");
		// 0.3 seconds covers the popup's closing, as in the gift tests.
		EngineHost.StepSeconds(0.3f);
	}

	public string PetLabel(string path)
	{
		return petStore.transform.Find("PetPanel/LeftAnchor/PetDetails/" + path).GetComponent<UILabel>().text;
	}

	public bool PetShown(string path)
	{
		// Uses activeInHierarchy, so a child under a closed panel reads as hidden even if the
		// child itself is active.
		return petStore.transform.Find("PetPanel/" + path).gameObject.activeInHierarchy;
	}
}
