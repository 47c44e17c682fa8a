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
    // The first word of the district becomes the prefix of localization keys, e.g. "North Side"
    // gives "North".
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
  
  /// <summary>
  /// Builds a key of the form prefix + type code + "S" + stage + "C" + index, e.g. "NorthWINS2C0",
  /// then localizes and filters it.
  /// </summary>
  public string GetLocalizedDialogByIndex(int index)
  {
    string dialog = string.Empty;
    dialog += districtOwner1stName;
    
    switch (_conversationType)
    {
      case ConversationType.INTRO:
        dialog += "INT";
        break;
      case ConversationType.BOSS:
        dialog += "BOS";
        break;
      case ConversationType.ENDING_WIN:
        dialog += "WIN";
        break;
      case ConversationType.ENDING_LOSE:
        dialog += "LOS";
        break;
    }
    
    dialog += "S" + _stage;
    dialog += "C" + index;
    
    string d = DialogueFilter.Instance.FilterDialogue(Localization.Get(dialog));
    d = d.Replace("<NAME>", PlayerDataController.instance.name);
    return d;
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
