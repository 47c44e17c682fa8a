/*
 * Provides a lazily created, replaceable singleton instance. The class has no fields besides its
 * path constant, and its constructor does nothing.
 */
using UnityEngine;

public sealed class GameListingData 
{
  private const string TEXTASSET_PATH = "TextAssets/RandomNameListing";

  #region Static Members
  /// <summary>
  /// The default instance for GameListingData.
  /// </summary>
  private static GameListingData _instance = null;
  public static GameListingData instance 
  { 
    get { return _instance ?? (_instance = new GameListingData()); }
    set { _instance = value; }
  }
  #endregion  
  
  #region Constructors
  private GameListingData()
  {
  }
  #endregion
}
