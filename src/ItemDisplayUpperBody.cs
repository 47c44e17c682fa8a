using UnityEngine;

public class ItemDisplayUpperBody:ItemDisplay
{
    // path to sprites for display
    public const string UPPERBODY_DISPLAY_SPRITE_PATH = "Textures/UI/UpperBody/";

    // upper body where this display belongs
    public CharacterItemUpperBody upperBody;

    // update display sprite
    protected override void SetDisplaySprite()
    {
        // Sprite name comes from the item data; a missing asset leaves the widget with no sprite
        // and the sizing below works on whatever size it then has.
        Sprite displaySprite = Resources.Load<Sprite>(UPPERBODY_DISPLAY_SPRITE_PATH+item.shopSpriteName);
        this.sprite.sprite2D = displaySprite;
        // Aspect must be free before MakePixelPerfect so the widget takes the sprite's native
        // size; the longer side is then pinned to 75 and the other side follows the locked ratio.
        this.sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
        this.sprite.MakePixelPerfect();
        if(this.sprite.width>this.sprite.height) //base stats on width
        {
            this.sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            this.sprite.width = 75;
        }
        else
        {
            this.sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            this.sprite.height = 75; 
        }
    }
    public override void OnClick()
    {
        //check if no more available to attach
        if(GetAvailableItemsCount()<=0 ||
            (ccManager.currentCharacterItems[ItemType.UpperBody.ToString()]!=null &&
            ccManager.currentCharacterItems[ItemType.UpperBody.ToString()].item!=null &&
            ccManager.currentCharacterItems[ItemType.UpperBody.ToString()].item.id==item.id))
        {
            AudioManager.instance.play_sfx("Audio/SFX2.0/Delete Character", Vector3.zero, 1);
            Debug.LogError("All "+item.name+" have been equipped or it is already equipped");
            return;
        }
        ccManager.Equip(this);
        // The inventory id must be picked after Equip and before it is marked true, otherwise the
        // same copy would be found again.
        currentItemEquippedInventoryID = GetInventoryIDOfNextAvailableItem(); //find which cloth should be equipped next
        items[currentItemEquippedInventoryID] = true; //equip this cloth
        SaveAttachedItem(currentItemEquippedInventoryID);
        SetItemCountLabel();
        SetBorderAsSelected(true);

        // update preview panel
        ccManager.previewPanel.SetPreview(item);
       
    }
}
