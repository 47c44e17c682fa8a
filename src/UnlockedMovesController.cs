/*
 * Runs the post-battle screen that reveals moves unlocked by levelling up. CheckUnlockedMove2 asks
 * attackListingData for a move at each levelled member's level. With no unlocks it goes straight
 * to the stage select transition; otherwise it activates this object and starts
 * UnlockedPlayersMovesCoroutine. That coroutine fades to black, switches to each unlocking member
 * in turn and fills the labels through UnlockedMoveCoroutine. It then waits for OnClickOk before
 * moving on. During a reveal, pressing invisibleButton lets Update spin the member by mouse drag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnlockedMovesController : MonoBehaviour {

	private PlayerDataController _pDataController = null;	
	protected PlayerDataController pDataController
	{
		get {return _pDataController??(_pDataController = PlayerDataController.instance);}
	}
	
    private CBattleManager _cbattleManager;
    protected CBattleManager cbattleManager
    {
		get {return _cbattleManager??(_cbattleManager = CBattleManager.GetInstance());}
    }

    private AttackListingData _attackListingData;
    protected AttackListingData attackListingData
    {
		get {return _attackListingData??(_attackListingData = AttackListingData.instance);}
    }

    private AudioManager _audioManager;
    public AudioManager audioManager{
        get { return _audioManager ?? (_audioManager = AudioManager.instance); }
    }

    private GameAmbience _gameAmbience;
    public GameAmbience gameAmbience
    {
		get {return _gameAmbience??(_gameAmbience = cbattleManager.gameAmbience);}
    }

    public Transform unlockedMoveTransform;//Role of this container is to easily turn it on and off

    private Light[] _sceneLights;
    public Light[] sceneLights
    {
		// Collected once on first read, so lights created after that are not in the array and
		// never get the culling mask change from Awake.
		get {return _sceneLights??(_sceneLights = (Light[])FindObjectsOfType(typeof(Light)));}
    }

    public SButton invisibleButton;//Button for dismissing the screen, prevents the dismissing when clicking
    public UILabel messageLabel;//Message prompt
    public UIWidget shadeSprite;//Sprite shade

    private bool _isTest = false;

    private List<CPController> _players;
    protected List<CPController> players
    {
        get
        {
            if (_players == null)
            {
                List<CBaseCharacterController> fieldMembers = cbattleManager.GetFieldMembers();

                _players = new List<CPController>();
                // The active member is added first so it leads the list, and the loop below skips
                // it so it is not added twice. When _isTest is set, every field member is
                // included.
                if (cbattleManager.activePlayer.cdata.didLevelUp || _isTest)
                {
                    cbattleManager.activePlayer.SetSpecialAttackElementsLayer(25);
                    _players.Add(cbattleManager.activePlayer);
                }
                for (int i = 0; i < fieldMembers.Count; i++)
                {
                    CPController p = fieldMembers[i] as CPController;
                    p.SetSpecialAttackElementsLayer(25);
                    if (fieldMembers[i] != cbattleManager.activePlayer && (fieldMembers[i].cdata.didLevelUp || _isTest))
                    {
                        _players.Add(p);
                    }
                }
            }
            return _players;
        }
    }
    private List<CPController> _unlockedPlayers;
    /// <summary>
    /// The member whose unlock is on screen: the sequence's players in unlock order, indexed by the
    /// checkpoint index that the sequence coroutine sets.
    /// </summary>
    protected CPController player { get { return _unlockedPlayers[_unlockedCheckpointIndex]; } }

    public bool isCharacterRotating = false;//Condition for allowing the character to rotate
    public Vector3 currMousePos = new Vector3(0, 0, 0);//Holder for saving the current mouse position
    public float deltaRatio = 0;

    public Transform topRightAnchorTrans;

    public Transform uiRoot;

    private bool _didUnlock = false; //This variable signifies if this object handles an unlocked moves

    private bool _onUnlockedCheckpoint = false;
    private int _unlockedCheckpointIndex = 0;
    public UIWidget blackCoverSprite;
    public Transform unlockedMovesCameraTrans; //Transform for the camera on the unlocked moves
    public bool didUnlock
    {
        get { return _didUnlock; }
    }
    
    private List<UIWidget> _widgets = null;
    public List<UIWidget> widgets
    {
        get
        {
            if (_widgets == null)
            {
                // Includes inactive widgets so hidden ones can be faded in later; blackCoverSprite
                // is removed so the widget fade never overrides its alpha.
                _widgets = new List<UIWidget>(uiRoot.GetComponentsInChildren<UIWidget>(true));
                _widgets.Remove(blackCoverSprite);

            }
            return _widgets;
        }
    }

    private Dictionary<string, UILabel> _labelMap = null;
    protected Dictionary<string, UILabel> labelMap
    {
        get
        {
            if (_labelMap == null)
            {
                _labelMap = new Dictionary<string, UILabel>();
                UILabel[] lbls = topRightAnchorTrans.GetComponentsInChildren<UILabel>(true);
                for (int i = 0; i < lbls.Length; i++)
                {
                    // Keyed by GameObject name. UnlockedMoveCoroutine looks up "message", "name",
                    // "strength", "description" and "technique", so each must exist under
                    // topRightAnchorTrans. Two labels with the same name make Add throw.
                    _labelMap.Add(lbls[i].name, lbls[i]);
                }
            }
            return _labelMap;
        }
    }

    private FixCameraFollow _fixCameraFollow;
    protected FixCameraFollow fixCameraFollow
    {
        get { return _fixCameraFollow ?? (_fixCameraFollow = GetComponentInChildren<FixCameraFollow>()); }
    }

	protected virtual void Awake () {
        // Starts hidden; CheckUnlockedMove2 activates the object only when there is something to
        // show.
        gameObject.SetActive(false);
        for (int i = 0; i < sceneLights.Length; i++)
        {
            int cullingMask = sceneLights[i].cullingMask;
            // Adds the UnlockedMoves2 layer to each light's culling mask so the scene lights also
            // light objects on that layer.
            sceneLights[i].cullingMask = cullingMask | 1 << LayerMask.NameToLayer("UnlockedMoves2");

        }
	}

    protected virtual void OnDestroy()
    {
        // Clears every delegate on the button so it no longer calls OnPressRotateCharacter on this
        // destroyed object.
        invisibleButton.Reset();
    }

    public string message
    {
        get { return messageLabel.text; }
        set { messageLabel.text = value; }
    }

    void OnPressRotateCharacter(bool isPressed)
    {
        // Records the press state and the mouse position at press, which is the point Update
        // measures the first drag step from.
        isCharacterRotating = isPressed;
        if (isPressed)
        {
            currMousePos = Input.mousePosition;
        }
    }

    protected void Update()
    {
        float multiplier = 10f;
        float decayPerSecond = 100f;
        if (isCharacterRotating)
        {
            // deltaRatio is the horizontal pixel move since the last frame, and a leftward drag
            // gives a positive value. For example, 20 px at deltaTime 0.02 turns the member 20 ×
            // 0.02 × 10 = 4 degrees about Y.
            deltaRatio = currMousePos.x - Input.mousePosition.x;
            player.eulerAngles += new Vector3(0,deltaRatio * Time.deltaTime * multiplier, 0);
            currMousePos = Input.mousePosition;
        }
        else
        {
            if (deltaRatio > 0)
            {
                // After release the spin continues and decays toward zero at 100 units per second.
                // From 20 at deltaTime 0.02 it drops by 2 each frame and stops after about 0.2 s.
                deltaRatio = Mathf.Max(deltaRatio - decayPerSecond * Time.deltaTime, 0);
                player.eulerAngles += new Vector3(0, deltaRatio * Time.deltaTime * multiplier, 0);
            }
            else if (deltaRatio < 0)
            {
                // This mirrors the case above for a rightward drag, and Mathf.Min keeps the value
                // from overshooting past zero.
                deltaRatio = Mathf.Min(deltaRatio + decayPerSecond * Time.deltaTime, 0);
                player.eulerAngles += new Vector3(0, deltaRatio * Time.deltaTime * multiplier, 0);
            }
        }
    }

    public bool CheckUnlockedMove2()
    {
        //Map of unlockd moves to the player
        Dictionary<CPController, AttackData> unlockedMovesMap = new Dictionary<CPController, AttackData>();
        for (int i = 0; i < players.Count; i++)
        {
            AttackData unlockedMovesData = attackListingData.CheckUnlockedAttackData(players[i].cdata.level);
            if (unlockedMovesData != null)
            {
                unlockedMovesMap.Add(players[i], unlockedMovesData);
            }
        }
        _didUnlock = unlockedMovesMap.Count > 0;

        if (_didUnlock)
        {
            gameObject.SetActive(true);
            // Stops a sequence that is already running before starting a new one; a coroutine
            // started by name can be stopped by the same name.
            StopCoroutine("UnlockedPlayersMovesCoroutine");
            StartCoroutine("UnlockedPlayersMovesCoroutine", unlockedMovesMap);
        }
        else
        {
            // With nothing unlocked, the screen is skipped and the stage select transition starts
            // at once.
            TransitionToStageSelectScreen();

        }

        return didUnlock;
    }

    IEnumerator UnlockedPlayersMovesCoroutine(Dictionary<CPController, AttackData> unlockedMovesMap)
    {
        // Keys and Values enumerate in matching order, so ads[i] is the move for tplayers[i].
        // _unlockedPlayers is set here so the player property can resolve, including inside
        // PreUnlockedCoroutine.
        List<AttackData> ads = new List<AttackData>(unlockedMovesMap.Values);
        List<CPController> tplayers = _unlockedPlayers = new List<CPController>(unlockedMovesMap.Keys);
        tplayers[0].SetSpecialAttackElementsLayer(25);
        cbattleManager.activePlayer.SetSpecialAttackElementsLayer(25);
        yield return StartCoroutine("PreUnlockedCoroutine");
        if (tplayers[0] != cbattleManager.activePlayer)
        {
            cbattleManager.SwitchCharacterPersistent(tplayers[0]);
            while (cbattleManager.isSwitching)
            {
                yield return null;
            }
        }

        for (int i = 0; i < ads.Count; i++)
        {
            if (ads[i] != null)
            {
                _unlockedCheckpointIndex = i;
                _onUnlockedCheckpoint = true;
                yield return StartCoroutine("UnlockedMoveCoroutine", new KeyValuePair<CPController, AttackData>(tplayers[i], ads[i]));
                // Holds here until OnClickOk clears the flag, so each unlocked move needs one
                // click.
                while (_onUnlockedCheckpoint)
                {
                    yield return null;
                }
                if (i < ads.Count - 1)
                {
                    tplayers[i].StopUnlockedAnimation();
                    // Every collider under this object, inactive ones included, is disabled during
                    // the switch so no button here takes a click, then re-enabled once isSwitching
                    // clears.
                    BoxCollider[] btnColliders = gameObject.GetComponentsInChildren<BoxCollider>(true);
                    for (int k = 0; k < btnColliders.Length; k++)
                    {
                        btnColliders[k].enabled = false;
                    }


                    cbattleManager.SwitchCharacterPersistent(tplayers[i + 1]);
                    while (cbattleManager.isSwitching)
                    {
                        yield return null;
                    }
                    for (int k = 0; k < btnColliders.Length; k++)
                    {
                        btnColliders[k].enabled = true;
                    }
                }
            }
        }
        #region exit

        // The last reveal leaves OnPressRotateCharacter subscribed, so it is removed before
        // leaving.
        invisibleButton.onPress -= OnPressRotateCharacter;

        TransitionToStageSelectScreen();
        

        #endregion
    }

    IEnumerator PreUnlockedCoroutine()
    {


        #region Background
        audioManager.play_bgm("Audio/BGM/Gangster10", true, true);
        #endregion

        
        
        #region Character 
        player.SetControllersEnabled(false);
        #endregion

        #region Black Out
        JoyStickController.instance.EnableAll(false);
        fixCameraFollow.enabled = false;
        fixCameraFollow.target = player.transform;
        // The camera starts from EndScreenManager's camera offset and transform, so this camera
        // begins exactly where that one stands.
        fixCameraFollow.SetDifference(EndScreenManager.instance.fixCameraFollow.difference);
        fixCameraFollow.transform.position = EndScreenManager.instance.fixCameraFollow.transform.position;
        StaticUtilities.CopyTransformValues(fixCameraFollow.transform, EndScreenManager.instance.fixCameraFollow.transform);
        float t = 0;
        float dur = 0.6f;
        Vector3 fcfOrigPos = fixCameraFollow.transform.position;
        // Over dur = 0.6 s the offset is lerped to zero and the cover fades in, so both are
        // halfway at t = 0.3. The last pass can end with t just under dur, so alpha is set to 1
        // afterward.
        while ((t += Time.deltaTime) <= dur)
        {
            fixCameraFollow.SetDifference(Vector3.Lerp(fcfOrigPos, Vector3.zero, t/dur));
            blackCoverSprite.alpha = Mathf.Lerp(0, 1, t/dur);
            yield return new WaitForEndOfFrame();
        }
        blackCoverSprite.alpha = 1f;
        #endregion
    }

    IEnumerator UnlockedMoveCoroutine(KeyValuePair<CPController, AttackData> kv)
    {
        // This local shadows the player property; both are tplayers[i], since the caller set the
        // checkpoint index to i before starting this.
        CPController player = kv.Key;
        AttackData unlockedMovesData = kv.Value;
        #region Hide all widgets
        // Unsubscribes first so the += at the end never adds the handler twice, and so drag
        // rotation stays off while the reveal plays.
        invisibleButton.onPress -= OnPressRotateCharacter;
        #endregion
        #region Texts
        player.SetUnlockedAnimation(unlockedMovesData);
        labelMap["message"].text = player.cdata.userName + " " + Localization.Get("UnlockedNewMove");
        labelMap["name"].text = unlockedMovesData.localizedName;
        // A multiplier of 1 gives white, 2 gives halfway to red, and 3 or more gives full red,
        // since Color.Lerp clamps; 1.5 is shown as "150%".
        labelMap["strength"].color = Color.Lerp(Color.white, Color.red, (unlockedMovesData.attackMultiplier - 1) / 2);
        labelMap["strength"].text = (unlockedMovesData.attackMultiplier * 100).ToString() + "%";
        // The outline alpha uses the same scale clamped to 0–1, so a multiplier of 2 gives 0.5.
        labelMap["description"].effectColor = new Color(1f, 0.2156863f, 0f, Mathf.Clamp01((unlockedMovesData.attackMultiplier-1f)/2f));
        labelMap["description"].text = unlockedMovesData.localizedDesc;
        labelMap["technique"].text = unlockedMovesData.attackNatureWithSpace;

        #endregion
        #region Rotate the characters
        float t = 0;
        float timeDur = 1f;
        Vector3 camFollowOrigPos = fixCameraFollow.transform.position;
        Vector3 characterOrigRot = player.eulerAngles;
        audioManager.play_sfx("Audio/SFX2.0/Skill Unlock");
        // Only the first reveal turns the member to face forward, waits half a second, then fades
        // in the camera and widgets; later reveals reuse the open screen.
        if (_unlockedCheckpointIndex == 0)
        {
            while ((t += Time.deltaTime) <= timeDur)
            {
                player.eulerAngles = Vector3.Lerp(characterOrigRot, Vector3.zero, t/timeDur);
                yield return new WaitForEndOfFrame();
            }
            // The loop ends before t reaches timeDur, so the end values are set after it.
            player.eulerAngles = Vector3.zero;

            #region show all widget
            t = 0;
            while ((t += Time.deltaTime) <= timeDur / 2f)
            {
                yield return new WaitForEndOfFrame();
            }
            StaticUtilities.SetGameObjectActive(unlockedMovesCameraTrans, true);
            for (int i = 0; i < widgets.Count; i++)
            {
                StaticUtilities.SetGameObjectActive(widgets[i], true);
            }
            t = 0;
            while ((t += Time.deltaTime) <= timeDur)
            {
                for (int i = 0; i < widgets.Count; i++)
                {
                    float alpha = shadeSprite != widgets[i] ? 1f : 0.039215687f;
                    // Each widget fades in over one second, but the shade sprite ends at its own
                    // lower alpha rather than 1. The loop below sets the exact end values.
                    widgets[i].alpha = Mathf.Lerp(0, 1, alpha * (t / timeDur));
                    
                }
                yield return new WaitForEndOfFrame();
            }
            for (int i = 0; i < widgets.Count; i++)
            {
                widgets[i].alpha = shadeSprite != widgets[i] ? 1f : 0.039215687f;
            }
            #endregion
        }
        else
        {
            player.eulerAngles = Vector3.zero;
            // Later reveals snap rotation to zero and restart the typewriter effect on the five
            // text labels; any other label keeps its text.
            foreach (KeyValuePair<string, UILabel> texts in labelMap)
            {
                switch (texts.Key)
                {
                    case "name":
                    case "message":
                    case "strength":
                    case "description":
                    case "technique":
                        StartCoroutine("StartTypeWriterEffectCoroutine", texts.Value);
                        break;
                    default:break;
                }
            }
        }

        #endregion
        invisibleButton.onPress += OnPressRotateCharacter;
    }

    protected IEnumerator StartTypeWriterEffectCoroutine(UILabel lbl)
    {
        float t = 0;
        float cps = 70f;//Character per second
        float dur = 0.5f;
        string txt = lbl.text;
        int txtCount = txt.Length;

        // Shows a growing prefix over 0.5 s, so a 20-character text shows 10 characters at t =
        // 0.25. The loop ends before t reaches dur, so the full text is restored after it.
        while((t += Time.deltaTime) < dur)
        {
            lbl.text = txt.Substring(0, Mathf.FloorToInt(Mathf.Clamp01(t/dur) * txtCount));
            yield return new WaitForEndOfFrame();
        }
        
        lbl.text = txt;
    }

    public void OnClickOk()
    {
        // Ends the wait loop in UnlockedPlayersMovesCoroutine for the move on screen.
        _onUnlockedCheckpoint = false;
    }

    void TransitionToStageSelectScreen()
    {
        // Deactivating this object also stops every coroutine running on it.
        gameObject.SetActive(false);
        EndScreenManager.instance.StartStageSelectTransition();
    }
}
