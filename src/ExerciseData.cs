/*
 * Describes one exercise. substr1 strips spaces from the stored text and uses the result as a
 * localization key, so "Jumping Jacks" is looked up as "JumpingJacks".
 */
using UnityEngine;

public class ExerciseData 
{
  public int index;
  public string _substr1;
  public int baseReps;
  public string substr2;
  
  public ExerciseData(int index, string substr1, int baseReps, string substr2)
  {
    this.index = index;
    this._substr1 = substr1;
    this.baseReps = baseReps;
    this.substr2 = substr2;
  }
  
  public string substr1 { get { return Localization.Get(_substr1.Replace(" ", string.Empty)); } }
}
