/*
 * Store entry for a purchasable gold pack. On Start it fills the cost label with the store's
 * localized price for its product id, or falls back to the product cost with a dollar sign.
 * EnableSale reads the current promotion's bonus fraction and shows either the boosted amount or
 * the plain one. Clicking passes the entry to the store controller.
 */
using System;
using UnityEngine;

public class StoreItemGold: StoreItem
{
    public string iapID;
    public int value;
    /// <summary>
    /// Fraction of value added as a bonus; EnableSale sets it from the current promotion, or to 0
    /// when there is none.
    /// </summary>
    public float valueSalePercentage;
    public float price;
    public UILabel saleLabel;
    public bool isOnSale;

    public int saleBonus
    {
        get
        {
            // Example: value 500 and fraction 0.2 give a bonus of 100, so valueSale is 600.
            return Mathf.RoundToInt(value * valueSalePercentage);
        }
    }

    public int valueSale
    {
        get
        {
            return value + saleBonus;
        }
    }

    private string _localMarketPrice;
    public string localMarketPrice
    {
        get
        {
            if (_localMarketPrice != String.Empty)
            {
                return _localMarketPrice;
            }

            // Falls back to the cost label text, which Start has already filled.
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

        if (localMarketPrice != String.Empty)
        {
            costLabel.text = localMarketPrice;
        }
        else
        {
            UnityEngine.Debug.Log("NO PRICE: " + UnityStoreKit.Instance.GetProductFromId(iapID).productCost.ToString());
            costLabel.text = "$" + UnityStoreKit.Instance.GetProductFromId(iapID).productCost.ToString();
        }
    }

    public void EnableSale(bool enabled)
    {
        isOnSale = enabled;
        valueSalePercentage = (PromotionManager.currentPromotion == null ? 0 : PromotionManager.currentPromotion.saleBonus);

        if (enabled)
        {
            valueLabel.text = valueSale.ToString();

            // Example: 0.25 becomes 25, shown as "+25% MORE".
            int bonusPercentage = Mathf.RoundToInt(valueSalePercentage * 100);
            saleLabel.text = "+" + bonusPercentage + "% MORE";
        }
        else
        {
            valueLabel.text = value.ToString();
        }
        // The sale label is visible only while the sale is on.
        saleLabel.gameObject.SetActive(enabled);
    }

    void OnClick()
    {
        UnityEngine.Debug.Log("StoreItemGold OnClick buying " + value + " gold");
        StorePopupController.instance.BuyGold(this);
    }
}
