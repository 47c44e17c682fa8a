/*
 * Runs a high-low card gamble on top of the main menu. Show seats up to three menu characters at
 * the table and resets the stake. Each bet deals a face-up card and a hidden card, and the player
 * guesses whether the hidden card is higher or lower. Control passes from button handlers into
 * coroutines: OnClickBet → Bet → DealCards, then OnClickHigh or OnClickLow → High or Low →
 * RevealHiddenCard, then the hidden card's flip callback → CheckResult → Win or Lose. The stake,
 * the running winnings and the button states are shared fields, and Hide or OnClickTakeWinnings
 * ends the session. Show must run before Hide, because mainMenuShade is only looked up in Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GambleHighLowManager : MonoBehaviour
{
	const int MAX_TABLE_PLAYERS = 3;
	readonly float INITIAL_CHANCE_OF_WINNING = 0.5f;
	readonly float LOWEST_CHANCE_OF_WINNING = 0.2f;

	public GameObject nguiRoot;
	public GameObject scene;

	public UI2DSprite blackScreen;
	public GameObject blackScreenGlitch;

	public UILabel currentGoldLabel;
	public UILabel winningsLabel;
	public UILabel betLabel;
	public UILabel rewardLabel;
	public UILabel resultLabel;
	public UILabel betTakeWinButtonLabel;

	public GameObject betTakeWinButton;
	public GameObject highLowButton;

	public Collider highButtonCollider;
	public Collider lowButtonCollider;

	public UIWidget cardContainer;
	public PlayingCard cardRevealed;
	public PlayingCard cardHidden;

	public PlayingCard3D cardRevealed3D;
	public PlayingCard3D cardHidden3D;

	//Main Menu
	GameObject mainMenuShade;

	/// <summary>
	/// True until the first bet of a session is dealt; while it is true, DealCards fades the card
	/// container in instead of clearing old cards.
	/// </summary>
	bool isFirstBet;
	/// <summary>
	/// Set by High or Low and read by CheckResult to pick which comparison counts as a win.
	/// </summary>
	bool betIsHigh;

	/// <summary>
	/// Stake for the next bet; it starts at 1, rises by 1 on each win and drops back to 1 on a
	/// loss.
	/// </summary>
	int goldBet;
	/// <summary>
	/// Always twice goldBet, because Show, Win and Lose all set it that way; Win adds it to
	/// totalGoldWinnings.
	/// </summary>
	int goldReward;
	int totalCashWinnings;
	/// <summary>
	/// Gold won this session that has not been paid out; later bets are taken from it first, and
	/// only OnClickTakeWinnings adds it to the player's gold.
	/// </summary>
	int totalGoldWinnings;
	float chanceOfWinning;

	/// <summary>
	/// True from a placed bet until CheckResult finishes; quitting while it is set forfeits the
	/// stake, which Bet has already taken.
	/// </summary>
	bool isBetting = false;

	/// <summary>
	/// Set only by the quit popup's Yes button, so the popup's close callback, which also runs
	/// after No, can tell whether to leave.
	/// </summary>
	bool willQuitGamble = false;

	/// <summary>
	/// Seat poses are indexed by character order in MainMenuManager's list, so entry i is used for
	/// character i.
	/// </summary>
	public Vector3[] playerTablePositions = new Vector3[MAX_TABLE_PLAYERS];
	public Vector3[] playerTableRotations = new Vector3[MAX_TABLE_PLAYERS];

	public MainMenuManager.CharacterAnimationType[] playerTableAnimations = new MainMenuManager.CharacterAnimationType[MAX_TABLE_PLAYERS];

	/// <summary>
	/// After Show this refers to the same list MainMenuManager exposes, so
	/// ReturnCharactersToMainMenu acts on exactly the characters that were moved.
	/// </summary>
	List<MainMenuManager.MainMenuCharacter> mainMenuChars = new List<MainMenuManager.MainMenuCharacter> ();


	/// <summary>
	/// Starts a fresh session: it blocks main menu focus, shows the gamble UI, and resets the stake
	/// to 1 gold with a reward of 2 and zero winnings; only the bet button is shown, labelled
	/// Cancel.
	/// </summary>
	public void Show()
	{
		MainMenuManager.instance.canSetFocus = false;
		
		AudioManager.instance.play_sfx ("Audio/SFX2.0/Gamble", Vector3.zero, 1f);

		mainMenuShade = GameObject.Find ("GachaManager/CenterAnchor/Background");
		mainMenuShade.gameObject.SetActive (true);

		nguiRoot.SetActive (true);
		scene.SetActive (true);

		MoveCharactersToTable ();

		highLowButton.SetActive (false);

		betTakeWinButton.SetActive (true);
		betTakeWinButtonLabel.text = Localization.Get ("Cancel");

		isFirstBet = true;
		isBetting = false;

		goldBet = 1;
		goldReward = goldBet * 2;
		totalCashWinnings = 0;
		totalGoldWinnings = 0;

		currentGoldLabel.text = PlayerDataController.instance.gold.ToString();
		winningsLabel.text = totalGoldWinnings.ToString ();
		betLabel.text = goldBet.ToString();
		rewardLabel.text = goldReward.ToString();
	}

	public void Hide()
	{
		// Stopping before starting by name means repeated calls never run two teardown passes at
		// once.
		StopCoroutine ("HideCoroutine");
		StartCoroutine ("HideCoroutine");
	}

	private IEnumerator HideCoroutine()
	{
		cardHidden.ResetCard ();
		cardRevealed.ResetCard ();
		cardContainer.gameObject.SetActive(false);

		cardHidden3D.ResetCard ();
		cardRevealed3D.ResetCard ();

		nguiRoot.SetActive (false);
		scene.SetActive (false);

		mainMenuShade.gameObject.SetActive (false);

		HeaderScript.instance.UpdateHeaderDisplay ();

		ReturnCharactersToMainMenu ();

		// Main menu focus stays blocked for half a second after the gamble closes.
		yield return new WaitForSeconds(0.5f);

		MainMenuManager.instance.canSetFocus = true;
	}

	/// <summary>
	/// On the first bet it fades the card container in over 0.5s; otherwise it waits for ClearCards
	/// to put both cards back. It then picks the face-up value, deals the two 3D cards 0.2s apart,
	/// flips the face-up card and enables High and Low 1.5s later, until which point both colliders
	/// stay disabled as Bet left them.
	/// </summary>
	private IEnumerator DealCards()
	{
		if (isFirstBet) 
		{
			isFirstBet = false;

			cardContainer.gameObject.SetActive(true);
			cardContainer.alpha = 0;
			TweenAlpha.Begin(cardContainer.gameObject, 0.5f, 1);
			yield return new WaitForSeconds(0.6f);
		}
		else 
		{
			StopCoroutine ("ClearCards");
			// Yielding on the started coroutine makes the deal wait for the whole ClearCards
			// sequence, which takes 2 seconds.
			yield return StartCoroutine ("ClearCards");
		}
		
		SetRevealedCardValue ();

		cardRevealed3D.Deal ();
		yield return new WaitForSeconds (0.2f);
		cardHidden3D.Deal ();

		yield return new WaitForSeconds(0.8f);
		RevealRevealedCard ();
		yield return new WaitForSeconds(1.5f);

		highButtonCollider.enabled = true;
		lowButtonCollider.enabled = true;

	}

	/// <summary>
	/// Random.Range(1, 53) returns 1 to 52, so the modulo gives 0 to 12 with four hits each. The
	/// loop rejects anything outside 4 to 10, so the face-up card is always a 4 to 10. Example: 33
	/// % 13 = 7 shows a seven, while 26 % 13 = 0 is redrawn.
	/// </summary>
	void SetRevealedCardValue()
	{
		int random = Random.Range (1, 53) % 13;
		while (random < 4 || random > 10)
			random = Random.Range (1, 53) % 13;
		if (random == 0) random = 13;

		cardRevealed.SetCardValue (random);
		cardRevealed3D.SetCardValue (random);
	}

	/// <summary>
	/// Draws 0 to 12 the same way, redraws while the draw equals the face-up value, then maps 0 to
	/// 13 (K). The hidden card is therefore any of 1 to 13 except the face-up value, and a tie
	/// cannot happen. Since the face-up value is 4 to 10, a draw of 0 never matches it. Example:
	/// face-up 7, draws 7 then 0 → hidden 13.
	/// </summary>
	void SetHiddenCardValue()
	{
		int random = Random.Range (1, 53) % 13;
		while (random == cardRevealed.GetCardValue ())
			random = Random.Range (1, 53) % 13;
		if (random == 0) random = 13;

		cardHidden.SetCardValue (random);
		cardHidden3D.SetCardValue (random);
	}

	/// <summary>
	/// Turns both cards face down and slides the 3D cards back to the deck, hidden card first. It
	/// must follow a completed reveal, because each Flip toggles or adds a half turn rather than
	/// setting a side. Flip gets no callback here, so no result check runs.
	/// </summary>
	IEnumerator ClearCards()
	{
		cardHidden.Flip ();
		cardRevealed.Flip ();
		cardHidden3D.Flip ();
		yield return new WaitForSeconds (0.2f);
		cardRevealed3D.Flip ();
		yield return new WaitForSeconds (0.6f);

		cardHidden3D.Undeal ();
		yield return new WaitForSeconds (0.2f);
		cardRevealed3D.Undeal ();
		yield return new WaitForSeconds (1f);
	}

	private void RevealRevealedCard()
	{
		cardRevealed.Flip ();
		cardRevealed3D.Flip();
	}

	private void RevealHiddenCard()
	{
		// Only the 2D hidden card's flip carries the callback, so CheckResult starts 0.8s later,
		// when that flip ends.
		cardHidden.Flip (OnHiddenCardRevealed);
		cardHidden3D.Flip();
	}

	private void OnHiddenCardRevealed()
	{
		StopCoroutine ("CheckResult");
		StartCoroutine ("CheckResult");
	}

	/// <summary>
	/// Takes the stake from session winnings when they cover it, otherwise from the player's gold,
	/// leaving winnings untouched in that case. Example: winnings 4 and bet 3 → winnings 1;
	/// winnings 0, bet 1 and gold 10 → gold 9. With too little gold it shows a popup and returns
	/// before changing any state.
	/// </summary>
	private void Bet()
	{
		if (totalGoldWinnings < goldBet) 
		{
			if (PlayerDataController.instance.gold < goldBet) 
			{
				GamblePopupManager.instance.ShowGenericOKPopup (Localization.Get("InsufficientGold"), Localization.Get("YouNeed") + " " + goldBet + " " + Localization.Get("GoldToBet"), Color.yellow);
				return;
			}
			else 
			{
				PlayerDataController.instance.gold -= goldBet;
				chanceOfWinning = INITIAL_CHANCE_OF_WINNING;
			}
		}
		else 
		{
			totalGoldWinnings -= goldBet;
			chanceOfWinning -= 0.05f;
			chanceOfWinning = Mathf.Clamp (chanceOfWinning, LOWEST_CHANCE_OF_WINNING, INITIAL_CHANCE_OF_WINNING);
		}

		isBetting = true;

		currentGoldLabel.text = PlayerDataController.instance.gold.ToString();
		winningsLabel.text = totalGoldWinnings.ToString ();

		resultLabel.gameObject.SetActive (false);

		betTakeWinButton.SetActive (false);
		highLowButton.SetActive (true);

		// High and Low tween their button up to 1.5x, so the scale is reset for the new round.
		highButtonCollider.transform.localScale = Vector3.one;
		lowButtonCollider.transform.localScale = Vector3.one;

		// The colliders stay off until DealCards has shown the face-up card, so a guess cannot
		// come before the deal.
		highButtonCollider.enabled = false;
		lowButtonCollider.enabled = false;

		StopCoroutine ("DealCards");
		StartCoroutine ("DealCards");
	}

	/// <summary>
	/// Disables both buttons at once so a second press cannot restart the guess, picks the hidden
	/// value, then starts the reveal after the 0.4s press tween.
	/// </summary>
	private IEnumerator High()
	{
		betIsHigh = true;

		highButtonCollider.enabled = false;
		lowButtonCollider.enabled = false;

		TweenScale.Begin (highButtonCollider.gameObject, 0.2f, Vector3.one * 1.5f);

		SetHiddenCardValue ();

		yield return new WaitForSeconds (0.4f);
		RevealHiddenCard ();
	}

	/// <summary>
	/// Same steps as High, with betIsHigh false and the low button tweened.
	/// </summary>
	private IEnumerator Low()
	{
		betIsHigh = false;

		highButtonCollider.enabled = false;
		lowButtonCollider.enabled = false;

		TweenScale.Begin (lowButtonCollider.gameObject, 0.2f, Vector3.one * 1.5f);

		SetHiddenCardValue ();

		yield return new WaitForSeconds (0.4f);
		RevealHiddenCard ();
	}

	public void OnClickBet()
	{
		AudioManager.instance.play_sfx ("Audio/SFX2.0/Cash pick-up large", Vector3.zero, 1f);
		Bet ();
	}

	public void OnClickHigh()
	{
		AudioManager.instance.play_sfx ("Audio/SFX2.0/Bet_High", Vector3.zero, 1f);
		StopCoroutine ("High");
		StartCoroutine ("High");
	}

	public void OnClickLow()
	{
		AudioManager.instance.play_sfx ("Audio/SFX2.0/Bet_High", Vector3.zero, 1f);
		StopCoroutine ("Low");
		StartCoroutine ("Low");
	}

	/// <summary>
	/// Pays totalGoldWinnings into the player's gold and closes; with zero winnings it only closes,
	/// so it also serves as Cancel.
	/// </summary>
	public void OnClickTakeWinnings()
	{
		if (totalGoldWinnings > 0 || totalCashWinnings > 0) AudioManager.instance.play_sfx ("Audio/SFX2.0/Cash-Gold Medium", Vector3.zero, 1f);
		else AudioManager.instance.play_sfx ("Audio/SFX2.0/Stats", Vector3.zero, 1f);

		PlayerDataController.instance.gold += totalGoldWinnings;

		Hide ();
	}

	IEnumerator CheckResult()
	{
		// Strict comparisons are enough because SetHiddenCardValue never produces equal values, so
		// every guess is either right or wrong.
		if (betIsHigh && cardRevealed.GetCardValue () < cardHidden.GetCardValue ()) 
			Win();
		else if (!betIsHigh && cardRevealed.GetCardValue () > cardHidden.GetCardValue ()) 
			Win();
		else
			Lose();

		// The result label shows for 1s before the bet button returns, labelled TakeWinnings only
		// when there is something to collect.
		yield return new WaitForSeconds (1f);

		betTakeWinButton.SetActive (true);
		if (totalGoldWinnings > 0)
			betTakeWinButtonLabel.text = Localization.Get ("TakeWinnings");
		else
			betTakeWinButtonLabel.text = Localization.Get ("Cancel");

		highLowButton.SetActive (false);

		isBetting = false;
	}

	/// <summary>
	/// Adds the current reward, then raises the stake by one and sets the next reward to double it.
	/// Example: bet 2 and reward 4, with winnings 0 after the stake was taken → winnings 4, bet 3,
	/// reward 6.
	/// </summary>
	void Win()
	{
		totalGoldWinnings += goldReward;

		goldBet++;
		goldReward = goldBet * 2;

		betLabel.text = goldBet.ToString ("n0");
		rewardLabel.text = goldReward.ToString ("n0");

		winningsLabel.text = totalGoldWinnings.ToString ("n0");
		resultLabel.text = Localization.Get ("Win");

		resultLabel.gameObject.SetActive (true);

		resultLabel.transform.localScale = Vector3.zero;
		TweenScale.Begin (resultLabel.gameObject, 0.2f, Vector3.one);

		AudioManager.instance.play_sfx ("Audio/SFX2.0/Cash-Gold Rare", Vector3.zero, 1f);
	}

	/// <summary>
	/// Wipes all session winnings and resets the stake to 1 with a reward of 2; gold already taken
	/// from the player is not returned.
	/// </summary>
	void Lose()
	{
		totalGoldWinnings = 0;

		goldBet = 1;
		goldReward = goldBet * 2;

		betLabel.text = goldBet.ToString();
		rewardLabel.text = goldReward.ToString();

		winningsLabel.text = totalGoldWinnings.ToString ();
		resultLabel.text = Localization.Get ("Lose");

		resultLabel.gameObject.SetActive (true);

		resultLabel.transform.localScale = Vector3.zero;
		TweenScale.Begin (resultLabel.gameObject, 0.2f, Vector3.one);

		AudioManager.instance.play_sfx ("Audio/SFX2.0/Bet_Lose", Vector3.zero, 1f);
	}

	void MoveCharactersToTable()
	{
		mainMenuChars = MainMenuManager.instance.mainMenuCharacters;

		// Moves at most MAX_TABLE_PLAYERS characters, or fewer if the list is shorter, each to the
		// pose at its own index.
		for (int i = 0; i < MAX_TABLE_PLAYERS && i < mainMenuChars.Count; i++) 
		{
			mainMenuChars [i].gameObject.transform.position = playerTablePositions [i];
			mainMenuChars [i].gameObject.transform.eulerAngles = playerTableRotations [i];

			mainMenuChars [i].PlayAnimation (playerTableAnimations [i]);
		}
	}

	void ReturnCharactersToMainMenu()
	{
		// Restores each moved character to its stored main menu pose and calls PlayAnimation with
		// no argument.
		for (int i = 0; i < MAX_TABLE_PLAYERS && i < mainMenuChars.Count; i++) 
		{
			mainMenuChars [i].gameObject.transform.position = mainMenuChars [i].mainMenuPos;
			mainMenuChars [i].gameObject.transform.rotation = mainMenuChars [i].mainMenuRot;

			mainMenuChars [i].PlayAnimation();
		}
	}

	/// <summary>
	/// Picks the warning by state: in the middle of a bet, holding winnings, or neither. No gets no
	/// callback, so the popup closes itself and the close callback then sees willQuitGamble as
	/// false.
	/// </summary>
	public void OnClickQuitGamble()
	{
		string message = null;

		if (isBetting) message = Localization.Get ("QuitGambleMsg1");
		else 
		{
			if (totalGoldWinnings > 0) message = Localization.Get ("QuitGambleMsg2");
			else message = Localization.Get ("QuitGambleMsg3");
		}

		GamblePopupManager.instance.ShowGenericYesNoPopup (
			Localization.Get ("Exit"),
			message,
			OnClickQuitGamblePopupYes, null, OnClickQuitGamblePopupClose, Color.yellow);
	}

	/// <summary>
	/// Yes only sets the flag and starts the closing tween; the exit itself runs in the close
	/// callback once the popup has finished closing.
	/// </summary>
	void OnClickQuitGamblePopupYes()
	{
		willQuitGamble = true;
		GamblePopupManager.instance.HidePopup();
	}

	/// <summary>
	/// Runs after every close of this popup. In the middle of a bet it exits without paying out,
	/// because the stake is already gone and no result exists; otherwise it pays out through
	/// OnClickTakeWinnings.
	/// </summary>
	void OnClickQuitGamblePopupClose()
	{
		if (willQuitGamble)
		{
			willQuitGamble = false;

			if (isBetting) Hide();
			else OnClickTakeWinnings();
		}
	}
}
