using System.Reflection;
using UnityEngine;
using Xunit;

// The popup that introduces a new feature once a run, until the player asks not to see it again.
public class NewFeatureTests
{
	NewFeatureManager manager;
	UIToggle dontShowAgain;
	UIButton closeButton;

	// A later launch of the game: the engine starts over on the same saved data, and so do the
	// game's statics (the once-a-run flag).
	void Launch(bool firstLaunch = true)
	{
		if (firstLaunch) GameStart.NewPlayer();
		else GameStart.Restart();
		typeof(NewFeatureManager).GetField("isFirstRun", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);

		manager = UiTest.Add<NewFeatureManager>("NewFeatureManager", null);
		manager.panel = UiTest.Obj("Panel", manager.transform, false);
		manager.centerAnchor = UiTest.Obj("CenterAnchor", manager.panel.transform);
		dontShowAgain = UiTest.Add<UIToggle>("DontShowAgain", manager.centerAnchor.transform);
		manager.dontShowAgainCheckbox = dontShowAgain;
		dontShowAgain.gameObject.AddComponent<BoxCollider>();
		EventDelegate.Add(dontShowAgain.onChange, manager.OnDontShowAgainCheckboxValueChange);
		closeButton = UiTest.Button("CloseButton", manager.centerAnchor.transform, manager.OnClickCloseButton);
		EngineHost.Step(1);
	}

	void Close()
	{
		UiTest.Click(closeButton);
		EngineHost.StepSeconds(0.5f);
	}

	[Fact]
	public void DontShowAgainKeepsItClosedOnLaterRuns()
	{
		Launch();
		manager.Show();
		Assert.True(manager.isActive);
		EngineHost.StepSeconds(0.4f);
		Assert.Equal(Vector3.one, manager.centerAnchor.transform.localScale);

		UiTest.Click(dontShowAgain);
		Assert.True(dontShowAgain.value);
		Close();
		Assert.False(manager.isActive);
		Assert.Equal(Vector3.zero, manager.centerAnchor.transform.localScale);

		Launch(false);
		manager.Show();
		EngineHost.StepSeconds(0.4f);
		Assert.False(manager.isActive);
	}

	[Fact]
	public void ShowsOnceARunAndAgainNextRunWhenLeftUnticked()
	{
		Launch();
		manager.Show();
		Close();
		manager.Show();
		Assert.False(manager.isActive);

		Launch(false);
		manager.Show();
		Assert.True(manager.isActive);
	}

	[Fact]
	public void TickingWithoutClosingSavesNothing()
	{
		Launch();
		manager.Show();
		UiTest.Click(dontShowAgain);

		Launch(false);
		manager.Show();
		Assert.True(manager.isActive);
	}
}
