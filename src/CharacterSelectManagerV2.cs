/*
 * Runs the second character-select screen's intro and exit. Start chooses which buttons fill the
 * panels from a start index taken from the device identifier, reparents them, records the target
 * positions of the panels and their Stats bars, shifts both 20 units left and hides them.
 * TypeLabelCoroutine types the localized prompt one character at a time behind a moving cursor
 * block, then chains to SlidePanelsCoroutine, which reveals the panels and stats and tweens them
 * back in. TransitionToLoginScreenCoroutine, called by the buttons, slides the panels out and
 * loads the login scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CharacterSelectManagerV2 : MonoBehaviour {
    public static CharacterSelectManagerV2 instance;

    public List<GameObject> characterButtons;
    public List<GameObject> characterPanels;
    public List<GameObject> statBars;
    public GameObject headerText;
    public UILabel characterSelectLabel;

    List<Vector3> targetPanelPositions = new List<Vector3>();
    List<Vector3> statBarPositions = new List<Vector3>();

    int index;

    public GameObject block;

    float blockOffset;

    int _indexOffset = 0;

    // Use this for initialization
    void Start () {
        if (instance == null)
        {
            instance = this;
        }

        blockOffset = 19;

        // The first two characters of the device identifier, read as hex, give 0 to 255. Taken
        // modulo 12 below, this gives a per-device rotation of the buttons, e.g. "1F" gives 31, so
        // panel 0 gets button 7 and panel 1 gets button 8. characterButtons needs at least 12
        // entries.
        index = int.Parse(SystemInfo.deviceUniqueIdentifier.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);

        index += _indexOffset;

        for (int i = 0; i < characterPanels.Count; i++)
        {
            characterButtons[(index + i) % 12].transform.localPosition = characterPanels[i].transform.localPosition;
            characterButtons[(index + i) % 12].transform.parent = characterPanels[i].transform;
            characterButtons[(index + i) % 12].SetActive(true);

            // Entries are appended in panel order, so statBars[i] and statBarPositions[i] belong
            // to panel i.
            statBars.Add(characterButtons[(index + i) % 12].transform.FindChild("Stats").gameObject);
            // The world position is saved as the tween target before the 20-unit local shift, so
            // SlidePanelsCoroutine moves the bar back to it.
            statBarPositions.Add(statBars[i].transform.position);

            statBars[i].transform.localPosition = new Vector3
            (
                statBars[i].transform.localPosition.x - 20,
                statBars[i].transform.localPosition.y,
                statBars[i].transform.localPosition.z
            );

            statBars[i].SetActive(false);
        }

        for (int i = 0; i < characterPanels.Count; i++)
        {
            // Panel targets are likewise saved before the shift left and used by
            // SlidePanelsCoroutine.
            targetPanelPositions.Add(characterPanels[i].transform.position);
            characterPanels[i].transform.localPosition = new Vector3
                (
                characterPanels[i].transform.localPosition.x - 20,
                characterPanels[i].transform.localPosition.y,
                characterPanels[i].transform.localPosition.z
                );
        }
        
        for (int i = 0; i < characterPanels.Count; i++)
        {
            characterPanels[i].SetActive(false);
        }

        StartCoroutine(TypeLabelCoroutine());
    }

    IEnumerator TypeLabelCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        block.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        string defaultStr = Localization.Get("ChooseTeam");

        float t = 0;

        // The inclusive bound makes the first step show an empty string and the last step show the
        // full prompt. Each step beeps, advances the block by blockOffset (19) and waits at least
        // 0.075 s.
        for (int i = 0; i <= defaultStr.Length; i++)
        {
            characterSelectLabel.text = defaultStr.Substring(0, i);

            AudioManager.instance.play_sfx("Audio/SFX/KeystrokeBeep", Vector3.zero, 1);

            Vector3 blockPos = block.transform.localPosition;
            blockPos.x += blockOffset;
            block.transform.localPosition = blockPos;

            t = 0;
            while ((t += Time.deltaTime) < 0.075f)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        t = 0;
        while ((t += Time.deltaTime) < 0.3f)
        {
            yield return new WaitForEndOfFrame();
        }

        block.SetActive(false);

        StartCoroutine(SlidePanelsCoroutine());
    }

    IEnumerator SlidePanelsCoroutine()
    {
        yield return new WaitForSeconds(0.5f);
        
        for (int i = 0; i < characterPanels.Count; i++)
        {
            characterPanels[i].SetActive(true);
        }

        for (int i = 0; i < characterPanels.Count; i++)
        {
            // Panels are tweened in one after another, 0.05 s apart, and each panel's stats bar
            // activates and slides only after its panel has started moving.
            iTween.MoveTo(characterPanels[i], targetPanelPositions[i], 0.1f);
            yield return new WaitForSeconds(0.05f);
            statBars[i].SetActive(true);
            iTween.MoveTo(statBars[i], statBarPositions[i], 0.3f);

            AudioManager.instance.play_sfx("Audio/SFX/UISwoosh", Vector3.zero, 1);
        }
    }

    public void TransitionToLoginScreenCoroutine()
    {
        StartCoroutine(TransitionToLoginScreen());
    }

    IEnumerator TransitionToLoginScreen()
    {
        for (int i = 0; i < characterPanels.Count; i++)
        {
            // MoveBy starts a one-unit move left over 2 s, but each panel is deactivated 0.04 s
            // later. The scene loads once every panel has been handled, about 0.04 s per panel.
            iTween.MoveBy(characterPanels[i], Vector3.left, 2f);
            yield return new WaitForSeconds(0.04f);
            characterPanels[i].SetActive(false);
        }

        Application.LoadLevel("loginscreen");
    }
}
