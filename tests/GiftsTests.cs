/*
 * Drives the gift flow through GiftsManager and the shared GenericPopupManager singleton. A
 * confirmation popup comes first, then one item popup per set piece, and each is answered by
 * sending OnClick to the popup's OK button. Inventory and the received flag are read back from
 * PlayerDataController. GameStart.Restart then checks what was saved to the same PlayerPrefs file.
 * Each test starts with a new player and a new prefs file, so no earlier grant carries over.
 */
using System;
using UnityEngine;
using Xunit;

// The Mecha Bugman gift, shown on the main menu and answered through the popup's buttons.
public class GiftsTests
{
	/// <summary>
	/// The four set pieces in the order their item popups appear; the names and sprites arrays in
	/// the first test are indexed in step with it.
	/// </summary>
	static readonly string[] SET = { "HG0010", "UB0010", "LB0010", "FG0010" };

	GiftsManager gifts;

	/// <summary>
	/// Read through the singleton on each access, so it is always the popup that BuildPopup made
	/// for the current test.
	/// </summary>
	GenericPopupManager popup { get { return GenericPopupManager.instance; } }

	/// <summary>
	/// Builds the popup and adds the manager, then steps one frame before any test calls into them.
	/// </summary>
	void Open()
	{
		BootScenes.BuildPopup();
		gifts = new GameObject("GiftsManager").AddComponent<GiftsManager>();
		EngineHost.Step();
	}

	// OK as the player taps it, then the frames its closing tween takes.
	void ClickOK()
	{
		popup.okButton.SendMessage("OnClick");
		EngineHost.StepSeconds(0.3f);
	}

	/// <summary>
	/// Counts one item ID in the live player data; after a Restart this reads the reloaded
	/// instance.
	/// </summary>
	int Owned(string itemID)
	{
		return PlayerDataController.instance.GetItemCountInInventory(itemID);
	}

	[Fact]
	public void MechaBugmanGiftAddsTheFourPiecesOnePopupEach()
	{
		GameStart.NewPlayer();
		Open();

		gifts.ShowMechaBugmanSetReceiveConfirmation();
		EngineHost.Step();
		Assert.True(popup.isShown);
		Assert.Equal("RECEIVED GIFT", popup.HeaderText.text);
		Assert.Equal("MECHA BUGMAN SET", popup.TitleText.text);
		Assert.Equal("You have received a free set\nThis can only be received once", popup.BodyText.text);
		Assert.Equal("giftbox", popup.itemSprite.sprite2D.name);
		// The manager reports itself busy while the confirmation waits, yet nothing has been added
		// to the inventory.
		Assert.True(gifts.isReceivingItems);
		Assert.Equal(0, Owned("HG0010"));

		// A bare tap and one frame instead of ClickOK, so the first item popup is checked as soon
		// as it appears.
		popup.okButton.SendMessage("OnClick");
		EngineHost.Step();
		string[] names = { "Mecha Bugman Cowl", "Mecha Bugman Suit", "Mecha Bugman Pants", "Mecha Bugman Boots" };
		string[] sprites = { "night_cowl_icon", "night_suit_icon", "night_pants_icon", "night_boots_icon" };
		// Each OK brings up the next piece; the popup stays shown and the manager stays busy until
		// the fourth is answered.
		for (int i = 0; i < SET.Length; i++)
		{
			Assert.True(popup.isShown);
			Assert.Equal("RECEIVED ITEM", popup.HeaderText.text);
			Assert.Equal(names[i], popup.TitleText.text);
			Assert.Equal(sprites[i], popup.itemSprite.sprite2D.name);
			Assert.True(gifts.isReceivingItems);
			ClickOK();
		}
		Assert.False(popup.isShown);
		Assert.False(gifts.isReceivingItems);
		foreach (string id in SET)
			Assert.Equal(1, Owned(id));
		Assert.True(gifts.didReceiveMechaBugmanSet);

		// A relaunch over the same prefs file shows that the four pieces and the flag were saved,
		// not only held in memory.
		GameStart.Restart();
		foreach (string id in SET)
			Assert.Equal(1, Owned(id));
		Assert.True(PlayerDataController.instance.didReceiveMechaBugmanSet);
	}

	[Fact]
	public void ItemPopupListsOnlyNonZeroStatsAndTheSet()
	{
		GameStart.NewPlayer();
		Open();
		gifts.ShowMechaBugmanSetReceiveConfirmation();
		// One frame after the confirmation's OK puts the first piece's item popup up.
		popup.okButton.SendMessage("OnClick");
		EngineHost.Step();

		// HG0010: attack 5, health 20, critical 5, no effect, untranslated set name.
		Assert.Equal("Attack + 5\nHealth + 20\nCritical Chance + 5\nSet: Mecha Bugman Set", popup.BodyText.text);
		ClickOK();
		// UB0010 has no critical chance.
		Assert.Equal("Attack + 5\nHealth + 40\nSet: Mecha Bugman Set", popup.BodyText.text);
		ClickOK();
		// LB0010 has no attack either.
		Assert.Equal("Health + 30\nSet: Mecha Bugman Set", popup.BodyText.text);
	}

	[Fact]
	public void NothingIsGrantedUntilOK()
	{
		GameStart.NewPlayer();
		Open();
		gifts.ShowMechaBugmanSetReceiveConfirmation();
		// A full second passes with the confirmation left unanswered.
		EngineHost.StepSeconds(1f);

		Assert.True(gifts.isReceivingItems);
		Assert.False(gifts.didReceiveMechaBugmanSet);
		// Restart drops anything held only in memory, so a grant saved before OK would still show
		// after it.
		GameStart.Restart();
		Assert.Equal(0, Owned("HG0010"));
		Assert.False(PlayerDataController.instance.didReceiveMechaBugmanSet);
	}
}
