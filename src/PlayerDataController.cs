/*
 * Holds the player's saved state in one lazily created singleton backed by SaveData: team rosters,
 * level and experience, currencies, stage progress, settings, inventory, pets and various flags.
 * Many values follow one pattern. A private field starts at a sentinel (-1 or null), the getter
 * reads the save key on first use and caches it, and the setter updates the cache and writes the
 * key back at once. Collections returned by getters are the live cached objects, so changing them
 * in place changes memory only until a setter, a SetList/SetDictionary call or a Save method
 * writes them. Team data keeps uid lists as the saved record and builds CharacterData objects from
 * them through CharacterListingData; match context and event flags live only in memory.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PlayerDataController {
	#region Singleton
	/// <summary>
	/// Null until the first read of instance, and again after ResetData; the getter then builds a
	/// new controller whose caches start empty.
	/// </summary>
	private static PlayerDataController _instance = null;

	public static PlayerDataController instance {
		get {
			if(_instance == null) {
				_instance = new PlayerDataController();
			}

			return _instance;
		}

		// Replaces the shared controller outright; callers still holding the old object keep its
		// cached values.
		set {
			_instance = value;
		}
	}

	/// <summary>
	/// Each Debug.Log reads a lazy property, so building the controller first loads the three uid
	/// lists, builds teamMap and reserveMembers through CharacterListingData and reads gangIndex,
	/// and only then chooses the language.
	/// </summary>
	private PlayerDataController() {
		Debug.Log("kTeamMembers: " + kTeamMembers.Count);
		Debug.Log("kActiveTeamMembers: " + kActiveTeamMembers.Count);
		Debug.Log("kReserveTeamMembers: " + kReserveTeamMembers);
		Debug.Log("teamMap: " + teamMap);
		Debug.Log("reserveMembers: " + reserveMembers);
		Debug.Log("gangIndex: " + gangIndex);

		LoadSystemLanguage();
	}
	#endregion

	#region 
	/// <summary>
	/// Lazily fetched reference to the SaveData singleton; every persisted key in this class goes
	/// through it.
	/// </summary>
	private SaveData _saveData;
	public SaveData saveData {
		get {
			if(_saveData == null) {
				_saveData = SaveData.instance;
			}

			return _saveData;
		}
	}

	/// <summary>
	/// Lazily fetched CharacterListingData singleton, used to load, create and look up characters.
	/// </summary>
	private CharacterListingData _characterListingData;
	protected CharacterListingData characterListingData {
		get {
			if(_characterListingData == null) {
				_characterListingData = CharacterListingData.instance;
			}

			return _characterListingData;
		}
	}
	#endregion

	#region Team Members
	/// <summary>
	/// The team cap counts every entry in teamMap, active members included, while reserves are
	/// uncapped; AddMember and RemoveMember keep each active uid inside kTeamMembers.
	/// </summary>
	public const int MAX_ALLOWED_TEAM_MEMBERS = 18;
	public const int MAX_ALLOWED_ACTIVE_MEMBERS = 3;

	/// <summary>
	/// Maps each uid in kTeamMembers to its CharacterData, built on first read by loading every
	/// uid; a uid listed twice in the saved list would make Add throw.
	/// </summary>
	private Dictionary<string, CharacterData> _teamMap;
	public Dictionary<string, CharacterData> teamMap {
		get {
			if(_teamMap == null) {
				_teamMap = new Dictionary<string, CharacterData>();
				for(int i=0; i<kTeamMembers.Count; i++) {
					_teamMap.Add(kTeamMembers[i], characterListingData.LoadCharacter(kTeamMembers[i]));
				}
			}

			return _teamMap;
		}
	}

	/// <summary>
	/// The main member is the first uid in kActiveTeamMembers; with no active members the index
	/// throws ArgumentOutOfRangeException.
	/// </summary>
	public CharacterData GetMainMember {
		get {
			return teamMap[kActiveTeamMembers[0]];
		}
	}

	/// <summary>
	/// Index order follows kTeamMembers, which is join order.
	/// </summary>
	public CharacterData GetMember(int index) {
		return teamMap[kTeamMembers[index]];
	}

	public CharacterData GetActiveMember(int index) {
		return teamMap[kActiveTeamMembers[index]];
	}

	/// <summary>
	/// Counts teamMap rather than kTeamMembers, so reading it builds the map; AddMember compares
	/// this value with the 18-member cap.
	/// </summary>
	public int GetTeamMembersCount {
		get {
			return teamMap.Count;
		}
	}

	public int GetActiveMembersCount {
		get {
			return kActiveTeamMembers.Count;
		}
	}

	public int GetReserveMembersCount {
		get {
			return kReserveTeamMembers.Count;
		}
	}

	public bool IsActiveMember(string uid) {
		return kActiveTeamMembers.Contains(uid);
	}

	public bool IsActiveMember(CharacterData cdata) {
		return IsActiveMember(cdata.uid);
	}

	public int IndexOfActiveMember(CharacterData cdata) {
		return IndexOfActiveMember(cdata.uid);
	}

	/// <summary>
	/// Returns the slot position of an active uid, 0 for the main member, or -1 when the uid is not
	/// active.
	/// </summary>
	public int IndexOfActiveMember(string uid) {
		if(IsActiveMember(uid)) {
			return kActiveTeamMembers.IndexOf(uid);
		}

		return -1;
	}

	/// <summary>
	/// Index order follows kReserveTeamMembers, since reserveMembers is built from that list and
	/// appended alongside it.
	/// </summary>
	public CharacterData GetReserveMember(int index) {
		return reserveMembers[index];
	}


	/// <summary>
	/// CharacterData objects kept parallel to kReserveTeamMembers and loaded on first read;
	/// AddReserveMember and RemoveReserveMember change both lists together.
	/// </summary>
	private List<CharacterData> _reserveMembers;
	protected List<CharacterData> reserveMembers {
		get {
			if(_reserveMembers == null) {
				_reserveMembers = new List<CharacterData>();
				for(int i=0; i<kReserveTeamMembers.Count; i++) {
					_reserveMembers.Add(characterListingData.LoadCharacter(kReserveTeamMembers[i]));
				}
			}

			return _reserveMembers;
		}
	}

	public bool HasMember(string uid) {
		return kActiveTeamMembers.Contains(uid);
	}

	public bool HasMember(CharacterData cdata) {
		return HasMember(cdata.uid);
	}

	public CharacterData AddRandomMember() {
		return AddRandomMember(NameListingData.instance.GetRandomName(DBGender.Male));
	}

	/// <summary>
	/// Generates a new uid, builds a random character for it and sends it through AddMember, so it
	/// becomes active, joins the team or goes to reserve depending on current counts.
	/// </summary>
	public CharacterData AddRandomMember(string userName) {
		string uid = GetRandomUID();
		CharacterData cdata = characterListingData.CreateRandomCharacter(uid, userName, true);
		return AddMember(cdata);
	}

	public CharacterData AddRandomReserveMember() {
		return AddRandomReserveMember(NameListingData.instance.GetRandomName(DBGender.Male));
	}

	/// <summary>
	/// Same as AddRandomMember except the character always goes to the reserve, whatever team slots
	/// are free.
	/// </summary>
	public CharacterData AddRandomReserveMember(string userName) {
		string uid = GetRandomUID();
		CharacterData cdata = characterListingData.CreateRandomCharacter(uid, userName, true);
		return AddReserveMember(cdata);
	}

	/// <summary>
	/// Adds a new character only while fewer than 3 members are active, through AddMember, which
	/// then makes it active.
	/// </summary>
	public CharacterData AddActiveMember(CharacterData cdata) {
		// When the active list is full or the uid is already active, the character is returned
		// without being added anywhere; if the uid already belongs to a non-active team member,
		// AddMember leaves it unchanged too.
		if(kActiveTeamMembers.Count < MAX_ALLOWED_ACTIVE_MEMBERS && !kActiveTeamMembers.Contains(cdata.uid)) {
			AddMember(cdata);
		}

		return cdata;
	}

	public CharacterData AddMember(int gangIndex) {
		return AddMember(gangIndex, NameListingData.instance.GetRandomName(DBGender.Male));
	}

	/// <summary>
	/// Creates the gang character for gangIndex with a new uid and the given name, then adds it
	/// through AddMember.
	/// </summary>
	public CharacterData AddMember(int gangIndex, string userName) {
		return AddMember(characterListingData.CreateCharacter(gangIndex, GetRandomUID(), userName));
	}

	/// <summary>
	/// Once teamMap holds 18 entries, the character goes to the reserve instead. Below the cap, a
	/// uid already on the team or in reserve is ignored. Otherwise the uid is appended to
	/// kTeamMembers, made active while fewer than 3 are active, and both uid lists are saved.
	/// Example: with 2 active and 5 total, a new member becomes the third active one, and the next
	/// joins the team only.
	/// </summary>
	public CharacterData AddMember(CharacterData cdata) {
		if(GetTeamMembersCount < MAX_ALLOWED_TEAM_MEMBERS) {
			if(!kTeamMembers.Contains(cdata.uid) && !kReserveTeamMembers.Contains(cdata.uid)) {
				kTeamMembers.Add(cdata.uid);
				if(kActiveTeamMembers.Count < MAX_ALLOWED_ACTIVE_MEMBERS) {
					kActiveTeamMembers.Add(cdata.uid);
				}

				// teamMap was already built by the count check above, so it does not hold this uid
				// yet; had it first been built after kTeamMembers.Add, it would load the new uid
				// itself and this Add would throw.
				teamMap.Add(cdata.uid, cdata);
				saveData.SetList("kTeamMembers", kTeamMembers);
				saveData.SetList("kActiveTeamMembers", kActiveTeamMembers);
			}
		} else {
			AddReserveMember(cdata);
		}
		return cdata;
	}

	/// <summary>
	/// Skips uids already on the team or in reserve; otherwise appends the uid and the object to
	/// the parallel reserve lists and saves only the uid list.
	/// </summary>
	public CharacterData AddReserveMember(CharacterData cdata) {
		if(!kTeamMembers.Contains(cdata.uid) && !kReserveTeamMembers.Contains(cdata.uid)) {
			kReserveTeamMembers.Add(cdata.uid);
			// reserveMembers was already built by the constructor; if it were first built after
			// the uid append above, it would load this uid itself and this Add would list it
			// twice.
			reserveMembers.Add(cdata);
			saveData.SetList("kReserveTeamMembers", kReserveTeamMembers);
		}

		return cdata;
	}

	/// <summary>
	/// Removes the uid from the team, the active slots and teamMap, then saves both lists; a uid
	/// not on the team is ignored, and no reserve member moves into a freed slot.
	/// </summary>
	public void RemoveMember(CharacterData cdata) {
		if(kTeamMembers.Contains(cdata.uid)) {
			kTeamMembers.Remove(cdata.uid);
			if(kActiveTeamMembers.Contains(cdata.uid)) {
				kActiveTeamMembers.Remove(cdata.uid);
			}

			teamMap.Remove(cdata.uid);
			saveData.SetList("kTeamMembers", kTeamMembers);
			saveData.SetList("kActiveTeamMembers", kActiveTeamMembers);
		}
	}

	/// <summary>
	/// Does nothing unless the uid is in reserve; it then removes the matching entry from
	/// reserveMembers using the list's equality check.
	/// </summary>
	public void RemoveReserveMember(CharacterData cdata) {
		if(kReserveTeamMembers.Contains(cdata.uid)) {
			kReserveTeamMembers.Remove(cdata.uid);
			reserveMembers.Remove(cdata);
			saveData.SetList("kReserveTeamMembers", kReserveTeamMembers);
		}
	}

	/// <summary>
	/// Saved uid list of team members in join order, read once. The setter replaces and saves the
	/// whole list, while in-place changes persist only when AddMember or RemoveMember write the
	/// list back.
	/// </summary>
	private List<string> _kTeamMembers;
	public List<string> kTeamMembers {
		get {
			if(_kTeamMembers == null) {
				_kTeamMembers = saveData.GetList<string>("kTeamMembers");
			}

			return _kTeamMembers;
		}

		set {
			_kTeamMembers = value;
			saveData.SetList("kTeamMembers", _kTeamMembers);
		}
	}

	private List<string> _kActiveTeamMembers;
	public List<string> kActiveTeamMembers {
		get {
			if(_kActiveTeamMembers == null) {
				_kActiveTeamMembers = saveData.GetList<string>("kActiveTeamMembers");
			}

			return _kActiveTeamMembers;
		}

		set {
			_kActiveTeamMembers = value;
			saveData.SetList("kActiveTeamMembers", _kActiveTeamMembers);
		}
	}


	private List<string> _kReserveTeamMembers;
	public List<string> kReserveTeamMembers {
		get {
			if(_kReserveTeamMembers == null) {
				_kReserveTeamMembers = saveData.GetList<string>("kReserveTeamMembers");
			}

			return _kReserveTeamMembers;
		}

		set {
			_kReserveTeamMembers = value;
			saveData.SetList("kReserveTeamMembers", _kReserveTeamMembers);
		}
	}


	/// <summary>
	/// Builds a 7-character code from 26 letters and 10 digits, giving 36^7 (about 78 billion)
	/// combinations, and redraws while the code matches an active member's uid. Inventory and pet
	/// ids are also drawn here.
	/// </summary>
	public string GetRandomUID() {
		string allowedUIDText = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		int uidLength = 7;

		string randomText = string.Empty;
		do {
			randomText = string.Empty;
			for(int i=0; i<uidLength; i++) {
				randomText += allowedUIDText[UnityEngine.Random.Range(0, allowedUIDText.Length)];
			}
		} while(kActiveTeamMembers.Contains(randomText));

		return randomText;
	}
	#endregion

	#region User Data
	/// <summary>
	/// Cached raw stored level, defaulting to 1; -1 means not yet read.
	/// </summary>
	private int _userLevel = -1;
	public int userLevel {
		get {
			if(_userLevel == -1) {
				_userLevel = saveData.GetInt("userLevel", 1);
			}
			// The public level adds bonusPlayerLevels to the stored value, but the setter stores
			// the raw value; a stored 4 with 2 bonus levels reads as 6.
			return _userLevel + bonusPlayerLevels;
		}

		set {
			saveData.SetInt("userLevel", _userLevel = value);
		}
	}

	private float _userExp = -1;
	public float userExp {
		get {
			// A stored -1 cannot be told apart from the unread sentinel, so it is turned into 0.
			if(_userExp == -1) {
				_userExp = saveData.GetFloat("userExp");
				if(_userExp == -1) {
					_userExp = 0.0f;
				}
			}
			return _userExp;
		}

		set {
			saveData.SetFloat("userExp", _userExp = value);
		}
	}

	public float currentLevelRequiredExp {
		get {
			// Experience needed for the next level, from the bonus-inclusive level L: (L*L + L +
			// 3) * 20. Level 1 needs 100, level 2 needs 180 and level 6 needs 900.
			return (userLevel * userLevel + userLevel + 3) * 20;
		}
	}

	public float currentExpRatio {
		get {
			// Fraction of the current requirement reached; 50 exp at level 1 gives 50 / 100 = 0.5.
			return userExp / currentLevelRequiredExp;
		}
	}

	/// <summary>
	/// Result of the last AddUserExp call; it stays until the next call.
	/// </summary>
	private bool _didLevelUp = false;
	public bool didLevelUp {
		get {
			return _didLevelUp;
		}
	}

	/// <summary>
	/// Bonus-inclusive level from before the last level-up; only AddUserExp sets it.
	/// </summary>
	private int _prevLevel = 1;
	public int prevLevel {
		get {
			return _prevLevel;
		}
	}

	/// <summary>
	/// Adds experience and, when the requirement is reached, records the prior level and runs
	/// LevelUp, which can raise several levels in one call. Example: level 1 with 90 exp gains 200,
	/// giving 290. Subtracting 100 leaves 190 at level 2, subtracting 180 leaves 10 at level 3, and
	/// 10 is short of 300. The call ends with 6 gold added and returns true.
	/// </summary>
	public bool AddUserExp(float val) {
		userExp += val;
		if(userExp >= currentLevelRequiredExp) {
			_prevLevel = userLevel;
			LevelUp(userExp);
			return _didLevelUp = true;
		}

		return _didLevelUp = false;
	}

	/// <summary>
	/// Recurses once per level gained. Each level's requirement is subtracted before the level
	/// rises, so the next comparison uses the new, larger requirement; each level grants 3 gold.
	/// </summary>
	void LevelUp(float exp) {
		if(exp >= currentLevelRequiredExp) {
			userExp -= currentLevelRequiredExp;
			// Raises the stored level, leaving out the bonus levels userLevel adds.
			userLevel = _userLevel + 1;

			gold += 3;
			LevelUp(userExp);
		}
	}

	/// <summary>
	/// Cash defaults to 0 and gold to DEFAULT_GOLD; both use -1 as the unread sentinel, so a stored
	/// -1 would be reread on every access.
	/// </summary>
	private int _cash = -1;
	public int cash {
		get {
			if(_cash == -1) {
				_cash = saveData.GetInt("cash", 0);
			}
			return _cash;
		}

		set {
			saveData.SetInt("cash", _cash = value);
		}
	}

	public const int DEFAULT_GOLD = 5;
	private int _gold = -1;
	public int gold {
		get {
			if(_gold == -1) {
				_gold = saveData.GetInt("gold", DEFAULT_GOLD);
			}
			return _gold;
		}

		set {
			saveData.SetInt("gold", _gold = value);
		}
	}

	/// <summary>
	/// Defaults to -1, which is also the unread sentinel, so until a gang is chosen every read goes
	/// back to save data. Stage arrangement, default gang leader and main menu scene lookups all
	/// use it.
	/// </summary>
	private int _gangIndex = -1;
	public int gangIndex {
		get {
			if(_gangIndex == -1) {
				_gangIndex = saveData.GetInt("gangIndex", -1);
			}
			return _gangIndex;
		}

		set {
			SaveData.instance.SetInt("gangIndex", _gangIndex = value);
		}
	}

	private List<int> _stageArrangements;

	/// <summary>
	/// When no arrangement is saved, calls StaticUtilities over 0 to 13 with an array of 11, 12 and
	/// gangIndex, keeps the first 8 numbers and saves them, so the order stays fixed until
	/// replaced. RemoveRange throws if fewer than 8 numbers come back.
	/// </summary>
	public List<int> stageArrangements {
		get {
			if(_stageArrangements == null) {
				_stageArrangements = saveData.GetList<int>("stageArrangements");
				if(_stageArrangements.Count == 0) {
					int numStages = 8;
					_stageArrangements = StaticUtilities.GetRandomNonRepeatingNumbers(0, 13, new int[] {11, 12, gangIndex});
					_stageArrangements.RemoveRange(numStages, _stageArrangements.Count - (numStages));
					saveData.SetList("stageArrangements", _stageArrangements);
				}
			}

			return _stageArrangements;
		}

		set {
			saveData.SetList("stageArrangements", _stageArrangements = value);
		}
	}

	/// <summary>
	/// Plain in-memory fields, never saved.
	/// </summary>
	public int selectedStageDistrict;
	public bool isNewDistrict;

	private int _stageLevel = -1;
	public int stageLevel {
		get {
			if(_stageLevel == -1) {
				_stageLevel = saveData.GetInt("stageLevel", 0);
			}
			return _stageLevel;
		}

		set {
			saveData.SetInt("stageLevel", _stageLevel = value);
		}
	}

	/// <summary>
	/// -1 when no point has been saved.
	/// </summary>
	private int _latestMapPointIndex = -1;
	public int latestMapPointIndex {
		get {
			if(_latestMapPointIndex == -1) {
				_latestMapPointIndex = saveData.GetInt("latestMapPointIndex", -1);
			}
			return _latestMapPointIndex;
		}

		set {
			saveData.SetInt("latestMapPointIndex", _latestMapPointIndex = value);
		}
	}

	private string _name;
	public string name {
		get {
			if(_name == null) {
				_name = saveData.GetString("name");
			}

			return _name;
		}

		set {
			saveData.SetString("name", _name = value);
		}
	}

	private DateTime _dailyMatchTime = DateTime.MinValue;
	public bool isDailyMatchAvailable {
		get {
			// True only when the current time is strictly later than the saved daily match time.
			return DateTime.Compare(DateTime.Now, dailyMatchTime) > 0;
		}
	}

	/// <summary>
	/// Rereads save data on every get instead of using the cached field; the setter saves the new
	/// time.
	/// </summary>
	public DateTime dailyMatchTime {
		get {
			_dailyMatchTime = saveData.GetDateTime("dailyMatch");
			return _dailyMatchTime;
		}

		set {
			saveData.SetDateTime("dailyMatch", _dailyMatchTime = value);
		}
	}


	/// <summary>
	/// Builds a Resources path from the first name of the character at the given index in
	/// CharacterListingData.
	/// </summary>
	public string GetMainMenuScenePrefabPath(int index) {
		return "Prefabs/MainMenuScenes/Scene_" + characterListingData.GetCharacterByIndex(index).characterFirstName;
	}

	/// <summary>
	/// Returns the listing character at gangIndex, so gangIndex must be set first; while unset it
	/// is -1.
	/// </summary>
	public CharacterData GetDefaultGangLeader() {
		return characterListingData.GetCharacterByIndex(gangIndex);
	}

	public CharacterData AddMemberDefaultGang(string userName) {
		return AddMember(gangIndex, userName);
	}

	public CharacterData AddMemberDefaultGang() {
		return AddMember(gangIndex);
	}

	public string GetMainMenuScenePrefabPathDefaultGang() {
		return GetMainMenuScenePrefabPath(gangIndex);
	}

	public enum MatchType {
		Default, 
		MainTarget,
		MatchFight,
		DailyQuest,
		Challenge,
		Pvp
	}

	/// <summary>
	/// Match context set before a fight and kept only in memory; none of these properties is saved.
	/// </summary>
	public MatchType matchType { get; set; }
	public bool isLatestStage { get; set; }
	public int currentFightReward { get; set; }
	public int currentFightCost { get; set; }
	public int helperIndex { get; set; }
	public bool bravery { get; set; }
	public bool inMainMission { get; set; }
	public bool isMinionMatch { get; set; }
	public int enemyBossIndex { get; set; }
	public int enemyLevel { get; set; }
	public int enemyIndex { get; set; }
	#endregion


	#region Sound Settings
	/// <summary>
	/// Stored as 1 or 0 and defaulting to 1, so music starts on, with -1 marking an unread value;
	/// sfxState and vibrationState follow the same scheme.
	/// </summary>
	private int _bgmState = -1;
	public bool bgmState {
		get {
			if(_bgmState == -1) {
				_bgmState = saveData.GetInt("bgmState", 1);
			}
			return _bgmState != 0;
		}

		set {
			_bgmState = value ? 1 : 0;
			saveData.SetInt("bgmState", _bgmState);
		}
	}

	private int _sfxState = -1;
	public bool sfxState {
		get {
			if(_sfxState == -1) {
				_sfxState = saveData.GetInt("sfxState", 1);
			}
			return _sfxState != 0;
		}

		set {
			_sfxState = value ? 1 : 0;
			saveData.SetInt("sfxState", _sfxState);
		}
	}

	private int _vibrationState = -1;
	public bool vibrationState {
		get {
			if(_vibrationState == -1) {
				_vibrationState = saveData.GetInt("vibrationState", 1);
			}
			return _vibrationState != 0;
		}

		set {
			_vibrationState = value ? 1 : 0;
			saveData.SetInt("vibrationState", _vibrationState);
		}
	}

	public int _sensitivity = -1;
	/// <summary>
	/// Sensitivity level, defaulting to 3; GetSensitivityOffset handles values 1 to 5.
	/// </summary>
	public int sensitivity {
		get {
			if(_sensitivity == -1) {
				_sensitivity = saveData.GetInt("sensitivity", 3);
			}
			return _sensitivity;
		}

		set {
			_sensitivity = value;
			saveData.SetInt("sensitivity", _sensitivity);
		}
	}

	/// <summary>
	/// Maps levels 1 to 5 to offsets 20, 15, 10, 5 and 1, so a higher level gives a smaller offset;
	/// any other value gives 10, the same as the default level 3.
	/// </summary>
	public int GetSensitivityOffset() {
		int offset = 10;

		switch(sensitivity) {
			case 1:
				offset = 20;
			break;

			case 2:
				offset = 15;
			break;

			case 3:
				offset = 10;
			break;

			case 4:
				offset = 5;
			break;

			case 5:
				offset = 1;
			break;

			default:
				offset = 10;
			break;
		}

		return offset;
	}
	#endregion

	#region Localization Data
	/// <summary>
	/// Runs from the constructor. If PlayerPrefs already has a Language key, it only logs that key.
	/// Otherwise it maps the device's system language to one of the localization language names,
	/// falls back to English, and assigns the result to Localization.language.
	/// </summary>
	void LoadSystemLanguage() {
		if(PlayerPrefs.HasKey("Language")) {
			Debug.Log("Language has been set to " + PlayerPrefs.GetString("Language", "NA"));
		} else {
			Debug.Log("System language is " + Application.systemLanguage);
			string language = "English";
			switch (Application.systemLanguage) {
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			case SystemLanguage.Chinese:
				language = "中文";
				break;
			case SystemLanguage.French:
				language = "français";
				break;
			case SystemLanguage.German:
				language = "Deutsche";
				break;
			case SystemLanguage.Italian:
				language = "italiano";
				break;
			case SystemLanguage.Japanese:
				language = "日本語";
				break;
			case SystemLanguage.Korean:
				language = "한국의";
				break;
			case SystemLanguage.Russian:
				language = "русский";
				break;
			case SystemLanguage.Spanish:
				language = "Español";
				break;
			case SystemLanguage.Thai:
				language = "ยาง";
				break;
			default:
				language = "English";
				break;
			}

			Debug.Log("No language set. Setting default language to " + language);
			
			Localization.language = language;
		}
	}

	/// <summary>
	/// Loads the Localization text asset from Resources and passes it to Localization.LoadCSV.
	/// </summary>
	void LoadLocalizationFile() {
		Localization.LoadCSV(Resources.Load<TextAsset>("Localization"), false);	
	}
	#endregion

	#region Tutorial
	private int _isTutorial = -1;
	public bool isTutorial {
		get {
			return false;
		}

		set {
			_isTutorial = value ? 1 : 0;
			saveData.SetInt("isTutorial", _isTutorial);
		}
	}
	#endregion

	#region Ads
	private int _retryAdViewCount = -1;
	public int retryAdViewCount {
		get {
			if(_retryAdViewCount == -1) {
				_retryAdViewCount = saveData.GetInt("retryAdViewCount", 0);
			}

			return _retryAdViewCount;
		}

		set {
			saveData.SetInt("retryAdViewCount", _retryAdViewCount = value);
		}
	}

	private int _continueAdViewCount = -1;
	public int continueAdViewCount {
		get {
			if(_continueAdViewCount == -1) {
				_continueAdViewCount = saveData.GetInt("continueAdViewCount", 0);
			}

			return _continueAdViewCount;
		}

		set {
			saveData.SetInt("continueAdViewCount", _continueAdViewCount = value);
		}
	}

	/// <summary>
	/// Kept only in memory; reads raise anything below 1 up to 1, so setting 0.5 reads back as 1.
	/// </summary>
	private float _adsStatBonus = 1f;
	public float adsStatBonusMultiplier {
		get {
			if(_adsStatBonus < 1.0f) {
				_adsStatBonus = 1.0f;
			}
			return _adsStatBonus;
		}

		set {
			_adsStatBonus = value;
		}
	}

	/// <summary>
	/// Defaults to 1 when nothing is saved.
	/// </summary>
	private float _adsStageClearBonusReward = -1;
	public float adsStageClearBonusReward {
		get {
			if(_adsStageClearBonusReward == -1) {
				_adsStageClearBonusReward = saveData.GetFloat("adsStageClearBonusReward", 1);
			}

			return _adsStageClearBonusReward;
		}

		set {
			_adsStageClearBonusReward = value;
			saveData.SetFloat("adsStageClearBonusReward", _adsStageClearBonusReward);
		}
	}
	#endregion

	#region Special Packages Content
	/// <summary>
	/// Unlike the cached values, these read save data on every access, so writes to the same keys
	/// from elsewhere show up at once.
	/// </summary>
	public bool isStage0 {
		get {
			return saveData.GetBool("isStage0", true);
		}

		set {
			saveData.SetBool("isStage0", value);
		}
	}

	/// <summary>
	/// userLevel adds this to the stored level, so changing it shifts the level and the experience
	/// requirement at once.
	/// </summary>
	public int bonusPlayerLevels {
		get {
			return saveData.GetInt("bonusPlayerLevels", 0);
		}

		set {
			saveData.SetInt("bonusPlayerLevels", value);
		}
	}

	public int bonusCharacterLevels {
		get {
			return saveData.GetInt("bonusCharacterLevels", 0);
		}

		set {
			saveData.SetInt("bonusCharacterLevels", value);
		}
	}

	public int iapUnlockedMovesCount {
		get {
			return saveData.GetInt("iapUnlockedMovesCount", 0);
		}

		set {
			saveData.SetInt("iapUnlockedMovesCount", value);
		}
	}

    /// <summary>
    /// True once iapUnlockedMovesCount reaches 10 or more.
    /// </summary>
    public bool isAllMovesUnlocked {
        get {
            return iapUnlockedMovesCount >= 10;
        }
    }
	#endregion

	#region Extorting
	/// <summary>
	/// Lists in this region are loaded once and returned live; changes to a returned list reach
	/// save data only when the setter is assigned.
	/// </summary>
	private List<int> _exerciseProgress;
	public List<int> exerciseProgress {
		get {
			if(_exerciseProgress == null) {
				_exerciseProgress = saveData.GetList<int>("exerciseProgress");
			}

			return _exerciseProgress;
		}

		set {
			saveData.SetList("exerciseProgress", _exerciseProgress = value);
		}
	}

	private List<int> _currentExercises;
	public List<int> currentExercises {
		get {
			if(_currentExercises == null) {
				_currentExercises = saveData.GetList<int>("currentExercises");
			}

			return _currentExercises;
		}

		set {
			saveData.SetList("currentExercises", _currentExercises = value);
		}
	}

	private List<string> _exerciseCooldowns;
	public List<string> exerciseCooldowns {
		get {
			if(_exerciseCooldowns == null) {
				_exerciseCooldowns = saveData.GetList<string>("exerciseCooldowns");
			}

			return _exerciseCooldowns;
		}

		set {
			saveData.SetList("exerciseCooldowns", _exerciseCooldowns = value);
		}
	}

	public bool hasSeenExtortTutorial {
		get {
			return saveData.GetBool("hasSeenExtortTutorial", false);
		}

		set {
			saveData.SetBool("hasSeenExtortTutorial", value);
		}
	}

	private List<string> _extortCooldowns;
	public List<string> extortCooldowns {
		get {
			if(_extortCooldowns == null) {
				_extortCooldowns = saveData.GetList<string>("extortCooldowns");
			}

			return _extortCooldowns;
		}

		set {
			saveData.SetList("extortCooldowns", _extortCooldowns = value);
		}
	}
	#endregion

	#region Daily Reward
	/// <summary>
	/// Saved under dailyRewardStatBonus and defaulting to 1; unlike adsStatBonusMultiplier it is
	/// persisted and not clamped.
	/// </summary>
	private float _statBonus = -1;
	public float statBonusMultiplier {
		get {
			if(_statBonus == -1) {
				_statBonus = saveData.GetFloat("dailyRewardStatBonus", 1f);
			}

			return _statBonus;
		}

		set {
			_statBonus = value;
			saveData.SetFloat("dailyRewardStatBonus", _statBonus);
		}
	}
	#endregion

	#region Gacha
	/// <summary>
	/// On first read, an empty saved map is replaced by one entry per stat type, named by the enum
	/// and set to 0; that seeded map is saved only when SetGachaStat or the setter runs. The save
	/// key is spelled gatchaStatMap and must keep that spelling to find data already saved.
	/// </summary>
	private Dictionary<string, float> _gachaStatMap;
	protected Dictionary<string, float> gachaStatMap {
		get {
			if(_gachaStatMap == null) {
				_gachaStatMap = saveData.GetDictionary<string, float>("gatchaStatMap");
				if(_gachaStatMap.Count == 0) {
					_gachaStatMap = new Dictionary<string, float>();
					for(int i=0; i<CharacterData.STAT_COUNT; i++) {
						_gachaStatMap.Add(string.Format("{0}", (CharacterData.StatType)i), 0);
					}
				}
			}

			return _gachaStatMap;
		}

		set {
			saveData.SetDictionary<float>("gatchaStatMap", _gachaStatMap = value);
		}
	}

	/// <summary>
	/// Looks the stat up by its enum name; a stat missing from the map throws KeyNotFoundException.
	/// </summary>
	public float GetGachaStat(CharacterData.StatType type) {
		return gachaStatMap[type.ToString()];
	}

	/// <summary>
	/// Updates or inserts the stat, then saves the whole map.
	/// </summary>
	public void SetGachaStat(CharacterData.StatType type, float val) {
		if(gachaStatMap.ContainsKey(type.ToString())) {
			gachaStatMap[type.ToString()] = val;
		} else {
			gachaStatMap.Add(type.ToString(), val);
		}

		saveData.SetDictionary<float>("gatchaStatMap", gachaStatMap);
	}
	#endregion

    #region Mainmenu Unlockable Characters
	/// <summary>
	/// If the saved map is empty, it is seeded with every unlockable name from
	/// MainMenuManager.instance set to false and saved through the setter. The first read therefore
	/// needs MainMenuManager to exist, and two entries with the same name would make Add throw.
	/// </summary>
	private Dictionary<string, bool> _mainmenuUnlockableCharacterMap;
	public Dictionary<string, bool> mainmenuUnlockableCharacterMap {
		get {
			if(_mainmenuUnlockableCharacterMap == null) {
				_mainmenuUnlockableCharacterMap = saveData.GetDictionary<string, bool>("mainmenuUnlockableCharacterMap");
				if(_mainmenuUnlockableCharacterMap.Count == 0) {
					_mainmenuUnlockableCharacterMap.Clear();
					foreach(MainMenuManager.UnlockableCharacterData data in MainMenuManager.instance.unlockableCharacterDataMap.Values) {
						_mainmenuUnlockableCharacterMap.Add(data.name, false);
					}
					
					mainmenuUnlockableCharacterMap = _mainmenuUnlockableCharacterMap;
				}
			}

			return _mainmenuUnlockableCharacterMap;
		}

		set {
			saveData.SetDictionary<bool>("mainmenuUnlockableCharacterMap", _mainmenuUnlockableCharacterMap = value);
		}
	}

	/// <summary>
	/// Only keys already in the map are changed and saved; an unknown key is silently ignored.
	/// </summary>
	public void SetUnlockMainMenuUnlockable(string key, bool val) {
		if(mainmenuUnlockableCharacterMap.ContainsKey(key)) {
			mainmenuUnlockableCharacterMap[key] = val;
			saveData.SetDictionary<bool>("mainmenuUnlockableCharacterMap", mainmenuUnlockableCharacterMap);
		}
	}
    #endregion

    #region Event
    /// <summary>
    /// Flags in this region live only in memory and reset when a new controller is built.
    /// </summary>
    private bool _isGDAPMode = false;
    public bool isGDAPMode {
        get {
            return _isGDAPMode;
        }

        set {
            _isGDAPMode = value;
        }
    }

    private bool _didRetryGameScene = false;
    public bool didRetryGameScene {
        get {
            return _didRetryGameScene;
        }

        set {
            _didRetryGameScene = value;
        }
    }
	#endregion

	#region Inventory
	/// <summary>
	/// Maps each inventory id, a GetRandomUID code, to an item id.
	/// </summary>
	private Dictionary<string, string> _inventory;
	public Dictionary<string, string> inventory {
		get {
			if(_inventory == null) {
				_inventory = saveData.GetDictionary<string, string>("inventory");
			}

			return _inventory;
		}

		set {
			saveData.SetDictionary<string, string>("inventory", _inventory = value);
		}
	}

	/// <summary>
	/// Maps each inventory id to the id of the character wearing it, or to NE when unequipped.
	/// </summary>
	private Dictionary<string, string> _itemCharacterMap;
	public Dictionary<string, string> itemCharacterMap {
		get {
			if(_itemCharacterMap == null) {
				_itemCharacterMap = saveData.GetDictionary<string, string>("itemCharacterMap");
			}

			return _itemCharacterMap;
		}

		set {
			saveData.SetDictionary<string, string>("itemCharacterMap", _itemCharacterMap = value);
		}
	}

	/// <summary>
	/// An inventory id missing from the map counts as not equipped.
	/// </summary>
	public bool IsItemEquipped(string inventoryID) {
		if(itemCharacterMap.ContainsKey(inventoryID) && itemCharacterMap[inventoryID] != "NE") {
			return true;
		}

		return false;
	}

	public bool IsItemEquippedByCharacter(string inventoryID, string characterID) {

		if(itemCharacterMap.ContainsKey(inventoryID) && itemCharacterMap[inventoryID] == characterID) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Creates a new inventory id for the item and marks it unequipped; neither dictionary is saved
	/// here, so SaveInventory must follow.
	/// </summary>
	public void AddItemToInventory(string itemID) {
		if(!inventory.ContainsKey(itemID)) {
			string inventoryID = GetRandomUID();
			inventory.Add(inventoryID, itemID);
			itemCharacterMap.Add(inventoryID, "NE");
		} else {
			Debug.LogError("Item " + itemID + " already exists in the inventory");
		}
	}

	public void SetItemInItemCharacterMap(string inventoryID, string characterID) {
		if(itemCharacterMap.ContainsKey(inventoryID)) {
			itemCharacterMap[inventoryID] = characterID;
		} else {
			Debug.LogError("Item " + inventoryID + " does not exist in the inventory");
		}
	}

	public int GetItemCountInInventory(string itemID) {
		int count = 0;
		foreach(KeyValuePair<string, string> entry in inventory) {
			if(entry.Value == itemID) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Counts copies of the item whose map entry is NE; every inventory id needs an
	/// itemCharacterMap entry, or the lookup throws KeyNotFoundException.
	/// </summary>
	public int GetUnequippedItemCountInInventory(string itemID) {
		int count = 0;
		foreach(KeyValuePair<string, string> entry in inventory) {
			if(entry.Value == itemID && itemCharacterMap[entry.Key] == "NE") {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Looks up each stored item id in ItemListingData and counts those of the given type.
	/// </summary>
	public int GetItemTypeCountInInventory(ItemType type) {
		int count = 0;
		foreach(KeyValuePair<string, string> entry in inventory) {
			if(ItemListingData.instance.GetSpecificItem(entry.Value).type == type) {
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Writes both dictionaries, but only when both caches have been loaded; otherwise nothing is
	/// written.
	/// </summary>
	public void SaveInventory() {
		if(_inventory != null && _itemCharacterMap != null) {
			saveData.SetDictionary<string, string>("inventory", _inventory);
			saveData.SetDictionary<string, string>("itemCharacterMap", _itemCharacterMap);
		}
	}

	/// <summary>
	/// Returns the item id when that inventory id is worn by the character, and the string Default
	/// otherwise.
	/// </summary>
	public string GetItemIDFromItemCharacterMap(string inventoryID, string characterID) {
		if(itemCharacterMap.ContainsKey(inventoryID) && itemCharacterMap[inventoryID] == characterID) {
			return inventory[inventoryID];
		}

		return "Default";
	}

	/// <summary>
	/// Walks item types 0 to 5 and reads the inventory id stored in itemMap under each type name; a
	/// missing type name throws. Each id found in the map is set back to NE, entries holding
	/// Default are skipped, and the inventory is saved once at the end.
	/// </summary>
	public void UnequipAllItemsOfCharacter(string characterID, Dictionary<string, string> itemMap) {
		for(int i=0; i<6; i++) {
			string inventoryID = itemMap[((ItemType)i).ToString()];
			if(inventoryID != "Default" && itemCharacterMap.ContainsKey(inventoryID)) {
				Debug.LogError("Removing " + inventoryID + " from " + characterID);
				itemCharacterMap[inventoryID] = "NE";
			} else {
				Debug.LogError("Item " + inventoryID + " does not exist in item character map");
			}
		}

		SaveInventory();
	}
	#endregion

	#region Pets
	/// <summary>
	/// Maps each pet inventory id to its pet id; petOwners maps the same ids to a character id or
	/// NE.
	/// </summary>
	private Dictionary<string, string> _ownedPets;
	public Dictionary<string, string> ownedPets {
		get {
			if(_ownedPets == null) {
				_ownedPets = saveData.GetDictionary<string, string>("ownedPets");
			}

			return _ownedPets;
		}

		set {
			saveData.SetDictionary<string, string>("ownedPets", _ownedPets = value);
		}
	}

	private Dictionary<string, string> _petOwners;
	public Dictionary<string, string> petOwners {
		get {
			if(_petOwners == null) {
				_petOwners = saveData.GetDictionary<string, string>("petOwners");
			}

			return _petOwners;
		}

		set {
			saveData.SetDictionary<string, string>("petOwners", _petOwners = value);
		}
	}

	/// <summary>
	/// Writes both pet dictionaries; AddPet and other in-place changes stay in memory until this
	/// runs.
	/// </summary>
	public void SaveOwnedPets() {
		saveData.SetDictionary<string, string>("ownedPets", ownedPets);
		saveData.SetDictionary<string, string>("petOwners", petOwners);
	}

	public int OwnedPetsCount() {
		return ownedPets.Count;
	}

	public bool IsPetEquipped(string inventoryID) {
		if(petOwners.ContainsKey(inventoryID) && petOwners[inventoryID] != "NE") {
			return true;
		}

		return false;
	}

	/// <summary>
	/// Draws uids until one is not already a pet key, then records the pet as unequipped.
	/// </summary>
	public void AddPet(string petID) {
		string uid = GetRandomUID();
		while(ownedPets.ContainsKey(uid)) {
			uid = GetRandomUID();
		}

		ownedPets.Add(uid, petID);
		petOwners.Add(uid, "NE");
	}

	public bool IsKindOfPetOwned(string petID) {
		return ownedPets.ContainsValue(petID);
	}

	public int CountSpecificKindOfPetOwned(string petID) {
		int count = 0;
		foreach(KeyValuePair<string, string> entry in ownedPets) {
			if(entry.Value == petID) {
				count++;
			}
		}

		return count;
	}

	public List<string> GetSpecificKindOfPetOwned(string petID) {
		List<string> petList = new List<string>();
		foreach(KeyValuePair<string, string> entry in ownedPets) {
			if(entry.Value == petID) {
				petList.Add(entry.Key);
			}
		}

		return petList;
	}

	/// <summary>
	/// Returns the pet id only when the inventory id is in both maps and belongs to the character;
	/// otherwise returns NE.
	/// </summary>
	public string GetPetIDFromPetOwners(string inventoryID, string characterID) {
		if(petOwners.ContainsKey(inventoryID) && ownedPets.ContainsKey(inventoryID) && petOwners[inventoryID] == characterID) {
			return ownedPets[inventoryID];
		}

		return "NE";
	}
	#endregion

	#region Gifts
	public bool didReceiveMechaBugmanSet {
		get {
			return saveData.GetBool("gift_ReceivedMechaBugmanSet", false);
		}

		set {
			saveData.SetBool("gift_ReceivedMechaBugmanSet", value);
		}
	}
	#endregion

	#region Prestige
	public bool didFinishGame {
		get {
			return saveData.GetBool("didFinishGame", false);
		}

		set {
			saveData.SetBool("didFinishGame", value);
		}
	}

	private int _prestigeLevel = -1;
	public int prestigeLevel {
		get {
			if(_prestigeLevel == -1) {
				_prestigeLevel = saveData.GetInt("prestigeLevel", 0);
			}

			return _prestigeLevel;
		}

		set {
			_prestigeLevel = value;
			saveData.SetInt("prestigeLevel", value);
		}
	}

	/// <summary>
	/// Raises the prestige level and rewinds progress to stage 0. Saving an empty arrangement and
	/// then clearing the cache makes the next stageArrangements read generate and save a new random
	/// order. The cache must be cleared after the setter, because the setter stores its value in
	/// the cache. StageListingData is reinitialised last, after these values have changed.
	/// </summary>
	public void EnablePrestige() {
		prestigeLevel++;
		didFinishGame = false;
		isStage0 = true;
		stageLevel = 0;
		stageArrangements = new List<int>();
		_stageArrangements = null;
		StageListingData.instance.Initialize();
	}
	#endregion

	#region Arena
	private int _arenaWins = -1;
	public int arenaWins {
		get {
			if(_arenaWins == -1) {
				_arenaWins = saveData.GetInt("arenaWins", 0);
			}

			return _arenaWins;
		}

		set {
			_arenaWins = value;
			saveData.SetInt("arenaWins", value);
		}
	}

	private int _arenaLosses = -1;
	public int arenaLosses {
		get {
			if(_arenaLosses == -1) {
				_arenaLosses = saveData.GetInt("arenaLosses", 0);
			}

			return _arenaLosses;
		}

		set {
			_arenaLosses = value;
			saveData.SetInt("arenaLosses", value);
		}
	}
	#endregion


	#region Event Rewards
	/// <summary>
	/// Keys are gift_ plus the event id; the gift flag in the Gifts region uses the same prefix, so
	/// an event id equal to its suffix shares that flag.
	/// </summary>
	public bool DidReceiveEventReward(string eventID) {
		return saveData.GetBool("gift_" + eventID, false);
	}

	public void ReceiveEventReward(string eventID) {
		saveData.SetBool("gift_" + eventID, true);
	}

	public void UnreceiveEventReward(string eventID) {
		saveData.SetBool("gift_" + eventID, false);
	}
	#endregion

	#region Halloween
	public bool isHalloweenEvent {
		get {
			return saveData.GetBool("event_isHalloween", false);
		}

		set {
			saveData.SetBool("event_isHalloween", value);
		}
	}
	#endregion

	#region AssetBundles
	/// <summary>
	/// Defaults to 1 when nothing is saved; assetBundlesUnpackedSize below defaults to 0.
	/// </summary>
	private int _cachedAssetBundleManifestVersion = -1;
	public int cachedAssetBundleManifestVersion {
		get {
			if(_cachedAssetBundleManifestVersion == -1) {
				_cachedAssetBundleManifestVersion = saveData.GetInt("cachedAssetBundleManifestVersion", 1);
			}

			return _cachedAssetBundleManifestVersion;
		}

		set {
			_cachedAssetBundleManifestVersion = value;
			saveData.SetInt("cachedAssetBundleManifestVersion", value);
		}
	}

	private float _assetBundlesUnpackedSize = -1;
	public float assetBundlesUnpackedSize {
		get {
			if(_assetBundlesUnpackedSize == -1) {
				_assetBundlesUnpackedSize = saveData.GetFloat("assetBundlesUnpackedSize", 0);
			}

			return _assetBundlesUnpackedSize;
		}

		set {
			_assetBundlesUnpackedSize = value;
			saveData.SetFloat("assetBundlesUnpackedSize", value);
		}
	}
	#endregion

	#region GameEvent
	private int _gameEventVersion = -1;
	public int gameEventVersion {
		get {
			if(_gameEventVersion == -1) {
				_gameEventVersion = saveData.GetInt("gameEventVersion", 1);
			}

			return _gameEventVersion;
		}

		set {
			_gameEventVersion = value;
			saveData.SetInt("gameEventVersion", value);
		}
	}
	#endregion

	/// <summary>
	/// Deletes all saved keys and drops the singleton, so the next instance access builds a new
	/// controller that reads empty save data; existing references to this object keep their old
	/// cached values.
	/// </summary>
	public void ResetData() {
        saveData.DeleteAll();
        _instance = null;
    }
}
