/*
 * Store entry that, when clicked, asks the store controller to grant its free cash.
 */
using UnityEngine;

public class StoreItemFreeCash: StoreItem
{
    public int cashAmount;
    public UIButton button;

    void OnClick()
    {
        StorePopupController.instance.GetFreeCash(this);
    }
}
