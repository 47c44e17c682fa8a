/*
 * Store entry for a paid random headgear draw. Start sets the cost label from the store price, and
 * clicking passes the entry to the store controller. ApplyStoreItemEffect is the grant step: it
 * picks one id at random from the configured list, then adds and saves that item. It then opens a
 * gacha popup with the sprite of every candidate and the winner's index. Enabling or disabling
 * also tints the title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.MiniJSON;

public class StoreItemHeadgearGacha: StoreItem
{
    public UILabel titleLabel;
    public string iapID;

	[SerializeField]
    public List<string> headgearIDsForGacha = new List<string>();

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

        // Checking the field first sends a null price straight to the fallback.
        if (_localMarketPrice != null && localMarketPrice != String.Empty)
        {
            costLabel.text = localMarketPrice;
        }
        else
        {
			UnityEngine.Debug.Log("NO PRICE: " + UnityStoreKit.Instance.GetProductFromId(iapID).productCost.ToString());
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
            // Unlike the base class, this also tints the title, which is yellow rather than white
            // when enabled.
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

    Item GetRandomHeadgear()
    {
        // The int overload of Random.Range excludes its upper bound, so each of the Count ids is
        // equally likely. The list must not be empty.
        string headgearID = headgearIDsForGacha[UnityEngine.Random.Range(0, headgearIDsForGacha.Count)];
        return ItemListingData.instance.GetSpecificItem(headgearID);
    }

    public void ApplyStoreItemEffect()
    {
        Item item = GetRandomHeadgear();
        PlayerDataController.instance.AddItemToInventory(item.id);
        PlayerDataController.instance.SaveInventory();

        // Rebuilds the candidate sprite paths in list order while finding where the drawn id sits.
        // If an id appears twice, the later position wins, because the loop keeps overwriting
        // itemIndex.
        int itemIndex = 0;
        List<string> spritePaths = new List<string>();
        for (int i = 0; i < headgearIDsForGacha.Count; ++i)
        {
            var candidateItem = ItemListingData.instance.GetSpecificItem(headgearIDsForGacha[i]);
            spritePaths.Add("Textures/UI/Headgear/" + candidateItem.shopSpriteName);
            if (candidateItem.id == item.id)
            {
                itemIndex = i;
            }
        }

        // Shows the drawn item's name with no stats text and no close callback.
        GenericPopupManager.instance.ShowItemGachaAcquiredPopup("OPENING GACHA",
                                                                item.name,
                                                                string.Empty,
                                                                spritePaths,
                                                                itemIndex,
                                                                null,
                                                                0.1f);
    }

    void OnClick()
    {
        StorePopupController.instance.BuyHeadgearGacha(this);
    }
}
