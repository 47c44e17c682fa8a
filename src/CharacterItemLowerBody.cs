/*
 * Inherits CharacterItem unchanged, so AttachTo just activates and parents it.
 */
using UnityEngine;

public class CharacterItemLowerBody : CharacterItem
{
}
