using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Created with new, so, like ItemListingData, it serves only as a data holder.
/// </summary>
public class PetListingData : MonoBehaviour
{
  private const string TEXTASSET_PATH = "TextAssets/PetListing";
  private const char DELIMITER = ',';
  
  private Dictionary<string, Companion> pets = new Dictionary<string, Companion>();
  
  #region Static Members
  /// <summary>
  /// The default instance for PetListingData.
  /// </summary>
  private static PetListingData _instance = null;
  public static PetListingData instance 
  { 
    get { return _instance ?? (_instance = new PetListingData()); }
    set { _instance = value; }
  }
  #endregion

  #region Constructors
  private PetListingData()
  {
    Initialize();
  }
  #endregion
  
  // Initialize the member fields
  private void Initialize()
  {
    TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset; 
    string[] lines = textAsset.text.Split('\n');
    // Start at 1 to skip header line
    for (int i = 1; i < lines.Length; ++i) 
    {
      // Skipping empty lines tolerates a trailing newline.
      if(string.IsNullOrEmpty(lines[i])) continue;
      
      string[] values = lines[i].Split(DELIMITER);
      Companion pet = new Companion(
        values[0], 
        values[1], 
        values[2], 
        values[3], 
        values[4], 
        int.Parse(values[5]),
        int.Parse(values[6])
      );
      
      pet.SetPetEffects(
        float.Parse(values[7], CultureInfo.InvariantCulture),
        float.Parse(values[8], CultureInfo.InvariantCulture),
        float.Parse(values[9], CultureInfo.InvariantCulture),
        float.Parse(values[10], CultureInfo.InvariantCulture),
        float.Parse(values[11], CultureInfo.InvariantCulture),
        float.Parse(values[12], CultureInfo.InvariantCulture),
        values[13]
      );
      
      // Add throws on a duplicate pet id.
      pets.Add(values[0], pet);
    }
  }
  
  /// <summary>
  /// Get all pets.
  /// </summary>
  public Dictionary<string, Companion> GetPets()
  {
    return pets;
  }
  
  /// <summary>
  /// Get a specific pet.
  /// </summary>
  /// <param name="id">Pet ID.</param>
  /// <returns>The retrieved Pet.</returns> 
  public Companion GetPetByID(string id)
  {
    if (pets.ContainsKey(id)) { return pets[id]; }
    return null;
  }
  
  /// <summary>
  /// Get all the pets in inventory.
  /// </summary>
  public Dictionary<string, Companion> GetOwnedPets(Dictionary<string, string> ownedPets)
  {
    Dictionary<string, Companion> ownedPetsDict = new Dictionary<string, Companion>();
    
    foreach (KeyValuePair<string, string> pair in ownedPets)
    {
      // cloned is never null at this check; a missing pet id throws at the lookup on the next line
      // instead.
      Companion cloned = new Companion();
      cloned.Clone(pets[pair.Value]);
      if (cloned != null)
      {
        cloned.inventoryID = pair.Key;
        ownedPetsDict.Add(pair.Key, cloned);
      }
    }
    
    return ownedPetsDict;
  }
  
  /// <summary>
  /// Get a random Pet.
  /// </summary>
  public Companion GetRandomPet()
  {
    List<Companion> petList = new List<Companion>(pets.Values);
	// Each pet is equally likely; throws when the table is empty.
	int petIndex = UnityEngine.Random.Range(0, petList.Count);
    return petList[petIndex];
  }
  
  /// <summary>
  /// Set random pet to character to be set as enemy or mayor team.
  /// </summary>
  public void SetRandomPetToCharacter(CharacterData cdata)
  {
    // A pet is equipped with 10% chance, otherwise NOT_EQUIPPED.
    cdata.equippedPet = UnityEngine.Random.value > 0.9f ? GetRandomPet().id : ItemListingData.NOT_EQUIPPED;
  }
}
