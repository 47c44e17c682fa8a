using UnityEngine;

/// <summary>
/// Moves between scenes. A transition that needs asset bundles goes through the loading scene, whose
/// DownloadScreen lets SCAssetBundleLoader pick the bundles from prevLoadedScene and sceneToBeLoaded and
/// then go on to the target.
/// </summary>
public class TransitionManager : MonoSingleton<TransitionManager>
{
	public const string LOADING_SCENE = "LoadingScreen";

	private string _prevLoadedScene = string.Empty;
	public string prevLoadedScene
	{
		get { return _prevLoadedScene; }
		set { _prevLoadedScene = value; }
	}

	private string _sceneToBeLoaded = string.Empty;
	public string sceneToBeLoaded
	{
		get { return _sceneToBeLoaded; }
	}

	void Awake()
	{
		// The scene pair must outlive the scene that asked for the transition.
		DontDestroyOnLoad(gameObject);
	}

	public void TransitionTo(string scene)
	{
		TransitionTo(scene, false);
	}

	/// <summary>
	/// Records where the transition starts and where it goes, then loads the target, or the loading
	/// scene first when the target's asset bundles must be loaded.
	/// </summary>
	public void TransitionTo(string scene, bool willLoadAssetBundles)
	{
		_prevLoadedScene = Application.loadedLevelName;
		_sceneToBeLoaded = scene;

		Application.LoadLevel(willLoadAssetBundles ? LOADING_SCENE : scene);
	}

	public bool CheckIfFromMainMenu()
	{
		return _prevLoadedScene.ToLower() == "mainmenu";
	}
}
