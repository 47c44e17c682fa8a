/*
 * Loads a fixed-layout name table when the singleton is first read, and produces team names,
 * district names and random character names. The file holds gang rows, then district rows, then
 * name rows. The first-name, last-name, gender and index columns of the name rows feed both
 * per-index name pools and gender-split default pools. GetRandomNameFromGangIndex draws from the
 * per-index pools and rejects names already used by the player's team or reserve members, read
 * through PlayerDataController.
 */
using UnityEngine;
using System.Collections.Generic;

public class NameListingData
{
  private const string TEXTASSET_PATH = "TextAssets/NameListing";
  private const int MAX_RANDOM_RETRY = 16;
  
  private Dictionary<int, string> districtNames;
  private Dictionary<int, Team> teamNames;
  private Dictionary<int, List<string>> firstNamesPerDistrict;
  private Dictionary<int, List<string>> lastNamesPerDistrict; 
  private List<string> _firstNamesMale = new List<string>();
  private List<string> _firstNamesFemale = new List<string>();
  private List<string> _lastNames = new List<string>();
  
  #region Static Members
  /// <summary>
  /// The default instance for NameListingData.
  /// </summary>
  private static NameListingData _instance = null;
  private PlayerDataController pDataController
  {
    get { return PlayerDataController.instance; }
  }
  
  public static NameListingData instance 
  { 
    get { return _instance ?? (_instance = new NameListingData()); }
    set { _instance = value; }
  }
  #endregion
  
  #region Constructors
  private NameListingData()
  {
    Initialize();
  }
  #endregion

  // Initialize the member fields
  private void Initialize()
  {
	// Initialize gang data
	teamNames = new Dictionary<int, Team>();
	TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset;
	string[] lines = textAsset.text.Split('\n');
	// The layout is positional: rows 1 to 14 are teams, 16 to 24 are districts and 26 onward are
	// names, while rows 0, 15 and 25 are skipped.
	for (int i = 1; i < 15; ++i)
	{
	  // Each team row gives the gang index, the display name and a model-name fragment used by the
	  // model-name lookups.
	  Team team = new Team(int.Parse(lines[i].Split(',')[0]), lines[i].Split(',')[1], lines[i].Split(',')[2]);
	  teamNames.Add(team.gangIndex, team);
	}
	districtNames = new Dictionary<int, string>(); 
	for (int i = 16; i < 25; ++i)
	{
	  string[] values = lines[i].Split(',');
	  districtNames.Add(int.Parse(values[0]), values[1]);
	}

	// Initialize random names per district
	firstNamesPerDistrict = new Dictionary<int, List<string>>();
	lastNamesPerDistrict = new Dictionary<int, List<string>>();
	int index = 0;
    List<string> fNames = new List<string>();
    List<string> lNames = new List<string>();
    // Rows 26 to 41 form a single group of sixteen names, keyed by the index column of its last
    // row.
    for (int i = 26; i < 42; ++i)
    {
      string[] values = lines[i].Split(',');
      fNames.Add(values[0]);
      lNames.Add(values[1]);
      index = int.Parse(values[3]);
    }
    firstNamesPerDistrict.Add(index, fNames);
    lastNamesPerDistrict.Add(index, lNames);
	// After that, every eight rows form one group keyed by the last row's index column. The
	// remaining rows must come in whole blocks of eight, and no index may repeat.
	for (int i = 42; i < lines.Length; )
	{
	  int districtIndex = 0;
    List<string> districtFirstNames = new List<string>();
    List<string> districtLastNames = new List<string>();
      for (int j = 0; j < 8; j ++)
      {
        string[] values = lines[i].Split(',');
        districtFirstNames.Add(values[0]);
        districtLastNames.Add(values[1]);
        districtIndex = int.Parse(values[3]);
        i ++;
      }
      firstNamesPerDistrict.Add(districtIndex, districtFirstNames);
      lastNamesPerDistrict.Add(districtIndex, districtLastNames);
	  }

	// Initialize random default names
	_firstNamesMale = new List<string>();
	_firstNamesFemale = new List<string>();
	_lastNames = new List<string>();
	// The default pools take every name row from 26 onward regardless of index, and the gender
	// column picks the first-name pool.
	for (int i = 26; i < lines.Length; i ++)
	{
	  string[] values = lines[i].Split(',');
	  if ((DBGender)System.Enum.Parse(typeof(DBGender), values[2]) == DBGender.Male)
	    _firstNamesMale.Add(values[0]);
	  else
		_firstNamesFemale.Add(values[0]);
	  _lastNames.Add(values[1]);
	}
  }

  public string GetDistrictName(int districtIndex)
  {
	return districtNames[districtIndex];
  }

  public string GetTeamName(int gangIndex)
  {
	return teamNames[gangIndex].name;
  }

  public string GetTeamNameFromModelName(string modelName)
  {
    foreach (KeyValuePair<int, Team> team in teamNames) 
    {
      // Matching is a case-sensitive substring test in dictionary order, and a model with no match
      // gets the fixed fallback string.
      if (modelName.Contains(team.Value.modelName)) { return team.Value.name; }
    }
    
    return "MASARAP MANG INASAL";
  }
  
  public int GetGangIndexFromModelName(string modelName)
  {
    // Unlike the team-name lookup, this one ignores case, and an unmatched model falls back to
    // gang index 0.
    modelName = modelName.ToLower();
    foreach (KeyValuePair<int, Team> team in teamNames) 
    {
      if (modelName.Contains(team.Value.modelName.ToLower())) { return team.Value.gangIndex; }
    }
    
    return 0;
  }

  private List<string> GetFirstNamesForDistrict(int gangIndex)
  {
    return firstNamesPerDistrict[gangIndex];
  }

  private List<string> GetLastNamesForDistrict(int gangIndex)
  {
    return lastNamesPerDistrict[gangIndex];
  }
  
  public List<string> firstNamesMale
  {
    get { return _firstNamesMale; }
  }
  
  public List<string> firstNamesFemale
  {
    get { return _firstNamesFemale; }
  }
  
  public List<string> lastNames
  {
    get { return _lastNames; }
  }
  
  private string[] RandomName(DBGender gender = DBGender.Male)
  {
    string firstName;
    if (gender == DBGender.Male)
    {
      firstName = firstNamesMale[UnityEngine.Random.Range(0, firstNamesMale.Count)];
    }
    else
    {
      firstName = firstNamesFemale[UnityEngine.Random.Range(0, firstNamesFemale.Count)];
    }
    
    // First and last names are drawn independently, so any first name can pair with any last name.
    return new string[] { firstName, lastNames[UnityEngine.Random.Range(0, lastNames.Count)] };
  }

  public string GetRandomName(DBGender gender = DBGender.Male)
  {
    string[] name = RandomName(gender);
    return name[0] + " " + name[1]; 
  }

  public string GetRandomNameFromGangIndex(int gangIndex)
  {
	string name = string.Empty;
	// Up to MAX_RANDOM_RETRY draws are tried, and a name equal to a current team or reserve
	// member's name is discarded.
	for (int i = 0; i < MAX_RANDOM_RETRY; i ++)
	{
	  string firstName = firstNamesPerDistrict[gangIndex][Random.Range(0, firstNamesPerDistrict[gangIndex].Count)];
	  string lastName = lastNamesPerDistrict[gangIndex][Random.Range(0, lastNamesPerDistrict[gangIndex].Count)];
	  name = firstName + " " + lastName;
	  
	  // Make sure the name is unique.
	  if (CheckIfNameIsDuplicate(name))
	     name = string.Empty;
	  else
	    break;
	}

	// Default name
	if (name == string.Empty)
	{
	  // If all 16 draws were duplicates, one more name is drawn without the check, so a duplicate
	  // can still be returned.
	  string firstName = firstNamesPerDistrict[gangIndex][Random.Range(0, firstNamesPerDistrict[gangIndex].Count)];
	  string lastName = lastNamesPerDistrict[gangIndex][Random.Range(0, lastNamesPerDistrict[gangIndex].Count)];
	  name = firstName + " " + lastName;
	}
	return name;
  }
  
  public string GetRandomNameFromModelName(string modelName)
  {
    int gangIndex = GetGangIndexFromModelName(modelName);
    return GetRandomNameFromGangIndex(gangIndex);
  }
  
  public bool CheckIfNameIsDuplicate(string name)
  {
  	// Compares against member userNames with exact, case-sensitive Equals.
  	for (int i=0;i<pDataController.GetTeamMembersCount;i++)
	{
	  if (name.Equals(pDataController.GetMember(i).userName))
	  	return true;
	}

	for (int i=0;i<pDataController.GetReserveMembersCount;i++)
	{
	  if (name.Equals(pDataController.GetReserveMember(i).userName))
		return true;
	}
	
	return false;
  }
}

/// <summary>
/// Value type for one team row: gang index, display name and model-name fragment.
/// </summary>
public struct Team { 
  public int gangIndex;
  public string name;
  public string modelName;

  public Team(int gangIndex, string name, string modelName)
  {
    this.gangIndex = gangIndex;
    this.name = name;
    this.modelName = modelName;
  } 
}
