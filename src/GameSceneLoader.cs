/*
 * Loads the scene named by the current stage in the background, fades the camera out, then
 * activates the new scene. With no current stage it logs an error and returns to the main menu.
 */
using UnityEngine;
using System.Collections;

public class GameSceneLoader : MonoBehaviour {
	
	bool loadScene = false;
	
	// Use this for initialization
	void Start () {
		Stage currentStage = StageListingData.instance.GetCurrentStage ();
		if (currentStage != null) {
			sceneName = currentStage.sceneName;
			StartLoadingGameScene();
		}
		else
		{
			Debug.LogError("Failed to load selected game scene. Returning to main menu...");
			TransitionManager.instance.TransitionTo("mainmenu");
		}
	}
	
	public void StartLoadingGameScene()
	{
		StartCoroutine ("LoadNewScene");
	}

	[SerializeField]
	string sceneName;
	
	IEnumerator LoadNewScene()
	{
		yield return new WaitForSeconds(1f);

		var async = Application.LoadLevelAsync(sceneName);
		// With activation turned off, Unity holds progress at 0.9, so the loop below waits for
		// that value rather than for isDone.
		async.allowSceneActivation = false;

		while(async.progress < 0.9f) { yield return null; }

		iTween.CameraFadeTo (1f, 0.1f);

		yield return new WaitForSeconds(0.2f);

		async.allowSceneActivation = true;
		
		while (!async.isDone) { yield return null; }
	}
}
