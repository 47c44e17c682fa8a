/*
 * Covers smaller MonoBehaviours one region at a time: camera holder and lineup rotation, the video
 * camera, the editor model tool, tattoo attachment, SButton mouse events, sorting layers and
 * friend status text. Each test builds GameObjects by hand, sets touches, keys or the mouse, steps
 * frames through EngineHost, and reads transforms or components. A new player is created before
 * each test.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The small parts, each driven as Unity would (frames stepped, input set through
// EngineHost), then the rules and branches they rest on.
public class SmallPartsTests
{
	/// <summary>
	/// The Mixamo bone path from the model root to the head. Tests build it with UiTest.At, and the
	/// tattoo and headgear code find the head under it.
	/// </summary>
	private const string RIG_HEAD = "mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head";

	public SmallPartsTests()
	{
		GameStart.NewPlayer();
	}

	#region helpers

	// What the inspector would set on a serialized field.
	private static void Inspect(object target, string field, object value)
	{
		// Includes non-public fields, since serialized fields are often private. An unknown name
		// makes GetField return null, and SetValue then throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	private static void Touch(float x, TouchPhase phase)
	{
		// Replaces the touches with a single touch at the given x and steps a frame, so each call
		// is one input frame.
		EngineHost.SetTouches(new Touch { position = new Vector2(x, 0f), phase = phase });
		EngineHost.Step();
	}

	private static float Yaw(Transform t)
	{
		float y = t.rotation.eulerAngles.y;
		// eulerAngles.y runs from 0 to 360. Values above 180 become negative, so 357 reads as -3
		// and left turns compare as negative numbers.
		return y > 180f ? y - 360f : y;
	}

	#endregion

	#region Drag and key rotation, video camera

	[Fact]
	public void DragTurnsHolderClampedKeepsTurningAndRebasesOnReverse()
	{
		// Each frame the holder turns by the drag distance from its base point times 0.02 degrees,
		// capped at 150 px. Drags inside a dead zone, which covers 40 px but not 60, turn nothing.
		CameraHolderController holder = new GameObject("CameraHolder").AddComponent<CameraHolderController>();
		holder.canRotateHolder = true;
		EngineHost.Step();

		Touch(100f, TouchPhase.Began);
		Touch(140f, TouchPhase.Moved);					// 40 px: inside the dead zone
		Assert.Equal(0f, Yaw(holder.transform), 3);
		Touch(400f, TouchPhase.Moved);					// 300 px, clamped to 150 * 0.02
		Assert.Equal(3f, Yaw(holder.transform), 3);
		Touch(400f, TouchPhase.Stationary);				// held still: keeps turning
		Assert.Equal(6f, Yaw(holder.transform), 3);
		Touch(375f, TouchPhase.Moved);					// 25 px back: turns once more, then rebases at 400
		Assert.Equal(9f, Yaw(holder.transform), 3);
		Touch(340f, TouchPhase.Moved);					// 60 px left of 400: turns the other way at 60
		Assert.Equal(7.8f, Yaw(holder.transform), 3);
		Touch(340f, TouchPhase.Ended);
		Touch(340f, TouchPhase.Stationary);				// after lifting, holding does nothing
		Assert.Equal(7.8f, Yaw(holder.transform), 3);
		Touch(100f, TouchPhase.Began);					// a new drag measures a reverse from its own start, not 340
		Touch(200f, TouchPhase.Moved);
		Touch(300f, TouchPhase.Moved);
		// Trace: 100 to 200 is 100 px and turns 2. 100 to 300 is 200 px, clamped to 150, and turns
		// 3. So 7.8 + 2 + 3 = 12.8.
		Assert.Equal(12.8f, Yaw(holder.transform), 3);
	}

	[Fact]
	public void HolderIgnoresDragsUnlessAllowedToRotate()
	{
		CameraHolderController holder = new GameObject("CameraHolder").AddComponent<CameraHolderController>();
		EngineHost.Step();

		Touch(100f, TouchPhase.Began);
		Touch(400f, TouchPhase.Moved);

		Assert.Equal(0f, Yaw(holder.transform), 3);
		// Starting the holder registers it as the static instance even when rotation is off.
		Assert.Same(holder, CameraHolderController.instance);
	}

	[Fact]
	public void LineupTurnsAgainstTheDragAndWithQAndE()
	{
		// The icon and detail lists are empty, so only characterList is turned.
		CharacterSelectManager manager = new GameObject("CharacterSelectManager").AddComponent<CharacterSelectManager>();
		manager.characterIcons = new List<GameObject>();
		manager.characterDetails = new List<GameObject>();
		manager.characterList = new GameObject[] { new GameObject("character_0"), new GameObject("character_1") };
		EngineHost.Step();

		Touch(100f, TouchPhase.Began);
		Touch(400f, TouchPhase.Moved);
		// 300 px to the right clamps to 3 degrees, applied against the drag as -3 to every lineup
		// character.
		Assert.Equal(-3f, Yaw(manager.characterList[0].transform), 3);
		Assert.Equal(-3f, Yaw(manager.characterList[1].transform), 3);

		EngineHost.SetTouches();
		EngineHost.SetKey(KeyCode.Q, true);
		// Q turns the lineup 3 degrees a frame, from -3 to 6 over three frames. E turns it back 3
		// in one frame.
		EngineHost.Step(3);
		Assert.Equal(6f, Yaw(manager.characterList[0].transform), 3);
		EngineHost.SetKey(KeyCode.Q, false);
		EngineHost.SetKey(KeyCode.E, true);
		EngineHost.Step(1);
		Assert.Equal(3f, Yaw(manager.characterList[1].transform), 3);
		EngineHost.SetKey(KeyCode.E, false);
		Touch(500f, TouchPhase.Began);					// a leftward drag with no pause keeps turning one way
		Touch(420f, TouchPhase.Moved);
		Touch(300f, TouchPhase.Moved);
		// Trace from 3: the 80 px move left turns 1.6, then 200 px from the start clamps to 3,
		// giving 7.6.
		Assert.Equal(7.6f, Yaw(manager.characterList[1].transform), 3);
	}

	[Fact]
	public void VideoCameraEasesUpWhileSpaceIsHeld()
	{
		GameObject cam = new GameObject("VideoCam");
		cam.transform.position = new Vector3(1f, 2f, 3f);
		MoveVideoCam move = cam.AddComponent<MoveVideoCam>();
		EngineHost.Step(10);
		Assert.Equal(2f, cam.transform.position.y, 4);

		EngineHost.SetKey(KeyCode.Space, true);
		EngineHost.Step(60);
		// Each frame moves a fraction t = dt * 0.2 of the gap to moveTo, which sits 10 above the
		// start. After 60 frames the height is therefore 2 + 10 * (1 - (1 - t)^60).
		float t = (1f / 60f) * 0.2f;
		Assert.Equal(2f + 10f * (1f - (float)Math.Pow(1f - t, 60)), cam.transform.position.y, 3);
		Assert.Equal(12f, move.moveTo.y, 4);
		Assert.Equal(1f, cam.transform.position.x, 4);

		EngineHost.SetKey(KeyCode.Space, false);
		float stopped = cam.transform.position.y;
		EngineHost.Step(30);
		// Releasing space stops the easing where it is.
		Assert.Equal(stopped, cam.transform.position.y, 5);
	}

	#endregion

	#region Editor model tool

	[Fact]
	public void SetupModelGivesItemsHidesVariantsAndPremiumPieces()
	{
		GameObject model = new GameObject("MM_Model");
		// The names cover base pieces, numbered variants, premium pieces marked Prem, a
		// Shoes_Upper that is not footgear, and a Body with no item type.
		string[] names = { "Pants", "Pants_02", "Pants_Prem_01", "Shoes", "Shoes_Upper", "Shoes_03", "Torso", "Torso_04", "Prem_Headgear_01", "Body" };
		foreach (string name in names)
			UiTest.Add<SkinnedMeshRenderer>(name, model.transform).sharedMaterial = new Material();
		MainMenuModelSetupAndComponentCopier tool = model.AddComponent<MainMenuModelSetupAndComponentCopier>();
		EngineHost.Step();

		// setupModel works like an inspector button: it runs on the next frame and is reset to
		// false.
		tool.setupModel = true;
		EngineHost.Step();

		Func<string, GameObject> part = n => model.transform.Find(n).gameObject;
		Assert.False(tool.setupModel);
		Assert.NotNull(part("Pants").GetComponent<CharacterItemLowerBody>());
		Assert.NotNull(part("Pants_02").GetComponent<CharacterItemLowerBody>());
		Assert.NotNull(part("Shoes_03").GetComponent<CharacterItemFootgear>());
		// Only some names get an item, and Shoes_Upper gets no footgear component.
		Assert.Null(part("Shoes_Upper").GetComponent<CharacterItemFootgear>());
		Assert.NotNull(part("Torso_04").GetComponent<CharacterItemUpperBody>());
		Assert.NotNull(part("Prem_Headgear_01").GetComponent<CharacterItemHeadgear>());
		// base meshes stay; variants lose their material and hide; premium pieces hide but keep it
		foreach (string shown in new[] { "Pants", "Shoes", "Shoes_Upper", "Torso", "Body" })
			Assert.True(part(shown).activeSelf, shown);
		foreach (string variant in new[] { "Pants_02", "Shoes_03", "Torso_04" })
		{
			Assert.False(part(variant).activeSelf, variant);
			Assert.Null(part(variant).GetComponent<SkinnedMeshRenderer>().sharedMaterial);
		}
		Assert.False(part("Pants_Prem_01").activeSelf);
		Assert.NotNull(part("Pants_Prem_01").GetComponent<SkinnedMeshRenderer>().sharedMaterial);
		Assert.False(part("Prem_Headgear_01").activeSelf);
	}

	[Fact]
	public void SetupModelLeavesPiecesThatAlreadyHaveTheirItem()
	{
		GameObject model = new GameObject("MM_Model");
		GameObject pants = UiTest.Obj("Pants_02", model.transform);
		pants.AddComponent<SkinnedMeshRenderer>().sharedMaterial = new Material();
		// The piece already has its lower-body item, so setup skips it. It stays visible, keeps
		// its material and gets no second item.
		pants.AddComponent<CharacterItemLowerBody>();
		MainMenuModelSetupAndComponentCopier tool = model.AddComponent<MainMenuModelSetupAndComponentCopier>();
		tool.setupModel = true;
		EngineHost.Step();

		Assert.True(pants.activeSelf);
		Assert.NotNull(pants.GetComponent<SkinnedMeshRenderer>().sharedMaterial);
		Assert.Single(pants.GetComponents<CharacterItemLowerBody>());
	}

	[Fact]
	public void ApplyCopyTakesIdentityComponentsAndHeadgear()
	{
		// The source carries the name, tag, layer and components to copy, plus a BoxCollider that
		// must not be copied.
		GameObject source = new GameObject("Player_Alex");
		source.tag = "Player";
		source.layer = 8;
		source.AddComponent<Animation>();
		source.AddComponent<Rigidbody>().isKinematic = true;
		source.AddComponent<CapsuleCollider>().radius = 0.3f;
		source.AddComponent<CharacterCostumeLoader>();
		source.AddComponent<BoxCollider>();
		Transform sourceTop = UiTest.At(source, RIG_HEAD + "/mixamorig:HeadTop_End").transform;
		// Cap_01 exists only on the source, while Hat_02 exists on both. The source's hat carries
		// the tag, position and scale that the model's hat takes over.
		GameObject cap = UiTest.Obj("Cap_01", sourceTop);
		cap.transform.localPosition = new Vector3(0f, 0.1f, 0.2f);
		cap.transform.localScale = new Vector3(2f, 2f, 2f);
		cap.layer = 9;
		GameObject hat = UiTest.Obj("Hat_02", sourceTop);
		hat.tag = "Headgear";
		hat.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		hat.transform.localScale = new Vector3(3f, 3f, 3f);

		GameObject model = new GameObject("MM_Model");
		model.AddComponent<BoxCollider>();
		Transform modelTop = UiTest.At(model, RIG_HEAD + "/mixamorig:HeadTop_End").transform;
		GameObject ownHat = UiTest.Obj("Hat_02", modelTop);
		ownHat.layer = 9;
		MainMenuModelSetupAndComponentCopier tool = model.AddComponent<MainMenuModelSetupAndComponentCopier>();
		EngineHost.Step();

		// applyCopy works like a button and reads prefabToCopy when the frame runs.
		tool.prefabToCopy = source.transform;
		tool.applyCopy = true;
		EngineHost.Step();

		Assert.Equal("Player_Alex", model.name);
		Assert.Equal("Player", model.tag);
		Assert.Equal(8, model.layer);
		Assert.NotNull(model.GetComponent<Animation>());
		Assert.True(model.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(0.3f, model.GetComponent<CapsuleCollider>().radius);
		Assert.NotNull(model.GetComponent<CharacterCostumeLoader>());
		Assert.Null(model.GetComponent<BoxCollider>());			// own one removed, source's not copied
		Assert.NotNull(model.GetComponent<MainMenuModelSetupAndComponentCopier>());

		// The missing cap is duplicated under the model's head top with its local position and
		// scale, and its layer is reset to 0. The shared hat is updated in place, so the head top
		// ends with two children and the source keeps its cap.
		Transform copied = modelTop.Find("Cap_01");
		Assert.NotNull(copied);
		Assert.Equal(0, copied.gameObject.layer);
		Assert.Equal(0.2f, copied.localPosition.z, 4);
		Assert.Equal(2f, copied.localScale.x, 4);
		Assert.Equal(0.5f, ownHat.transform.localPosition.y, 4);
		Assert.Equal(3f, ownHat.transform.localScale.y, 4);
		Assert.Equal("Headgear", ownHat.tag);
		Assert.Equal(0, ownHat.layer);
		Assert.Equal(2, modelTop.childCount);
		Assert.NotNull(sourceTop.Find("Cap_01"));
	}

	[Fact]
	public void ApplyCopyWithoutPrefabLogsTheErrorAndKeepsTheModel()
	{
		GameObject model = new GameObject("MM_Model");
		model.AddComponent<BoxCollider>();
		MainMenuModelSetupAndComponentCopier tool = model.AddComponent<MainMenuModelSetupAndComponentCopier>();
		EngineHost.Step();

		string log = UiTest.Capture(() =>
		{
			tool.applyCopy = true;
			EngineHost.Step();
		});

		// With no prefabToCopy set, the tool only logs the error, leaves the model's collider in
		// place and still clears the flag.
		Assert.Contains("Error: No object to copy from", log);
		Assert.NotNull(model.GetComponent<BoxCollider>());
		Assert.False(tool.applyCopy);
	}

	#endregion

	#region Head attachment

	[Fact]
	public void TattooAttachesUnderTheHeadWithItsOffsets()
	{
		GameObject character = new GameObject("Player");
		Transform head = UiTest.At(character, RIG_HEAD).transform;
		GameObject tattooObject = new GameObject("Tattoo_01");
		Tattoo tattoo = tattooObject.AddComponent<Tattoo>();
		Inspect(tattoo, "position", new Vector3(0f, 0.1f, 0.05f));
		Inspect(tattoo, "rotation", new Vector3(0f, 90f, 0f));
		// The tattoo starts inactive to show that AttachTo activates it.
		tattooObject.SetActive(false);
		EngineHost.Step();

		// AttachTo finds the head at the rig path under the character, parents the tattoo there
		// and applies the inspector offsets as local position and rotation. The second argument
		// may be null.
		tattoo.AttachTo(character.transform, null);

		Assert.True(tattooObject.activeSelf);
		Assert.Same(head, tattoo.transform.parent);
		Assert.Equal(0.1f, tattoo.transform.localPosition.y, 4);
		Assert.Equal(0.05f, tattoo.transform.localPosition.z, 4);
		Assert.Equal(90f, tattoo.transform.localEulerAngles.y, 3);
	}

	#endregion

	#region Mouse-button events

	[Fact]
	public void SButtonSendsPressAndClickEventsAndResetDropsSubscribers()
	{
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<Camera>();
		cam.tag = "MainCamera";
		// The camera and the collider are placed so that the mouse at (100, 50) hits the button.
		cam.transform.position = new Vector3(0f, 0f, -10f);
		GameObject buttonObject = new GameObject("Button");
		buttonObject.transform.position = new Vector3(100f, 50f, 0f);
		buttonObject.AddComponent<BoxCollider>();
		SButton button = buttonObject.AddComponent<SButton>();
		EngineHost.Step();
		List<string> events = new List<string>();
		button.onDown += () => events.Add("down");
		button.onPress += pressed => events.Add("press " + pressed);
		button.onClick += () => events.Add("click");

		// Pressing on the button fires onDown and then onPress(true) in the same frame.
		EngineHost.SetMouse(new Vector3(100f, 50f, 0f));
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step();
		Assert.Equal(new[] { "down", "press True" }, events);
		EngineHost.SetMouse(new Vector3(400f, 300f, 0f));		// released off the button: still a click
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step();
		Assert.Equal(new[] { "down", "press True", "click", "press False" }, events);

		EngineHost.SetMouseButton(0, true);					// pressed elsewhere: nothing
		EngineHost.Step();
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step();
		Assert.Equal(4, events.Count);

		// Reset removes all handlers, so a full press and release on the button adds no events and
		// onClick becomes null.
		button.Reset();
		EngineHost.SetMouse(new Vector3(100f, 50f, 0f));
		EngineHost.SetMouseButton(0, true);
		EngineHost.Step();
		EngineHost.SetMouseButton(0, false);
		EngineHost.Step();
		Assert.Equal(4, events.Count);
		Assert.Null(button.onClick);
	}

	#endregion

	#region Sorting layer

	[Fact]
	public void SortingLayerSetsItsRendererAtStart()
	{
		GameObject sprite = new GameObject("Backdrop");
		SkinnedMeshRenderer renderer = sprite.AddComponent<SkinnedMeshRenderer>();
		SortingLayer layer = sprite.AddComponent<SortingLayer>();
		layer.sortingLayer = "Foreground";
		layer.sortingIndex = 4;
		// Before the first frame the renderer still has Unity's Default sorting layer.
		Assert.Equal("Default", renderer.sortingLayerName);

		EngineHost.Step();
		Assert.Equal("Foreground", renderer.sortingLayerName);
		Assert.Equal(4, renderer.sortingOrder);

		// The index is applied only at start, so a later change leaves sortingOrder at 4.
		layer.sortingIndex = 7;
		EngineHost.Step();
		Assert.Equal(4, renderer.sortingOrder);
	}

	#endregion

	#region Friend status

	// Photon fills these from the server; a derived class may set them.
	private class Friend : FriendInfo
	{
		public Friend(string name, bool online, string room)
		{
			Name = name;
			IsOnline = online;
			Room = room;
		}
	}

	[Fact]
	public void FriendStatusReadsOfflineOnMasterOrPlaying()
	{
		// ToString gives the name, a tab and a status. Online with an empty room reads "on
		// master", and online in a room reads "playing".
		Assert.Equal("Jiro\t is: on master", new Friend("Jiro", true, "").ToString());
		Assert.Equal("Jiro\t is: playing", new Friend("Jiro", true, "Stage3").ToString());
		// Offline takes precedence over a room name: the status reads "offline" and IsInRoom is
		// false.
		Friend offline = new Friend("Jiro", false, "Stage3");
		Assert.Equal("Jiro\t is: offline", offline.ToString());
		Assert.False(offline.IsInRoom);
	}

	#endregion
}
