using UnityEngine;

/// <summary>
/// The screen after a battle; leads on to stage select.
/// </summary>
public class EndScreenManager : MonoSingleton<EndScreenManager>
{
	public FixCameraFollow fixCameraFollow;//The battle camera

	/// <summary>
	/// Leaves the battle for the stage select screen.
	/// </summary>
	public void StartStageSelectTransition()
	{
		TransitionManager.instance.TransitionTo("stageselect");
	}
}
