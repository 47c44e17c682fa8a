using UnityEngine;

/// <summary>
/// The menu header showing the player's gold and cash. Screens that spend or pay out either one
/// call it afterwards so the labels match the saved amounts.
/// </summary>
public class HeaderScript : MonoSingleton<HeaderScript>
{
	public UILabel goldLabel;
	public UILabel cashLabel;

	public void UpdateCash()
	{
		goldLabel.text = PlayerDataController.instance.gold.ToString("n0");
		cashLabel.text = PlayerDataController.instance.cash.ToString("n0");
	}

	public void UpdateHeaderDisplay()
	{
		UpdateCash();
	}
}
