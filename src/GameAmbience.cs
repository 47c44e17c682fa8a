using UnityEngine;

/// <summary>
/// The battle scene's ambience object; the battle manager holds it for the screens that use it.
/// </summary>
public class GameAmbience : MonoBehaviour
{
}
