/*
 * Base for store entries. Setting isEnabled turns the entry's BoxCollider on or off, so the entry
 * can or cannot be clicked. It also tints the labels, icon and background gray or white to match.
 * Subclasses override SetButtonEnabled to tint extra widgets.
 */
using UnityEngine;

public class StoreItem: MonoBehaviour
{
    public UI2DSprite itemSprite;
    public UILabel valueLabel;
    public UILabel costLabel;
	
    private bool _isEnabled;
    public bool isEnabled
    {
        get
        {
            return _isEnabled;
        }

        set
        {
            _isEnabled = value;
            SetButtonEnabled(_isEnabled);
        }
    }

    protected virtual void SetButtonEnabled(bool enabled)
    {
        // Needs a BoxCollider and a UI2DSprite on this same GameObject.
        gameObject.GetComponent<BoxCollider>().enabled = enabled;

        if (!enabled)
        {
            costLabel.color = Color.gray;
            valueLabel.color = Color.gray;
            itemSprite.color = Color.gray;

            gameObject.GetComponent<UI2DSprite>().color = Color.gray;
        }
        else
        {
            costLabel.color = Color.white;
            valueLabel.color = Color.white;
            itemSprite.color = Color.white;

            gameObject.GetComponent<UI2DSprite>().color = Color.white;
        }
    }
}
