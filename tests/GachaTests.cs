/*
 * Drives the outfit gacha on the customization screen through MenuScene, tapping the button and
 * answering its popups, then checks gold, the prize text, what the player owns and whether the
 * view camera shows. Open gives a new player a set amount of gold first, and a draw costs 5 gold.
 * Draw seeds the random generator after the tap and before Yes, so the prize drawn on Yes is fixed
 * by the seed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The outfit gacha button on the customization screen, driven through its popups.
public class GachaTests
{
	const string GACHA = "BottomAnchor/ItemGachaButton";

	MenuScene scene;
	PlayerDataController pdata { get { return PlayerDataController.instance; } }

	MenuScene Open(int gold)
	{
		GameStart.NewPlayer();
		pdata.gold = gold;
		scene = new MenuScene();
		scene.OpenCustomization();
		return scene;
	}

	// Tap the gacha, answer Yes with the draw fixed by the seed (with the current listings: 11 gives HG0002,
	// 2 HG0010, 6 the pet PT0006).
	void Draw(int seed)
	{
		scene.Click(GACHA);
		EngineHost.SeedRandom(seed);
		scene.Answer("Yes");
	}

	[Fact]
	public void ADrawTakesFiveGoldAndTheOutfitIsListedAfterThePopup()
	{
		Open(12);
		Assert.DoesNotContain(scene.customization.itemDisplayHeadgears, d => d.item.id == "HG0002");

		scene.Click(GACHA);
		Assert.True(scene.popup.yesNoButton.activeSelf);
		Assert.Equal("Get Outfit", scene.popup.HeaderText.text);
		Assert.Equal("Get a random outfit for 5 Gold", scene.popup.BodyText.text);
		// The view camera stays off while any gacha popup is up and returns only when the last one
		// closes.
		Assert.False(scene.viewCamera.activeSelf);

		EngineHost.SeedRandom(11);
		scene.Answer("Yes");
		// 12 gold less the 5 gold price leaves 7, shown in the header as well.
		Assert.Equal(7, pdata.gold);
		Assert.Equal("7", GameObject.Find("Header/Gold").GetComponent<UILabel>().text);
		Assert.Equal(1, pdata.GetItemCountInInventory("HG0002"));
		Assert.True(scene.popup.isShown);
		Assert.Equal("Get Outfit", scene.popup.HeaderText.text);
		Assert.Equal("Baseball Cap", scene.popup.TitleText.text);
		Assert.Equal("Attack + 2\nHealth + 10", scene.popup.BodyText.text);
		Assert.False(scene.viewCamera.activeSelf);

		scene.Answer("OK");
		Assert.False(scene.popup.isShown);
		Assert.True(scene.viewCamera.activeSelf);
		Assert.Contains(scene.customization.itemDisplayHeadgears, d => d.item.id == "HG0002");
		// The won cap is worn at the first tap.
		UiTest.Click(scene.customization.itemDisplayHeadgears.Single(d => d.item.id == "HG0002"));
		Assert.Equal("baseball_cap_slot", scene.customization.currentUMACharacter.umaDynamicAvatar.builtSlots[5]);

		// Gold and prize are both saved, so they are unchanged after a restart.
		GameStart.Restart();
		Assert.Equal(1, pdata.GetItemCountInInventory("HG0002"));
		Assert.Equal(7, pdata.gold);
	}

	[Fact]
	public void APetPrizeIsSavedAndListedOnThePetTab()
	{
		Open(5);
		scene.Click("LeftAnchor/ItemMenu/PetTab");

		Draw(6);
		// 5 gold buys exactly one draw, leaving 0.
		Assert.Equal(0, pdata.gold);
		Assert.Equal(1, pdata.CountSpecificKindOfPetOwned("PT0006"));
		Assert.Equal("Unicorn", scene.popup.TitleText.text);
		Assert.Equal("Attack + 3, Defence + 3, Health + 3, Stamina + 3, Loyalty + 3, Bravery + 3, Heals its owner during a fight",
			scene.popup.BodyText.text);
		Assert.Equal("pet_unicorn", scene.popup.itemSprite.sprite2D.name);

		scene.Answer("OK");
		Assert.Contains(scene.customization.itemDisplayPets, d => d.pet.id == "PT0006");
		GameStart.Restart();
		Assert.Equal(1, pdata.CountSpecificKindOfPetOwned("PT0006"));
	}

	[Fact]
	public void ASetPieceShowsItsSetName()
	{
		Open(5);
		Draw(2);
		Assert.Equal("Mecha Bugman Cowl", scene.popup.TitleText.text);
		Assert.Equal("Attack + 5\nHealth + 20\nCritical Chance + 5\nSet: Mecha Bugman Set", scene.popup.BodyText.text);
	}

	[Fact]
	public void NoIsFreeAndLeavesTheViewAsItWas()
	{
		Open(5);
		scene.Click(GACHA);
		scene.Answer("No");
		Assert.False(scene.popup.isShown);
		Assert.True(scene.viewCamera.activeSelf);
		Assert.Equal(5, pdata.gold);
		// A new player starts with one inventory entry, so nothing was added.
		Assert.Single(pdata.inventory);
	}

	[Fact]
	public void ShortOfGoldOKClosesTheInsufficientCashPopup()
	{
		Open(4);
		Draw(1);
		// 4 gold is one short: the popup offers OK and Store and no gold is taken.
		Assert.True(scene.popup.okStoreButton.activeSelf);
		Assert.Equal("Insufficient Cash", scene.popup.HeaderText.text);
		Assert.Equal("You need 5 Gold", scene.popup.BodyText.text);
		Assert.False(scene.viewCamera.activeSelf);
		Assert.Equal(4, pdata.gold);
		Assert.Equal(0, pdata.GetItemCountInInventory("HG0002"));

		scene.Answer("OK");
		Assert.False(scene.popup.isShown);
		Assert.True(scene.viewCamera.activeSelf);
		// OK only closes the popup and does not open the store.
		Assert.False(scene.storePopup.activeSelf);
	}

	[Fact]
	public void ShortOfGoldStoreOpensTheStoreAndKeepsTheViewHidden()
	{
		Open(0);
		Draw(1);
		scene.Answer("Store");
		Assert.False(scene.popup.isShown);
		Assert.True(scene.storePopup.activeSelf);
		Assert.False(scene.viewCamera.activeSelf);
	}

	[Fact]
	public void ClicksWhileTheScreenLoadsDoNothing()
	{
		GameStart.NewPlayer();
		scene = new MenuScene();
		scene.customization.Show();
		EngineHost.Step();
		// One step after Show the screen is still loading, so the gacha tap is ignored.
		Assert.True(scene.customization.isLoading);

		scene.Click(GACHA);
		Assert.False(scene.popup.isShown);
		Assert.True(scene.viewCamera.activeSelf);
	}

	[Fact]
	public void AboutAFifthOfDrawsAreTheNamedPets()
	{
		Open(5 * 100);
		ItemGachaManager gacha = scene.customization.transform.Find(GACHA).GetComponent<ItemGachaManager>();
		for (int i = 0; i < 100; i++)
		{
			// ApplyGacha is called directly, skipping the Yes popup; OK then dismisses each prize,
			// and 100 draws at 5 gold use all 500.
			gacha.ApplyGacha();
			scene.Answer("OK");
		}
		Assert.Equal(0, pdata.gold);
		string[] named = { "PT0002", "PT0005", "PT0006", "PT0007", "PT0008" };
		Assert.All(pdata.ownedPets.Values, id => Assert.Contains(id, named));
		// Unseeded, so 10 to 30 allows for chance around the expected 20 pets.
		Assert.InRange(pdata.ownedPets.Count, 10, 30);
		// Each draw that is not a pet adds one inventory entry on top of the one the player
		// started with.
		Assert.Equal(100 - pdata.ownedPets.Count, pdata.inventory.Count - 1);
	}
}
