// Stand-in for NGUI's UISlider (NGUI UI plug-in, not available here; NGUI keeps these members on its
// progress-bar base): a 0..1 value shown by filling or clipping the foreground widget.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public enum FillDirection
	{
		LeftToRight,
		RightToLeft,
		BottomToTop,
		TopToBottom,
	}

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public FillDirection fillDirection = FillDirection.LeftToRight;

	protected float mValue = 1f;

	public bool isHorizontal
	{
		get { return fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft; }
	}

	public bool isInverted
	{
		get { return fillDirection == FillDirection.RightToLeft || fillDirection == FillDirection.TopToBottom; }
	}

	public virtual float value
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp01(value);
			ForceUpdate();
		}
	}

	protected void Start()
	{
		OnStart();
		ForceUpdate();
	}

	protected virtual void OnStart()
	{
	}

	// The foreground follows the value as it is set; nothing is left for the frame.
	protected virtual void Update()
	{
	}

	// Filled sprites take the value as their fill amount; other widgets are clipped to it.
	void ForceUpdate()
	{
		if (foregroundWidget == null)
			return;
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillDirection = isHorizontal ? UIBasicSprite.FillDirection.Horizontal : UIBasicSprite.FillDirection.Vertical;
			sprite.invert = isInverted;
			sprite.fillAmount = mValue;
		}
		else if (isHorizontal)
		{
			foregroundWidget.drawRegion = isInverted ? new Vector4(1f - mValue, 0f, 1f, 1f) : new Vector4(0f, 0f, mValue, 1f);
		}
		else
		{
			foregroundWidget.drawRegion = isInverted ? new Vector4(0f, 1f - mValue, 1f, 1f) : new Vector4(0f, 0f, 1f, mValue);
		}
	}
}
