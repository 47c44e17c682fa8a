/*
 * Grants a fixed four-piece gift set, then walks the player through one popup per granted item. A
 * confirmation popup calls back into the grant step. That step adds the items to the player's
 * inventory, saves it, marks the gift as taken and starts the item sequence. The sequence state is
 * the item array and an index, shared between ShowReceivedItems and OnReceivedItem. Each item
 * popup's close callback advances the index and shows the next item, and isReceivingItems stays
 * true from the confirmation until the last popup closes.
 */
using System;
using UnityEngine;

public class GiftsManager: MonoBehaviour
{

    /// <summary>
    /// Set when the confirmation popup opens and cleared only by OnReceivedItem after the final
    /// item popup closes, so other code can tell a gift sequence is still on screen.
    /// </summary>
    public bool isReceivingItems;

    /// <summary>
    /// Items of the running popup sequence; each call to ShowReceivedItems replaces them.
    /// </summary>
    private Item[] receivedItems;
    /// <summary>
    /// Index in receivedItems of the popup now shown; reset to 0 when a sequence starts.
    /// </summary>
    private int currentItemReceivedIndex;

    private PlayerDataController _playerDataController;
    protected PlayerDataController playerDataController
    {
        get
        {
            // Caches the singleton on first access so later reads skip the lookup.
            return _playerDataController ?? (_playerDataController = PlayerDataController.instance);
        }
    }

    public bool didReceiveMechaBugmanSet
    {
        get
        {
            // Reads the singleton directly rather than through the cached property.
            return PlayerDataController.instance.didReceiveMechaBugmanSet;
        }
    }

    public void ShowMechaBugmanSetReceiveConfirmation()
    {
        // Raised before the popup appears, so the flag covers the whole confirmation and item
        // sequence.
        isReceivingItems = true;

        Sprite giftBox = Resources.Load<Sprite>("Sprites/Gifts/giftbox");

        GenericPopupManager.instance.ShowGiftReceivedPopup("RECEIVED GIFT",
                                                           "MECHA BUGMAN SET",
                                                           "You have received a free set",
                                                           "This can only be received once",
                                                           giftBox,
                                                           OnReceiveMechaBugmanSetOK,
                                                           0.1f);
    }

    public void ReceiveMechaBugmanSet()
    {
        // These four IDs must match the ones looked up below, or the popups would show items other
        // than those added.
        playerDataController.AddItemToInventory("HG0010");
        playerDataController.AddItemToInventory("UB0010");
        playerDataController.AddItemToInventory("LB0010");
        playerDataController.AddItemToInventory("FG0010");
        playerDataController.SaveInventory();

        // Marks the one-time gift as taken, which didReceiveMechaBugmanSet then reports.
        playerDataController.didReceiveMechaBugmanSet = true;

        Item[] rewards = new Item[]
        {
            ItemListingData.instance.GetSpecificItem("HG0010"),
            ItemListingData.instance.GetSpecificItem("UB0010"),
            ItemListingData.instance.GetSpecificItem("LB0010"),
            ItemListingData.instance.GetSpecificItem("FG0010")
        };

        ShowReceivedItems(rewards);
    }

    void ShowReceivedItems(Item[] receivedItems)
    {
        // The array must hold at least one entry, since index 0 is read at once.
        currentItemReceivedIndex = 0;

        this.receivedItems = receivedItems;
        ShowReceivedItem(this.receivedItems[currentItemReceivedIndex]);
    }

    private void ShowReceivedItem(Item receivedItem)
    {
        string itemStats = string.Empty;
        // Each non-zero stat or present effect or set adds one line. A newline goes in only when
        // text already exists, so there is no leading break. Example: attack 5, health 0, critical
        // 2 gives the Attack line, a newline, then the CriticalChance line.
        if (receivedItem.attack != 0f)
        {
            itemStats = itemStats + Localization.Get("Attack") + " + " + receivedItem.attack;
        }
        if (receivedItem.health != 0f)
        {
            if (itemStats != string.Empty)
            {
                itemStats += "\n";
            }
            itemStats = itemStats + Localization.Get("Health") + " + " + receivedItem.health;
        }
        if (receivedItem.critical != 0f)
        {
            if (itemStats != string.Empty)
            {
                itemStats += "\n";
            }
            itemStats = itemStats + Localization.Get("CriticalChance") + " + " + receivedItem.critical;
        }
        // The literal "NA" marks an item with no special effect; setName below uses the same
        // marker.
        if (receivedItem.specialEffect != "NA")
        {
            if (itemStats != string.Empty)
            {
                itemStats += "\n";
            }
            itemStats = itemStats + Localization.Get("Effect") + ": " + receivedItem.localizedSpecialEffect;
        }
        if (receivedItem.setName != "NA")
        {
            if (itemStats != string.Empty)
            {
                itemStats += "\n";
            }
            string setString = Localization.Get("Set") + ": " + receivedItem.localizedSetName;
            // If the localized text still contains the raw set ID, the lookup is treated as
            // untranslated and the plain setName is shown. The item name below works the same way
            // with the item id.
            if (setString.Contains(receivedItem.setID))
            {
                itemStats = itemStats + Localization.Get("Set") + ": " + receivedItem.setName;
            }
            else
            {
                itemStats += setString;
            }
        }
        string itemName = string.Empty;
        // An untranslated name still contains the item id, so the raw name is shown instead.
        if (receivedItem.localizedName.Contains(receivedItem.id))
        {
            itemName = receivedItem.name;
        }
        else
        {
            itemName = receivedItem.localizedName;
        }
        Sprite itemSprite = null;
        // The item type picks the sprite folder; any other type leaves the sprite null.
        if (receivedItem.type == ItemType.Headgear)
        {
            itemSprite = Resources.Load<Sprite>("Textures/UI/Headgear/" + receivedItem.shopSpriteName);
        }
        else if (receivedItem.type == ItemType.UpperBody)
        {
            itemSprite = Resources.Load<Sprite>("Textures/UI/UpperBody/" + receivedItem.shopSpriteName);
        }
        else if (receivedItem.type == ItemType.LowerBody)
        {
            itemSprite = Resources.Load<Sprite>("Textures/UI/LowerBody/" + receivedItem.shopSpriteName);
        }
        else if (receivedItem.type == ItemType.Footgear)
        {
            itemSprite = Resources.Load<Sprite>("Textures/UI/Footgear/" + receivedItem.shopSpriteName);
        }

        // OnReceivedItem is the close callback that chains to the next item.
        GenericPopupManager.instance.ShowItemReceivedPopup("RECEIVED ITEM",
                                                           itemName,
                                                           itemStats,
                                                           itemSprite,
                                                           OnReceivedItem,
                                                           0.1f);
    }

    private void OnReceiveMechaBugmanSetOK()
    {
        // Reached only after the player confirms the gift popup.
        ReceiveMechaBugmanSet();
    }

    private void OnReceivedItem()
    {
        // Advances before checking. With three items, closing popups 0 and 1 shows items 1 and 2.
        // Closing popup 2 makes the index 3, which ends the sequence.
        currentItemReceivedIndex++;

        if (currentItemReceivedIndex < receivedItems.Length)
        {
            ShowReceivedItem(receivedItems[currentItemReceivedIndex]);
        }
        else
        {
            isReceivingItems = false;
        }
    }

}
