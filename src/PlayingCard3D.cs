/*
 * Animates a 3D card on the table with iTween. Deal slides the card from deckPos to dealedPos,
 * Undeal slides it back, and Flip spins it half a turn while lifting it. SetCardValue writes the
 * rank symbols the same way as the 2D card.
 */
using UnityEngine;
using System.Collections;

public class PlayingCard3D : MonoBehaviour
{
	public TextMesh labelTop;
	public TextMesh labelMain;
	public TextMesh labelBot;

	public Vector3 deckPos;
	public Vector3 dealedPos;

	int cardValue;

	Vector3 flippedDownRot = new Vector3(0, 0, 180);
	Vector3 flippedTopPos = new Vector3 (0, 0.03f, 0);

	public int GetCardValue()
	{
		return cardValue;
	}
		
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
	}

	public void Deal()
	{
		StopCoroutine ("DealCoroutine");
		StartCoroutine ("DealCoroutine");
	}

	IEnumerator DealCoroutine()
	{
		AudioManager.instance.play_sfx ("Audio/SFX2.0/Card deal", Vector3.zero, 1);
		// Snaps to the deck first, so every deal starts from deckPos.
		transform.localPosition = deckPos;
		iTween.MoveTo (gameObject, iTween.Hash("position", dealedPos, "time", 0.4f, "islocal", true));
		yield return new WaitForSeconds (0.5f);
	}

	public void Undeal()
	{
		StopCoroutine ("UndealCoroutine");
		StartCoroutine ("UndealCoroutine");
	}

	IEnumerator UndealCoroutine()
	{
		AudioManager.instance.play_sfx ("Audio/SFX2.0/Card deal", Vector3.zero, 1);
		iTween.MoveTo (gameObject, iTween.Hash("position", deckPos, "time", 0.4f, "islocal", true));
		yield return new WaitForSeconds (0.5f);
	}

	public void Flip()
	{
		StopCoroutine ("FlipCoroutine");
		StartCoroutine ("FlipCoroutine");
	}

	/// <summary>
	/// RotateAdd adds 180 degrees on z with each call rather than setting a side, so flips must
	/// come in pairs to bring the card back to its start. The lift to y 0.03 and the drop back to 0
	/// each take 0.4s.
	/// </summary>
	IEnumerator FlipCoroutine()
	{
		AudioManager.instance.play_sfx ("Audio/SFX2.0/Card_Flip v4", Vector3.zero, 1);
		iTween.RotateAdd (gameObject, flippedDownRot, 0.8f);
		iTween.MoveTo (gameObject, iTween.Hash ("y", flippedTopPos.y, "time", 0.4f, "islocal", true));
		yield return new WaitForSeconds (0.4f);
		iTween.MoveTo (gameObject, iTween.Hash ("y", 0f, "time", 0.4f, "islocal", true));
	}

	/// <summary>
	/// Sets the face-down rotation and the deck position at once, which is the state the first Deal
	/// and Flip expect.
	/// </summary>
	public void ResetCard()
	{
		transform.localEulerAngles = flippedDownRot;
		transform.localPosition = deckPos;
	}
}
