/*
 * Extends the slider with a second foreground widget that trails the main one, so a change of
 * value shows a delayed catch-up bar. SetValue moves one bar at once and marks the other to
 * follow. Update then waits preAdjustmentDelay seconds and eases the lagging bar toward the
 * leading one over foregroundAdjustmentDuration. Which bar leads depends on whether the new value
 * is above or below the last requested one, kept in _trueValue. The second widget and both sprite
 * casts are looked up once and cached behind flag fields.
 */
using UnityEngine;

public class CUISlider : UISlider {
    private bool _foregroundWidget2CheckDirty;
    private UIWidget _foregroundWidget2;
    /// <summary>
    /// Picks the first child widget, inactive ones included, that is neither the slider's
    /// foreground nor its background. The result, null included, is cached after the first read, so
    /// widgets added later are not found.
    /// </summary>
    public UIWidget foregroundWidget2
    {
        get
        {
            if (!_foregroundWidget2CheckDirty)
            {
                var childrenWidgets = GetComponentsInChildren<UIWidget>(true);
                for (var i = 0; i < childrenWidgets.Length; ++i)
                {
                    if (childrenWidgets[i] != foregroundWidget && childrenWidgets[i] != backgroundWidget)
                    {
                        _foregroundWidget2 = childrenWidgets[i];
                        break;
                    }
                }
                _foregroundWidget2CheckDirty = true;
            }

            return _foregroundWidget2;
        }
    }

    private bool _foregroundSprite2CheckDirty;
    private UISprite _foregroundSprite2;
    /// <summary>
    /// Null when the second widget is not a UISprite, and value2 then falls back to setting
    /// drawRegion.
    /// </summary>
    public UISprite foregroundSprite2
    {
        get
        {
            if (!_foregroundSprite2CheckDirty)
            {
                _foregroundSprite2 = foregroundWidget2 as UISprite;
                _foregroundSprite2CheckDirty = true;
            }
            
            return _foregroundSprite2;
        }
    }

    private bool _foregroundSpriteCheckDirty;
    private UISprite _foregroundSprite;
    public UISprite foregroundSprite
    {
        get
        {
            if (!_foregroundSpriteCheckDirty)
            {
                _foregroundSprite = foregroundWidget as UISprite;
                _foregroundSpriteCheckDirty = true;
            }

            return _foregroundSprite;
        }
    }

    bool _valueDirty = false;
    bool _isValue1Animation = false;
    float _trueValue;

    /// <summary>
    /// -1 holds until a second value is first set, and OnEnable overwrites it.
    /// </summary>
    float _value2 = -1;
    public override float value
    {
        get
        {
            return base.value;
        }
        set
        {
            base.value = value;
        }
    }

    /// <summary>
    /// Draws the second widget the same way the base slider draws its foreground. A Filled sprite
    /// gets a fill direction, invert flag and fill amount. Any other widget gets a draw region
    /// cropped from the normal or inverted end, e.g. horizontal, not inverted, at 0.3 gives (0, 0,
    /// 0.3, 1).
    /// </summary>
    protected float value2
    {
        get
        {
            return _value2;
        }
        set
        {
            _value2 = value;
            if (isHorizontal)
            {
                if (foregroundSprite2 != null && foregroundSprite2.type == UIBasicSprite.Type.Filled)
                {
                    foregroundSprite2.fillDirection = UIBasicSprite.FillDirection.Horizontal;
                    foregroundSprite2.invert = isInverted;
                    foregroundSprite2.fillAmount = value;
                }
                else
                {
                    foregroundWidget2.drawRegion = isInverted ? new Vector4(1f - value, 0.0f, 1f, 1f) : new Vector4(0.0f, 0.0f, value, 1f);
                }
            }
            else if (foregroundSprite2 != null && foregroundSprite2.type == UIBasicSprite.Type.Filled)
            {
                foregroundSprite2.fillDirection = UIBasicSprite.FillDirection.Vertical;
                foregroundSprite2.invert = isInverted;
                foregroundSprite2.fillAmount = value;
            }
            else
            {
                foregroundWidget2.drawRegion = isInverted ? new Vector4(0.0f, 1f - value, 1f, 1f) : new Vector4(0.0f, 0.0f, 1f, value);
            }
        }
    }

    private float _preAdjustmentDelay = 0.2f;
    public float preAdjustmentDelay
    {
        get {
            return _preAdjustmentDelay;
        }
        set {
            _preAdjustmentDelay = value;
        }
    }

    [SerializeField]
    private float _foregroundAdjustmentDuration = 0.55f;
    public float foregroundAdjustmentDuration
    {
        get {
            return _foregroundAdjustmentDuration;
        }
        set {
            _foregroundAdjustmentDuration = value;
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
    }

    void OnEnable()
    {
        // Lines the trailing bar up with the main bar so no gap shows on enable; the shown value
        // is the last requested one.
        _trueValue = this.value2 = this.value;
    }

    float _preAdjustmentCurrentTime;
    float _foregroundAdjustmentCurrentTime;

    protected override void Update()
    {
        base.Update();

        if (_valueDirty)
        {
            // First phase: only the pre-adjustment delay is counted, and nothing moves.
            if (_preAdjustmentCurrentTime < preAdjustmentDelay)
            {
                _preAdjustmentCurrentTime += Time.deltaTime;
            }
            else
            {
                _foregroundAdjustmentCurrentTime += Time.deltaTime;

                // amt grows linearly to 1, but each frame lerps from the already-moved position,
                // so the motion eases out and lands exactly on the target when amt reaches 1.
                // Example: with a 0.55 s duration, a frame at 0.275 s moves the lagging bar half
                // of the remaining gap.
                float amt = Mathf.Clamp01(_foregroundAdjustmentCurrentTime / foregroundAdjustmentDuration);
                if (_isValue1Animation)
                {
                    // Rising case: value2 has already jumped to the new level, and the main bar
                    // climbs toward it.
                    value = Mathf.Lerp(value, this.value2, amt);
                }
                else
                {
                    // Falling case: the main bar has already dropped, and value2 trails down
                    // toward it.
                    this.value2 = Mathf.Lerp(this.value2, value, amt);
                }

                if (amt >= 1)
                {
                    _valueDirty = false;
                }
            }
        }
    }

    public void SetValue(float val)
    {
        SetValue(val, true);
    }

    public void SetValue(float val, bool animated)
    {
        if (animated)
        {
            _valueDirty = true;
            _foregroundAdjustmentCurrentTime = _preAdjustmentCurrentTime = 0;

            // The comparison is against the last requested value, not the shown one. An increase
            // or an equal value puts value2 ahead and animates the main value up, while a decrease
            // drops the main value and animates value2 down. Both timers reset, so each call
            // restarts the delay.
            _isValue1Animation = _trueValue <= val;
            if(!_isValue1Animation)
            {
                value = val;
            }
            else
            {
                this.value2 = val;
            }
        }
        else
        {
            // Without animation, both bars snap to the value together.
            value = val;
            this.value2 = val;
        }
        // Recorded for the next comparison whether or not the change was animated.
        _trueValue = val;
    }
}
