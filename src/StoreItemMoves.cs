/*
 * Store entry for a paid pack of extra moves. Start prices it from the store like the other paid
 * entries, and clicks go to the store controller. Once the player data reports every move
 * unlocked, the value label is replaced with a notice. That check runs at the end of Start and
 * after each enable or disable.
 */
using System;
using UnityEngine;
using Facebook.MiniJSON;

public class StoreItemMoves: StoreItem
{
    public UILabel titleLabel;
    public string iapID;
	/// <summary>
	/// Defaults to 5 unless a different value is serialized on the component.
	/// </summary>
	public int additionalMoves = 5;

    private string _localMarketPrice;
    public string localMarketPrice
    {
        get
        {
            if (_localMarketPrice != null && _localMarketPrice != string.Empty)
            {
                return _localMarketPrice;
            }

            return (costLabel.text);
        }
        private set
        {
            _localMarketPrice = value;
        }
    }

    void Start()
    {
        _localMarketPrice = UnityStoreKit.Instance.GetLocalMarketPrice(iapID);

        if (_localMarketPrice != null && localMarketPrice != String.Empty)
        {
            costLabel.text = localMarketPrice;
        }
        else
        {
            UnityEngine.Debug.Log("NO PRICE: " + UnityStoreKit.Instance.GetProductFromId(iapID).productCost.ToString());
            costLabel.text = "$" + UnityStoreKit.Instance.GetProductFromId(iapID).productCost.ToString();
        }

		// Runs after pricing, so the notice replaces the value label text on load.
		SetItemAsExhausted();
    }

    protected override void SetButtonEnabled(bool enabled)
    {
        gameObject.GetComponent<BoxCollider>().enabled = enabled;

        if (!enabled)
        {
            costLabel.color = Color.gray;
            valueLabel.color = Color.gray;
            itemSprite.color = Color.gray;
            titleLabel.color = Color.gray;

            gameObject.GetComponent<UI2DSprite>().color = Color.gray;
        }
        else
        {
            costLabel.color = Color.white;
            valueLabel.color = Color.white;
            itemSprite.color = Color.white;
            titleLabel.color = Color.yellow;

            gameObject.GetComponent<UI2DSprite>().color = Color.white;
        }

		// Checking again here keeps the notice current if moves were unlocked after Start.
		SetItemAsExhausted();
    }

	void SetItemAsExhausted()
	{
		// Only changes the label text; the entry and its collider stay as they were.
		if (PlayerDataController.instance.isAllMovesUnlocked)
		{
			valueLabel.text = "All moves\nhas been unlocked";
		}
	}

    void OnClick()
    {
        StorePopupController.instance.BuyMoves(this);
    }

}
