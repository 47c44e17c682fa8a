// The start: does Unity's part for the game's boot. It builds the first scene (RequiredAssetBundlesDownloader:
// the AssetBundleLoader, the DownloadScreen and the popup), steps frames, prints what the download screen and
// the popup show, and answers Yes/No popups from standard input (y/n). It stops when OpeningScreen is reached,
// when the game quits, or after a frame cap.
// Usage: dotnet run --project example [PlayerPrefs file]   (or PLAYERPREFS_PATH; default: under local app data)
// The asset-bundle server folder can be replaced with ASSETBUNDLE_SERVER_URL (e.g. file:///some/folder/).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	const int FRAME_CAP = 60 * 60 * 10;

	public static int Main(string[] args)
	{
		string prefs = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
		if (string.IsNullOrEmpty(prefs))
		{
			prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "asset-bundle-boot", "PlayerPrefs.txt");
		}

		EngineHost.Reset();
		EngineHost.PlayerPrefsPath = prefs;
		BootScenes.Register();
		EngineHost.LoadScene(BootScenes.FIRST_SCENE);

		string message = null, progress = null, popup = null;
		for (int frame = 0; frame < FRAME_CAP; frame++)
		{
			EngineHost.Step();
			if (EngineHost.QuitRequested)
			{
				Console.WriteLine("The game quit.");
				return 1;
			}
			if (Application.loadedLevelName == "OpeningScreen")
			{
				Console.WriteLine("Reached OpeningScreen.");
				return 0;
			}

			GameObject screen = GameObject.Find("DownloadScreen");
			if (screen != null)
			{
				DownloadScreenManager manager = screen.GetComponent<DownloadScreenManager>();
				// Progress lines are printed when a step completes, to keep the output short.
				if (manager.progressLabel.text != progress && manager.progressLabel.text.EndsWith("100%"))
				{
					Console.WriteLine(manager.progressLabel.text);
				}
				progress = manager.progressLabel.text;
				if (manager.loadingMessageLabel.text != message && manager.loadingMessageLabel.text != "")
				{
					Console.WriteLine(manager.loadingMessageLabel.text);
				}
				message = manager.loadingMessageLabel.text;
			}

			GenericPopupManager popupManager = UnityEngine.Object.FindObjectOfType(typeof(GenericPopupManager)) as GenericPopupManager;
			string shown = popupManager != null && popupManager.isShown ? popupManager.HeaderText.text + ": " + popupManager.BodyText.text : null;
			if (shown != null && shown != popup)
			{
				Console.WriteLine("[" + shown.Replace("\n", " ") + "]");
				if (popupManager.yesNoButton.activeSelf)
				{
					Console.Write("Yes/No (y/n)? ");
					string answer = Console.ReadLine();
					bool yes = answer != null && answer.Trim().ToLower().StartsWith("y");
					popupManager.yesNoButton.transform.Find(yes ? "Yes" : "No").gameObject.SendMessage("OnClick");
				}
				else if (popupManager.okButton.activeSelf)
				{
					popupManager.okButton.SendMessage("OnClick");
				}
			}
			popup = shown;
		}
		Console.WriteLine("Stopped after " + FRAME_CAP + " frames in " + Application.loadedLevelName + ".");
		return 2;
	}
}

/// <summary>
/// The scene builders of the boot, as the scene files would hold them: the first scene, the loading scene that
/// TransitionManager goes through, and an empty OpeningScreen.
/// </summary>
public static class BootScenes
{
	public const string FIRST_SCENE = "RequiredAssetBundlesDownloader";

	public static void Register()
	{
		EngineHost.RegisterScene(FIRST_SCENE, () =>
		{
			new GameObject("AssetBundleLoader").AddComponent<SCAssetBundleLoader>();
			BuildDownloadScreen();
			BuildPopup();
		});
		EngineHost.RegisterScene(TransitionManager.LOADING_SCENE, () =>
		{
			BuildDownloadScreen();
			BuildPopup();
		});
		EngineHost.RegisterScene("OpeningScreen", () => { });
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform);
		return go;
	}

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
	}

	static GameObject Button(GameObject parent, string name, EventDelegate.Callback onClick)
	{
		UIButton button = Child<UIButton>(parent, name);
		EventDelegate.Add(button.onClick, onClick);
		return button.gameObject;
	}

	public static void BuildDownloadScreen()
	{
		GameObject screen = new GameObject("DownloadScreen");
		DownloadScreenManager manager = screen.AddComponent<DownloadScreenManager>();
		manager.loadingMessageLabel = Child<UILabel>(screen, "LoadingMessage");
		manager.progressLabel = Child<UILabel>(screen, "Progress");
	}

	public static void BuildPopup()
	{
		GameObject root = new GameObject("GenericPopup");
		GenericPopupManager popup = root.AddComponent<GenericPopupManager>();
		popup.backgroundSprite = Child(root, "Background");
		GameObject panel = Child(root, "Panel");
		popup.popupPanel = panel.transform;
		popup.popupHeaderSprite = Child<UI2DSprite>(panel, "HeaderSprite");
		popup.popupHeaderLineSprite = Child<UI2DSprite>(panel, "HeaderLine");
		popup.HeaderText = Child<UILabel>(panel, "Header");
		popup.TitleText = Child<UILabel>(panel, "Title");
		popup.BodyText = Child<UILabel>(panel, "Body");
		popup.itemSprite = Child<UI2DSprite>(panel, "ItemSprite");
		popup.gachaSprites = new UI2DSprite[5];
		for (int i = 0; i < popup.gachaSprites.Length; i++)
		{
			popup.gachaSprites[i] = Child<UI2DSprite>(panel, "GachaSprite" + i);
		}

		popup.okButton = Button(panel, "OKButton", popup.OnClickOK);
		popup.okButtonOkLabel = Child<UILabel>(popup.okButton, "Label");
		popup.yesNoButton = Child(panel, "YesNoButton");
		popup.yesNoButtonYesLabel = Child<UILabel>(Button(popup.yesNoButton, "Yes", popup.OnClickYes), "Label");
		popup.yesNoButtonNoLabel = Child<UILabel>(Button(popup.yesNoButton, "No", popup.OnClickNo), "Label");
		popup.okStoreButton = Child(panel, "OKStoreButton");
		Button(popup.okStoreButton, "OK", popup.OnClickOK);
		Button(popup.okStoreButton, "Store", popup.OnClickStore);
		popup.yesNoUpgradeButton = Child(panel, "YesNoUpgradeButton");
		Button(popup.yesNoUpgradeButton, "Yes", popup.OnClickYes);
		Button(popup.yesNoUpgradeButton, "No", popup.OnClickNo);
		Button(popup.yesNoUpgradeButton, "Upgrade", popup.OnClickUpgrade);

		popup.backgroundSprite.SetActive(false);
		panel.SetActive(false);
	}
}
