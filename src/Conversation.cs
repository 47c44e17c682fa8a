/*
 * Holds one scripted conversation for a district owner, stage and conversation type, and builds
 * localization keys for its lines. GetLocalizedDialogByIndex builds a key from the owner's first
 * word, a three-letter type code, the stage and the line index. It then passes the localized text
 * through the dialogue filter and puts the player's name in place of <NAME>.
 */
using UnityEngine;
using System.Collections.Generic;

public class Conversation 
{
  private string _districtOwner;
  private int _stage;
  private ConversationType _conversationType;
  private List<Dialog> _dialogs = new List<Dialog>();
  private string districtOwner1stName;
  
  public Conversation(string district, int stage, ConversationType conversationType, List<Dialog> dialogs)
  {
    _districtOwner = district;
    _stage = stage;
    _conversationType = conversationType;
    _dialogs = dialogs;
    // Only the text before the first space is kept for keys, and a district with no spaces is kept
    // whole.
    districtOwner1stName = district.Split(' ')[0];
  }
  
  public string districtOwner { get { return _districtOwner; }}
  public int stage { get { return _stage; }}
  public ConversationType conversationType { get { return _conversationType; }}
  public List<Dialog> dialogs { get { return _dialogs; }}
  
  public Dialog GetDialogByIndex(int index)
  {
    return _dialogs[index];
  }
  
  public string GetLocalizedDialogByIndex(int index)
  {
    string dialogKey = string.Empty;
    dialogKey += districtOwner1stName;
    
    switch (_conversationType)
    {
      case ConversationType.INTRO:
        dialogKey += "INT";
        break;
      case ConversationType.BOSS:
        dialogKey += "BOS";
        break;
      case ConversationType.ENDING_WIN:
        dialogKey += "WIN";
        break;
      case ConversationType.ENDING_LOSE:
        dialogKey += "LOS";
        break;
    }
    
    // Example: owner "North Ward", INTRO, stage 2, index 3 gives the key "NorthINTS2C3". A type
    // outside the four cases adds no code.
    dialogKey += "S" + _stage;
    dialogKey += "C" + index;
    
    string localizedDialog = DialogueFilter.Instance.FilterDialogue(Localization.Get(dialogKey));
    localizedDialog = localizedDialog.Replace("<NAME>", PlayerDataController.instance.name);
    return localizedDialog;
  }
  
  // Members
  public enum ConversationType
  {
    INTRO,
    ENDING_WIN,
    ENDING_LOSE,
    BOSS
  };
}
