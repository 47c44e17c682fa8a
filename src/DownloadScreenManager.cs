using UnityEngine;

/// <summary>
/// The screen shown while asset bundles load: a message line and the current bundle's progress.
/// </summary>
public class DownloadScreenManager : MonoBehaviour
{
	public UILabel loadingMessageLabel;
	public UILabel progressLabel;

	public void SetLoadingMessage(string message)
	{
		loadingMessageLabel.text = message;
	}

	public void UpdateProgress(string label, float progress)
	{
		progressLabel.text = label + " " + Mathf.RoundToInt(progress * 100) + "%";
	}
}
