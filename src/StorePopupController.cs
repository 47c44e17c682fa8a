using System;
using UnityEngine;

/// <summary>
/// Handles the store items' clicks: gold for cash, the free cash, and the in-app purchases made
/// through UnityStoreKit. A purchase grants only once the store answers it as paid. Every grant is
/// saved and shown in the header.
/// </summary>
public class StorePopupController : MonoSingleton<StorePopupController>
{
	#region Gold and cash
	/// <summary>
	/// Refused with a popup when gold does not cover the item's cost; nothing changes then.
	/// </summary>
	public void BuyCashWithGold(StoreItemCash item)
	{
		PlayerDataController pdata = PlayerDataController.instance;
		if (pdata.gold < item.goldCost)
		{
			GenericPopupManager.instance.ShowGenericOKPopup(Localization.Get("InsufficientGold"),
				Localization.Get("YouNeed") + " " + item.goldCost + " " + Localization.Get("Gold"),
				Color.red,
				0.1f);
			return;
		}

		pdata.gold -= item.goldCost;
		pdata.cash += item.cashAmount;
		SaveAndUpdateHeader();
	}

	public void GetFreeCash(StoreItemFreeCash item)
	{
		PlayerDataController.instance.cash += item.cashAmount;
		SaveAndUpdateHeader();
	}
	#endregion

	#region In-app purchases
	public void BuyGold(StoreItemGold item)
	{
		Purchase(item.iapID, delegate
		{
			PlayerDataController.instance.gold += item.isOnSale ? item.valueSale : item.value;
		});
	}

	public void BuyLevelPack(StoreItemLevels item)
	{
		Purchase(item.iapID, delegate
		{
			PlayerDataController.instance.bonusPlayerLevels += item.additionalPlayerLevels;
			PlayerDataController.instance.bonusCharacterLevels += item.additionalCharacterLevels;
		});
	}

	public void BuyMoves(StoreItemMoves item)
	{
		Purchase(item.iapID, delegate
		{
			PlayerDataController.instance.iapUnlockedMovesCount += item.additionalMoves;
		});
	}

	public void BuyHeadgearGacha(StoreItemHeadgearGacha item)
	{
		Purchase(item.iapID, item.ApplyStoreItemEffect);
	}

	private void Purchase(string iapID, Action grant)
	{
		UnityStoreKit.Instance.PurchaseProduct(iapID, delegate(bool paid)
		{
			if (!paid)
			{
				Debug.Log("Purchase of " + iapID + " was not paid, nothing granted");
				return;
			}

			grant();
			SaveAndUpdateHeader();
		});
	}
	#endregion

	private void SaveAndUpdateHeader()
	{
		PlayerDataController.instance.saveData.Save();
		HeaderScript.instance.UpdateCash();
	}
}
