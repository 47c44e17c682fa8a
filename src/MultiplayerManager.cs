using UnityEngine;

/// <summary>
/// Holds the multiplayer state: whether a multiplayer match is on and the opponent picked for it.
/// </summary>
public class MultiplayerManager : MonoSingleton<MultiplayerManager>
{
	public static bool isMultiplayer;

	public Opponent selectedOpponent;

	void Awake()
	{
		// The opponent picked in one scene is read by the loading scene that follows.
		DontDestroyOnLoad(gameObject);
	}
}
