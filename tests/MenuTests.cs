/*
 * Checks the main menu: its music and saved sound setting, the help overlay, the buttons that load
 * scenes or open links, and the rating screen behind the back and menu keys. SoundState reads the
 * sound button's state, which these tests show as 2 for on and 1 for off. A second Play built from
 * play.Prefs stands for a restart with the same saved preferences.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	static int SoundState(Play play)
	{
		return play.Find("SoundButton").GetComponent<ButtonState>().m_state;
	}

	static bool Music(Play play)
	{
		return play.Find("MenuController").audio.isPlaying;
	}

	[Fact]
	public void StartPlaysMusicShowsTheSoundSettingAndStartsServices()
	{
		Play play = new Play(paced: true);
		// Waits up to 5 s of paced time for the ads request to fail, the last startup message
		// checked.
		for (int i = 0; i < 50 && !play.Output.Contains("Fail Whale!"); ++i)
			play.Wait(0.1f);
		Assert.True(Music(play));
		Assert.Equal(2, SoundState(play));
		Assert.Equal("SoundOn", play.Texture("SoundButton"));
		Assert.Contains("Session log started", play.Output);
		Assert.Contains("Ad banner started", play.Output);
		Assert.Contains("Interstitial ads started", play.Output);
		Assert.Contains("Fail Whale!", play.Output);
	}

	[Fact]
	public void SoundButtonTogglesMusicAndTheSettingOutlivesARestart()
	{
		Play play = new Play();
		play.Wait(0.1f);
		// One tap turns sound off: the music stops and the state drops to 1.
		play.Tap("SoundButton");
		Assert.False(Music(play));
		Assert.Equal(1, SoundState(play));
		Play restarted = new Play(play.Prefs);
		restarted.Wait(0.1f);
		Assert.False(Music(restarted));
		Assert.Equal("SoundOff", restarted.Texture("SoundButton"));
	}

	[Fact]
	public void SoundToggledTwiceKeepsItOn()
	{
		Play play = new Play();
		play.Wait(0.1f);
		// Two taps in one call turn sound off and on again.
		play.Tap("SoundButton", "SoundButton");
		Assert.True(Music(play));
		Play restarted = new Play(play.Prefs);
		restarted.Wait(0.1f);
		Assert.Equal(2, SoundState(restarted));
	}

	[Fact]
	public void HelpOverlayClosesByItsButtonOrTheBackKey()
	{
		Play play = new Play();
		play.Wait(0.1f);
		play.Tap("HelpButton");
		Assert.NotNull(play.Find("HelpScreen(Clone)"));
		// The help overlay catches taps: the sound button behind it is unchanged.
		play.Tap("SoundButton");
		Assert.Equal(2, SoundState(play));
		play.Tap("BackButton");
		play.Wait(0.2f);
		Assert.Null(play.Find("HelpScreen(Clone)"));
		play.Tap("HelpButton");
		play.Key(KeyCode.Escape);
		Assert.Null(play.Find("HelpScreen(Clone)"));
		// Once help is closed, the same tap turns sound off.
		play.Tap("SoundButton");
		Assert.Equal(1, SoundState(play));
	}

	[Fact]
	public void PlayLoadsLevelSelectionAfterItsAnimation()
	{
		Play play = new Play();
		play.Wait(0.1f);
		play.Tap("PlayButton");
		Assert.True(play.Find("PlayButton").animation.played);
		// 0.5 s after the tap the menu is still shown; by 0.7 s, after the button's animation,
		// level selection has loaded.
		play.Wait(0.5f);
		Assert.Equal("Menu", Engine.SceneName);
		play.Wait(0.2f);
		Assert.Equal("LevelSelection", Engine.SceneName);
		Assert.Equal(1, Play.Pref("LevelsPack"));
	}

	[Fact]
	public void HighScoreAsksForASceneThatIsNotThere()
	{
		Play play = new Play();
		play.Wait(0.1f);
		play.Tap("HighScoreButton");
		Assert.Equal(0, Play.Pref("ShowReplay"));
		// No scene named HighScores exists, so the load fails with a logged message and the menu
		// stays.
		Assert.Contains("Level 'HighScores' (-1) couldn't be loaded", play.Output);
		Assert.Equal("Menu", Engine.SceneName);
	}

	[Fact]
	public void MoreFreeAppsOpensTheStore()
	{
		Play play = new Play();
		play.Wait(0.1f);
		play.Tap("MoreFreeAppsButton");
		Assert.Contains("Open URL: market://search?q=pub:Example", play.Output);
	}

	[Fact]
	public void FacebookSharesTheGame()
	{
		Play play = new Play();
		play.Wait(0.1f);
		play.Tap("FacebookButton");
		Assert.Contains("Facebook feed: 3 Dimensions (Game for Everybody)", play.Output);
	}

	[Fact]
	public void BackKeyOpensTheRatingScreenWithoutApps()
	{
		Play play = new Play();
		play.Wait(0.1f);
		play.Key(KeyCode.Escape);
		Assert.NotNull(play.Find("RatingScreenWithoutAds(Clone)"));
		play.Tap("CancelButton");
		play.Wait(0.2f);
		Assert.Null(play.Find("RatingScreenWithoutAds(Clone)"));
		// The menu key opens the same screen, and the back key then closes it.
		play.Key(KeyCode.Menu);
		play.Key(KeyCode.Escape);
		Assert.Null(play.Find("RatingScreenWithoutAds(Clone)"));
		play.Key(KeyCode.Escape);
		// Review opens the store page and closes the screen.
		play.Tap("ReviewButton");
		play.Wait(0.2f);
		Assert.Contains("Open URL: market://details?id=com.example.colourcubes", play.Output);
		Assert.Null(play.Find("RatingScreenWithoutAds(Clone)"));
		play.Key(KeyCode.Escape);
		// Quit leaves through the engine's quit request.
		play.Tap("QuitButton");
		Assert.True(Engine.QuitRequested);
	}
}
