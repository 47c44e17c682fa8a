/*
 * Drives the pet store through MenuScene the way a player would: open customization, then the pet
 * tab, then the store, and tap the arrows, the buy button and the popup answers. Each test sets
 * its own cash and gold on a new player, then checks labels, sprites, arrow visibility and popups
 * before reading back the wallet and the owned pet count. The browse-and-buy test also relaunches
 * to confirm the purchase was saved. The culture is set to en-US for each test and restored in
 * Dispose.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// The pet store opened from the customization screen's pet tab, driven through its buttons.
public class PetStoreTests : IDisposable
{
	/// <summary>
	/// Paths under the pet store object; the buy label both takes the tap and carries the button's
	/// text.
	/// </summary>
	const string BUY = "PetPanel/BottomAnchor/SetAsActivePetButton/SetAsActivePetLabel";
	const string LEFT = "PetPanel/RightAnchor/Arrows/ArrowLeft";
	const string RIGHT = "PetPanel/RightAnchor/Arrows/ArrowRight";
	const string BACK = "PetPanel/BottomAnchor/CloseButton/CloseButtonIcon";

	/// <summary>
	/// Captured when the instance is built, so Dispose can restore the culture for the tests that
	/// follow.
	/// </summary>
	readonly CultureInfo culture = CultureInfo.CurrentCulture;
	MenuScene scene;
	PlayerDataController pdata { get { return PlayerDataController.instance; } }

	public PetStoreTests()
	{
		// Prices in cash are shown in the device's currency format.
		CultureInfo.CurrentCulture = new CultureInfo("en-US");
	}

	public void Dispose()
	{
		CultureInfo.CurrentCulture = culture;
	}

	// The player opens customization, the pet tab, then the store.
	void Open(int cash, int gold)
	{
		GameStart.NewPlayer();
		pdata.cash = cash;
		pdata.gold = gold;
		scene = new MenuScene();
		scene.OpenCustomization();
		scene.Click("LeftAnchor/ItemMenu/PetTab");
		scene.Click("BottomAnchor/PetStoreButton");
	}

	/// <summary>
	/// Each right-arrow tap moves on by one pet; five taps go from the first pet to the sixth and
	/// last.
	/// </summary>
	void Walk(int steps)
	{
		for (int i = 0; i < steps; i++)
			scene.Click(RIGHT);
	}

	// The store's 3D view, loaded from its asset bundle.
	static GameObject View(string path)
	{
		// The (Clone) suffix is Unity's name for an instantiated prefab; GameObject.Find gives
		// null if the view was never loaded, and the chained call then throws.
		return GameObject.Find("PetManagerView(Clone)").transform.Find(path).gameObject;
	}

	string ButtonLabel { get { return scene.petStore.transform.Find(BUY).GetComponent<UILabel>().text; } }

	[Fact]
	public void BrowseBuyAndGoBack()
	{
		Open(600, 5);
		Assert.True(scene.PetShown(""));
		Assert.True(View("Container").activeSelf);
		// While the store is open, the customization camera is off and the store's own view is
		// shown.
		Assert.False(scene.customization.characterCustomizationViewCamera.enabled);

		// The first pet: stats, no special effect, none owned, its cash price.
		Assert.Equal("Kitty", scene.PetLabel("Name"));
		Assert.Equal(new[] { "2", "0", "0", "0", "2", "0" }, new[] { "Attack", "Defence", "Health", "Stamina", "Loyalty", "Bravery" }
			.Select(s => scene.PetLabel("BonusStat/" + s)));
		Assert.False(scene.PetShown("LeftAnchor/PetDetails/SpecialEffectLabel"));
		Assert.Equal("0", scene.PetLabel("OwnedLabel/Owned"));
		Assert.Equal("$500", scene.PetLabel("Cost/Price"));
		Assert.True(scene.PetShown("LeftAnchor/PetDetails/Cost/CashSprite"));
		Assert.False(scene.PetShown("LeftAnchor/PetDetails/Cost/GoldSprite"));
		Assert.Equal("Buy", ButtonLabel);
		Assert.False(scene.PetShown("RightAnchor/Arrows/ArrowLeft"));
		Assert.True(scene.PetShown("RightAnchor/Arrows/ArrowRight"));

		scene.Click(BUY);
		Assert.Equal("Buy Pet", scene.popup.HeaderText.text);
		Assert.Equal("Buy Kitty for $500", scene.popup.BodyText.text);
		scene.Answer("Yes");
		// The 500 price taken from 600 cash leaves 100; gold is untouched.
		Assert.Equal(100, pdata.cash);
		Assert.Equal(5, pdata.gold);
		Assert.Equal("100", GameObject.Find("Header/Cash").GetComponent<UILabel>().text);
		Assert.Equal(1, pdata.CountSpecificKindOfPetOwned("PT0001"));
		Assert.Equal("1", scene.PetLabel("OwnedLabel/Owned"));
		Assert.True(scene.popup.isShown);
		Assert.Equal("Received Pet", scene.popup.HeaderText.text);
		Assert.Equal("You acquired a new pet!", scene.popup.TitleText.text);
		Assert.Equal("Kitty\nAttack + 2, Loyalty + 2", scene.popup.BodyText.text);
		Assert.Equal("pet_kitty", scene.popup.itemSprite.sprite2D.name);
		// The store's view camera is off while the popup is up and comes back on after OK.
		Assert.False(View("Container/Camera").activeSelf);
		scene.Answer("OK");
		Assert.True(View("Container/Camera").activeSelf);

		// The last pet: priced in gold, with a special effect; no arrow to its right.
		Walk(5);
		Assert.Equal("Parrot", scene.PetLabel("Name"));
		Assert.Equal("20", scene.PetLabel("Cost/Price"));
		Assert.True(scene.PetShown("LeftAnchor/PetDetails/Cost/GoldSprite"));
		Assert.Equal("Spots hidden enemies", scene.PetLabel("SpecialEffectLabel/SpecialEffect"));
		Assert.True(scene.PetShown("RightAnchor/Arrows/ArrowLeft"));
		Assert.False(scene.PetShown("RightAnchor/Arrows/ArrowRight"));

		scene.Click(BACK);
		Assert.False(scene.PetShown(""));
		Assert.False(View("Container").activeSelf);
		Assert.True(scene.customization.characterCustomizationViewCamera.enabled);
		// After the store closes, the bought pet is listed among the customization screen's pet
		// displays.
		Assert.Contains(scene.customization.itemDisplayPets, d => d.pet.id == "PT0001");

		GameStart.Restart();
		Assert.Equal(1, pdata.CountSpecificKindOfPetOwned("PT0001"));
		Assert.Equal(100, pdata.cash);
	}

	[Fact]
	public void APetWithoutAPriceShowsHowItIsUnlocked()
	{
		Open(0, 0);
		scene.Click(RIGHT);
		Assert.Equal("Piggy", scene.PetLabel("Name"));
		// The whole cost block is hidden, not just its price.
		Assert.False(scene.PetShown("LeftAnchor/PetDetails/Cost"));
		Assert.Equal("Unlock", ButtonLabel);

		scene.Click(BUY);
		Assert.Equal("How to Unlock", scene.popup.HeaderText.text);
		Assert.Equal("Win it from the outfit gacha", scene.popup.BodyText.text);
		Assert.False(View("Container/Camera").activeSelf);
		scene.Answer("OK");
		Assert.True(View("Container/Camera").activeSelf);
		Assert.Equal(0, pdata.OwnedPetsCount());
	}

	[Fact]
	public void ShortOfCashSaysCash()
	{
		// One short of the 500 price; plenty of gold does not pay for a cash pet.
		Open(499, 100);
		scene.Click(BUY);
		Assert.Equal("Insufficient Cash", scene.popup.HeaderText.text);
		Assert.Equal("You need $500 Kitty", scene.popup.BodyText.text);
		scene.Answer("OK");
		Assert.Equal(499, pdata.cash);
		Assert.Equal(0, pdata.OwnedPetsCount());
	}

	[Fact]
	public void ShortOfGoldSaysGold()
	{
		// Cash to spare, but one gold short of the last pet's price of 20.
		Open(1000, 19);
		Walk(5);
		scene.Click(BUY);
		Assert.Equal("Insufficient Gold", scene.popup.HeaderText.text);
		Assert.Equal("You need 20Gold Parrot", scene.popup.BodyText.text);
		scene.Answer("OK");
		Assert.Equal(19, pdata.gold);
		Assert.Equal(0, pdata.OwnedPetsCount());
	}

	[Fact]
	public void NoBuysNothing()
	{
		Open(600, 0);
		scene.Click(BUY);
		scene.Answer("No");
		Assert.False(scene.popup.isShown);
		Assert.Equal(600, pdata.cash);
		Assert.Equal(0, pdata.OwnedPetsCount());
	}

	[Fact]
	public void ArrowsWalkBackAndTheListStartsOverOnReopening()
	{
		Open(0, 0);
		// Two steps right and one left land on the second pet; after the store is closed and
		// reopened, the list starts again at the first pet.
		Walk(2);
		scene.Click(LEFT);
		Assert.Equal("Piggy", scene.PetLabel("Name"));
		scene.Click(BACK);
		scene.Click("BottomAnchor/PetStoreButton");
		Assert.Equal("Kitty", scene.PetLabel("Name"));
		Assert.False(scene.PetShown("RightAnchor/Arrows/ArrowLeft"));
	}
}
