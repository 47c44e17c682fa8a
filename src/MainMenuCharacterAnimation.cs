/*
 * Serializable record pairing a name with an ordered list of main-menu character animation types.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MainMenuCharacterAnimation 
{
  public string name;
  public List<MainMenuManager.CharacterAnimationType> characterAnimationTypes;
  
  public MainMenuCharacterAnimation() {}
}
