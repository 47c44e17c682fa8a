/*
 * Drives a 2D card face in the UI. SetCardValue stores a value from 1 to 13 and writes its rank
 * symbols and name. Flip turns the card over with a two-stage rotation that swaps front and back
 * at the halfway point. Each Flip toggles the side, and an optional callback runs when the flip
 * ends.
 */
using UnityEngine;
using System.Collections;

public class PlayingCard : MonoBehaviour 
{
	public GameObject cardContents;
	public UI2DSprite cardSprite;
	public UILabel labelTop;
	public UILabel labelMain;
	public UILabel labelBot;
	public UILabel cardLabel;

	public Sprite cardFront;
	public Sprite cardBack;

	bool isFlippedUp = false;

	System.Action onFinishedFlip;

	Vector3 defaultPos;

	int cardValue;

	public int GetCardValue()
	{
		return cardValue;
	}

	/// <summary>
	/// Values 1, 11, 12 and 13 show A, J, Q and K, and other values show their digits. The name
	/// switch has no default, so a value outside 1 to 13 keeps the previous name text.
	/// </summary>
	public void SetCardValue(int value)
	{
		cardValue = value;

		switch (value) 
		{
			case 1: labelTop.text = labelBot.text = labelMain.text = "A"; break;
			case 11: labelTop.text = labelBot.text = labelMain.text = "J"; break;
			case 12: labelTop.text = labelBot.text = labelMain.text = "Q"; break;
			case 13: labelTop.text = labelBot.text = labelMain.text = "K"; break;
			default: labelTop.text = labelBot.text = labelMain.text = value.ToString(); break;
		}

		switch (value) 
		{
			case 1: cardLabel.text = "Ace"; break;
			case 2: cardLabel.text = "Two"; break;
			case 3: cardLabel.text = "Three"; break;
			case 4: cardLabel.text = "Four"; break;
			case 5: cardLabel.text = "Five"; break;
			case 6: cardLabel.text = "Six"; break;
			case 7: cardLabel.text = "Seven"; break;
			case 8: cardLabel.text = "Eight"; break;
			case 9: cardLabel.text = "Nine"; break;
			case 10: cardLabel.text = "Ten"; break;
			case 11: cardLabel.text = "Jack"; break;
			case 12: cardLabel.text = "Queen"; break;
			case 13: cardLabel.text = "King"; break;
		}
	}

	void Start()
	{
		defaultPos = transform.localPosition;
	}

	/// <summary>
	/// A new call replaces any pending callback, even with null, and restarts the flip.
	/// </summary>
	public void Flip(System.Action callback = null)
	{
		onFinishedFlip = callback;
		StopCoroutine ("FlipCoroutine");
		StartCoroutine ("FlipCoroutine");
	}

	/// <summary>
	/// Turns edge-on to 90 degrees in 0.2s and swaps the sprite and contents there, then turns to
	/// 180 (face up) or 0 (back) in another 0.2s; the callback runs 0.8s after the start.
	/// </summary>
	IEnumerator FlipCoroutine()
	{

		isFlippedUp = !isFlippedUp;

		Quaternion rot;
		Quaternion halfRot;
		if(isFlippedUp)
		{
			rot = Quaternion.Euler (0, 90, 0);
			halfRot = Quaternion.Euler (0, 180, 0);
		}
		else
		{
			rot = Quaternion.Euler (0, 90, 0);
			halfRot = Quaternion.Euler (0, 0, 0);
		}

		TweenRotation.Begin (gameObject, 0.2f, rot);

		yield return new WaitForSeconds (0.2f);

		if(isFlippedUp)
		{
			cardSprite.sprite2D = cardFront;
			cardContents.SetActive (true);

			cardLabel.gameObject.SetActive (true);
		}
		else
		{
			cardSprite.sprite2D = cardBack;
			cardContents.SetActive (false);

			cardLabel.gameObject.SetActive (false);
		}

		TweenRotation.Begin (gameObject, 0.2f, halfRot);

		yield return new WaitForSeconds (0.6f);

		if (onFinishedFlip != null) {
			onFinishedFlip();
			onFinishedFlip = null;
		}
	}

	/// <summary>
	/// Puts the card face down at once, so the next Flip reveals it.
	/// </summary>
	public void ResetCard()
	{
		isFlippedUp = false;
		transform.localRotation = Quaternion.identity;
		cardSprite.sprite2D = cardBack;
		cardContents.SetActive (false);

		cardLabel.gameObject.SetActive (false);
	}

	public void Enter()
	{

	}

	public void Exit()
	{
	}
}
