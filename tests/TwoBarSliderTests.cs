/*
 * Tests CUISlider's two filled bars. Raising the value fills the second bar at once and the main
 * bar follows; lowering it does the reverse. SetValue with false sets both bars at once, even in
 * the middle of an animation. The timing checks expect both bars to hold still through 0.15 s, to
 * be moving by 0.25 s, and to arrive within about a second.
 */
using UnityEngine;
using Xunit;

// The slider with a second bar that shows how a value changed (main bar plus trailing bar).
public class TwoBarSliderTests
{
	CUISlider slider;
	UISprite mainBar, secondBar;

	// A horizontal slider at 0.5 with a background, the main bar and the second bar under it.
	void BuildSlider()
	{
		GameStart.NewPlayer();
		GameObject root = UiTest.Obj("StatSlider", null, false);
		slider = root.AddComponent<CUISlider>();
		UiTest.Add<UISprite>("Background", root.transform);
		// Only the main bar is given to the slider, yet the tests expect the second bar's fill to
		// follow the value too.
		secondBar = Bar("Foreground2", root.transform);
		mainBar = Bar("Foreground", root.transform);
		slider.backgroundWidget = root.transform.Find("Background").GetComponent<UISprite>();
		slider.foregroundWidget = mainBar;
		slider.value = 0.5f;
		root.SetActive(true);
		EngineHost.Step(1);
	}

	static UISprite Bar(string name, Transform parent)
	{
		UISprite bar = UiTest.Add<UISprite>(name, parent);
		// The bars are filled sprites, so the tests read their progress from fillAmount.
		bar.type = UIBasicSprite.Type.Filled;
		return bar;
	}

	[Fact]
	public void RaisingJumpsTheSecondBarAndTheMainBarCatchesUp()
	{
		BuildSlider();
		Assert.Equal(0.5f, secondBar.fillAmount);

		slider.SetValue(0.8f);
		Assert.Equal(0.8f, secondBar.fillAmount);
		Assert.Equal(0.5f, mainBar.fillAmount);
		EngineHost.StepSeconds(0.15f);
		Assert.Equal(0.5f, mainBar.fillAmount);
		EngineHost.StepSeconds(0.1f);
		Assert.InRange(mainBar.fillAmount, 0.51f, 0.79f);
		EngineHost.StepSeconds(0.7f);
		Assert.Equal(0.8f, mainBar.fillAmount, 4);
		Assert.Equal(0.8f, slider.value, 4);
	}

	[Fact]
	public void LoweringDropsTheMainBarAndTheSecondBarTrails()
	{
		BuildSlider();
		slider.SetValue(0.3f);
		Assert.Equal(0.3f, mainBar.fillAmount);
		Assert.Equal(0.5f, secondBar.fillAmount);
		EngineHost.StepSeconds(0.15f);
		Assert.Equal(0.5f, secondBar.fillAmount);
		EngineHost.StepSeconds(0.1f);
		Assert.InRange(secondBar.fillAmount, 0.31f, 0.49f);
		EngineHost.StepSeconds(0.7f);
		Assert.Equal(0.3f, secondBar.fillAmount, 4);
		Assert.Equal(0.3f, mainBar.fillAmount);
	}

	[Fact]
	public void WithoutAnimationBothBarsMoveAtOnceEvenMidAnimation()
	{
		BuildSlider();
		slider.SetValue(0.9f);
		// At 0.3 s the raise toward 0.9 is under way; SetValue(0.2, false) must override it and
		// still hold a second later.
		EngineHost.StepSeconds(0.3f);
		slider.SetValue(0.2f, false);
		Assert.Equal(0.2f, mainBar.fillAmount);
		Assert.Equal(0.2f, secondBar.fillAmount);
		EngineHost.StepSeconds(1f);
		Assert.Equal(0.2f, mainBar.fillAmount, 4);
		Assert.Equal(0.2f, secondBar.fillAmount, 4);
	}
}
