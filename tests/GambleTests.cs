/*
 * Builds the main menu and the gamble table by hand, then plays the high/low card game through its
 * buttons and checks gold, the winnings, bet and reward labels, the popups and where the menu
 * characters stand. BuildMainMenu must run first: it sets the gold, creates three menu characters
 * and wires every label, button, card and table spot into the managers. Bet and Guess wait on the
 * UI instead of fixed times: a bet is dealt once the High button's collider is enabled, a guess is
 * settled once the bet/take-winnings button is back. Cards are not seeded, so assertions follow
 * whatever outcome Guess reports.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The high/low card gamble opened from the main menu.
public class GambleTests
{
	GambleHighLowManager gamble;
	GamblePopupManager popup;
	HeaderScript header;
	UIButton openButton, betButton, takeWinButton, highButton, lowButton, quitButton, okButton, yesButton, noButton;
	List<GameObject> characters = new List<GameObject>();

	/// <summary>
	/// One table spot per menu character; character i goes to index i.
	/// </summary>
	static readonly Vector3[] TablePositions = { new Vector3(0, 0, 5), new Vector3(1, 0, 5), new Vector3(2, 0, 5) };

	// The main menu with its shade, header, characters and popup, and the gamble table, as the
	// main-menu scene holds them.
	void BuildMainMenu(int gold)
	{
		GameStart.NewPlayer();
		PlayerDataController.instance.gold = gold;

		Transform shadeRoot = UiTest.Obj("GachaManager").transform;
		UiTest.Obj("Background", UiTest.Obj("CenterAnchor", shadeRoot).transform);

		header = UiTest.Add<HeaderScript>("Header", null);
		header.goldLabel = UiTest.Add<UILabel>("GoldLabel", header.transform);
		header.cashLabel = UiTest.Add<UILabel>("CashLabel", header.transform);

		MainMenuManager menu = UiTest.Add<MainMenuManager>("MainMenuManager", null);
		for (int i = 0; i < 3; i++)
		{
			GameObject character = UiTest.Obj("Character" + i);
			character.AddComponent<Animator>();
			// Characters stand 3 units apart, so character 1 starts at (3, 0, 0) and must return
			// there after the table closes.
			character.transform.position = new Vector3(i * 3, 0, 0);
			MainMenuManager.MainMenuCharacter mmc = new MainMenuManager.MainMenuCharacter();
			mmc.gameObject = character;
			mmc.mainMenuPos = character.transform.position;
			mmc.mainMenuRot = Quaternion.identity;
			menu.mainMenuCharacters.Add(mmc);
			characters.Add(character);
		}

		popup = UiTest.Add<GamblePopupManager>("GamblePopup", null);
		popup.backgroundSprite = UiTest.Obj("Shade", popup.transform, false);
		popup.popupPanel = UiTest.Obj("Panel", popup.transform, false).transform;
		popup.popupHeaderSprite = UiTest.Add<UI2DSprite>("HeaderSprite", popup.popupPanel);
		popup.popupHeaderLineSprite = UiTest.Add<UI2DSprite>("HeaderLine", popup.popupPanel);
		popup.HeaderText = UiTest.Add<UILabel>("HeaderText", popup.popupPanel);
		popup.BodyText = UiTest.Add<UILabel>("BodyText", popup.popupPanel);
		okButton = UiTest.Button("OKButton", popup.popupPanel, popup.OnClickOK);
		popup.okButton = okButton.gameObject;
		popup.yesNoButton = UiTest.Obj("YesNoButton", popup.popupPanel);
		yesButton = UiTest.Button("YesButton", popup.yesNoButton.transform, popup.OnClickYes);
		noButton = UiTest.Button("NoButton", popup.yesNoButton.transform, popup.OnClickNo);
		popup.yesNoButtonYesLabel = UiTest.Add<UILabel>("Label", yesButton.transform);
		popup.yesNoButtonNoLabel = UiTest.Add<UILabel>("Label", noButton.transform);

		gamble = UiTest.Add<GambleHighLowManager>("GambleHighLowManager", null);
		gamble.nguiRoot = UiTest.Obj("GambleUI", null, false);
		Transform ui = gamble.nguiRoot.transform;
		gamble.currentGoldLabel = UiTest.Add<UILabel>("CurrentGold", ui);
		gamble.winningsLabel = UiTest.Add<UILabel>("Winnings", ui);
		gamble.betLabel = UiTest.Add<UILabel>("Bet", ui);
		gamble.rewardLabel = UiTest.Add<UILabel>("Reward", ui);
		gamble.resultLabel = UiTest.Add<UILabel>("Result", ui);
		gamble.betTakeWinButton = UiTest.Obj("BetTakeWinButton", ui);
		betButton = UiTest.Button("BetButton", gamble.betTakeWinButton.transform, gamble.OnClickBet);
		takeWinButton = UiTest.Button("TakeWinButton", gamble.betTakeWinButton.transform, gamble.OnClickTakeWinnings);
		gamble.betTakeWinButtonLabel = UiTest.Add<UILabel>("Label", takeWinButton.transform);
		gamble.highLowButton = UiTest.Obj("HighLowButton", ui);
		highButton = UiTest.Button("HighButton", gamble.highLowButton.transform, gamble.OnClickHigh);
		lowButton = UiTest.Button("LowButton", gamble.highLowButton.transform, gamble.OnClickLow);
		gamble.highButtonCollider = highButton.GetComponent<Collider>();
		gamble.lowButtonCollider = lowButton.GetComponent<Collider>();
		quitButton = UiTest.Button("QuitButton", ui, gamble.OnClickQuitGamble);
		gamble.cardContainer = UiTest.Add<UIWidget>("Cards", ui, false);
		gamble.cardRevealed = Card("CardRevealed", gamble.cardContainer.transform);
		gamble.cardHidden = Card("CardHidden", gamble.cardContainer.transform);

		gamble.scene = UiTest.Obj("GambleTable", null, false);
		gamble.cardRevealed3D = Card3D("CardRevealed3D", gamble.scene.transform);
		gamble.cardHidden3D = Card3D("CardHidden3D", gamble.scene.transform);

		gamble.playerTablePositions = TablePositions;
		// Rotations and animations match the table spots by index: character 1 gets 180 degrees
		// and Laugh.
		gamble.playerTableRotations = new Vector3[] { new Vector3(0, 90, 0), new Vector3(0, 180, 0), new Vector3(0, 270, 0) };
		gamble.playerTableAnimations = new MainMenuManager.CharacterAnimationType[] {
			MainMenuManager.CharacterAnimationType.Cheer, MainMenuManager.CharacterAnimationType.Laugh, MainMenuManager.CharacterAnimationType.Taunt };

		openButton = UiTest.Button("GambleButton", null, gamble.Show);
		EngineHost.Step(1);
	}

	static PlayingCard Card(string name, Transform parent)
	{
		PlayingCard card = UiTest.Add<PlayingCard>(name, parent);
		card.cardSprite = card.gameObject.AddComponent<UI2DSprite>();
		card.cardContents = UiTest.Obj("Contents", card.transform, false);
		card.labelTop = UiTest.Add<UILabel>("Top", card.cardContents.transform);
		card.labelMain = UiTest.Add<UILabel>("Main", card.cardContents.transform);
		card.labelBot = UiTest.Add<UILabel>("Bot", card.cardContents.transform);
		card.cardLabel = UiTest.Add<UILabel>("Name", card.transform, false);
		return card;
	}

	static PlayingCard3D Card3D(string name, Transform parent)
	{
		PlayingCard3D card = UiTest.Add<PlayingCard3D>(name, parent);
		card.labelTop = UiTest.Add<TextMesh>("Top", card.transform);
		card.labelMain = UiTest.Add<TextMesh>("Main", card.transform);
		card.labelBot = UiTest.Add<TextMesh>("Bot", card.transform);
		card.deckPos = new Vector3(0, 0, 2);
		card.dealedPos = new Vector3(0, 0, 0);
		return card;
	}

	// Bets and waits until the first card is turned and High/Low take taps.
	void Bet()
	{
		UiTest.Click(betButton);
		// Fails if the first card is not dealt within 600 engine steps.
		Assert.True(EngineHost.RunUntil(() => highButton.GetComponent<Collider>().enabled, 600));
	}

	// Guesses, waits for the hidden card and the result, and tells whether the guess was right.
	bool Guess(bool high)
	{
		int revealed = gamble.cardRevealed.GetCardValue();
		UiTest.Click(high ? highButton : lowButton);
		Assert.True(EngineHost.RunUntil(() => gamble.betTakeWinButton.activeSelf, 600));
		int hidden = gamble.cardHidden.GetCardValue();
		// The two cards never tie, so a guess is always either right or wrong.
		Assert.NotEqual(revealed, hidden);
		Assert.True(gamble.cardHidden.cardContents.activeSelf);
		// Right means High with a bigger hidden card or Low with a smaller one; for example
		// revealed 5, High, hidden 9 returns true.
		return high ? hidden > revealed : hidden < revealed;
	}

	bool GuessWell()
	{
		// Bets that a card of 7 or lower rises and a higher card falls.
		return Guess(gamble.cardRevealed.GetCardValue() <= 7);
	}

	void Open()
	{
		UiTest.Click(openButton);
		EngineHost.Step(1);
	}

	void WinARound()
	{
		// Keeps betting until a guess is right; that win is always at stake 1, either the first
		// bet or the first after a loss, so it leaves winnings 2 and the next stake 2.
		while (true)
		{
			Bet();
			if (GuessWell())
				return;
		}
	}

	[Fact]
	public void PlayerBetsGuessesAndTakesWinnings()
	{
		BuildMainMenu(10);
		Open();

		Assert.True(gamble.nguiRoot.activeSelf);
		Assert.True(UiTest.SfxPlaying("Gamble"));
		Assert.Equal("10", gamble.currentGoldLabel.text);
		Assert.Equal("1", gamble.betLabel.text);
		Assert.Equal("2", gamble.rewardLabel.text);
		Assert.Equal("0", gamble.winningsLabel.text);
		Assert.Equal("Cancel", gamble.betTakeWinButtonLabel.text);
		Assert.Equal(TablePositions[1], characters[1].transform.position);
		Assert.Equal((int)MainMenuManager.CharacterAnimationType.Laugh, characters[1].GetComponent<Animator>().GetInteger("animIndex"));

		Bet();
		// The 1 gold stake comes off the 10 as soon as the bet is placed.
		Assert.Equal(9, PlayerDataController.instance.gold);
		Assert.Equal("9", gamble.currentGoldLabel.text);
		int revealed = gamble.cardRevealed.GetCardValue();
		// The first card is between 4 and 10, and only it is face up before the guess.
		Assert.InRange(revealed, 4, 10);
		Assert.True(gamble.cardRevealed.cardContents.activeSelf);
		Assert.False(gamble.cardHidden.cardContents.activeSelf);

		bool won = GuessWell();
		// A win pays twice the stake of 1.
		int winnings = won ? 2 : 0;
		Assert.Equal(winnings.ToString(), gamble.winningsLabel.text);
		Assert.Equal(won ? "Win" : "Lose", gamble.resultLabel.text);
		Assert.Equal(won ? "Take Winnings" : "Cancel", gamble.betTakeWinButtonLabel.text);

		UiTest.Click(takeWinButton);
		EngineHost.Step(1);
		// Taking winnings adds them to gold and closes both the table UI and the table scene.
		Assert.Equal(9 + winnings, PlayerDataController.instance.gold);
		Assert.False(gamble.nguiRoot.activeSelf);
		Assert.False(gamble.scene.activeSelf);
		Assert.Equal((9 + winnings).ToString(), header.goldLabel.text);
		// Character 1 returns to its menu spot and idles, and menu focus stays blocked until about
		// 0.6 s later.
		Assert.Equal(new Vector3(3, 0, 0), characters[1].transform.position);
		Assert.Equal((int)MainMenuManager.CharacterAnimationType.Idle, characters[1].GetComponent<Animator>().GetInteger("animIndex"));
		Assert.False(MainMenuManager.instance.canSetFocus);
		EngineHost.StepSeconds(0.6f);
		Assert.True(MainMenuManager.instance.canSetFocus);
	}

	[Fact]
	public void BetWithTooLittleGoldShowsPopupAndDealsNothing()
	{
		BuildMainMenu(0);
		Open();
		// Sound effects are off, so the cash sound must not play.
		PlayerDataController.instance.sfxState = false;

		UiTest.Click(betButton);
		Assert.False(UiTest.SfxPlaying("Cash pick-up large"));
		EngineHost.StepSeconds(0.5f);
		Assert.True(popup.isShown);
		Assert.Equal("Insufficient Gold", popup.HeaderText.text);
		// After 0.5 s the popup is up; no gold was taken and no cards are out.
		Assert.Equal("You need 1 gold to bet.", popup.BodyText.text);
		Assert.True(popup.okButton.activeSelf);
		Assert.Equal(0, PlayerDataController.instance.gold);
		Assert.False(gamble.highLowButton.activeSelf);
		Assert.False(gamble.cardContainer.gameObject.activeSelf);

		UiTest.Click(okButton);
		EngineHost.StepSeconds(0.5f);
		Assert.False(popup.isShown);
		Assert.False(popup.popupPanel.gameObject.activeSelf);
	}

	[Fact]
	public void WinsRaiseTheStakeLossesResetItAndStakesComeFromWinnings()
	{
		BuildMainMenu(20);
		Open();

		// A model kept beside the real table: a stake is paid from winnings when they cover it,
		// else from gold; a win adds twice the stake and raises it by 1, a loss clears winnings
		// and resets the stake to 1.
		int gold = 20, winnings = 0, stake = 1;
		int fromWinnings = 0, losses = 0;
		for (int round = 0; round < 8; round++)
		{
			// Worked example: round 0 pays 1 from gold (20 to 19); a win leaves winnings 2 and
			// stake 2, so round 1 pays from winnings (2 to 0) and gold stays 19.
			if (winnings >= stake) { winnings -= stake; fromWinnings++; }
			else gold -= stake;
			Bet();
			Assert.Equal(gold, PlayerDataController.instance.gold);
			Assert.Equal(winnings.ToString(), gamble.winningsLabel.text);

			// Low on rounds 0, 3 and 6 and High on the rest, so both outcomes are likely over
			// eight rounds.
			if (Guess(round % 3 != 0))
			{
				winnings += stake * 2;
				stake++;
			}
			else
			{
				winnings = 0;
				stake = 1;
				losses++;
			}
			Assert.Equal(winnings.ToString("n0"), gamble.winningsLabel.text);
			Assert.Equal(stake.ToString("n0"), gamble.betLabel.text);
			// The reward shown is always twice the next stake.
			Assert.Equal((stake * 2).ToString("n0"), gamble.rewardLabel.text);
		}
		// The run counts only if it covered both a stake paid from winnings and a loss.
		Assert.True(fromWinnings > 0 && losses > 0);
	}

	[Fact]
	public void QuitPaysOutOnceThePopupHasClosed()
	{
		BuildMainMenu(10);
		Open();
		WinARound();
		int gold = PlayerDataController.instance.gold;
		// Winnings here stay small, so the n0-formatted label parses as a plain number.
		int winnings = int.Parse(gamble.winningsLabel.text);

		UiTest.Click(quitButton);
		EngineHost.StepSeconds(0.5f);
		Assert.Equal("Exit", popup.HeaderText.text);
		Assert.Equal("Leave the table and take your winnings?", popup.BodyText.text);
		UiTest.Click(noButton);
		EngineHost.StepSeconds(0.5f);
		Assert.False(popup.isShown);
		Assert.True(gamble.nguiRoot.activeSelf);
		Assert.Equal(gold, PlayerDataController.instance.gold);

		UiTest.Click(quitButton);
		EngineHost.Step(1);
		UiTest.Click(yesButton);
		// Yes does not pay at once; the gold rises only once the popup has closed.
		Assert.Equal(gold, PlayerDataController.instance.gold);
		EngineHost.StepSeconds(0.5f);
		Assert.False(popup.isShown);
		Assert.Equal(gold + winnings, PlayerDataController.instance.gold);
		Assert.False(gamble.nguiRoot.activeSelf);
	}

	[Fact]
	public void QuitMidBetDropsTheWinnings()
	{
		BuildMainMenu(10);
		Open();
		WinARound();
		int gold = PlayerDataController.instance.gold;

		// After WinARound the stake is 2 and winnings are 2, so this bet is paid from winnings and
		// gold does not change.
		UiTest.Click(betButton);
		EngineHost.StepSeconds(1f);
		UiTest.Click(quitButton);
		EngineHost.StepSeconds(0.5f);
		Assert.Equal("Quit now and lose this bet and your winnings?", popup.BodyText.text);
		UiTest.Click(yesButton);
		EngineHost.StepSeconds(1f);
		// Quitting mid-bet returns neither the stake nor the winnings, so gold is exactly where it
		// was before this bet.
		Assert.Equal(gold, PlayerDataController.instance.gold);
		Assert.False(gamble.nguiRoot.activeSelf);
	}
}
