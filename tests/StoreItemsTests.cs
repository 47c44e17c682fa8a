/*
 * Builds store items in code, each with its collider, sprites and labels, clicks them as NGUI
 * would, and checks gold, cash and purchase grants both in memory and after reloading the saved
 * PlayerPrefs. The constructor gives every test a new player, a header whose labels show the
 * totals, and the generic popup. Item fills the fields every StoreItem needs, and the Gold,
 * Levels, Moves and Headgear helpers add each kind's own fields and product ID. In-app purchases
 * are checked both left unpaid and after UnityStoreKit.Instance.CompletePendingPurchase.
 */
using UnityEngine;
using Xunit;

// Store items, driven as the player does: the store's buttons get NGUI's OnClick, frames step,
// and purchases reach the billing stand-in, which answers unpaid unless a test completes one.
public class StoreItemsTests
{
	private readonly HeaderScript header;
	private readonly GenericPopupManager popup;

	public StoreItemsTests()
	{
		GameStart.NewPlayer();
		header = new GameObject("Header").AddComponent<HeaderScript>();
		header.goldLabel = UiTest.Add<UILabel>("Gold", header.transform);
		header.cashLabel = UiTest.Add<UILabel>("Cash", header.transform);
		BootScenes.BuildPopup();
		// Found by type rather than kept from BuildPopup; the tests read its shown state and its
		// header and body texts.
		popup = (GenericPopupManager)UnityEngine.Object.FindObjectOfType(typeof(GenericPopupManager));
	}

	/// <summary>
	/// Adds the collider and root sprite that disabling switches off and greys, then the sprite and
	/// the value and cost labels that every item shows.
	/// </summary>
	private static T Item<T>(string name) where T : StoreItem
	{
		GameObject go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<UI2DSprite>();
		T item = go.AddComponent<T>();
		item.itemSprite = UiTest.Add<UI2DSprite>("Sprite", go.transform);
		item.valueLabel = UiTest.Add<UILabel>("Value", go.transform);
		item.costLabel = UiTest.Add<UILabel>("Cost", go.transform);
		return item;
	}

	private static StoreItemGold Gold(int value)
	{
		StoreItemGold gold = Item<StoreItemGold>("Gold");
		// All gold items share this product ID, and its price label is expected to read $0.99.
		gold.iapID = "gold_1000";
		gold.value = value;
		gold.saleLabel = UiTest.Add<UILabel>("Sale", gold.transform);
		return gold;
	}

	private static StoreItemLevels Levels()
	{
		StoreItemLevels levels = Item<StoreItemLevels>("Levels");
		levels.iapID = "level_pack";
		levels.titleLabel = UiTest.Add<UILabel>("Title", levels.transform);
		levels.additionalPlayerLevels = 3;
		levels.additionalCharacterLevels = 2;
		return levels;
	}

	private static StoreItemMoves Moves()
	{
		StoreItemMoves moves = Item<StoreItemMoves>("Moves");
		moves.iapID = "moves_pack";
		moves.titleLabel = UiTest.Add<UILabel>("Title", moves.transform);
		return moves;
	}

	private static StoreItemHeadgearGacha Headgear()
	{
		StoreItemHeadgearGacha gacha = Item<StoreItemHeadgearGacha>("Headgear");
		gacha.iapID = "headgear_gacha";
		gacha.titleLabel = UiTest.Add<UILabel>("Title", gacha.transform);
		// One random headgear ID is enough; the purchase test checks that this ID ends up in the
		// inventory.
		gacha.headgearIDsForGacha.Add(ItemListingData.instance.GetRandomItem(ItemType.Headgear).id);
		return gacha;
	}

	/// <summary>Reads the saved values back from the PlayerPrefs file (setting the file reads it again), as a new session would.</summary>
	private PlayerDataController Reloaded()
	{
		// Clearing the instance makes the next access build a controller from the reloaded values,
		// so only grants that were saved show in the result.
		EngineHost.PlayerPrefsPath = EngineHost.PlayerPrefsPath;
		PlayerDataController.instance = null;
		return PlayerDataController.instance;
	}

	[Fact]
	public void StoreShowsPricesTradesGoldAndGrantsOnlyPaidPurchases()
	{
		PlayerDataController.instance.gold = 30;
		StoreItemCash cash = Item<StoreItemCash>("Cash");
		cash.goldCost = 10;
		cash.cashAmount = 500;
		StoreItemGold gold = Gold(100);
		// One step before asserting, so the items have run a frame.
		EngineHost.Step(1);

		Assert.Equal("$0.99", gold.costLabel.text);

		// 10 gold buys 500 cash, so 30 gold becomes 20 and the header's cash label shows 500.
		UiTest.Click(cash);
		Assert.Equal(20, PlayerDataController.instance.gold);
		Assert.Equal(500, PlayerDataController.instance.cash);
		Assert.Equal("500", header.cashLabel.text);

		// Without a completion the gold purchase grants nothing, even after two steps.
		UiTest.Click(gold);
		EngineHost.Step(2);
		Assert.Equal(20, PlayerDataController.instance.gold);

		// Completing the pending purchase adds 100 to the 20 gold, and the saved value reads 120.
		UiTest.Click(gold);
		UnityStoreKit.Instance.CompletePendingPurchase();
		Assert.Equal(120, Reloaded().gold);
		Assert.Equal("120", header.goldLabel.text);
	}

	[Fact]
	public void DisablingGreysTheItemAndSwitchesOffItsCollider()
	{
		StoreItemCash cash = Item<StoreItemCash>("Cash");
		StoreItemLevels levels = Levels();
		EngineHost.Step(1);

		// Disabling turns off the collider and greys every widget. Enabling restores white, except
		// for the levels title, which returns to yellow.
		cash.isEnabled = false;
		levels.isEnabled = false;
		Assert.False(cash.GetComponent<BoxCollider>().enabled);
		Assert.Equal(Color.gray, cash.costLabel.color);
		Assert.Equal(Color.gray, cash.valueLabel.color);
		Assert.Equal(Color.gray, cash.itemSprite.color);
		Assert.Equal(Color.gray, cash.GetComponent<UI2DSprite>().color);
		Assert.Equal(Color.gray, levels.titleLabel.color);

		cash.isEnabled = true;
		levels.isEnabled = true;
		Assert.True(cash.GetComponent<BoxCollider>().enabled);
		Assert.Equal(Color.white, cash.costLabel.color);
		Assert.Equal(Color.white, cash.GetComponent<UI2DSprite>().color);
		Assert.Equal(Color.white, levels.valueLabel.color);
		Assert.Equal(Color.yellow, levels.titleLabel.color);
	}

	[Fact]
	public void GoldOnSaleShowsTheBonusAndGrantsIt()
	{
		PromotionManager.currentPromotion = new PromotionManager.Promotion();
		PromotionManager.currentPromotion.saleBonus = 0.25f;
		StoreItemGold gold = Gold(1000);
		EngineHost.Step(1);

		// A 0.25 bonus on 1000 shows 1250 and the label "+25% MORE". The purchase then grants
		// 1250, and turning the sale off shows 1000 again.
		gold.EnableSale(true);
		Assert.Equal("1250", gold.valueLabel.text);
		Assert.Equal("+25% MORE", gold.saleLabel.text);
		Assert.True(gold.saleLabel.gameObject.activeSelf);

		int before = PlayerDataController.instance.gold;
		UiTest.Click(gold);
		UnityStoreKit.Instance.CompletePendingPurchase();
		Assert.Equal(before + 1250, Reloaded().gold);

		gold.EnableSale(false);
		Assert.Equal("1000", gold.valueLabel.text);
		Assert.False(gold.saleLabel.gameObject.activeSelf);
	}

	[Fact]
	public void GoldToCashIsRefusedWithAPopupWhenGoldIsShort()
	{
		PlayerDataController.instance.gold = 5;
		StoreItemCash cash = Item<StoreItemCash>("Cash");
		cash.goldCost = 10;
		cash.cashAmount = 500;
		EngineHost.Step(1);

		// With 5 gold against a cost of 10, the popup names the cost and neither total changes.
		UiTest.Click(cash);
		EngineHost.Step(30);

		Assert.True(popup.isShown);
		Assert.Contains("10", popup.BodyText.text);
		Assert.Equal(5, PlayerDataController.instance.gold);
		Assert.Equal(0, PlayerDataController.instance.cash);
	}

	[Fact]
	public void FreeCashIsGrantedAndSaved()
	{
		StoreItemFreeCash free = Item<StoreItemFreeCash>("FreeCash");
		free.cashAmount = 50;
		EngineHost.Step(1);

		// Free cash needs no purchase; the 50 is granted and saved at once.
		UiTest.Click(free);

		Assert.Equal(50, Reloaded().cash);
		Assert.Equal("50", header.cashLabel.text);
	}

	[Fact]
	public void EveryInAppPurchaseIsRefusedAndGrantsNothing()
	{
		StoreItemGold gold = Gold(100);
		StoreItemLevels levels = Levels();
		StoreItemMoves moves = Moves();
		StoreItemHeadgearGacha gacha = Headgear();
		EngineHost.Step(1);
		int goldBefore = PlayerDataController.instance.gold;

		// All four purchases are started, and only then is one completion given. After reloading,
		// no kind of grant is found.
		foreach (StoreItem item in new StoreItem[] { gold, levels, moves, gacha })
		{
			UiTest.Click(item);
			EngineHost.Step(1);
		}
		UnityStoreKit.Instance.CompletePendingPurchase();

		PlayerDataController pdata = Reloaded();
		Assert.Equal(goldBefore, pdata.gold);
		Assert.Equal(0, pdata.bonusPlayerLevels);
		Assert.Equal(0, pdata.bonusCharacterLevels);
		Assert.Equal(0, pdata.iapUnlockedMovesCount);
		Assert.Empty(pdata.inventory);
	}

	[Fact]
	public void PaidLevelMovesAndHeadgearPurchasesAreGrantedAndSaved()
	{
		StoreItemLevels levels = Levels();
		StoreItemMoves moves = Moves();
		StoreItemHeadgearGacha gacha = Headgear();
		EngineHost.Step(1);

		// Here each purchase is completed before the next starts. The results are 3 player levels,
		// 2 character levels, 5 unlocked moves and the gacha headgear in the inventory.
		foreach (StoreItem item in new StoreItem[] { levels, moves, gacha })
		{
			UiTest.Click(item);
			UnityStoreKit.Instance.CompletePendingPurchase();
		}

		Assert.True(popup.isShown);
		PlayerDataController pdata = Reloaded();
		Assert.Equal(3, pdata.bonusPlayerLevels);
		Assert.Equal(2, pdata.bonusCharacterLevels);
		Assert.Equal(5, pdata.iapUnlockedMovesCount);
		Assert.Contains(gacha.headgearIDsForGacha[0], pdata.inventory.Values);
	}

	[Fact]
	public void MovesItemShowsItsNoticeWhenAllMovesAreUnlocked()
	{
		// With 10 moves unlocked, the label's own text is replaced by the notice after one step.
		PlayerDataController.instance.iapUnlockedMovesCount = 10;
		StoreItemMoves moves = Moves();
		moves.valueLabel.text = "5 moves";
		EngineHost.Step(1);

		Assert.Equal("All moves\nhas been unlocked", moves.valueLabel.text);
	}
}
