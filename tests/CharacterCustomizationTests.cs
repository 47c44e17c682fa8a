/*
 * Opens the customization screen for a new player's member and checks that owned items dress the
 * model slot by slot, that copies of an item are counted and shared out between members, that pets
 * appear beside the model, and that the chosen outfit and pet survive a restart. Open blocks until
 * the loading flag clears, and each Click sends OnClick and steps three frames so the rebuilt
 * model and labels can be read straight after. The inventory maps each copy id to its item id,
 * which is why equipping records copy ids.
 */
using System.Collections.Generic;
using System.Linq;
using UMA;
using UnityEngine;
using Xunit;

public class CharacterCustomizationTests
{
	const int TYLER = 1, ALLIE = 4, NINJA = 13;

	// The player opens the screen from the stats upgrade screen and waits for it to load.
	static CharacterCustomizationManager Open(CharacterData character)
	{
		CharacterCustomizationManager manager = MenuScene.BuildCustomization(character);
		manager.Show();
		// Fails if loading has not finished within 600 engine steps.
		Assert.True(EngineHost.RunUntil(() => !manager.isLoading, 600));
		return manager;
	}

	static void Click(CharacterCustomizationManager manager, string path)
	{
		manager.transform.Find(path).gameObject.SendMessage("OnClick");
		EngineHost.Step(3);
	}

	static void Click(ItemDisplay display)
	{
		display.gameObject.SendMessage("OnClick");
		EngineHost.Step(3);
	}

	/// <summary>
	/// Each id adds one copy, so an id passed twice gives two copies; every copy id in the
	/// inventory is returned, not only the new ones.
	/// </summary>
	static string[] Owned(params string[] itemIds)
	{
		PlayerDataController pdata = PlayerDataController.instance;
		foreach (string id in itemIds) pdata.AddItemToInventory(id);
		pdata.SaveInventory();
		return pdata.inventory.Keys.ToArray();
	}

	static UMADynamicAvatar Model(CharacterCustomizationManager manager)
	{
		return manager.currentUMACharacter.umaDynamicAvatar;
	}

	/// <summary>
	/// In the default recipe index 5 holds the hair, 6 the torso, 7 the pants, 8 the shoes and 9
	/// the hands; headgear replaces slot 5 and upper-body items slot 6.
	/// </summary>
	static string Slot(CharacterCustomizationManager manager, int index)
	{
		return Model(manager).builtSlots[index];
	}

	static string Label(Component display, string path)
	{
		return display.transform.Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// A display counts as chosen when its Border child is switched on.
	/// </summary>
	static bool Selected(ItemDisplay display)
	{
		return display.transform.Find("Border").gameObject.activeSelf;
	}

	[Fact]
	public void TheCharacterIsDressedFromItsItemsAndKeepsTheOutfitAfterARestart()
	{
		GameStart.NewPlayer();
		PlayerDataController pdata = PlayerDataController.instance;
		CharacterData tyler = pdata.AddMember(TYLER, "Rocco");
		Owned("HG0002", "HG0002", "HG0001", "UB0001");
		pdata.AddPet("PT0001");
		pdata.SaveOwnedPets();

		CharacterCustomizationManager manager = null;
		// The whole visit runs inside a log capture, so the check after it fails on any exception
		// logged along the way.
		string log = UiTest.Capture(() =>
		{
			manager = Open(tyler);

			// The model wears its default recipe; the headgear tab lists one display per owned item.
			Assert.Equal(new[] { "Tyler_Head", null, null, null, null, "Tyler_Hair", "Tyler_Torso", "Tyler_Pants", "Tyler_Shoes", "Tyler_Hands" },
				Model(manager).builtSlots.Take(10));
			Assert.True(manager.headgearsContainer.activeSelf);
			Assert.Equal(new[] { "HG0002", "HG0001" }, manager.itemDisplayHeadgears.Select(d => d.item.id));
			// Two cap copies and one Santa hat were added, so the counts read x2 and x1.
			Assert.Equal("x2", Label(manager.itemDisplayHeadgears[0], "CountLabel"));
			Assert.Equal("x1", Label(manager.itemDisplayHeadgears[1], "CountLabel"));
			Assert.Equal("Rocco", Label(manager.itemToCharacterStatDetailsPanel, "Name"));

			// Wearing a cap: slot 5 is replaced, one copy is used, the preview and stats show the cap.
			ItemDisplay cap = manager.itemDisplayHeadgears[0];
			Click(cap);
			Assert.Equal("baseball_cap_slot", Slot(manager, 5));
			Assert.Equal(new[] { "baseball_cap_overlay" }, Model(manager).builtOverlays[5]);
			Assert.Equal("x1", Label(cap, "CountLabel"));
			Assert.True(Selected(cap));
			// The member records the worn copy id, not the item id.
			Assert.Equal(cap.currentItemEquippedInventoryID, tyler.GetItem(ItemType.Headgear));
			Assert.Equal("Baseball Cap", Label(manager.previewPanel, "ItemName"));
			Assert.Equal("+2", Label(manager.itemToCharacterStatDetailsPanel, "Attack/UpgradeStat"));
			Assert.Equal("+10", Label(manager.itemToCharacterStatDetailsPanel, "Health/UpgradeStat"));

			// The other headgear takes the cap's place, and the cap's copy is free again.
			ItemDisplay santa = manager.itemDisplayHeadgears[1];
			Click(santa);
			Assert.Equal("santa_hat_slot", Slot(manager, 5));
			Assert.Equal("x2", Label(cap, "CountLabel"));
			Assert.False(Selected(cap));
			Assert.Equal("x0", Label(santa, "CountLabel"));

			// Upper body tab, then the pet tab: a pet comes out beside the character.
			Click(manager, "LeftAnchor/ItemMenu/UpperBodyTab");
			Assert.False(manager.headgearsContainer.activeSelf);
			Click(manager.itemDisplayUpperBodies.Single());
			Assert.Equal("leather_jacket_slot", Slot(manager, 6));
			Click(manager, "LeftAnchor/ItemMenu/PetTab");
			Assert.True(manager.petStoreButton.activeSelf);
			ItemDisplayPet kitty = manager.itemDisplayPets.Single();
			Click(kitty);
			// The pet needs extra frames before its instance exists.
			EngineHost.Step(30);
			Assert.Equal("Kitty(Clone)", kitty.petInstance.name);
			Assert.Same(manager.characterCustomizationView.transform, kitty.petInstance.transform.parent);
			Assert.Equal("Kitty", Label(manager.previewPanel, "ItemName"));

			// Back saves the outfit and closes the screen, taking the model and pet away.
			Click(manager, "BottomAnchor/BackButton");
			Assert.False(manager.gameObject.activeSelf);
			Assert.Null(manager.currentCharacter);
			// A destroyed Unity object equals null only through Unity's == operator, so
			// Assert.Null would not see it as gone.
			Assert.True(kitty.petInstance == null);
		});
		Assert.DoesNotContain("Exception", log);
		// Kept to look up the saved owners of the worn copies after the restart.
		string santaCopy = tyler.GetItem(ItemType.Headgear);
		string petCopy = tyler.equippedPet;

		GameStart.Restart();
		tyler = PlayerDataController.instance.GetMember(0);
		Assert.Equal(tyler.uid, PlayerDataController.instance.itemCharacterMap[santaCopy]);
		Assert.Equal(tyler.uid, PlayerDataController.instance.petOwners[petCopy]);
		log = UiTest.Capture(() =>
		{
			manager = Open(tyler);
			Assert.Equal("santa_hat_slot", Slot(manager, 5));
			Assert.Equal("leather_jacket_slot", Slot(manager, 6));
			ItemDisplay santa = manager.itemDisplayHeadgears.Single(d => d.item.id == "HG0001");
			Assert.True(Selected(santa));
			Assert.Equal("x0", Label(santa, "CountLabel"));
			Assert.Equal("Santa Hat", Label(manager.previewPanel, "ItemName"));

			Click(manager, "LeftAnchor/ItemMenu/PetTab");
			EngineHost.Step(30);
			ItemDisplayPet kitty = manager.itemDisplayPets.Single();
			Assert.True(Selected(kitty));
			Assert.True(kitty.petInstance.activeInHierarchy);

			// Taking the pet off is saved like wearing it.
			Click(manager, "BottomAnchor/UnEquipButton");
			Click(manager, "BottomAnchor/BackButton");
		});
		Assert.DoesNotContain("Exception", log);
		GameStart.Restart();
		// After unequipping and another restart, the pet copy is saved as not equipped.
		Assert.Equal(ItemListingData.NOT_EQUIPPED, PlayerDataController.instance.petOwners[petCopy]);
	}

	[Fact]
	public void AFemaleCharacterSeesOnlyClothesThatBelongToASet()
	{
		GameStart.NewPlayer();
		CharacterData allie = PlayerDataController.instance.AddMember(ALLIE, "Mia");
		Owned("UB0001", "UB0010", "LB0001", "LB0010");
		CharacterCustomizationManager manager = Open(allie);

		Click(manager, "LeftAnchor/ItemMenu/UpperBodyTab");
		// Sorted by item id, UB0001 is hidden and UB0010 shown, and the preview opens on the shown
		// piece.
		Assert.Equal(new[] { false, true }, manager.itemDisplayUpperBodies.OrderBy(d => d.item.id).Select(d => d.gameObject.activeSelf));
		Assert.Equal("Mecha Bugman Suit", Label(manager.previewPanel, "ItemName"));
		Click(manager, "LeftAnchor/ItemMenu/LowerBodyTab");
		Assert.Equal(new[] { false, true }, manager.itemDisplayLowerBodies.OrderBy(d => d.item.id).Select(d => d.gameObject.activeSelf));

		// The footgear tab has nothing she can wear.
		Click(manager, "LeftAnchor/ItemMenu/FootgearTab");
		// No footgear was added, so the list is empty and the coming soon overlay covers the tab.
		Assert.Empty(manager.itemDisplayFootgears);
		Assert.True(manager.comingSoonOverlay.activeSelf);
	}

	[Fact]
	public void TheSameItemAgainOrAnItemWithNoFreeCopyIsRefused()
	{
		GameStart.NewPlayer();
		PlayerDataController pdata = PlayerDataController.instance;
		CharacterData tyler = pdata.AddMember(TYLER, "Rocco");
		CharacterData other = pdata.AddMember(TYLER, "Nico");
		// Picks the copy id whose inventory entry is HG0001.
		string santaCopy = Owned("HG0001", "HG0002").First(id => pdata.inventory[id] == "HG0001");
		// The only Santa hat is worn by another member.
		pdata.SetItemInItemCharacterMap(santaCopy, other.uid);
		pdata.SaveInventory();

		CharacterCustomizationManager manager = Open(tyler);
		ItemDisplay santa = manager.itemDisplayHeadgears.Single(d => d.item.id == "HG0001");
		ItemDisplay cap = manager.itemDisplayHeadgears.Single(d => d.item.id == "HG0002");
		Assert.Equal("x0", Label(santa, "CountLabel"));
		// With no free copy the click is refused: the hair stays in slot 5 and the member keeps
		// DEFAULT.
		Click(santa);
		Assert.Equal("Tyler_Hair", Slot(manager, 5));
		Assert.Equal(ItemListingData.DEFAULT, tyler.GetItem(ItemType.Headgear));

		Click(cap);
		// A second click on the cap already worn causes no rebuild, and its only copy stays in
		// use.
		int builds = Model(manager).buildCount;
		Click(cap);
		Assert.Equal(builds, Model(manager).buildCount);
		Assert.Equal("baseball_cap_slot", Slot(manager, 5));
		Assert.Equal("x0", Label(cap, "CountLabel"));
	}

	[Fact]
	public void UnequipPutsBackTheDefaultSlotAndUndoesTheItemsConditions()
	{
		GameStart.NewPlayer();
		CharacterData tyler = PlayerDataController.instance.AddMember(TYLER, "Rocco");
		Owned("UB0002", "HG0002");
		CharacterCustomizationManager manager = Open(tyler);

		// The biker jacket's condition "9|false" takes the bare hands off.
		Click(manager, "LeftAnchor/ItemMenu/UpperBodyTab");
		ItemDisplay jacket = manager.itemDisplayUpperBodies.Single();
		Click(jacket);
		Assert.Equal("biker_jacket_slot", Slot(manager, 6));
		Assert.Null(Slot(manager, 9));
		// A piece whose condition "9|true" put the hands on comes off after the jacket took them off.
		manager.currentUMACharacter.Unequip(ItemListingData.instance.GetSpecificItem("HG0002").slotRecipe, "9|true");
		Assert.Null(Slot(manager, 9));

		Click(manager, "BottomAnchor/UnEquipButton");
		Assert.Equal("Tyler_Torso", Slot(manager, 6));
		Assert.Equal("Tyler_Hands", Slot(manager, 9));
		Assert.Equal(ItemListingData.DEFAULT, tyler.GetItem(ItemType.UpperBody));
		Assert.Equal("x1", Label(jacket, "CountLabel"));
		Assert.False(Selected(jacket));

		// Unequip on the headgear tab with nothing worn leaves the model as it is.
		Click(manager, "LeftAnchor/ItemMenu/HeadgearTab");
		// An unchanged build count means the model was not rebuilt.
		int builds = Model(manager).buildCount;
		Click(manager, "BottomAnchor/UnEquipButton");
		Assert.Equal(builds, Model(manager).buildCount);
	}

	[Fact]
	public void NinjaShoesWithNoPantsTakeTheirSecondVariant()
	{
		GameStart.NewPlayer();
		CharacterCustomizationManager manager = Open(PlayerDataController.instance.AddMember(NINJA, "Kage"));
		// No pants in slot 7, and slot 8 holds the Ninja_Shoes1 slot.
		Assert.Null(Slot(manager, 7));
		Assert.Equal("Ninja_Shoes1", Slot(manager, 8));
	}

	[Fact]
	public void TheCheatGivesOneOfEachItemAndPetAndSavesThem()
	{
		GameStart.NewPlayer();
		CharacterCustomizationManager manager = Open(PlayerDataController.instance.AddMember(TYLER, "Rocco"));
		List<string> items = PlayerDataController.instance.inventory.Values.ToList();
		List<string> pets = PlayerDataController.instance.ownedPets.Values.ToList();
		manager.CheatAddAllItemsAndPets();
		// The cheat starts a reload, so the test waits for loading again before clicking.
		Assert.True(EngineHost.RunUntil(() => !manager.isLoading, 600));
		Click(manager.itemDisplayHeadgears.Single(d => d.item.id == "HG0001"));
		Assert.Equal("santa_hat_slot", Slot(manager, 5));

		GameStart.Restart();
		PlayerDataController pdata = PlayerDataController.instance;
		// Expected contents are the starting items and pets plus one of every listed item and pet;
		// both sides are sorted so order and duplicates compare exactly.
		items.AddRange(ItemListingData.instance.GetItems().Keys);
		pets.AddRange(PetListingData.instance.GetPets().Keys);
		Assert.Equal(items.OrderBy(id => id), pdata.inventory.Values.OrderBy(id => id));
		Assert.Equal(pets.OrderBy(id => id), pdata.ownedPets.Values.OrderBy(id => id));
	}
}
