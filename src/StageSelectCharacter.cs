using UnityEngine;

/// <summary>
/// An enemy of a main mission shown on the stage select map; the screen only keeps the list.
/// </summary>
public class StageSelectCharacter : MonoBehaviour
{
}
