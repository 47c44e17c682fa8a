/*
 * A character card that fills its stat sliders from CharacterListingData and shows a localized
 * gang name. On click it records its gang and asks CharacterSelectManagerV2 to leave for the login
 * screen. Start runs a coroutine that polls the Stats child, because that child is revealed later
 * by the manager.
 */
using UnityEngine;
using System.Collections;

public class CharacterSelectButtonScriptV2 : MonoBehaviour {

    public Leader GangID;

    private Transform gStats;
    public UISlider[] playerStats;

    private PlayerDataController _pdataController;
    protected PlayerDataController pdataController
    {
        get { return _pdataController ?? (_pdataController = PlayerDataController.instance); }
    }
	// Use this for initialization
	void Start () {
        StartCoroutine(DelayCoroutine());
    }

    void OnClick()
    {
        AudioManager.instance.play_sfx("Audio/SFX/Beep", Vector3.zero, 1);
        pdataController.gangIndex = (int)GangID;

        CharacterSelectManagerV2.instance.TransitionToLoginScreenCoroutine();
    }

    IEnumerator DelayCoroutine()
    {
        gStats = transform.FindChild("Stats");

        // Loops once per frame while Stats is inactive and refreshes the sliders on each pass.
        // When Stats becomes active the loop ends and the name label is set. If Stats is already
        // active at start, no stats are written.
        while (!gStats.gameObject.activeSelf)
        {
            yield return new WaitForEndOfFrame();
            playerStats = gStats.GetComponentsInChildren<UISlider>();
            if (playerStats.Length > 0)
            {
                // The gang enum's integer serves both as the character index and as the suffix of
                // the localization key, e.g. 3 gives "Gang3".
                CharacterData cdata = CharacterListingData.instance.GetCharacterByIndex((int)GangID);
                DisplayStats(cdata);
            }
        }
        transform.FindChild("Name").GetComponent<UILabel>().text = Localization.Get("Gang" + ((int)GangID).ToString());
    }
    void DisplayStats(CharacterData cdata)
    {
        DisplayStats(
            cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Attack),
            cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Defence),
            cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Health),
            cdata.GetCurrentLevelStatRatio(CharacterData.StatType.Stamina));
    }

    /// <summary>
    /// Needs at least four sliders under Stats, in the order attack, defence, health, stamina.
    /// </summary>
    void DisplayStats(float attack, float defense, float health, float stamina)
    {
        playerStats[0].value = attack;
        playerStats[1].value = defense;
        playerStats[2].value = health;
        playerStats[3].value = stamina;
    }
}
