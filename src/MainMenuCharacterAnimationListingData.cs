/*
 * Reads named sequences of main-menu character animation types from a comma-separated resource
 * into a map when the singleton is first read. It then looks up a whole sequence, or one step of
 * it, by name and position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class MainMenuCharacterAnimationListingData 
{
  private const string TEXTASSET_PATH = "TextAssets/MainMenuCharacterAnimationListing";
  private Dictionary<string, MainMenuCharacterAnimation> _cAnimationMap;
  
  #region Static Members
  /// <summary>
  /// The default instance for MainMenuCharacterAnimationListingData.
  /// </summary>
  private static MainMenuCharacterAnimationListingData _instance = null;
  public static MainMenuCharacterAnimationListingData instance 
  { 
    get { return _instance ?? (_instance = new MainMenuCharacterAnimationListingData()); }
    set { _instance = value; }
  }
  #endregion
  
  #region Constructors
  private MainMenuCharacterAnimationListingData()
  {
    Initialize();
  }
  #endregion

  private void Initialize()
  {
    TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset; 
    string[] lines = textAsset.text.Split('\n');
    _cAnimationMap = new Dictionary<string, MainMenuCharacterAnimation>();
    
    // Start at 1 to skip header line
    for (int i = 1; i < lines.Length; ++i) 
    {
      string[] values = lines[i].Split(',');
      
      MainMenuCharacterAnimation cAnimation = new MainMenuCharacterAnimation();
      cAnimation.name = values[0];
      List<MainMenuManager.CharacterAnimationType> types = cAnimation.characterAnimationTypes = new List<MainMenuManager.CharacterAnimationType>();
      
      // Every column after the name is one animation type, in order. Names must match enum members
      // exactly, since this Enum.Parse call is case-sensitive.
      for (int j = 1; j < values.Length; j ++)
      {
        types.Add((MainMenuManager.CharacterAnimationType)Enum.Parse(typeof(MainMenuManager.CharacterAnimationType), values[j]));
      }
      
      // Names must be unique, because a repeated name makes Add throw.
      _cAnimationMap.Add(cAnimation.name, cAnimation);
    }
  }
  
  public Dictionary<string, MainMenuCharacterAnimation> cAnimationMap
  {
    get { return _cAnimationMap; }
  }
  
  public MainMenuCharacterAnimation GetCharacterAnimation(string name)
  {
    // Unknown names give null.
    if (cAnimationMap.ContainsKey(name)) { return cAnimationMap[name]; }
    return null;
  }
  
  public MainMenuManager.CharacterAnimationType GetCharacterAnimationType(string name, int index)
  {
    // Relies on GetCharacterAnimation, which returns null for unlisted names, so name must be
    // listed and index must fall within its sequence.
    return GetCharacterAnimation(name).characterAnimationTypes[index];
  }
}
