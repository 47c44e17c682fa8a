using UnityEngine;

/// <summary>
/// Costume loader of a character prefab. No member is called; the model tool only copies it.
/// </summary>
public class CharacterCostumeLoader : MonoBehaviour
{
}
