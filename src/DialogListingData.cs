/*
 * Loads every conversation from a comma-separated text resource into a list when the lazily
 * created singleton is first read, and finds them by owner, stage and type. Each row after the
 * header gives district, stage and type, then alternating speaker and text columns. The text is
 * expanded by ReadTags and filtered before it becomes a Dialog.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DialogListingData 
{
  private const string TEXTASSET_PATH = "TextAssets/DialogListing";
  
  private List<Conversation> conversations = new List<Conversation>();
  
  #region Static Members
  /// <summary>
  /// The default instance for DialogListingData.
  /// </summary>
  private static DialogListingData _instance = null;
  public static DialogListingData instance 
  { 
    get { return _instance ?? (_instance = new DialogListingData()); }
    set { _instance = value; }
  }
  #endregion
  
  #region Constructors
  private DialogListingData()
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
      string[] values = lines[i].Split(',');
      string district = values[0];
      int stage = int.Parse(values[1]);
      // Type names match enum members case-insensitively, so "intro" and "INTRO" both parse.
      Conversation.ConversationType conversationType = (Conversation.ConversationType)Enum.Parse(typeof(Conversation.ConversationType), values[2], true);
      List<Dialog> dialogs = new List<Dialog>();
      
      // Columns pair up from index 3: j is the speaker and j+1 the text, and the extra j++ below
      // moves on to the next pair. An empty speaker column ends the row's dialogs.
      for (int j = 3; j < values.Length; j ++)
      {
        ReadTags(ref values[j+1]);
        if (values[j] == string.Empty) { break; }
        dialogs.Add(new Dialog(values[j], DialogueFilter.Instance.FilterDialogue(values[j+1])));
        
        j++;
      }

      conversations.Add(new Conversation(district, stage, conversationType, dialogs));
    }
  }
  
  public Conversation GetConversation(string districtOwner, int stage, Conversation.ConversationType conversationType)
  {
    Conversation c = null;
    for (int i = 0; i < conversations.Count; i ++)
    {
      if (conversations[i].districtOwner == districtOwner && conversations[i].stage == stage && conversations[i].conversationType == conversationType)
      {
        c = conversations[i];
        break;
      }
    }
    
    // With no match, the first loaded conversation is returned instead of null.
    return c ?? conversations[0]; 
  }
  
  private void ReadTags(ref string s)
  {
    s = s.Replace("<NAME>", PlayerDataController.instance.name);
    // Because rows are split on commas, a comma inside dialogue text is written as <COMMA> and
    // restored here, after the split.
    s = s.Replace("<COMMA>", ",");
    s = s.Replace("<DISTRICT>", StageListingData.instance.GetCurrentStage().name);
  }
}
