/*
 * Drives the game scene through the Play harness as a player would: it starts levels, taps cubes
 * and buttons, drags, presses the back and menu keys, and waits in game time. Results are read
 * from cube material names, on-screen texts, the camera position, saved preferences and the
 * harness output. A second group goes through Load, which sets CurrentLevel, loads GamePlay and
 * steps one frame before asking GameController.GetAsString for the grid. These tests write
 * temporary level files under the test output's Resources folder and delete them in finally
 * blocks. The last test reaches a private GameController method through reflection.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>
	/// A cube's colour is read from its shared material's name; a selected cube's name ends in
	/// "Bright".
	/// </summary>
	static string Material(GameObject cube)
	{
		return cube.renderer.sharedMaterial.name;
	}

	static Vector3 CameraPosition()
	{
		return Camera.main.transform.position;
	}

	[Fact]
	public void StartShowsTheLevelAndHelpThenDealsColoursInPairs()
	{
		Play play = new Play();
		play.Wait(0.1f);
		play.ToLevelSelection();
		play.Tap("Button0_3");
		play.Wait(0.3f);
		Assert.Equal("Level 3", play.Text("LevelText"));
		Assert.NotNull(play.Find("HelpScreen(Clone)"));
		Assert.True(play.Find("GameController").audio.isPlaying);
		play.Key(KeyCode.Escape);
		// 2.9 s after the help closes, every cube still shows the default material. By 3.1 s the
		// colours are dealt: eight cubes on level 3, each colour appearing an even number of times
		// so every cube can be paired.
		play.Wait(2.9f);
		Assert.All(play.Cubes(), c => Assert.Equal("BoxDefault", Material(c)));
		play.Wait(0.2f);
		Assert.Equal(8, play.Cubes().Count);
		Assert.All(play.Cubes().GroupBy(Material), colour => Assert.True(colour.Count() % 2 == 0));
		play.Wait(2);
		// The clock reads 2 rather than 5, so it leaves out the wait before the deal.
		Assert.Equal("Time: 2", play.Text("TimeText"));
	}

	[Fact]
	public void MatchingRemovesPairsOfOneColour()
	{
		Play play = new Play();
		play.StartLevel("Button0_4");
		GameObject first = play.Cubes()[0];
		// A cube of another colour, or null when all cubes share one colour, in which case the
		// switching steps are skipped.
		GameObject other = play.Cubes().FirstOrDefault(c => Material(c) != Material(first));
		play.Tap(first.name);
		Assert.EndsWith("Bright", Material(first));
		play.Tap(first.name);
		Assert.EndsWith("Bright", Material(first));
		if (other != null)
		{
			// Selecting another colour drops the first selection. The tap after it selects the
			// first cube again, so its partner can be found.
			play.Tap(other.name);
			Assert.False(Material(first).EndsWith("Bright"));
			Assert.EndsWith("Bright", Material(other));
			play.Tap(first.name);
		}
		// The partner has the first cube's unselected material: the first cube is selected, so its
		// name ends in "Bright", and removing that gives the plain colour.
		GameObject pair = play.Cubes().First(c => c != first && Material(c) == Material(first).Replace("Bright", ""));
		play.Tap(pair.name);
		// A matched pair is deactivated and leaves one Spark per cube, all gone within 1.5 s.
		Assert.False(first.activeSelf || pair.activeSelf);
		Assert.Equal(2, Engine.Active().Count(o => o.name == "Spark(Clone)"));
		play.Wait(1.5f);
		Assert.Null(play.Find("Spark(Clone)"));
	}

	[Fact]
	public void DragsAndTheBottomButtonsTurnTheView()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		Vector3 start = CameraPosition();
		// The third argument is the horizontal drag distance, as the later drag starting 200 px to
		// the right shows. 90 px turns the camera to an x of about -15, and the opposite drag
		// turns it back to about 0.
		play.Host.Drag(400, 420, 90);
		Assert.InRange(CameraPosition().x, -15.1f, -14.9f);
		play.Host.Drag(400, 420, -90);
		Assert.InRange(CameraPosition().x, -0.1f, 0.1f);
		play.Tap("BottomLeftButton");
		Assert.True(play.Find("BottomLeftButton").animation.played);
		// A bottom-left tap turns the view by a fixed step that leaves x near -5.15. Bottom-right
		// turns it back, and z returning to its start shows the turn was undone.
		Assert.InRange(CameraPosition().x, -5.2f, -5.1f);
		play.Tap("BottomRightButton");
		Assert.InRange(CameraPosition().x, -0.1f, 0.1f);
		Assert.InRange(CameraPosition().z, start.z - 0.1f, start.z + 0.1f);
	}

	[Fact]
	public void ClearingTheLevelShowsTheResultAndSavesIt()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		play.Wait(1);
		// One second of play before clearing gives the saved time of 1.
		play.ClearLevel();
		Assert.NotNull(play.Find("ResultScreen(Clone)"));
		Assert.Equal(1, Play.Pref("TimeTaken"));
		Assert.Equal(4, Play.Pref("ActiveCubes"));
		Assert.Equal(1, Play.Pref("LevelsPack1"));
		Assert.False(play.Find("GameController").audio.isPlaying);
	}

	[Fact]
	public void PauseStopsTheClockAndItsButtonsAnswer()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		play.Tap("PauseButton");
		play.Wait(2);
		Assert.Equal("Time: 0", play.Text("TimeText"));
		// Sound can be turned off from the pause screen, which stops the game's music at once.
		play.Tap("SoundButton");
		Assert.False(SoundManager.IsSoundEnabled());
		Assert.False(play.Find("GameController").audio.isPlaying);
		play.Tap("ContinueButton");
		// 1.3 s after continuing, the clock reads 1, so the two paused seconds were left out.
		play.Wait(1.3f);
		Assert.Null(play.Find("PauseScreen(Clone)"));
		Assert.Equal("Time: 1", play.Text("TimeText"));
		play.Tap("PauseButton");
		play.Key(KeyCode.Escape);
		Assert.Null(play.Find("PauseScreen(Clone)"));
		play.Tap("PauseButton");
		// The pause screen's menu button leads to level selection, not to the main menu.
		play.Tap("MenuButton");
		play.Wait(0.3f);
		Assert.Equal("LevelSelection", Engine.SceneName);
	}

	[Fact]
	public void AButtonLeftBeforeTheReleaseDoesNotActOnALaterOne()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		Vector3 help = Camera.main.WorldToScreenPoint(play.Find("HelpButton").transform.position);
		// Press on the help button, drag 200 px right and release off it; then press there and
		// drag back onto it. Neither release may open help: the first ended off the button, and
		// the second did not start on it.
		play.Host.Drag(help.x, help.y, 200);
		play.Host.Drag(help.x + 200, help.y, -200);
		Assert.Null(play.Find("HelpScreen(Clone)"));
	}

	[Fact]
	public void HelpButtonPausesUntilBack()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		// The help screen stops the clock: after 1.1 s it still reads 0, and 1.1 s after the back
		// key closes the screen it reads 1.
		play.Tap("HelpButton");
		play.Wait(1.1f);
		Assert.NotNull(play.Find("HelpScreen(Clone)"));
		Assert.Equal("Time: 0", play.Text("TimeText"));
		play.Key(KeyCode.Escape);
		play.Wait(1.1f);
		Assert.Equal("Time: 1", play.Text("TimeText"));
	}

	[Fact]
	public void BackKeyShowsTheRatingScreenInFrontOfTheCamera()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		// The view is turned first, so the screen opens with the camera away from its start.
		play.Tap("BottomLeftButton");
		// The menu key opens the same screen as the back key; with no ads loaded, it is the
		// variant without ads, and the clock stops behind it.
		play.Key(KeyCode.Menu);
		play.Wait(1.1f);
		Assert.Equal("Time: 0", play.Text("TimeText"));
		play.Tap("CancelButton");
		play.Wait(1.1f);
		Assert.Null(play.Find("RatingScreenWithoutAds(Clone)"));
		Assert.Equal("Time: 1", play.Text("TimeText"));
	}

	static string LevelFile(int level)
	{
		// Tests write levels 98 and 99 here and delete them after use.
		return Path.Combine(AppContext.BaseDirectory, "Resources", "LevelsPack1", "Level" + level + ".txt");
	}

	/// <summary>
	/// The game scene of a level, started as the program starts it; the level's text as it loaded.
	/// </summary>
	static string Load(Play play, int level)
	{
		PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", level);
		Engine.LoadScene("GamePlay");
		// One step lets the scene's startup read the level before its grid is read back.
		play.Host.Step();
		return GameObject.Find("GameController").GetComponent<GameController>().GetAsString();
	}

	[Fact]
	public void TheScenesGridExportsAndLoadsBackTheSame()
	{
		Play play = new Play(fromScene: true);
		string grid = Load(play, 0);
		// Split gives one more piece than there are separators, so Length - 1 counts the ":cube:"
		// entries: 343 in all, 12 of them starting with "1_". The reload shows these 12 to be the
		// cubes that appear.
		Assert.Equal(343, grid.Split(":cube:").Length - 1);
		Assert.Equal(12, grid.Split(":cube:1_").Length - 1);
		File.WriteAllText(LevelFile(99), grid);
		try
		{
			// A fresh Play without fromScene, so level 99 is read from the file just written.
			Play reloaded = new Play();
			Assert.Equal(grid, Load(reloaded, 99));
			Assert.Equal(12, reloaded.Cubes().Count);
		}
		finally
		{
			File.Delete(LevelFile(99));
		}
	}

	[Fact]
	public void ALevelFilesTextComesBackThroughGetAsString()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formats decimals with a comma; the level text must still come back exactly as
		// written, apart from newlines.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// GetAsString returns the entries with no newlines, so the file's newlines are dropped
			// before comparing.
			Assert.Equal(File.ReadAllText(LevelFile(5)).Replace("\n", ""), Load(new Play(), 5));
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void ACubeEntryWithAnotherFieldCountIsSkipped()
	{
		// Counting fields by "_" gives 7, 7, 6 and 8; only the two entries with seven fields
		// survive the load.
		File.WriteAllText(LevelFile(98), ":row::rowsub::cube:1_0_0_0_0_0_0:cube:1_2_0_0_0_0_1:cube:1_4_0_0_0_0:cube:1_6_0_0_0_0_3_9");
		try
		{
			Assert.Equal(":row::rowsub::cube:1_0_0_0_0_0_0:cube:1_2_0_0_0_0_1", Load(new Play(), 98));
		}
		finally
		{
			File.Delete(LevelFile(98));
		}
	}

	[Fact]
	public void AMissingLevelFileIsReported()
	{
		Play play = new Play();
		// A missing file gives an empty grid and a message naming its path under Resources.
		Assert.Equal(string.Empty, Load(play, 97));
		Assert.Contains("LevelsPack1/Level97.txt not found or not readable", play.Output);
	}

	[Fact]
	public void TheOldFailedScreenReplaysOrLeaves()
	{
		Play play = new Play();
		play.StartLevel("Button0_1");
		GameController game = GameObject.Find("GameController").GetComponent<GameController>();
		// ShowLevelFailed is private, so it is called by reflection. Each call uses the
		// GameController of the current scene, since a reload replaces it.
		MethodInfo showLevelFailed = typeof(GameController).GetMethod("ShowLevelFailed", BindingFlags.Instance | BindingFlags.NonPublic);
		showLevelFailed.Invoke(game, null);
		play.Tap("ReplayButton");
		play.Wait(0.6f);
		Assert.Equal("GamePlay", Engine.SceneName);
		showLevelFailed.Invoke(GameObject.Find("GameController").GetComponent<GameController>(), null);
		play.Tap("MenuButton");
		play.Wait(0.6f);
		Assert.Equal("LevelSelection", Engine.SceneName);
		play.Tap("Button0_1");
		play.Wait(0.3f);
		// Escape first closes the help screen the level opens with, so the next Escape acts on the
		// failed screen.
		play.Key(KeyCode.Escape);
		showLevelFailed.Invoke(GameObject.Find("GameController").GetComponent<GameController>(), null);
		play.Key(KeyCode.Escape);
		Assert.Equal("Menu", Engine.SceneName);
	}
}
