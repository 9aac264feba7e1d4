/*
 * Checks the level selection scene: its pages of level buttons, locks, saved stars, paging by drag
 * and the ways back. AtLevelSelection saves the given star counts, lets the menu run briefly and
 * moves to the scene, so every button is drawn from those counts. Buttons are named
 * Button{page}_{slot}, and the numbers tested show six slots to a page.
 */
using UnityEngine;
using Xunit;

public class LevelSelectionTests
{
	static Play AtLevelSelection(params int[] stars)
	{
		Play play = new Play();
		// Each argument is one level's stars, in order: (1, 2) gives level 1 one star and level 2
		// two, three in total.
		Play.SetStars(stars);
		play.Wait(0.1f);
		play.ToLevelSelection();
		play.Wait(0.1f);
		return play;
	}

	static float PageX(Play play, int page)
	{
		return play.Find("Page" + page).transform.position.x;
	}

	[Fact]
	public void PagesShowLevelsLocksAndSavedStars()
	{
		Play play = AtLevelSelection(3);
		Assert.Equal("1", play.Find("Button0_1").GetComponent<LevelButton>().GetText());
		// Page 1, slot 6 is level 12: 1 × 6 + 6.
		Assert.Equal("12", play.Find("Button1_6").GetComponent<LevelButton>().GetText());
		Assert.Equal("LevelOpen", play.Texture("Button0_4"));
		Assert.Equal("LevelLocked", play.Texture("Button0_5"));
		// Level 5 needs 5 stars; with 3 saved, it stays locked.
		Assert.Equal("x 5", play.Find("Button0_5").transform.Find("StarsRequired").GetComponent<TextMesh>().text);
		Transform level1 = play.Find("Button0_1").transform;
		Assert.Equal("FullStar", level1.Find("Star3").renderer.sharedMaterial.mainTexture.name);
		Assert.Equal("EmptyStar", level1.Find("Star4").renderer.sharedMaterial.mainTexture.name);
		Assert.Equal(0, PageX(play, 1));
	}

	/// <summary>
	/// Level L opens at a total of 5 × (L - 4) stars: level 5 (Button0_5) at 5, and level 7
	/// (Button1_1) at 15. One star less keeps each locked, and level 4 is open in every case.
	/// </summary>
	[Theory]
	[InlineData(4, "Button0_5", "LevelLocked")]
	[InlineData(5, "Button0_5", "LevelOpen")]
	[InlineData(14, "Button1_1", "LevelLocked")]
	[InlineData(15, "Button1_1", "LevelOpen")]
	public void LevelLUnlocksAtATotalOfLMinus4TimesFiveStars(int total, string button, string image)
	{
		// The whole total is saved on level 1.
		Play play = AtLevelSelection(total);
		Assert.Equal(image, play.Texture(button));
		Assert.Equal("LevelOpen", play.Texture("Button0_4"));
	}

	/// <summary>
	/// Ten completed levels leave the first page centred; eleven shift it 8 units left.
	/// </summary>
	[Theory]
	[InlineData(10, 0)]
	[InlineData(11, -8)]
	public void ThePageOfTheProgressIsCentred(int completed, float firstPageX)
	{
		Play play = new Play();
		PreviewLabs.PlayerPrefs.SetInt("LevelsPack1", completed);
		play.Wait(0.1f);
		play.ToLevelSelection();
		Assert.Equal(firstPageX, PageX(play, 1));
	}

	[Fact]
	public void PagesFollowTheFingerAndSnap()
	{
		Play play = AtLevelSelection();
		// A 100 px drag falls short and snaps back to page 1. A 660 px drag carries over to page
		// 2, and a tap on Page1 brings it back.
		play.Host.Drag(700, 240, -100);
		play.Wait(1);
		Assert.InRange(PageX(play, 1), -0.1f, 0.1f);
		play.Host.Drag(780, 240, -660);
		play.Wait(1);
		Assert.InRange(PageX(play, 2), -0.1f, 0.1f);
		play.Tap("Page1");
		play.Wait(1);
		Assert.InRange(PageX(play, 1), -0.1f, 0.1f);
	}

	[Fact]
	public void AnOpenLevelLoadsTheGame()
	{
		Play play = AtLevelSelection();
		play.Tap("Button0_2");
		Assert.NotNull(play.Find("LoadingScreen(Clone)"));
		Assert.Equal(2, Play.Pref("CurrentLevel"));
		play.Wait(0.3f);
		Assert.Equal("GamePlay", Engine.SceneName);
		Assert.Equal("Level 2", play.Text("LevelText"));
		Assert.NotNull(play.Find("HelpScreen(Clone)"));
	}

	[Fact]
	public void ALockedLevelShowsTheStarsItNeeds()
	{
		// Levels 1 and 2 hold 3 stars; level 6 needs 5 × (6 - 4) = 10.
		Play play = AtLevelSelection(1, 2);
		play.Tap("Button0_6");
		play.Wait(0.05f);
		Assert.Equal("10", play.Text("RequiredStars"));
		Assert.Equal("3", play.Text("TotalStars"));
		// A tap on the panel closes the locked screen.
		play.Tap("LockedPanel");
		Assert.Null(play.Find("LockedScreen(Clone)"));
		play.Tap("Button0_5");
		play.Key(KeyCode.Escape);
		Assert.Null(play.Find("LockedScreen(Clone)"));
		Assert.Equal("LevelSelection", Engine.SceneName);
		play.Tap("Button0_5");
		// With the locked screen open, a tap on level 1 behind it must not start a game.
		play.Tap("Button0_1");
		play.Wait(0.3f);
		Assert.Equal("LevelSelection", Engine.SceneName);
	}

	[Fact]
	public void ALevelAtItsTotalOpens()
	{
		// Exactly 5 stars is enough for level 5.
		Play play = AtLevelSelection(5);
		play.Tap("Button0_5");
		play.Wait(0.3f);
		Assert.Equal("GamePlay", Engine.SceneName);
	}

	[Fact]
	public void BackGoesToTheMenu()
	{
		Play play = AtLevelSelection();
		play.Tap("BackButton");
		Assert.Equal("Menu", Engine.SceneName);
		play.ToLevelSelection();
		play.Key(KeyCode.Escape);
		Assert.Equal("Menu", Engine.SceneName);
	}

	[Fact]
	public void BackLeftBeforeTheReleaseDoesNotActOnALaterOne()
	{
		Play play = AtLevelSelection();
		Vector3 back = Camera.main.WorldToScreenPoint(play.Find("BackButton").transform.position);
		// Pressed on Back and released 300 px away, then pressed there and released on Back:
		// neither release may leave the scene.
		play.Host.Drag(back.x, back.y, 300);
		play.Host.Drag(back.x + 300, back.y, -300);
		Assert.Equal("LevelSelection", Engine.SceneName);
	}

	[Fact]
	public void CreatePlaysTheScenesGridAsLevel0()
	{
		// With fromScene, Create plays the grid built into the scene, 12 cubes, saved as level 0.
		Play play = new Play(fromScene: true);
		play.Wait(0.1f);
		play.ToLevelSelection();
		play.Tap("CreateButton");
		play.Wait(0.3f);
		Assert.Equal(0, Play.Pref("CurrentLevel"));
		Assert.Equal("Level 0", play.Text("LevelText"));
		Assert.Equal(12, play.Cubes().Count);
	}
}
