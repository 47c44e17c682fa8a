/*
 * Adds nothing to CharacterItem; AttachTo shows it under the character root.
 */
using UnityEngine;

public class CharacterItemHeadgear : CharacterItem
{
}
