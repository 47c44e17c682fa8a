using UnityEngine;
using Xunit;

/// <summary>
/// A scene holding GameSceneLoader goes on to the current stage's scene behind a fade, or back to the
/// main menu when no stage is chosen.
/// </summary>
public class GameSceneLoaderTests
{
	void LoadGameLoadingScene()
	{
		EngineHost.RegisterScene("GameLoading", () => new GameObject("GameSceneLoader").AddComponent<GameSceneLoader>());
		EngineHost.LoadScene("GameLoading");
	}

	[Fact]
	public void LoadsTheCurrentStageSceneWithTheFade()
	{
		GameStart.NewPlayer();
		StageListingData.instance.SetCurrentStage("Stage3");
		LoadGameLoadingScene();

		float fadeBeforeSwitch = 0;
		Assert.True(EngineHost.RunUntil(() =>
		{
			if (Application.loadedLevelName == "GameLoading")
			{
				fadeBeforeSwitch = iTween.cameraFadeAmount;
			}
			return Application.loadedLevelName == "Stage3";
		}, 600));
		Assert.Equal(1f, fadeBeforeSwitch);
	}

	[Fact]
	public void NoCurrentStageGoesBackToMainMenu()
	{
		GameStart.NewPlayer();
		LoadGameLoadingScene();

		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "mainmenu", 5));
	}
}
