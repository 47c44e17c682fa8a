/*
 * Store entry that, when clicked, passes itself to the store controller to trade gold for cash.
 */
using UnityEngine;

public class StoreItemCash: StoreItem
{
    public int cashAmount;
    public int goldCost;

    void OnClick()
    {
        StorePopupController.instance.BuyCashWithGold(this);
    }
}
