/*
 * Handles clicks on character-select buttons according to the GameObject's name. A button named
 * character_0 through character_9 stores its trailing digit as the chosen gang, clears the
 * manager's other selections and shows its own outline and details panel. A button named Select
 * plays one random attack clip with its sound, once, and moves to the login screen after the
 * clip's length has passed.
 */
using UnityEngine;

public class CharacterSelectButtonScript : MonoBehaviour {

    public GameObject characterDetails;

    public Animation anim;
    public AnimationClip[] clips;
    private bool hasSelected;

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick()
    {
        switch (name)
        {
            case "character_0":
            case "character_1":
            case "character_2":
            case "character_3":
            case "character_4":
            case "character_5":
            case "character_6":
            case "character_7":
            case "character_8":
            case "character_9":
                // Only the last character is parsed, and the case labels limit it to one digit
                // from 0 to 9.
                PlayerDataController.instance.gangIndex = int.Parse(name.Substring(name.Length - 1));
                CharacterSelectManager.instance.ClearDefaultDisplay();
                // Clearing runs before this button's outline is switched on, so the new selection
                // stays visible.
                CharacterSelectManager.instance.ClearUnselectedCharacters();
                transform.FindChild("outline").gameObject.SetActive(true);
                characterDetails.SetActive(true);
                break;
            case "Select":
                // hasSelected makes the Select press one-shot, and later clicks are ignored.
                if (!hasSelected)
                {
                    hasSelected = true;
                    var randomClipIndex = Random.Range(0, clips.Length);

                    // The clip is added under its own name only when the Animation component lacks
                    // it, so CrossFade can find it by that name.
                    if (anim[clips[randomClipIndex].name] == null)
                    {
                        anim.AddClip(clips[randomClipIndex], clips[randomClipIndex].name);
                    }

                    anim.CrossFade(clips[randomClipIndex].name, 0.3f);

                    GetComponent<SoundController>().PlayAttackSound(clips[randomClipIndex].name);

                    Invoke("GoToStageSelect", clips[randomClipIndex].length);
                }
                
                break;
        }
    }

    void GoToStageSelect()
    {
        TransitionManager.instance.TransitionTo("loginscreen");
    }
}
