/*
 * Store entry for a paid pack of extra player and character levels. Start fills the cost label
 * with the store's localized price, or with the product cost and a dollar sign when no price comes
 * back. When disabled it grays out like the base class and also grays the title, which is yellow
 * when enabled. Clicking passes the entry to the store controller's level pack purchase.
 */
using System;
using UnityEngine;
using Facebook.MiniJSON;

public class StoreItemLevels: StoreItem
{
    public UILabel titleLabel;
    public string iapID;

    /// <summary>
    /// Amounts this pack carries; nothing in this class applies them.
    /// </summary>
    public int additionalPlayerLevels;
    public int additionalCharacterLevels;

    private string _localMarketPrice;
    public string localMarketPrice
    {
        get
        {
            // A null or empty store price falls back to the cost label text.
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
            // Fallback when the store gave no price: the product's cost with a dollar sign.
            costLabel.text = "$" + UnityStoreKit.Instance.GetProductFromId(iapID).productCost.ToString();
        }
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
    }

    void OnClick()
    {
        StorePopupController.instance.BuyLevelPack(this);
    }
}
