using UnityEngine;

/// <summary>
/// Holds the multiplayer state: whether a multiplayer match is on and the opponent picked for it.
/// </summary>
public class MultiplayerManager : MonoSingleton<MultiplayerManager>
{
	public static bool isMultiplayer;

	public Opponent selectedOpponent;
}
