/*
 * No override of AttachTo: shown and parented to the character root.
 */
using UnityEngine;

public class CharacterItemUpperBody : CharacterItem
{
}
