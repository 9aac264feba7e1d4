/*
 * Tests of the level result screen: its star limits, stars and message, the saved best rating, the
 * unlock notice, the ad before leaving, the Facebook share and the older result screen's buttons.
 * Each test starts a fresh Play, so saved prefs and static game state do not carry over between
 * tests. Rate skips playing a level by writing the values the screen reads and placing the result
 * prefab directly over the game scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ResultTests
{
	static Play ClearedLevel1()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		play.ClearLevel();
		return play;
	}

	/// <summary>
	/// The result screen over the game scene of a level, with the time and cube count saved.
	/// </summary>
	static Play Rate(int level, int cubes, int time, params int[] stars)
	{
		// The prefs are written before the scene loads and before the result prefab is made, so
		// the screen reads these values rather than ones from a real game.
		Play play = new Play();
		Play.SetStars(stars);
		PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", level);
		PreviewLabs.PlayerPrefs.SetInt("ActiveCubes", cubes);
		PreviewLabs.PlayerPrefs.SetInt("TimeTaken", time);
		Engine.LoadScene("GamePlay");
		play.Host.Step();
		UnityEngine.Object.Instantiate(GameObject.Find("GameController").GetComponent<GameController>().m_levelCompletedPrefab, Vector3.zero, Quaternion.identity);
		play.Wait(5);
		return play;
	}

	static string Limits(Play play)
	{
		return string.Join(" ", Enumerable.Range(1, 5).Select(i => play.Text("Star" + i + "Limit")));
	}

	static int FullStars(Play play)
	{
		return Enumerable.Range(1, 5).Count(i => play.Texture("Star" + i) == "FullStar");
	}

	static bool UnlockNoticePlayed(Play play)
	{
		return play.Find("NewLevelUnlocked").animation.played;
	}

	[Fact]
	public void ClearingLevel1FastEarnsFiveStars()
	{
		Play play = ClearedLevel1();
		// At two seconds the stars are not yet on screen; five seconds in all is enough for the
		// finished screen.
		play.Wait(2);
		Assert.Null(play.Find("Star1"));
		play.Wait(3);
		Assert.Equal("Level: 1", play.Text("LevelText"));
		Assert.Equal("6 5 4 3 2", Limits(play));
		Assert.Equal("Wow! You did it", play.Text("Message"));
		Assert.Equal(5, FullStars(play));
		Assert.True(UnlockNoticePlayed(play));
		Assert.Equal(5, Play.Pref("Stars_4Level1"));
	}

	[Theory]
	[InlineData(10, 20, "19 18 17 16 14")]
	[InlineData(11, 20, "19 17 15 13 12")]
	[InlineData(21, 20, "19 17 14 12 10")]
	[InlineData(1, 3, "6 5 4 3 2")]
	public void StarLimitsFollowTheDifficultyAndKeepIncreasing(int level, int cubes, string limits)
	{
		// A time of 0 only checks the limits, whatever stars it earns.
		Assert.Equal(limits, Limits(Rate(level, cubes, 0)));
	}

	[Theory]
	[InlineData(14, 5, "Wow! You did it")]
	[InlineData(15, 4, "Very Near")]
	[InlineData(20, 0, "Try Again")]
	public void TheTimeGivesTheStars(int time, int stars, string message)
	{
		// With level 10 and 20 cubes the limits are 19 18 17 16 14, so 14 seconds meets all five,
		// 15 misses the last and 20 is over the first.
		Play play = Rate(10, 20, time);
		Assert.Equal(stars, FullStars(play));
		Assert.Equal(message, play.Text("Message"));
		Assert.Equal(stars, PreviewLabs.PlayerPrefs.GetInt("Stars_4Level10", 0));
	}

	[Fact]
	public void AWorseReplayKeepsTheBestRating()
	{
		// Level 1 already holds 5 stars; 100 seconds earns none, yet the saved rating stays 5.
		Play play = Rate(1, 4, 100, 5);
		Assert.Equal(0, FullStars(play));
		Assert.Equal(5, Play.Pref("Stars_4Level1"));
	}

	[Theory]
	[InlineData(3, 2, 5, true)]
	[InlineData(3, 2, 4, false)]
	[InlineData(5, 1, 0, false)]
	public void TheUnlockNoticePlaysWhenTheTotalRoseToAMultipleOf5(int level1Stars, int level, int time, bool played)
	{
		// The first two rows differ by one second, so the stars for level 2 decide whether the
		// total reaches a multiple of 5; in the third, level 1 already holds 5 and cannot add
		// more.
		Assert.Equal(played, UnlockNoticePlayed(Rate(level, 4, time, level1Stars)));
	}

	[Fact]
	public void ReplayAndMenuShowAnAdFirst()
	{
		Play play = ClearedLevel1();
		play.Tap("ReplayButton");
		play.Wait(0.3f);
		// The ad must come right before the scene load, not merely somewhere in the output.
		Assert.Contains("Interstitial ad shown\nScene loaded: GamePlay", play.Output);
		play.Wait(3.1f);
		play.ClearLevel();
		play.Tap("MenuButton");
		play.Wait(0.3f);
		Assert.Contains("Interstitial ad shown\nScene loaded: LevelSelection", play.Output);
		// A fresh game, because Escape on the result screen leaves straight to level selection
		// with no wait.
		Play back = ClearedLevel1();
		back.Key(KeyCode.Escape);
		Assert.Equal("LevelSelection", Engine.SceneName);
	}

	[Fact]
	public void FacebookSharesTheLevelAndStars()
	{
		Play play = ClearedLevel1();
		play.Wait(5);
		play.Tap("FacebookButton");
		Assert.Contains("Facebook feed: I Completed level 1 with 5 stars in 3 Dimensions.", play.Output);
	}

	[Fact]
	public void TheOldResultScreenReplaysGoesOnOrLeaves()
	{
		Play play = new Play();
		PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", 9);
		foreach (string button in new[] { "NextButton", "NextButton", "ReplayButton", "MenuButton" })
		{
			// Each pass builds a bare old-style screen and one button in a newly loaded scene; the
			// button vanishing shows the tap left the scene.
			Engine.LoadScene("GamePlay");
			GameObject screen = new GameObject("LevelCompletedScreen");
			screen.AddComponent<LevelCompletedController>();
			GameObject obj = new GameObject(button);
			obj.tag = "Button";
			obj.AddComponent<ButtonState>();
			obj.AddComponent<BoxCollider>();
			obj.transform.position = new Vector3(0, -2, -5);
			play.Tap(button);
			play.Wait(0.2f);
			Assert.Null(play.Find(button));
		}
		Assert.Equal(10, Play.Pref("CurrentLevel"));
		Assert.Equal("LevelSelection", Engine.SceneName);
		// Escape on the old screen opens the rating dialog instead of leaving.
		Engine.LoadScene("GamePlay");
		new GameObject("LevelCompletedScreen").AddComponent<LevelCompletedController>();
		play.Key(KeyCode.Escape);
		Assert.Contains("Rating dialog shown", play.Output);
	}
}
