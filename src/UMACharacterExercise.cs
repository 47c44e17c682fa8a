using UnityEngine;

/// <summary>
/// The UMA character made for the exercise (IK) districts.
/// </summary>
public class UMACharacterExercise : UMACharacter
{
}
