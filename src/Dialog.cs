/*
 * Immutable pair of a speaker name and one line of dialogue text, set only through the
 * constructor.
 */
using UnityEngine;

public struct Dialog 
{
  private string _name;
  private string _dialog;
  
  public Dialog(string name, string dialog)
  {
    _name = name;
    _dialog = dialog;
  }
  
  public string name { get { return _name; }}
  public string dialog { get { return _dialog; }}
}
