using System.Collections;
using System.Collections.Generic;
using System;
using UMA;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds UMA avatars from character data: loads the needed slot and overlay assets from asset
/// bundles, fills a fixed-size slot array, applies item special conditions and swaps shaders after
/// the first frames.
/// </summary>
public class UMAMakerLegacy : MonoBehaviour
{
    public static UMAMakerLegacy instance;
    public UMAGeneratorBase generator;
    public SlotLibrary slotLibraray;
    public OverlayLibrary overlayLibrary;
    public RaceLibrary raceLibrary;
    public RuntimeAnimatorController animController;

    private UMACharacterRecipeListingData _characterRecipe;
    protected UMACharacterRecipeListingData characterRecipe
    {
        get
        {
            // Resolved lazily because the listing singleton may not exist yet when this object
            // wakes.
            return _characterRecipe ?? (_characterRecipe = UMACharacterRecipeListingData.instance);
        }
    }

    private SCAssetBundleLoader _assetBundleLoader;
    protected SCAssetBundleLoader assetBundleLoader
    {
        get
        {
            // Requires a scene object named "AssetBundleLoader", otherwise Find returns null and
            // accessing it throws.
            return _assetBundleLoader ?? (_assetBundleLoader = GameObject.Find("AssetBundleLoader").GetComponent<SCAssetBundleLoader>());
        }
    }

    private Texture requiredTexture;
    private int numberOfSlots = 20;

    //Awake function - Initiated once during initialization
    void Awake()
    {
        // The first instance to wake becomes the singleton. Later copies stay alive but are not
        // referenced through instance.
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Loads the required assets for the cdata. If includeDefault is true, the default slotRecipe is loaded as well as the item's slotRecipe
    /// </summary>
    /// <returns>The required assets.</returns>
    /// <param name="cdata">Cdata.</param>
    /// <param name="includeDefault">If set to <c>true</c> include default.</param>
    public IEnumerator LoadRequiredAssets(CharacterData cdata, bool includeDefault)
    {
        #region head default - body slots

        //Load the head default slots
        for (int i = 0; i <= 4; i++)
        {
            UMACharacterSlotRecipe slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, i);
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }

        //Load the body default slot
        for (int i = 9; i <= 12; i++)
        {
            UMACharacterSlotRecipe slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, i);
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }

        // These models need an extra variant mesh loaded, because the pairing rules in SetCloth
        // can switch to it at runtime.
        if (cdata.modelName == "Alex")
        {
            UMACharacterSlotRecipe specialSlot = new UMACharacterSlotRecipe(0, "Alex_Head1", "Alex");
            yield return StartCoroutine(LoadSlotAndOverlay(specialSlot, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }
        else if (cdata.modelName == "CatwomanMinion1")
        {
            UMACharacterSlotRecipe specialSlot = new UMACharacterSlotRecipe(8, "CatwomanMinion1_Shoes1", "CatwomanMinion1");
            yield return StartCoroutine(LoadSlotAndOverlay(specialSlot, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }
        else if (cdata.modelName == "CatwomanMinion2")
        {
            UMACharacterSlotRecipe specialSlot = new UMACharacterSlotRecipe(7, "CatwomanMinion2_Pants1", "CatwomanMinion2");
            yield return StartCoroutine(LoadSlotAndOverlay(specialSlot, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }
        else if (cdata.modelName == "Ninja")
        {
            UMACharacterSlotRecipe specialSlot = new UMACharacterSlotRecipe(8, "Ninja_Shoes1", "Ninja");
            yield return StartCoroutine(LoadSlotAndOverlay(specialSlot, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }

        #region head
        string inventoryID = cdata.GetItem(ItemType.Headgear);
        string itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);

        //If the item is the default one, change to default cloth
        if (itemID == "Default")
        {
            UMACharacterSlotRecipe slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 5);
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }
        //Otherwise, try to search the item's slot and overlay
        else
        {
            Item headgear = ItemListingData.instance.GetSpecificItem(itemID);
            UMACharacterSlotRecipe slotRecipe = headgear.slotRecipe;
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, headgear.assetBundleName));

            // includeDefault also loads the default mesh behind an equipped item, so unequipping
            // can restore it without waiting for another download.
            if (includeDefault)
            {
                slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 5);
                yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
            }
        }
        #endregion

        #region body
        inventoryID = cdata.GetItem(ItemType.UpperBody);
        itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);

        //If the item is the default one, change to default cloth
        if (itemID == "Default")
        {
            UMACharacterSlotRecipe slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 6);
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }
        //Otherwise, try to search the item's slot and overlay
        else
        {
            Item upperBody = ItemListingData.instance.GetSpecificItem(itemID);
            UMACharacterSlotRecipe slotRecipe = upperBody.slotRecipe;
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, upperBody.assetBundleName));

            if (includeDefault)
            {
                slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 6);
                yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
            }

            // These upper-body items also need matching gloves loaded, since their special
            // conditions can place that glove slot.
            if (upperBody.id == "UB0009")
            {
                Item gloves = ItemListingData.instance.GetSpecificItem("GL0009");
                yield return StartCoroutine(LoadSlotAndOverlay(gloves.slotRecipe, gloves.assetBundleName));
            }
            else if (upperBody.id == "UB0010")
            {
                Item gloves = ItemListingData.instance.GetSpecificItem("GL0010");
                yield return StartCoroutine(LoadSlotAndOverlay(gloves.slotRecipe, gloves.assetBundleName));
            }
        }
        #endregion
        #endregion

        #region lowerbody

        inventoryID = cdata.GetItem(ItemType.LowerBody);
        itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);

        //If the item is the default one, change to default cloth
        if (itemID == "Default")
        {
            UMACharacterSlotRecipe slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 7);
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }
        //Otherwise, try to search the item's slot and overlay
        else
        {
            Item lowerBody = ItemListingData.instance.GetSpecificItem(itemID);
            UMACharacterSlotRecipe slotRecipe = lowerBody.slotRecipe;
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, lowerBody.assetBundleName));

            if (includeDefault)
            {
                slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 7);
                yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
            }
        }

        #endregion

        #region footgear

        inventoryID = cdata.GetItem(ItemType.Footgear);
        itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);

        if (itemID == "Default")
        {
            UMACharacterSlotRecipe slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 8);
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
        }
        else
        {
            Item footgear = ItemListingData.instance.GetSpecificItem(itemID);
            UMACharacterSlotRecipe slotRecipe = footgear.slotRecipe;
            yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, footgear.assetBundleName));

            if (includeDefault)
            {
                slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 8);
                yield return StartCoroutine(LoadSlotAndOverlay(slotRecipe, SCAssetBundleListingData.instance.GetAssetBundleName(cdata.modelName)));
            }
        }
        #endregion

        //Wait for the end of the frame
        yield return new WaitForEndOfFrame();
    }


    /// <summary>
    /// Loads all the cloth library for the UMA
    /// </summary>
    /// <returns>The required assets.</returns>
    /// <param name="items">Items.</param>
    public IEnumerator LoadAllItems(Dictionary<string, Item> items)
    {
        foreach (KeyValuePair<string, Item> item in items)
        {
            yield return StartCoroutine(LoadSlotAndOverlay(item.Value.slotRecipe, item.Value.assetBundleName));
        }
    }

    /// <summary>
    /// Loads the slot and overlay 
    /// </summary>
    /// <returns>The slot and overlay.</returns>
    /// <param name="slotRecipe">Slot recipe.</param>
    /// <param name="assetBundleName">Asset bundle name.</param>
    private IEnumerator LoadSlotAndOverlay(UMACharacterSlotRecipe slotRecipe, string assetBundleName)
    {
        // "NA" or an empty slot or overlay name marks an unused slot, and nothing is loaded for
        // it.
        if (slotRecipe != null && slotRecipe.slotName != "NA" && slotRecipe.slotName != string.Empty 
            && slotRecipe.overlayName != "NA" && slotRecipe.overlayName != string.Empty)
        {
            // Only assets not already in the library are fetched. The callbacks add the asset and
            // rebuild the dictionary, so later checks see it.
            if (!slotLibraray.ContainsSlot(slotRecipe.slotName))
            {
                yield return StartCoroutine(assetBundleLoader.LoadSlot(assetBundleName, slotRecipe.slotName + "_Slot", OnSlotLoaded));
            }

            if (!overlayLibrary.ContainsOverlay(slotRecipe.overlayName))
            {
                yield return StartCoroutine(assetBundleLoader.LoadOverlay(assetBundleName, slotRecipe.overlayName + "_Overlay", OnOverlayLoaded));
            }
        }
    }

    /// <summary>
    /// Call back function for slot to refresh the library after loading
    /// </summary>
    /// <param name="slot">Slot.</param>
    private void OnSlotLoaded(SlotDataAsset slot)
    {
        slotLibraray.AddSlotAsset(slot);
        slotLibraray.UpdateDictionary();
    }

    /// <summary>
    /// Call back function for overlay to refresh the library after loading
    /// </summary>
    /// <param name="overlay">Overlay.</param>
    private void OnOverlayLoaded(OverlayDataAsset overlay)
    {
        overlayLibrary.AddOverlayAsset(overlay);
        overlayLibrary.UpdateDictionary();
    }

    /// <summary>
    /// Call back function for texture to set the required texture
    /// </summary>
    /// <param name="texture">Texture.</param>
    private void OnTextureLoaded(Texture texture)
    {
        requiredTexture = texture;
    }

    /// <summary>
    /// generate a UMA with the information from cdata, and assign it a name
    /// </summary>
    /// <returns>The UMA.</returns>
    /// <param name="gameobjectName">Gameobject name.</param>
    /// <param name="cdata">Cdata.</param>
    public GameObject GenerateUMA(string gameobjectName, CharacterData cdata)
    {
        return GenerateUMA(gameobjectName, cdata, true);
    }

    /// <summary>
    /// generate a UMA with the information from cdata, and assign it a name
    /// </summary>
    /// <returns>The UMA.</returns>
    /// <param name="gameobjectName">Gameobject name.</param>
    /// <param name="cdata">Cdata.</param>
    /// <param name="isOverlayShared">Overlay sharing option</param>
    public GameObject GenerateUMA(string gameobjectName, CharacterData cdata, bool isOverlayShared)
    {
        //Create a gameobject with UMAdynamicAvatar
        GameObject umaGameObject = new GameObject(gameobjectName);
        UMADynamicAvatar umaDynamicAvatar = umaGameObject.AddComponent<UMADynamicAvatar>();
        umaDynamicAvatar.Initialize();
        UMAData umaData = umaDynamicAvatar.umaData;
        umaDynamicAvatar.umaGenerator = generator;

        umaData.umaGenerator = generator;

        // Slot indices used here are 0-12, so 20 entries leave room. Any index of 20 or more
        // throws in SetSlot.
        umaData.umaRecipe.slotDataList = new SlotData[numberOfSlots];
        UMADnaHumanoid umaDNA = new UMADnaHumanoid();
        UMADnaTutorial umaTutorialDna = new UMADnaTutorial();
        umaData.umaRecipe.AddDna(umaDNA);
        umaData.umaRecipe.AddDna(umaTutorialDna);

        // The recipe must be fully built before UpdateNewRace, which generates the mesh from it.
        CreateHuman(umaDynamicAvatar, umaData, cdata, isOverlayShared);


        umaDynamicAvatar.animationController = animController;

        umaDynamicAvatar.UpdateNewRace();

        umaGameObject.transform.localPosition = Vector3.zero;
        umaGameObject.transform.localRotation = Quaternion.identity;

        UMACharacter umaCharacter = null;
        // The text before the first '_' in the object name picks the character component. For
        // example "Player_1" gives UMACharacterGameScene, and a name with no '_' uses the whole
        // name as the tag.
        string tag = gameobjectName.Split(new char[] { '_' })[0];

        //Add the UMACharacter script
        if (tag == "MM")
        {
            umaCharacter = umaGameObject.AddComponent<UMACharacterMainMenu>();
        }
        else if (tag == "IK")
        {
            umaCharacter = umaGameObject.AddComponent<UMACharacterExercise>();
        }
        else if (tag == "Player" || tag == "Enemy")
        {
            umaCharacter = umaGameObject.AddComponent<UMACharacterGameScene>();
        }
        else
        {
            umaCharacter = umaGameObject.AddComponent<UMACharacter>();
        }

        umaCharacter.SetCharacterData(cdata);
        StartCoroutine(ReassignShader(umaCharacter.gameObject));

        return umaGameObject;
    }

    /// <summary>
    /// Reassigns the shader.
    /// </summary>
    /// <returns>The shader.</returns>
    /// <param name="umac">Umac.</param>
    IEnumerator ReassignShader(GameObject umac)
    {
        // Waits two frames so the generator has time to create the renderers and materials that
        // are replaced below.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        // This assigns the shader on shared materials, so every avatar using the same material
        // sees the change.
        foreach (Renderer r in umac.gameObject.GetComponentsInChildren<Renderer>())
        {
            foreach (Material mat in r.sharedMaterials)
            {
                //Check the shader and then apply it
                if (mat.shader.name == "UMA/TransparentTwoSided" || mat.shader.name == "Legacy Shaders/Transparent/Diffuse")
                {
                    // Shader.Find returns null when the shader is not included in the build.
                    mat.shader = Shader.Find("Legacy Shaders/Transparent/Diffuse");
                }
                else
                {
                    mat.shader = Shader.Find("Mobile/Bumped Diffuse");
                }
            }
        }
    }

    /// <summary>
    /// Create the UMA based on the characterData and the UmaData
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    /// <param name="umaData">Uma data.</param>
    /// <param name="cdata">Cdata.</param>
    /// <param name="isOverlayShared">UMA sharing option</param>
    void CreateHuman(UMADynamicAvatar umaDynamicAvatar, UMAData umaData, CharacterData cdata, bool isOverlayShared)
    {
        //Basic skin and race
        UMACharacterSlotRecipe slotRecipe;
        string inventoryID;
        string itemID;

        UMAData.UMARecipe umaRecipe = umaData.umaRecipe;

        // The race must be set before slots are added, because slots are instantiated against the
        // race chosen here.
        if (cdata.GetGenderFromModelName() == DBGender.Female)
        {
            umaRecipe.SetRace(raceLibrary.GetRace("HumanFemale"));
        }
        else
        {
            umaRecipe.SetRace(raceLibrary.GetRace("HumanMale"));
        }

        #region default head and body slots

        //Render the head default slot
        for (int i = 0; i <= 4; i++)
        {
            slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, i);
            SetCharacterDefaultSlotRecipe(umaDynamicAvatar, umaData, slotRecipe, cdata);
        }

        //Render the body default slot
        for (int i = 9; i <= 12; i++)
        {
            slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, i);
            SetCharacterDefaultSlotRecipe(umaDynamicAvatar, umaData, slotRecipe, cdata);
        }

        #endregion

        #region head
        inventoryID = cdata.GetItem(ItemType.Headgear);
        itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);
        //If the item is the default one, change to default slotRecipe
        if (itemID == "Default")
        {
            slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 5);
            SetCharacterDefaultSlotRecipe(umaDynamicAvatar, umaData, slotRecipe, cdata);
        }
        //Otherwise, try to search the item's slot and overlay
        else
        {
            Item headgear = ItemListingData.instance.GetSpecificItem(itemID);
            SetCloth(umaDynamicAvatar, umaData, headgear.slotRecipe, cdata, headgear.specialConditions, false);
        }
        #endregion

        #region body
        inventoryID = cdata.GetItem(ItemType.UpperBody);
        itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);
        //If the item is the default one, change to default slot recipe
        if (itemID == "Default")
        {
            slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 6);
            SetCharacterDefaultSlotRecipe(umaDynamicAvatar, umaData, slotRecipe, cdata);
        }
        //Otherwise, try to search the item's slot and overlay
        else
        {
            Item upperBody = ItemListingData.instance.GetSpecificItem(itemID);
            SetCloth(umaDynamicAvatar, umaData, upperBody.slotRecipe, cdata, upperBody.specialConditions, false);
        }
        #endregion

        #region lowerbody
        inventoryID = cdata.GetItem(ItemType.LowerBody);
        itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);
        //If the item is the default one, change to default slot recipe
        if (itemID == "Default")
        {
            slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 7);
            SetCharacterDefaultSlotRecipe(umaDynamicAvatar, umaData, slotRecipe, cdata);
        }
        //Otherwise, try to search the item's slot and overlay
        else
        {
            Item lowerBody = ItemListingData.instance.GetSpecificItem(itemID);
            SetCloth(umaDynamicAvatar, umaData, lowerBody.slotRecipe, cdata, lowerBody.specialConditions, false);
        }
        #endregion

        #region footgear
        inventoryID = cdata.GetItem(ItemType.Footgear);
        itemID = PlayerDataController.instance.GetItemIDFromItemCharacterMap(inventoryID, cdata.uid);
        if (itemID == "Default")
        {
            slotRecipe = characterRecipe.GetDefaultSlotRecipe(cdata.modelName, 8);
            SetCharacterDefaultSlotRecipe(umaDynamicAvatar, umaData, slotRecipe, cdata);
        }
        else
        {
            Item footgear = ItemListingData.instance.GetSpecificItem(itemID);
            SetCloth(umaDynamicAvatar, umaData, footgear.slotRecipe, cdata, footgear.specialConditions, false);
        }
        #endregion

        // Merging runs only after every slot is placed, so overlays from all items are considered.
        if (isOverlayShared)
        {
            umaData.umaRecipe.MergeMatchingOverlays();
        }
    }

    /// <summary>
    /// Sets the character default slot recipe, only if its slotName and overlayName are valid
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotRecipe">Slot recipe.</param>
    /// <param name="cdata">Cdata.</param>
    void SetCharacterDefaultSlotRecipe(UMADynamicAvatar umaDynamicAvatar, UMAData umaData, UMACharacterSlotRecipe slotRecipe, CharacterData cdata)
    {
        if (slotRecipe != null && slotRecipe.slotName != "NA" && slotRecipe.slotName != string.Empty
            && slotRecipe.overlayName != "NA" && slotRecipe.overlayName != string.Empty)
        {
            SetCloth(umaDynamicAvatar, umaData, slotRecipe, cdata, string.Empty, false);
        }
    }

    /// <summary>
    /// Sets the slot information for Umadata without color
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotNumber">Slot number.</param>
    /// <param name="slotName">Slot name.</param>
    public void SetSlot(UMAData umaData, int slotNumber, string slotName)
    {
        umaData.umaRecipe.slotDataList[slotNumber] = slotLibraray.InstantiateSlot(slotName);
    }

    /// <summary>
    /// Removes the slot information for Umadata
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotNumber">Slot number.</param>
    public void RemoveSlot(UMAData umaData, int slotNumber)
    {
        umaData.umaRecipe.slotDataList[slotNumber] = null;
    }

    /// <summary>
    /// Adds the overlay information for Umadata without color
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slot">Slot.</param>
    /// <param name="overlayName">Overlay name.</param>
    public void AddOverlay(UMAData umaData, int slot, string overlayName)
    {
        umaData.umaRecipe.slotDataList[slot].AddOverlay(overlayLibrary.InstantiateOverlay(overlayName));
    }

    /// <summary>
    /// Adds the overlay information for Umadata with color
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slot">Slot.</param>
    /// <param name="overlayName">Overlay name.</param>
    /// <param name="color">Color.</param>
    public void AddOverlay(UMAData umaData, int slot, string overlayName, Color color)
    {
        umaData.umaRecipe.slotDataList[slot].AddOverlay(overlayLibrary.InstantiateOverlay(overlayName, color));
    }

    /// <summary>
    /// Adds the overlay information for Umadata
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slot">Slot.</param>
    /// <param name="overlayData">Overlay data.</param>
    public void AddOverlay(UMAData umaData, int slot, OverlayData overlayData)
    {
        umaData.umaRecipe.slotDataList[slot].AddOverlay(overlayData);
    }

    /// <summary>
    /// Sets the overlay information for Umadata
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slot">Slot.</param>
    /// <param name="overlayList">Overlay list.</param>
    public void SetOverlay(UMAData umaData, int slot, List<OverlayData> overlayList)
    {
        umaData.umaRecipe.slotDataList[slot].SetOverlayList(overlayList);
    }

    /// <summary>
    /// Clones the overlay information from slot to another 
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotNumber">Slot number.</param>
    /// <param name="slotToLink">Slot to link.</param>
    public void LinkOverlay(UMAData umaData, int slotNumber, int slotToLink)
    {
        umaData.umaRecipe.slotDataList[slotNumber].SetOverlayList(umaData.umaRecipe.slotDataList[slotToLink].GetOverlayList());
    }

    /// <summary>
    /// Removes the overlay information for Umadata
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotNumber">Slot number.</param>
    /// <param name="overlayName">Overlay name.</param>
    public void RemoveOverlay(UMAData umaData, int slotNumber, string overlayName)
    {
        umaData.umaRecipe.slotDataList[slotNumber].RemoveOverlay(overlayName);
    }

    /// <summary>
    /// Colors the overlay already stored in Umadata 
    /// </summary>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotNumber">Slot number.</param>
    /// <param name="overlayName">Overlay name.</param>
    /// <param name="color">Color.</param>
    public void ColorOverlay(UMAData umaData, int slotNumber, string overlayName, Color color)
    {
        umaData.umaRecipe.slotDataList[slotNumber].SetOverlayColor(color, overlayName);
    }

    /// <summary>
    /// Updates the avatar.
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    public void UpdateAvatar(UMADynamicAvatar umaDynamicAvatar)
    {
        umaDynamicAvatar.UpdateSameRace();
    }
        
    /// <summary>
    /// Sets the cloth.
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotRecipe">Slot recipe.</param>
    /// <param name="willUpdateAvatar">If set to <c>true</c> will update avatar.</param>
    public void SetCloth(UMADynamicAvatar umaDynamicAvatar, UMAData umaData, UMACharacterSlotRecipe slotRecipe, bool willUpdateAvatar)
    {
        SetCloth(umaDynamicAvatar, umaData, slotRecipe, null, "NA", willUpdateAvatar);
    }


    /// <summary>
    /// Sets the cloth.
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotRecipe">Slot recipe.</param>
    /// <param name="cdata">Cdata.</param>
    /// <param name="specialConditions">Special conditions.</param>
    /// <param name="willUpdateAvatar">If set to <c>true</c> will update avatar.</param>
    public void SetCloth(UMADynamicAvatar umaDynamicAvatar, UMAData umaData, UMACharacterSlotRecipe slotRecipe, CharacterData cdata, string specialConditions, bool willUpdateAvatar)
    {
        // SetSlot replaces the whole entry with a fresh instance, so any overlays the slot held
        // before are dropped before this overlay is added.
        SetSlot(umaData, slotRecipe.slotNumber, slotRecipe.slotName);
        AddOverlay(umaData, slotRecipe.slotNumber, slotRecipe.overlayName);

        // With no character data only the bare slot is applied. Model pairing and special
        // conditions both need cdata.modelName.
        if (cdata == null)
        {
            if (willUpdateAvatar)
            {
                UpdateAvatar(umaDynamicAvatar);
            }

            return;
        }

        // Per-model pairing rules: some torso, pants or shoes choices need a matching variant mesh
        // in a neighbouring slot, so that slot is rewritten to match after the main slot is set.
        if (cdata.modelName == "Alex" && slotRecipe.slotNumber == 6)
        {
            if (slotRecipe.slotName == "Alex_Torso")
            {
                SetSlot(umaData, 0, "Alex_Head");
                AddOverlay(umaData, 0, "Alex");
            }
            else
            {
                SetSlot(umaData, 0, "Alex_Head1");
                AddOverlay(umaData, 0, "Alex");
            }
        }
        else if (cdata.modelName == "CatwomanMinion1")
        {
            // Pants (slot 7) pick the shoes variant in slot 8. This only applies when slot 8
            // already holds this model's own shoes, so equipped item shoes are not overwritten.
            if (slotRecipe.slotNumber == 7 && umaData.GetSlot(8) != null && umaData.GetSlot(8).asset.slotName.Contains("CatwomanMinion1"))
            {
                if (slotRecipe.slotName == "CatwomanMinion1_Pants")
                {
                    SetSlot(umaData, 8, "CatwomanMinion1_Shoes");
                    AddOverlay(umaData, 8, "CatwomanMinion1");
                }
                else
                {
                    SetSlot(umaData, 8, "CatwomanMinion1_Shoes1");
                    AddOverlay(umaData, 8, "CatwomanMinion1");
                }
            }
            else if (slotRecipe.slotNumber == 8 && slotRecipe.slotName.Contains("CatwomanMinion1"))
            {
                // Shoes placed in slot 8 follow the current pants; with slot 7 empty they take the
                // second variant. CreateHuman sets lower body before footgear, so this order must be kept.
                if (umaData.GetSlot(7) != null && umaData.GetSlot(7).asset.slotName == "CatwomanMinion1_Pants")
                {
                    SetSlot(umaData, 8, "CatwomanMinion1_Shoes");
                    AddOverlay(umaData, 8, "CatwomanMinion1");
                }
                else
                {
                    SetSlot(umaData, 8, "CatwomanMinion1_Shoes1");
                    AddOverlay(umaData, 8, "CatwomanMinion1");
                }
            }
        }
        else if (cdata.modelName == "CatwomanMinion2")
        {
            // For this model the dependency runs the other way: the shoes chosen for slot 8 decide
            // the pants variant in slot 7.
            if (slotRecipe.slotNumber == 8 && umaData.GetSlot(7) != null && umaData.GetSlot(7).asset.slotName.Contains("CatwomanMinion2"))
            {
                if (slotRecipe.slotName == "CatwomanMinion2_Shoes")
                {
                    Debug.LogError("Using CatwomanMinion2_Pants");
                    SetSlot(umaData, 7, "CatwomanMinion2_Pants");
                    AddOverlay(umaData, 7, "CatwomanMinion2");
                }
                else
                {
                    Debug.LogError("Using CatwomanMinion2_Pants1");
                    SetSlot(umaData, 7, "CatwomanMinion2_Pants1");
                    AddOverlay(umaData, 7, "CatwomanMinion2");
                }
            }
        }
        else if (cdata.modelName == "Ninja")
        {
            if (slotRecipe.slotNumber == 7 && umaData.GetSlot(8) != null&& umaData.GetSlot(8).asset.slotName.Contains("Ninja"))
            {
                if (slotRecipe.slotName == "Ninja_Pants")
                {
                    SetSlot(umaData, 8, "Ninja_Shoes");
                    AddOverlay(umaData, 8, "Ninja");
                }
                else
                {
                    SetSlot(umaData, 8, "Ninja_Shoes1");
                    AddOverlay(umaData, 8, "Ninja");
                }
            }
            else if (slotRecipe.slotNumber == 8 && slotRecipe.slotName.Contains("Ninja"))
            {
                if (umaData.GetSlot(7) != null && umaData.GetSlot(7).asset.slotName == "Ninja_Pants")
                {
                    SetSlot(umaData, 8, "Ninja_Shoes");
                    AddOverlay(umaData, 8, "Ninja");
                }
                else
                {
                    SetSlot(umaData, 8, "Ninja_Shoes1");
                    AddOverlay(umaData, 8, "Ninja");
                }
            }
        }

        // Special conditions are '+'-separated rules, each '|'-separated as
        // "slotIndex|value[|extra...]". For example "5|false+9|true" removes default slot 5 and
        // then restores default slot 9, applied left to right.
        string[] rules = specialConditions.Split(new char[] { '+' });

        // "NA" as the whole string means no rules. An empty string does not take this exit: it
        // splits to one empty rule that matches no branch, so nothing changes apart from the
        // optional update.
        if (rules.Length == 1 && rules[0] == "NA")
        {
            if (willUpdateAvatar)
            {
                UpdateAvatar(umaDynamicAvatar);
            }

            return;
        }

        for (int i = 0; i < rules.Length; i++)
        {
            string[] ruleParts = rules[i].Split(new char[] { '|' });
            // Two parts: "true" puts the model's default slot at that index back on, "false"
            // strips it. bool.Parse throws on any other text, and int.Parse throws on a
            // non-numeric index.
            if (ruleParts.Length == 2)
            {
                if (bool.Parse(ruleParts[1]))
                {
                    UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                    if (IsSlotValid(defaultSlotRecipe))
                    {
                        SetSlot(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.slotName);
                        AddOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                    }
                }
                else
                {
                    UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                    if (IsSlotValid(defaultSlotRecipe))
                    {
                        // The slot may already be empty when an earlier rule or item cleared it.
                        // Checking first keeps RemoveOverlay from running on a null entry.
                        if (umaData.umaRecipe.slotDataList[defaultSlotRecipe.slotNumber] != null)
                        {
                            RemoveOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                            RemoveSlot(umaData, defaultSlotRecipe.slotNumber);
                        }
                    }
                }
            }
            else if (ruleParts.Length >= 3)
            {
                // Three parts whose middle is not a boolean means a named replacement: "6|Base|x"
                // loads the model's base mesh for slot 6, and "6|SlotName|OverlayName" places that
                // slot and overlay directly.
                if (ruleParts.Length == 3 && ruleParts[1] != "true" && ruleParts[1] != "false")
                {
                    if (ruleParts[1].Contains("Base"))
                    {
                        UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetBaseMeshSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                        if (IsSlotValid(defaultSlotRecipe))
                        {
                            SetSlot(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.slotName);
                            AddOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                        }
                    }
                    else
                    {
                        SetSlot(umaData, int.Parse(ruleParts[0]), ruleParts[1]);
                        AddOverlay(umaData, int.Parse(ruleParts[0]), ruleParts[2]);
                    }
                }
                else
                {
                    // Three or more parts with a boolean middle list model names after the flag.
                    // For example "5|false|Alex|Ninja" yields subItems {"Alex","Ninja"}, and those
                    // models skip the rule.
                    string[] subItems = new string[ruleParts.Length - 2];
                    Array.Copy(ruleParts, 2, subItems, 0, ruleParts.Length - 2);

                    if (IsExemptedFromSpecialCondition(subItems, cdata.modelName))
                    {
                        continue;
                    }

                    if (bool.Parse(ruleParts[1]))
                    {
                        UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                        if (IsSlotValid(defaultSlotRecipe))
                        {
                            SetSlot(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.slotName);
                            AddOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                        }
                    }
                    else
                    {
                        UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                        if (IsSlotValid(defaultSlotRecipe))
                        {
                            if (umaData.umaRecipe.slotDataList[defaultSlotRecipe.slotNumber] != null)
                            {
                                RemoveOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                                RemoveSlot(umaData, defaultSlotRecipe.slotNumber);
                            }
                        }
                    }
                }
            }
        }

        if (willUpdateAvatar)
        {
            UpdateAvatar(umaDynamicAvatar);
        }
    }

    /// <summary>
    /// Sets the cloth.
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotNumber">Slot number.</param>
    /// <param name="slotName">Slot name.</param>
    /// <param name="overlayName">Overlay name.</param>
    /// <param name="willUpdateAvatar">If set to <c>true</c> will update avatar.</param>
    public void SetCloth(UMADynamicAvatar umaDynamicAvatar, UMAData umaData, int slotNumber, string slotName, string overlayName, bool willUpdateAvatar)
    {
        SetSlot(umaData, slotNumber, slotName);
        AddOverlay(umaData, slotNumber, overlayName);

        if (willUpdateAvatar)
        {
            UpdateAvatar(umaDynamicAvatar);
        }
    }

    /// <summary>
    /// Removes the cloth.
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotRecipe">Slot recipe.</param>
    /// <param name="cdata">Cdata.</param>
    /// <param name="specialConditions">Special conditions.</param>
    /// <param name="willUpdateAvatar">If set to <c>true</c> will update avatar.</param>
    public void RemoveCloth(UMADynamicAvatar umaDynamicAvatar, UMAData umaData, UMACharacterSlotRecipe slotRecipe, CharacterData cdata, string specialConditions, bool willUpdateAvatar)
    {
        RemoveOverlay(umaData, slotRecipe.slotNumber, slotRecipe.overlayName);
        RemoveSlot(umaData, slotRecipe.slotNumber);

        if (cdata == null)
        {
            if (willUpdateAvatar)
            {
                UpdateAvatar(umaDynamicAvatar);
            }

            return;
        }

        // Same rule format as SetCloth but with the effects reversed. Taking the item off restores
        // the slots it hid and removes the ones it added.
        string[] rules = specialConditions.Split(new char[] { '+' });

        if (rules.Length == 1 && rules[0] == "NA")
        {
            if (willUpdateAvatar)
            {
                UpdateAvatar(umaDynamicAvatar);
            }

            return;
        }

        for (int i = 0; i < rules.Length; i++)
        {
            string[] ruleParts = rules[i].Split(new char[] { '|' });
            if (ruleParts.Length == 2)
            {
                if (!bool.Parse(ruleParts[1]))
                {
                    UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                    if (IsSlotValid(defaultSlotRecipe))
                    {
                        SetSlot(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.slotName);
                        AddOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                    }
                }
                else
                {
                    UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                    if (IsSlotValid(defaultSlotRecipe) && umaData.umaRecipe.slotDataList[defaultSlotRecipe.slotNumber] != null)
                    {
                        RemoveOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                        RemoveSlot(umaData, defaultSlotRecipe.slotNumber);
                    }
                }
            }
            else if (ruleParts.Length >= 3)
            {
                // For named-replacement rules, the model's default slot at that index is restored
                // first. The base mesh or named slot is only removed when no valid default exists.
                if (ruleParts.Length == 3 && ruleParts[1] != "true" && ruleParts[1] != "false")
                {
                    UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                    if (IsSlotValid(defaultSlotRecipe))
                    {
                        SetSlot(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.slotName);
                        AddOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                    }
                    else if (ruleParts[1].Contains("Base"))
                    {
                        UMACharacterSlotRecipe baseSlotRecipe = UMACharacterRecipeListingData.instance.GetBaseMeshSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                        if (IsSlotValid(baseSlotRecipe))
                        {
                            RemoveOverlay(umaData, baseSlotRecipe.slotNumber, baseSlotRecipe.overlayName);
                            RemoveSlot(umaData, baseSlotRecipe.slotNumber);
                        }
                    }
                    else
                    {
                        RemoveOverlay(umaData, int.Parse(ruleParts[0]), ruleParts[2]);
                        RemoveSlot(umaData, int.Parse(ruleParts[0]));
                    }
                }
                else
                {
                    // The exempt model names start at index 2, so ruleParts.Length - 2 entries are
                    // filled. The array is one larger, and its last element stays null.
                    string[] subItems = new string[ruleParts.Length - 1];
                    Array.Copy(ruleParts, 2, subItems, 0, ruleParts.Length - 2);

                    if (IsExemptedFromSpecialCondition(subItems, cdata.modelName))
                    {
                        continue;
                    }

                    if (!bool.Parse(ruleParts[1]))
                    {
                        UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                        if (IsSlotValid(defaultSlotRecipe))
                        {
                            SetSlot(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.slotName);
                            AddOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                        }
                    }
                    else
                    {
                        UMACharacterSlotRecipe defaultSlotRecipe = UMACharacterRecipeListingData.instance.GetDefaultSlotRecipe(cdata.modelName, int.Parse(ruleParts[0]));
                        if (IsSlotValid(defaultSlotRecipe) && umaData.umaRecipe.slotDataList[defaultSlotRecipe.slotNumber] != null)
                        {
                            RemoveOverlay(umaData, defaultSlotRecipe.slotNumber, defaultSlotRecipe.overlayName);
                            RemoveSlot(umaData, defaultSlotRecipe.slotNumber);
                        }
                    }
                }
            }
        }

        if (willUpdateAvatar)
        {
            UpdateAvatar(umaDynamicAvatar);
        }
    }

    /// <summary>
    /// Removes the cloth.
    /// </summary>
    /// <param name="umaDynamicAvatar">Uma dynamic avatar.</param>
    /// <param name="umaData">Uma data.</param>
    /// <param name="slotNumber">Slot number.</param>
    /// <param name="overlayName">Overlay name.</param>
    /// <param name="willUpdateAvatar">If set to <c>true</c> will update avatar.</param>
    public void RemoveCloth(UMADynamicAvatar umaDynamicAvatar, UMAData umaData, int slotNumber, string overlayName, bool willUpdateAvatar)
    {
        RemoveOverlay(umaData, slotNumber, overlayName);
        RemoveSlot(umaData, slotNumber);

        if (willUpdateAvatar)
        {
            UpdateAvatar(umaDynamicAvatar);
        }
    }

    /// <summary>
    /// Determines whether this instance is slot valid the specified slot.
    /// </summary>
    /// <returns><c>true</c> if this instance is slot valid the specified slot; otherwise, <c>false</c>.</returns>
    /// <param name="slot">Slot.</param>
    public bool IsSlotValid(UMACharacterSlotRecipe slot)
    {
        if (slot != null && slot.slotName != "NA" && slot.slotName != string.Empty
            && slot.overlayName != "NA" && slot.overlayName != string.Empty)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Determines whether this is exempted from special condition the specified exemptionList modelName.
    /// </summary>
    /// <returns><c>true</c> if this instance is exempted from special condition the specified exemptionList modelName; otherwise, <c>false</c>.</returns>
    /// <param name="exemptionList">Exemption list.</param>
    /// <param name="modelName">Model name.</param>
    public bool IsExemptedFromSpecialCondition(string[] exemptionList, string modelName)
    {
        for (int i = 0; i < exemptionList.Length; i++)
        {
            if (modelName == exemptionList[i])
            {
                return true;
            }
        }

        return false;
    }
}
