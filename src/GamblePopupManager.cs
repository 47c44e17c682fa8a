/*
 * Shows one modal popup with a header, a body and either an OK button or a Yes/No pair, reached
 * through the static instance. The Show methods reset the widgets, fill the texts and store
 * one-shot callbacks in private events. AnimatePopup then scales the panel from 1.02 down to 1,
 * and HidePopup scales it back to 1.02 before OnPopupClosed hides it. Button handlers run and
 * clear their stored callback, or close the popup when none is set, so a callback that should also
 * close the popup must call HidePopup itself.
 */
using UnityEngine;

public class GamblePopupManager : MonoBehaviour
{
	public const float DEFAULT_POPUP_TIME = 0.1f;
	public static readonly Vector3 POPUP_BASE_SCALE = new Vector3(1.02f, 1.02f, 1.02f);

	/// <summary>
	/// Set by the first instance to wake; later instances leave it unchanged.
	/// </summary>
	public static GamblePopupManager instance;

	public Transform popupPanel;
	public GameObject backgroundSprite;

	public GameObject popupBackground;
	public UI2DSprite popupHeaderSprite;
	public UI2DSprite popupHeaderLineSprite;
	public Sprite bgGeneric;

	public UILabel HeaderText;
	public UILabel BodyText;

	public GameObject okButton;
	public UILabel okButtonOkLabel;

	public GameObject yesNoButton;
	public UILabel yesNoButtonYesLabel;
	public UILabel yesNoButtonNoLabel;

	public bool isShown;

	/// <summary>
	/// Duration of the last opening animation, reused by HidePopup for the closing tween.
	/// </summary>
	private float time;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;
		}
	}

	#region Events
	event System.Action onPopupOpen;
	event System.Action onPopupClosed;

	event System.Action onClickOK;
	event System.Action onClickYes;
	event System.Action onClickNo;
	event System.Action onClickStore;

	public void HidePopup()
	{
		// iTween calls OnPopupClosed by name on this GameObject when the tween ends, so that
		// method must keep its name and stay on this object; ignoretimescale lets the tween finish
		// when the time scale is zero.
		iTween.ScaleTo(popupPanel.gameObject, 
			iTween.Hash("scale", POPUP_BASE_SCALE, "time", time,
				"oncomplete", "OnPopupClosed", "oncompletetarget", this.gameObject,
				"ignoretimescale", true));
	}

	/// <summary>
	/// Closes at once without a tween and, unlike OnPopupClosed, clears the close callback after
	/// running it.
	/// </summary>
	public void HidePopupUnanimated()
	{
		isShown = false;
		backgroundSprite.SetActive (false);
		popupPanel.gameObject.SetActive(false);

		//Invoke event for when a popup is closed
		if (onPopupClosed != null) {
			onPopupClosed ();
			onPopupClosed = null;
		}
	}

	public void OnPopupOpen()
	{
		if (onPopupOpen != null) {
			onPopupOpen ();
			onPopupOpen = null;
		}
	}

	/// <summary>
	/// Leaves onPopupClosed set, so the stored handler runs again on each later close until
	/// ShowGenericYesNoPopup replaces it or HidePopupUnanimated clears it.
	/// </summary>
	public void OnPopupClosed()
	{
		isShown = false;
		backgroundSprite.SetActive (false);
		popupPanel.gameObject.SetActive(false);
		
		//Invoke event for when a popup is closed
		if (onPopupClosed != null) {
			onPopupClosed ();
		}
	}

	/// <summary>
	/// All four button handlers follow the same pattern: a stored callback runs once and is cleared
	/// without closing the popup, and with no callback the click just closes it.
	/// </summary>
	public void OnClickOK()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);

		if (onClickOK != null) {
			onClickOK ();
			onClickOK = null;
		} else {
			HidePopup ();
		}
	}

	public void OnClickYes()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);

		if (onClickYes != null) {
			onClickYes ();
			onClickYes = null;
		} else {
			HidePopup ();
		}
	}

	public void OnClickNo()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);

		if (onClickNo != null) {
			onClickNo ();
			onClickNo = null;
		} else {
			HidePopup ();
		}
	}

	public void OnClickStore()
	{
		AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1);

		if (onClickStore != null) {
			onClickStore ();
			onClickStore = null;
		} else {
			HidePopup ();
		}
	}
	#endregion

	void ResetPopupValues()
	{
		// Stopping coroutines and hiding every button and text lets each Show method turn on only
		// what its popup uses.
		StopAllCoroutines ();

		okButton.SetActive (false);
		yesNoButton.SetActive (false);

		HeaderText.gameObject.SetActive (false);
		BodyText.gameObject.SetActive (false);
	}

	public void ShowGenericOKPopup(string header, string body, Color headerColor, System.Action OnClickOK, float time = DEFAULT_POPUP_TIME)
	{
		// Stores the OK callback, then builds the popup through the overload below.
		this.onClickOK = OnClickOK;
		ShowGenericOKPopup (header, body, headerColor, time);
	}

	public void ShowGenericOKPopup(string header, string body, Color headerColor, float time = DEFAULT_POPUP_TIME)
	{		
		ResetPopupValues ();

		HeaderText.text = header;
		HeaderText.fontSize = 52;
		HeaderText.color = headerColor;
		
		BodyText.text = body;
		BodyText.fontSize = 40;
		BodyText.color = Color.white;

		popupHeaderSprite.sprite2D = bgGeneric;
		popupHeaderLineSprite.color = headerColor;

		HeaderText.gameObject.SetActive(true);
		BodyText.gameObject.SetActive(true);
		
		okButton.SetActive (true);
		
		// The header and body offsets are the same for both popup types.
		HeaderText.transform.localPosition = new Vector3 (0, 122, 0);
		BodyText.transform.localPosition = new Vector3 (0, -8, 0);
		
		AnimatePopup (time);
	}

	//OnPopupClosed uses onPopupClosed as a Continuation event and always invokes the event when the popup is closed.
	public void ShowGenericYesNoPopup(string header, string body, System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed, Color headerColor, float time = DEFAULT_POPUP_TIME)
	{		
		ResetPopupValues ();
		
		this.onClickYes = OnClickYes;
		this.onClickNo = OnClickNo;
		this.onPopupClosed = OnPopupClosed;

		HeaderText.text = header;
		HeaderText.fontSize = 52;
		HeaderText.color = headerColor;
		
		BodyText.text = body;
		BodyText.fontSize = 36;
		BodyText.color = Color.white;
		
		yesNoButtonYesLabel.text = Localization.Get ("Yes");
		yesNoButtonNoLabel.text = Localization.Get ("No");

		popupHeaderSprite.sprite2D = bgGeneric;
		popupHeaderLineSprite.color = headerColor;
		
		HeaderText.gameObject.SetActive(true);
		BodyText.gameObject.SetActive(true);
		
		yesNoButton.SetActive(true);
		
		HeaderText.transform.localPosition = new Vector3 (0, 122, 0);
		BodyText.transform.localPosition = new Vector3 (0, -8, 0);
		
		AnimatePopup (time);
	}

	void AnimatePopup(float time)
	{
		this.time = time;

		isShown = true;
		backgroundSprite.SetActive (true);
		// The panel starts slightly enlarged and shrinks to normal size over the given time;
		// iTween then calls OnPopupOpen by name.
		popupPanel.localScale = POPUP_BASE_SCALE;
		popupPanel.gameObject.SetActive(true);
		iTween.ScaleTo(popupPanel.gameObject, 
			iTween.Hash("scale", Vector3.one, "time", 
				time,
				"oncomplete", "OnPopupOpen", "oncompletetarget", this.gameObject,
				"ignoretimescale", true));
	}
}
