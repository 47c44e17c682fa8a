/*
 * Drives the boss banner through its fill, hold and empty by stepping the engine clock, and checks
 * the bar fills, the pulsing colours, the music and the switch-off at the end. BuildBattleScene
 * runs first in every test and fixes the timings that all expected numbers below are worked from:
 * 0.5 s fill, 1 s hold, 0.5 s empty and a 1 s colour cycle.
 */
using UnityEngine;
using Xunit;

// The "boss incoming" banner shown before a boss fight.
public class BossWarningTests
{
	BossWarning banner;
	static readonly Color MoistColor = new Color(1f, 0f, 0f, 0.5f);
	static readonly Color WarningColor = new Color(1f, 0.8f, 0f, 1f);
	static readonly Color BossColor = new Color(0.9f, 0.1f, 0.1f, 1f);

	// The banner as the battle scene holds it: switched off until a boss comes.
	void BuildBattleScene()
	{
		GameStart.NewPlayer();
		banner = UiTest.Add<BossWarning>("BossWarning", null, false);
		banner.moistSprite = Sprite("Moist", MoistColor);
		banner.warningSprite = Sprite("WarningBar", WarningColor);
		banner.bossBattleSprite = Sprite("BossBattleBar", BossColor);
		banner.warningLabel = UiTest.Add<UILabel>("WarningLabel", banner.warningSprite.transform);
		banner.bossBattleLabel = UiTest.Add<UILabel>("BossBattleLabel", banner.bossBattleSprite.transform);
		banner.colorFadeCycle = 1f;
		banner.warningBossBattleShowDuration = 0.5f;
		banner.waitDuration = 1f;
		banner.warningBossBattleHideDuration = 0.5f;
		EngineHost.Step(1);
	}

	UISprite Sprite(string name, Color color)
	{
		UISprite sprite = UiTest.Add<UISprite>(name, banner.transform);
		sprite.type = UIBasicSprite.Type.Filled;
		sprite.color = color;
		return sprite;
	}

	/// <summary>
	/// Accepts ±0.08 around the expected value, so readings taken on whole frame steps need not
	/// land on the exact instant.
	/// </summary>
	static void Near(float expected, float actual)
	{
		Assert.InRange(actual, expected - 0.08f, expected + 0.08f);
	}

	[Fact]
	public void BannerFillsHoldsEmptiesAndSwitchesOff()
	{
		BuildBattleScene();
		banner.StartAnimation("Boss");

		AudioSource music = AudioManager.instance.bgmSource;
		Assert.True(music.isPlaying);
		Assert.Equal("Gangster1", music.clip.name);
		Assert.True(banner.gameObject.activeSelf);

		// 0.25 s into the 0.5 s fill, so both bars are about half full, and they fill from
		// opposite ends.
		EngineHost.StepSeconds(0.25f);
		Near(0.5f, banner.warningSprite.fillAmount);
		Near(0.5f, banner.bossBattleSprite.fillAmount);
		Assert.NotEqual(banner.warningSprite.invert, banner.bossBattleSprite.invert);

		// At 1.25 s the fill is over and the 1 s hold is under way, so both bars are full.
		EngineHost.StepSeconds(1f);
		Assert.Equal(1f, banner.warningSprite.fillAmount);
		Assert.Equal(1f, banner.bossBattleSprite.fillAmount);

		// At 1.6 s the hold ended 0.1 s ago and about three quarters remain; while emptying, only
		// the warning bar runs inverted.
		EngineHost.StepSeconds(0.35f);
		Near(0.75f, banner.warningSprite.fillAmount);
		Assert.True(banner.warningSprite.invert);
		Assert.False(banner.bossBattleSprite.invert);

		// At 2.1 s the bars are empty but the banner still shows; by 2.4 s it has switched itself
		// off and the music is at full volume.
		EngineHost.StepSeconds(0.5f);
		Assert.Equal(0f, banner.bossBattleSprite.fillAmount);
		Assert.True(banner.gameObject.activeSelf);
		EngineHost.StepSeconds(0.3f);
		Assert.False(banner.gameObject.activeSelf);
		Assert.Equal(1f, music.volume);
	}

	[Fact]
	public void ColoursPulseOnTheCycleAndStartFreshWhenShownAgain()
	{
		BuildBattleScene();
		banner.StartAnimation("Boss");
		EngineHost.StepSeconds(0.25f);
		// A quarter of the 1 s cycle in, the warning colour is halfway from black and the moist
		// overlay halfway from clear, alpha included.
		Color halfWarning = Color.Lerp(Color.black, WarningColor, 0.5f);
		AssertColor(halfWarning, banner.warningSprite.color);
		AssertColor(Color.Lerp(Color.clear, MoistColor, 0.5f), banner.moistSprite.color);
		Assert.Equal(banner.warningSprite.color, banner.warningLabel.color);
		Assert.Equal(banner.bossBattleSprite.color, banner.bossBattleLabel.color);

		EngineHost.StepSeconds(0.25f);
		AssertColor(WarningColor, banner.warningSprite.color);
		AssertColor(BossColor, banner.bossBattleSprite.color);
		EngineHost.StepSeconds(0.25f);
		AssertColor(halfWarning, banner.warningSprite.color);

		EngineHost.StepSeconds(2f);
		Assert.False(banner.gameObject.activeSelf);
		// Showing again restores the set colours and an empty fill, so the pulse starts over.
		banner.StartAnimation("Boss");
		Assert.Equal(WarningColor, banner.warningSprite.color);
		Assert.Equal(MoistColor, banner.moistSprite.color);
		Near(0f, banner.warningSprite.fillAmount);
		EngineHost.StepSeconds(0.25f);
		AssertColor(halfWarning, banner.warningSprite.color);
	}

	static void AssertColor(Color expected, Color actual)
	{
		Near(expected.r, actual.r);
		Near(expected.g, actual.g);
		Near(expected.b, actual.b);
		Near(expected.a, actual.a);
	}

	[Fact]
	public void MusicWaitsForTheSoundSetting()
	{
		BuildBattleScene();
		PlayerDataController.instance.bgmState = false;
		banner.StartAnimation("Boss");
		Assert.False(AudioManager.instance.bgmSource.isPlaying);
		Assert.True(banner.gameObject.activeSelf);

		PlayerDataController.instance.bgmState = true;
		// With the setting on, the music starts at volume 0 and is about half after 0.5 s.
		banner.StartAnimation("Boss");
		Assert.True(AudioManager.instance.bgmSource.isPlaying);
		Assert.Equal(0f, AudioManager.instance.bgmSource.volume);
		EngineHost.StepSeconds(0.5f);
		Near(0.5f, AudioManager.instance.bgmSource.volume);
	}
}
