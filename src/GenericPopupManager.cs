/*
 * Drives one modal popup. Each Show method first calls ResetPopupValues, which clears every
 * handler, hides every button group and image, and resets the header and body styles. It then
 * fills in its own texts and callbacks, turns on one button group and calls AnimatePopup.
 * AnimatePopup stores the tween time, marks the popup shown and scales the panel from
 * POPUP_BASE_SCALE to one, ignoring time scale. Button presses go through RunOrHide. HidePopup
 * tweens the panel back, and iTween then calls OnPopupClosed by name, which deactivates everything
 * and fires the stored close callback. The handler fields belong to whichever popup was shown
 * last.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's one popup. Each Show method sets its texts, sprites and buttons; each button's callback is
/// kept until that button is pressed, and a button without one just hides the popup. The close callback
/// runs once, when the hide is over.
/// </summary>
public class GenericPopupManager : MonoSingleton<GenericPopupManager>
{
	/// <summary>
	/// Seconds the open tween takes, and the hide tween too, since HidePopup reuses the stored
	/// time.
	/// </summary>
	public const float DEFAULT_POPUP_TIME = 0.1f;
	/// <summary>
	/// The panel starts each open at this scale (1.02) and tweens down to one; hiding tweens it
	/// back here.
	/// </summary>
	public static readonly Vector3 POPUP_BASE_SCALE = new Vector3(1.02f, 1.02f, 1.02f);

	public Transform popupPanel;
	public GameObject backgroundSprite;

	public UI2DSprite popupHeaderSprite;
	public UI2DSprite popupHeaderLineSprite;
	public Sprite bgGeneric;

	public UILabel HeaderText;
	public UILabel TitleText;
	public UILabel BodyText;

	// The picture of a received item, gift or pet; for a gacha, the one drawn.
	public UI2DSprite itemSprite;
	// The gacha's candidates, one sprite per path.
	public UI2DSprite[] gachaSprites;

	public GameObject okButton;
	public UILabel okButtonOkLabel;

	public GameObject yesNoButton;
	public UILabel yesNoButtonYesLabel;
	public UILabel yesNoButtonNoLabel;

	public GameObject okStoreButton;
	public GameObject yesNoUpgradeButton;

	/// <summary>
	/// Set by AnimatePopup and cleared only in OnPopupClosed, so it stays true for the whole hide
	/// tween.
	/// </summary>
	public bool isShown;

	private float time;

	#region Events
	/// <summary>
	/// Each handler is cleared when it runs or when a new popup is shown, so it fires at most once.
	/// </summary>
	event System.Action onPopupClosed;

	event System.Action onClickOK;
	event System.Action onClickYes;
	event System.Action onClickNo;
	event System.Action onClickStore;
	event System.Action onClickUpgrade;

	public void HidePopup()
	{
		// Shrinks back to the base scale with the time of the last open, then runs OnPopupClosed.
		iTween.ScaleTo(popupPanel.gameObject,
			iTween.Hash("scale", POPUP_BASE_SCALE, "time", time,
				"oncomplete", "OnPopupClosed", "oncompletetarget", this.gameObject,
				"ignoretimescale", true));
	}

	/// <summary>
	/// iTween calls this by name through the "oncomplete" string in HidePopup, so renaming it stops
	/// the close step.
	/// </summary>
	public void OnPopupClosed()
	{
		isShown = false;
		backgroundSprite.SetActive(false);
		popupPanel.gameObject.SetActive(false);

		// Cleared before it runs, so a popup shown from the callback keeps its own.
		System.Action callback = onPopupClosed;
		onPopupClosed = null;
		if (callback != null)
		{
			callback();
		}
	}

	public void OnClickOK()
	{
		RunOrHide(ref onClickOK);
	}

	public void OnClickYes()
	{
		RunOrHide(ref onClickYes);
	}

	public void OnClickNo()
	{
		RunOrHide(ref onClickNo);
	}

	public void OnClickStore()
	{
		RunOrHide(ref onClickStore);
	}

	public void OnClickUpgrade()
	{
		RunOrHide(ref onClickUpgrade);
	}

	// The handler is cleared before it runs. A handler replaces the default hide, so it must close
	// the popup itself.
	void RunOrHide(ref System.Action handler)
	{
		System.Action callback = handler;
		handler = null;
		// The click sound plays whether or not a handler is set.
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);
		if (callback != null)
		{
			callback();
		}
		else
		{
			HidePopup();
		}
	}
	#endregion

	/// <summary>
	/// A new popup can replace an open one, so callbacks left from the previous popup are dropped
	/// here.
	/// </summary>
	void ResetPopupValues(string header, Color headerColor, string body)
	{
		StopAllCoroutines();

		onPopupClosed = null;
		onClickOK = null;
		onClickYes = null;
		onClickNo = null;
		onClickStore = null;
		onClickUpgrade = null;

		okButton.SetActive(false);
		yesNoButton.SetActive(false);
		okStoreButton.SetActive(false);
		yesNoUpgradeButton.SetActive(false);

		TitleText.gameObject.SetActive(false);
		itemSprite.gameObject.SetActive(false);
		for (int i = 0; i < gachaSprites.Length; i++)
		{
			gachaSprites[i].gameObject.SetActive(false);
		}

		HeaderText.text = header;
		// Font sizes are reset because ShowGenericYesNoPopup shrinks the body to 36.
		HeaderText.fontSize = 52;
		HeaderText.color = headerColor;

		BodyText.text = body;
		BodyText.fontSize = 40;
		BodyText.color = Color.white;

		popupHeaderSprite.sprite2D = bgGeneric;
		popupHeaderLineSprite.color = headerColor;
	}

	void ShowTitle(string title)
	{
		TitleText.text = title;
		TitleText.gameObject.SetActive(true);
	}

	void ShowItemSprite(Sprite sprite)
	{
		itemSprite.sprite2D = sprite;
		itemSprite.gameObject.SetActive(true);
	}

	#region Popups
	/// <summary>
	/// With both callbacks null, OK just hides the popup and nothing runs on close.
	/// </summary>
	public void ShowGenericOKPopup(string header, string body, Color headerColor, float time)
	{
		ShowGenericOKPopup(header, body, headerColor, null, null, time);
	}

	public void ShowGenericOKPopup(string header, string body, Color headerColor, System.Action OnClickOK, System.Action OnPopupClosed, float time = DEFAULT_POPUP_TIME)
	{
		ResetPopupValues(header, headerColor, body);
		this.onClickOK = OnClickOK;
		this.onPopupClosed = OnPopupClosed;

		okButton.SetActive(true);

		AnimatePopup(time);
	}

	public void ShowGenericYesNoPopup(string header, string body, System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed, float time = DEFAULT_POPUP_TIME)
	{
		ResetPopupValues(header, Color.white, body);
		this.onClickYes = OnClickYes;
		this.onClickNo = OnClickNo;
		this.onPopupClosed = OnPopupClosed;

		BodyText.fontSize = 36;
		yesNoButtonYesLabel.text = Localization.Get("Yes");
		yesNoButtonNoLabel.text = Localization.Get("No");
		yesNoButton.SetActive(true);

		AnimatePopup(time);
	}

	/// <summary>
	/// The header is red. Store and OK run their callbacks instead of hiding, so each callback must
	/// close the popup itself.
	/// </summary>
	public void ShowInsufficientCashPopup(string body, System.Action OnClickOK, System.Action OnClickStore, System.Action OnPopupClosed, float time)
	{
		ResetPopupValues(Localization.Get("InsufficientCash"), Color.red, body);
		this.onClickOK = OnClickOK;
		this.onClickStore = OnClickStore;
		this.onPopupClosed = OnPopupClosed;

		okStoreButton.SetActive(true);

		AnimatePopup(time);
	}

	public void ShowRecommendedStatPopup(string body, System.Action OnClickYes, System.Action OnClickNo, System.Action OnClickUpgrade, System.Action OnPopupClosed, float time)
	{
		ResetPopupValues(Localization.Get("Recommended"), Color.yellow, body);
		this.onClickYes = OnClickYes;
		this.onClickNo = OnClickNo;
		this.onClickUpgrade = OnClickUpgrade;
		this.onPopupClosed = OnPopupClosed;

		yesNoUpgradeButton.SetActive(true);

		AnimatePopup(time);
	}

	/// <summary>
	/// Shows every candidate's sprite, and the drawn one (spritePaths[selectedIndex]) as the item.
	/// </summary>
	public void ShowItemGachaAcquiredPopup(string header, string itemName, string effect, List<string> spritePaths, int selectedIndex, System.Action OnPopupClosed, float time)
	{
		ResetPopupValues(header, Color.white, effect);
		this.onPopupClosed = OnPopupClosed;

		ShowTitle(itemName);
		// The loop stops at whichever of the path list or the sprite slots runs out first, so
		// extra paths get no slot. selectedIndex still indexes the full path list.
		for (int i = 0; i < spritePaths.Count && i < gachaSprites.Length; i++)
		{
			gachaSprites[i].sprite2D = Resources.Load<Sprite>(spritePaths[i]);
			gachaSprites[i].gameObject.SetActive(true);
		}
		ShowItemSprite(Resources.Load<Sprite>(spritePaths[selectedIndex]));
		okButton.SetActive(true);

		AnimatePopup(time);
	}

	/// <summary>
	/// No close callback is kept here, since the reset cleared it; only OK's callback runs.
	/// </summary>
	public void ShowGiftReceivedPopup(string header, string title, string line1, string line2, Sprite sprite, System.Action OnClickOK, float time)
	{
		ResetPopupValues(header, Color.white, line1 + "\n" + line2);
		this.onClickOK = OnClickOK;

		ShowTitle(title);
		ShowItemSprite(sprite);
		okButton.SetActive(true);

		AnimatePopup(time);
	}

	public void ShowItemReceivedPopup(string header, string itemName, string stats, Sprite sprite, System.Action OnPopupClosed, float time)
	{
		ResetPopupValues(header, Color.white, stats);
		this.onPopupClosed = OnPopupClosed;

		ShowTitle(itemName);
		ShowItemSprite(sprite);
		okButton.SetActive(true);

		AnimatePopup(time);
	}

	public void ShowDailyRewardClaimWithSpritePopup(string header, string title, string name, string body, Sprite sprite, float time, System.Action OnPopupClosed)
	{
		ResetPopupValues(header, Color.white, name + "\n" + body);
		this.onPopupClosed = OnPopupClosed;

		ShowTitle(title);
		ShowItemSprite(sprite);
		okButton.SetActive(true);

		AnimatePopup(time);
	}

	/// <summary>
	/// With no callbacks, OK just hides the popup.
	/// </summary>
	public void ShowNewDistrictPopup(string districtName, float time)
	{
		ResetPopupValues(Localization.Get("NewDistrict"), Color.yellow, districtName);

		okButton.SetActive(true);

		AnimatePopup(time);
	}
	#endregion

	void AnimatePopup(float time)
	{
		this.time = time;

		isShown = true;
		backgroundSprite.SetActive(true);
		// The panel is scaled before it is activated, so its first visible frame is already at the
		// base scale.
		popupPanel.localScale = POPUP_BASE_SCALE;
		popupPanel.gameObject.SetActive(true);
		iTween.ScaleTo(popupPanel.gameObject,
			iTween.Hash("scale", Vector3.one, "time", time, "ignoretimescale", true));
	}
}
