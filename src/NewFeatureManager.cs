/*
 * Shows a feature announcement panel at most once per app session. Once the player ticks the
 * don't-show-again box and closes the panel, it never shows again. The choice is kept in SaveData
 * under one key and cached in a three-state int. Show scales the panel in; Hide scales it out on a
 * coroutine and then stores the checkbox state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewFeatureManager: MonoBehaviour
{
    public GameObject panel;
    public GameObject centerAnchor;
    public UIToggle dontShowAgainCheckbox;

    private SaveData _saveData;

    /// <summary>
    /// Static, so it is shared across instances: after the first successful Show, later calls do
    /// nothing for the rest of the session.
    /// </summary>
    private static bool isFirstRun = true;
    public bool isActive
    {
        get { return panel.activeSelf; }
    }

    /// <summary>
    /// -1 means not yet read from SaveData, 1 allows showing and 0 forbids it; the saved default is
    /// 1.
    /// </summary>
    private int _canShowAgain = -1;
    private bool canShowAgain
    {
        get
        {
            if (_canShowAgain == -1)
            {
                _canShowAgain = saveData.GetInt("NewFeatureCanShowAgain", 1);
            }
            return _canShowAgain == 1;
        }
        
        set
        {
            _canShowAgain = (value ? 1 : 0);
            saveData.SetInt("NewFeatureCanShowAgain", _canShowAgain);
        }
    }


    protected SaveData saveData
    {
        get
        {
            return _saveData ?? (_saveData = SaveData.instance);
        }
    }

    public void Show()
    {
        if (isFirstRun && canShowAgain)
        {
            isFirstRun = false;
            panel.SetActive(true);
            // Starts at zero scale so the tween grows the panel from nothing.
            centerAnchor.transform.localScale = Vector3.zero;
            iTween.ScaleTo(centerAnchor, Vector3.one, 0.3f);
        }
    }

    public void Hide()
    {
        StartCoroutine("HideCoroutine");
    }

    IEnumerator HideCoroutine()
    {
        iTween.ScaleTo(centerAnchor, Vector3.zero, 0.3f);
        // Waits 0.4 s, a little longer than the 0.3 s tween, before deactivating the panel.
        yield return new WaitForSeconds(0.4f);
        panel.SetActive(false);

        canShowAgain = !dontShowAgainCheckbox.value;
    }

    public void OnDontShowAgainCheckboxValueChange()
    {
        AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
    }

    public void OnClickCloseButton()
    {
        AudioManager.instance.play_sfx("Audio/SFX/Button1", Vector3.zero, 1f);
        Hide();
    }
}
