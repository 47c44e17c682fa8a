/*
 * Plays a timed boss-battle warning banner. Enabling the object restarts a coroutine that wipes
 * the warning and boss-battle sprites in by fill amount, holds them, wipes them out and then
 * deactivates the object. Meanwhile Update pulses the colours of the sprites and labels every
 * frame. StartAnimation starts the battle music and activates the object, and activation is what
 * starts the sequence through OnEnable. Each sprite's original colour is captured through its
 * property accessor and serves as the peak of the pulse and as the colour restored on enable.
 */
using UnityEngine;
using System.Collections;

public class BossWarning : MonoBehaviour {
    [SerializeField]
    private UIWidget _moistSprite;
    /// <summary>
    /// The getter records the sprite's current colour the first time it is read while the stored
    /// colour still equals default(Color), so serialized references get an original colour without
    /// a setter call. A sprite whose colour is itself clear black (0,0,0,0) is re-read on every
    /// access.
    /// </summary>
    public UIWidget moistSprite {
        get {
            if(_originalMoistColor == default(Color) && _moistSprite != null)
            {
                _originalMoistColor = _moistSprite.color;
            }
            return _moistSprite;
        }
        set {
            // Assigning through the setter replaces the stored original with the new sprite's
            // current colour, and assigning null keeps the previous original.
            if ((_moistSprite = value) != null)
            {
                _originalMoistColor = _moistSprite.color;
            }
        }
    }
    private Color _originalMoistColor = default(Color);
    public Color originalMoistColor
    {
        get { return _originalMoistColor; }
    }

    [SerializeField]
    private UISprite _warningSprite;
    public UILabel warningLabel;
    public UISprite warningSprite
    {
        get {
            if (_originalWarningColor == default(Color) && _warningSprite != null)
            {
                _originalWarningColor = _warningSprite.color;
            }
            return _warningSprite;
        }
        set {
            if ((_warningSprite = value) != null)
            {
                _originalWarningColor = _warningSprite.color;
            }
        }
    }
    private Color _originalWarningColor = default(Color);
    public Color originalWarningColor
    {
        get { return _originalWarningColor; }
    }

    [SerializeField]
    private UISprite _bossBattleSprite;
    public UILabel bossBattleLabel;
    public UISprite bossBattleSprite
    {
        get {
            if (_originalBossBattleColor == default(Color) && _bossBattleSprite != null)
            {
                _originalBossBattleColor = _bossBattleSprite.color;
            }
            return _bossBattleSprite;
        }
        set {
            if ((_bossBattleSprite = value) != null)
            {
                _originalBossBattleColor = _bossBattleSprite.color;
            }
        }
    }

    private Color _originalBossBattleColor = default(Color);
    public Color originalBossBattleColor
    {
        get { return _originalBossBattleColor; }
    }

    /// <summary>
    /// Length in seconds of one full pulse in Update, rising from dark to the original colour and
    /// back.
    /// </summary>
    public float colorFadeCycle;
    private float _colorFadeTimer;

    /// <summary>
    /// These three durations run in order in StartAnimationCoroutine: fill in, hold, fill out. A
    /// fixed 0.25 s pause follows before the object deactivates.
    /// </summary>
    public float warningBossBattleShowDuration;
    public float waitDuration;
    public float warningBossBattleHideDuration;


    private AudioManager _audioManager;
    public AudioManager audioManager
    {
        get { return _audioManager ?? (_audioManager = AudioManager.instance); }
    }

    void Awake()
    {

    }

    void OnEnable()
    {
        // Reading moistSprite and warningSprite through their properties captures their original
        // colours before they are reset here, and the pulse restarts from zero.
        _colorFadeTimer = 0;
        moistSprite.color = _originalMoistColor;
        warningSprite.color = _originalWarningColor;

        // Stopping first keeps two copies of the sequence from running at once. The coroutine is
        // started by its string name so that StopCoroutine with the same name can stop it.
        StopCoroutine("StartAnimationCoroutine");
        StartCoroutine("StartAnimationCoroutine");
    }

    void OnDisable()
    {
        StopCoroutine("StartAnimationCoroutine");
    }

    public void StartAnimation(string bossName)
    {
        // The music plays on every call, even when the object is already active. Only an inactive
        // object is activated, and its OnEnable starts the sequence. bossName is not used.
        audioManager.play_bgm("Audio/BGM/Gangster1", true, true);

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    IEnumerator StartAnimationCoroutine()
    {
        float t = 0;

        warningSprite.fillAmount = 0;
        warningSprite.invert = false;
        // The boss-battle sprite fills from the opposite end to the warning sprite, so the two
        // wipes run in mirrored directions.
        bossBattleSprite.invert = !warningSprite.invert;

        // t accumulates frame time and the fill is t divided by the duration, e.g. a 0.5 s
        // duration at t = 0.125 gives 0.25. A zero duration skips the loop and goes straight to
        // full fill.
        while ((t += Time.deltaTime) < warningBossBattleShowDuration)
        {
            warningSprite.fillAmount = t / warningBossBattleShowDuration;

            bossBattleSprite.fillAmount = t / warningBossBattleShowDuration;

            yield return new WaitForEndOfFrame();
        }
        // The last frame of the loop leaves the fill below 1, so both sprites are snapped to full
        // here.
        warningSprite.fillAmount = 1;
        bossBattleSprite.fillAmount = 1;
        t = 0;

        while ((t += Time.deltaTime) < waitDuration)
        {
            yield return new WaitForEndOfFrame();
        }
        t = 0;


        // Flipping both invert flags makes the hide wipe retract from the other side than the one
        // it grew from.
        warningSprite.invert = true;
        bossBattleSprite.invert = !warningSprite.invert;
        while ((t += Time.deltaTime) < warningBossBattleHideDuration)
        {
            warningSprite.fillAmount = 1 - t / warningBossBattleHideDuration;

            bossBattleSprite.fillAmount = 1 - t / warningBossBattleHideDuration;

            yield return new WaitForEndOfFrame();
        }

        warningSprite.fillAmount = 0;
        bossBattleSprite.fillAmount = 0;
        t = 0;

        while ((t += Time.deltaTime) < 0.25f)
        {
            yield return new WaitForEndOfFrame();
        }

        // Deactivating calls OnDisable, which stops this coroutine by name.
        gameObject.SetActive(false);
    }

    void Update()
    {
        // The timer runs from 0 up to colorFadeCycle and then resets, and colours are left
        // untouched on the reset frame.
        if ((_colorFadeTimer += Time.deltaTime) < colorFadeCycle)
        {
            // fadeAmount rises from 0 to 2 over the cycle and is folded back above 1 into a
            // triangle wave. With a 1 s cycle, 0.25 s gives 0.5, and 0.75 s gives 1.5, which folds
            // to 0.5. The moist sprite fades in from transparent, the other two from black, and
            // the labels copy their sprite's colour.
            float fadeAmount = _colorFadeTimer / colorFadeCycle * 2f;

            if (fadeAmount > 1f)
            {
                fadeAmount = 2f - fadeAmount;
            }

            moistSprite.color = Color.Lerp(Color.clear, _originalMoistColor, fadeAmount);
            warningSprite.color = Color.Lerp(Color.black, _originalWarningColor, fadeAmount);
            bossBattleSprite.color = Color.Lerp(Color.black, _originalBossBattleColor, fadeAmount);
            warningLabel.color = warningSprite.color;
            bossBattleLabel.color = bossBattleSprite.color;
        }
        else
        {
            _colorFadeTimer = 0;
        }
    }
}
