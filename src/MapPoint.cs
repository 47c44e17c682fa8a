using UnityEngine;
using System.Collections;

/// <summary>
/// A fight on the stage select map. Its object name says what kind ("Mission:Target",
/// "Mission:Challenge", "Mission:Daily", "FightClub:Match"); a tap (NGUI's OnClick) selects it:
/// the map shows its frame, proceed button and bet, and dims the other points.
/// </summary>
public class MapPoint : MonoBehaviour
{
	public GameObject frame;
	public UI2DSprite glow;
	public UI2DSprite ui2dSprite;
	public UILabel lblCost;
	public bool isCleared;
	// Place of the point in its district (0 to 4); the stage number is page * 5 + lineupIndex.
	public int lineupIndex;
	// Index of the point's stage in the player's stage order (StageListingData.GetStage).
	public int trueSIndex;

	const float BLINK_TIME = 0.5f;

	private StageSelectScreenManagerV2 _manager;
	protected StageSelectScreenManagerV2 manager
	{
		get
		{
			if (_manager == null)
			{
				_manager = StageSelectScreenManagerV2.instance;
			}
			return _manager;
		}
	}

	#region "MonoBehaviour methods"
	/// <summary>
	/// The point of the stage the player has to fight next blinks its glow until it is selected
	/// or the map moves.
	/// </summary>
	void OnEnable()
	{
		if (!isCleared && manager != null && (manager.dotIndex * 5) + lineupIndex == PlayerDataController.instance.stageLevel)
		{
			StartCoroutine("BlinkCoroutine");
		}
	}

	void OnClick()
	{
		// Taps are ignored while the map slides or a popup animates, and on the point already
		// selected.
		if (manager.isMoving || manager.isAnimating || manager.selectedPoint == this)
			return;

		StopBlinking();
		manager.SelectPoint(this);
		manager.HidePointDetails();
		frame.SetActive(true);
		manager.pageDots.SetActive(false);
		manager.pagePointShade.SetActive(true);
		manager.arrows.SetActive(true);
		manager.proceedButton.SetActive(true);

		// The bet starts at the point's own cost; the reward follows the kind of fight.
		PlayerDataController pdata = PlayerDataController.instance;
		pdata.matchType = GetMatchType();
		pdata.currentFightCost = int.Parse(lblCost.text);
		manager.ShowBetPopUp();
	}
	#endregion

	#region Public Methods
	public void SetSpriteAlpha(float alpha)
	{
		ui2dSprite.alpha = alpha;
	}

	public void StopBlinking()
	{
		StopCoroutine("BlinkCoroutine");
	}
	#endregion

	PlayerDataController.MatchType GetMatchType()
	{
		switch (gameObject.name)
		{
			case "Mission:Target":
				return PlayerDataController.MatchType.MainTarget;
			case "Mission:Challenge":
				return PlayerDataController.MatchType.Challenge;
			case "Mission:Daily":
				return PlayerDataController.MatchType.DailyQuest;
			case "FightClub:Match":
				return PlayerDataController.MatchType.MatchFight;
			default:
				return PlayerDataController.MatchType.Default;
		}
	}

	IEnumerator BlinkCoroutine()
	{
		while (true)
		{
			glow.alpha = glow.alpha > 0.5f ? 0.1f : 1f;
			yield return new WaitForSeconds(BLINK_TIME);
		}
	}
}
