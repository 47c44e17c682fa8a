/*
 * Parses the exercise table into a dictionary keyed by the first column's text when the singleton
 * is first read, and hands out exercises by number or at random.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class ExerciseListingData 
{
  private const string TEXTASSET_PATH = "TextAssets/ExerciseListing";
  private SaveData _saveData;
  private Dictionary<string, ExerciseData> _exercisePool;
  
  #region Static Members
  /// <summary>
  /// The default instance for ExerciseListingData.
  /// </summary>
  private static ExerciseListingData _instance = null;
  public static ExerciseListingData instance 
  { 
    get { return _instance ?? (_instance = new ExerciseListingData()); }
  }
  #endregion

  #region Properties
  protected SaveData saveData 
  { 
    get { return _saveData ?? (_saveData = SaveData.instance); }
  }
  
  public Dictionary<string, ExerciseData> exercisePool 
  { 
    get { return _exercisePool ?? (_exercisePool = new Dictionary<string, ExerciseData>()); }
  }
  #endregion  
  
  #region Constructors
  private ExerciseListingData()
  {
    this.Initialize();
  }
  #endregion
  
  #region Member Functions
  private void Initialize()
  {
    _exercisePool = new Dictionary<string, ExerciseData>();
    TextAsset textAsset = Resources.Load(TEXTASSET_PATH) as TextAsset; 
    string[] lines = textAsset.text.Split('\n');
    
    // Start at 1 to skip header line
    for (int i = 1; i < lines.Length; ++i) 
    {
      string[] values = lines[i].Split(',');
      // The key is the raw first column, so GetExercise(i) finds a row only when that column reads
      // exactly i.ToString(). A repeated key makes Add throw.
      _exercisePool.Add(values[0], new ExerciseData(int.Parse(values[0]), values[1], int.Parse(values[2]), values[3]));
    }
  }

  public ExerciseData GetExercise(int i)
  {
    return _exercisePool[i.ToString()];
  }
  
  public ExerciseData GetRandomExercise(List<ExerciseData> eDataList)
  {
    // Random keys run from 0 to Count-1, so the first column must number the rows 0, 1, 2 and so
    // on without gaps. The loop redraws until it finds an exercise not in eDataList, so that list
    // must leave at least one exercise out.
    ExerciseData exercise = _exercisePool[UnityEngine.Random.Range(0, _exercisePool.Count).ToString()];
    
    while (eDataList.Contains(exercise))
    {
      exercise = _exercisePool[UnityEngine.Random.Range(0, _exercisePool.Count).ToString()];
    }
    
    return exercise;
  }
  #endregion
}
