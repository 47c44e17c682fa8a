/*
 * Keeps CharacterItem's AttachTo: shows the item, parented to the character root.
 */
using UnityEngine;

public class CharacterItemFootgear : CharacterItem
{
}
