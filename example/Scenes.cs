using System;
using UnityEngine;

/// <summary>
/// The scenes and prefabs, built in code with the names and tags that the game looks up. Art is
/// blank placeholders: materials and textures that carry only a name.
/// </summary>
public static class Scenes
{
	public static void Register(bool fromScene)
	{
		Engine.Scenes["Menu"] = Menu;
		Engine.Scenes["LevelSelection"] = () => LevelSelection(fromScene);
		Engine.Scenes["GamePlay"] = () => GamePlay(fromScene);
	}

	/// <summary>
	/// An object at an offset from its parent, with a size in world units.
	/// </summary>
	static GameObject Make(string name, GameObject parent, float x, float y, float z, float sx = 1, float sy = 1, float sz = 0.2f)
	{
		GameObject obj = new GameObject(name);
		Vector3 offset = new Vector3(x, y, z);
		if (parent != null)
		{
			obj.transform.parent = parent.transform;
			offset = parent.transform.position + offset;
		}
		obj.transform.position = offset;
		Vector3 parentScale = parent == null ? Vector3.one : parent.transform.lossyScale;
		obj.transform.localScale = new Vector3(sx / parentScale.x, sy / parentScale.y, sz / parentScale.z);
		return obj;
	}

	static GameObject Shown(string name, GameObject parent, float x, float y, float z, float sx = 1, float sy = 1, string material = null)
	{
		GameObject obj = Make(name, parent, x, y, z, sx, sy);
		obj.AddComponent<Renderer>().sharedMaterial = new Material(material ?? name) { mainTexture = Tex(material ?? name) };
		return obj;
	}

	static Texture2D Tex(string name)
	{
		return new Texture2D(1, 1) { name = name };
	}

	static TextMesh Text(string name, GameObject parent, float x, float y, string text = "")
	{
		TextMesh mesh = Make(name, parent, x, y, 0).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static GameObject Button(string name, GameObject parent, float x, float y, float z, float size = 1.2f, string material = null)
	{
		GameObject obj = Shown(name, parent, x, y, z, size * 1.5f, size, material);
		obj.tag = "Button";
		obj.AddComponent<ButtonState>();
		obj.AddComponent<BoxCollider>();
		return obj;
	}

	static ButtonState SoundToggle(GameObject parent, float x, float y)
	{
		ButtonState state = Button("SoundButton", parent, x, y, 0).GetComponent<ButtonState>();
		state.m_isToggle = true;
		state.m_texture1 = Tex("SoundOff");
		state.m_texture2 = Tex("SoundOn");
		return state;
	}

	static void Camera(float z)
	{
		GameObject camera = Make("Main Camera", null, 0, 0, z, 1, 1, 1);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
	}

	static GameObject Prefab(GameObject root)
	{
		Engine.MakePrefab(root);
		return root;
	}

	static GameObject HelpScreen(float z)
	{
		GameObject root = Make("HelpScreen", null, 0, 0, z, 1, 1, 1);
		root.AddComponent<HelpScreenController>();
		Shown("HelpPanel", root, 0, 0, 0.5f, 12, 8);
		Button("BackButton", root, -4.5f, 3, 0, 1);
		return Prefab(root);
	}

	static GameObject LoadingScreen()
	{
		GameObject root = Make("LoadingScreen", null, 0, 0, -2, 1, 1, 1);
		Text("LoadingText", root, 0, 0, "Loading...");
		return Prefab(root);
	}

	/// <summary>
	/// The rating screen, its content at an offset from its root; with featured-app slots or without.
	/// </summary>
	static GameObject RatingScreen(bool withApps, float x, float y, float z)
	{
		GameObject root = Make(withApps ? "RatingScreen" : "RatingScreenWithoutAds", null, 0, 0, 0, 1, 1, 1);
		GameObject content = Make("Content", root, x, y, z, 1, 1, 1);
		Shown("RatingPanel", content, 0, 0, 0.5f, 12, 8);
		RatingScreenController controller = root.AddComponent<RatingScreenController>();
		controller.m_AppGOs = new GameObject[withApps ? 3 : 0];
		for (int i = 0; i < controller.m_AppGOs.Length; ++i)
		{
			GameObject slot = Button("AppButton" + (i + 1), content, -4 + 4 * i, 1, 0, 1.6f, "AppButton");
			RatingScreenFeaturedApp app = slot.AddComponent<RatingScreenFeaturedApp>();
			app.m_appTitle1 = Text("Title1", slot, 0, -1.4f);
			app.m_appTitle2 = Text("Title2", slot, 0, -1.4f);
			app.m_appDescription1 = Text("Description1", slot, 0, -1.8f);
			app.m_appDescription2 = Text("Description2", slot, 0, -1.8f);
			controller.m_AppGOs[i] = slot;
		}
		Text("RateText", content, 0, 3, "Do you like the game? Rate it!");
		Button("CancelButton", content, -4, -3, 0, 1);
		Button("QuitButton", content, 0, -3, 0, 1);
		Button("ReviewButton", content, 4, -3, 0, 1);
		return Prefab(root);
	}

	static void Menu()
	{
		Camera(-10);
		GameObject obj = Make("MenuController", null, 0, 0, 0);
		obj.tag = "MenuController";
		obj.AddComponent<AudioSource>();
		MenuController menu = obj.AddComponent<MenuController>();
		Button("PlayButton", null, 0, 1.5f, 0, 2).AddComponent<Animation>();
		Button("HelpButton", null, -6, -1.5f, 0);
		Button("HighScoreButton", null, -3, -1.5f, 0);
		menu.m_soundButton = SoundToggle(null, 0, -1.5f).gameObject;
		Button("MoreFreeAppsButton", null, 3, -1.5f, 0);
		Button("FacebookButton", null, 6, -1.5f, 0);
		menu.m_facebook = Make("Facebook", null, 0, 0, 0).AddComponent<TGFacebook>();
		menu.m_adsBar = Make("AdsBar", null, 0, -4, 0, 1, 1, 1);
		menu.m_adsBar.tag = "TGAdsBar";
		menu.m_adsBarController = menu.m_adsBar.AddComponent<TGAdsBarController>();
		menu.m_adsBarController.m_adsBar = menu.m_adsBar;
		menu.m_adsBarController.m_buttons = new GameObject[4];
		menu.m_adsBarController.m_titles = new TextMesh[4];
		for (int i = 0; i < 4; ++i)
		{
			menu.m_adsBarController.m_buttons[i] = Button("AppImage" + (i + 1), menu.m_adsBar, -6 + 4 * i, 0.3f, 0, 1, "AppImage");
			menu.m_adsBarController.m_titles[i] = Text("AppTitle" + (i + 1), menu.m_adsBar, -6 + 4 * i, -1);
		}
		menu.m_helpScreenPrefab = HelpScreen(-2);
		menu.m_loadingScreenPrefab = LoadingScreen();
		menu.m_ratingScreenPrefab = RatingScreen(true, 0, 0, -2);
		menu.m_ratingScreenWithoutAdsPrefab = RatingScreen(false, 0, 0, -2);
	}

	static void LevelSelection(bool fromScene)
	{
		Camera(-10);
		GameObject obj = Make("LevelsController", null, 0, 0, 0);
		obj.tag = "LevelsController";
		LevelsController levels = obj.AddComponent<LevelsController>();
		levels.m_distanceBetweenLevelScreens = 8;
		levels.m_completedImage = Tex("LevelOpen");
		levels.m_incompleteImage = Tex("LevelIncomplete");
		levels.m_lockedImage = Tex("LevelLocked");
		levels.m_fullStar = Tex("FullStar");
		levels.m_emptyStar = Tex("EmptyStar");
		levels.m_levelImages = new GameObject[2];
		for (int page = 0; page < 2; ++page)
		{
			GameObject image = Shown("Page" + (page + 1), null, 8 * page, 0, 0.5f, 8, 7.5f, "Page");
			image.AddComponent<BoxCollider>();
			for (int i = 0; i < 6; ++i)
			{
				GameObject button = Button("Button" + (i + 1), image, -2.2f + 2.2f * (i % 3), i < 3 ? 1.8f : -1.8f, -0.3f, 1.2f, "LevelButton");
				LevelButton label = button.AddComponent<LevelButton>();
				label.m_label1 = Text("Label1", button, 0, 0);
				label.m_label2 = Text("Label2", button, 0, 0);
				Text("StarsRequired", button, 0, -0.4f);
				for (int star = 0; star < 5; ++star)
					Shown("Star" + (star + 1), button, -0.8f + 0.4f * star, -0.75f, 0, 0.3f, 0.3f, "Star");
			}
			levels.m_levelImages[page] = image;
		}
		Button("BackButton", null, -8, 4.5f, 0, 1);
		if (fromScene)
			Button("CreateButton", null, 8, 4.5f, 0, 1);
		GameObject locked = Make("LockedScreen", null, 0, 0, -2, 1, 1, 1);
		LockedInfoScreenController lockedController = locked.AddComponent<LockedInfoScreenController>();
		Shown("LockedPanel", locked, 0, 0, 0, 8, 5).AddComponent<BoxCollider>();
		lockedController.m_requiredStarsTextMesh = Text("RequiredStars", locked, -1, 0);
		lockedController.m_totalStarsTextMesh = Text("TotalStars", locked, 1, 0);
		levels.m_lockedScreenPrefab = Prefab(locked);
		levels.m_loadingScreenPrefab = LoadingScreen();
	}

	static void GamePlay(bool fromScene)
	{
		Camera(-15);
		GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
		GameObject obj = Make("GameController", null, 0, 0, 0);
		obj.tag = "GameController";
		obj.AddComponent<AudioSource>();
		GameController game = obj.AddComponent<GameController>();
		Button("PauseButton", camera, 4.2f, 2.4f, 5, 0.5f);
		Button("HelpButton", camera, -4.2f, 2.4f, 5, 0.5f);
		Button("BottomLeftButton", camera, -4.2f, -2.4f, 5, 0.5f).AddComponent<Animation>();
		Button("BottomRightButton", camera, 4.2f, -2.4f, 5, 0.5f).AddComponent<Animation>();
		game.m_levelTextMesh = Text("LevelText", camera, -2, 2.4f);
		game.m_scoreTextMesh = Text("TimeText", camera, 2, 2.4f);
		game.m_directionLight = Make("Directional Light", null, 0, 10, 0).AddComponent<Light>();
		game.m_spotLight = Make("Spot Light", null, 0, 0, -10).AddComponent<Light>();
		string[] colours = { "Red", "Green", "Blue", "Yellow", "Purple", "Orange", "Cyan", "White" };
		game.m_materials = new Material[colours.Length];
		game.m_materialsBright = new Material[colours.Length];
		for (int i = 0; i < colours.Length; ++i)
		{
			game.m_materials[i] = new Material(colours[i]);
			game.m_materialsBright[i] = new Material(colours[i] + "Bright");
		}
		game.m_boxContainer = Make("BoxContainer", null, 0, 0, 0);
		game.m_boxPrefab = Prefab(Cube("Box", null, 0, 0, 0));
		game.m_sparkPrefab = Prefab(Shown("Spark", null, 0, 0, 0));
		game.m_helpScreen = HelpScreen(0);
		game.m_pauseScreen = PauseScreen();
		game.m_levelCompletedPrefab = ResultScreen();
		game.m_levelFailedPrefab = FailedScreen();
		game.m_ratingScreenPrefab = RatingScreen(true, 0, 3, 9.8f);
		game.m_ratingScreenWithoutAdsPrefab = RatingScreen(false, 0, 3.5f, 10);
		if (fromScene)
		{
			game.m_bLoadFromScene = true;
			game.m_levels = new GameObject[] { Grid() };
		}
	}

	static GameObject Cube(string name, GameObject parent, float x, float y, float z)
	{
		GameObject cube = Shown(name, parent, x, y, z, 1, 1, "BoxDefault");
		cube.transform.localScale = Vector3.one;
		cube.tag = "Box";
		cube.AddComponent<BoxCollider>();
		return cube;
	}

	/// <summary>
	/// The designer's grid Row1..7/CubeContainer1..7/Box1..7: rows 3 to 5 and their fourth
	/// container are on, with boxes 2 to 5 in it; 12 cubes in the plane facing the camera.
	/// </summary>
	static GameObject Grid()
	{
		GameObject level = Make("Level", null, 0, 0, 0);
		for (int row = 1; row <= 7; ++row)
		{
			GameObject rowObj = Make("Row" + row, level, 0, (row - 4) * 1.5f, 0);
			rowObj.SetActive(row >= 3 && row <= 5);
			for (int sub = 1; sub <= 7; ++sub)
			{
				GameObject container = Make("CubeContainer" + sub, rowObj, 0, 0, (sub - 4) * 1.5f);
				container.SetActive(sub == 4);
				for (int col = 1; col <= 7; ++col)
					Cube("Box" + col, container, (col - 4) * 1.5f, 0, 0).SetActive(col >= 2 && col <= 5);
			}
		}
		return level;
	}

	static GameObject PauseScreen()
	{
		GameObject root = Make("PauseScreen", null, 0, 0, 0, 1, 1, 1);
		PauseScreenController pause = root.AddComponent<PauseScreenController>();
		Shown("PausePanel", root, 0, 0, 0.5f, 12, 8);
		Button("MenuButton", root, -3, 0, 0);
		Button("ContinueButton", root, 0, 0, 0);
		pause.m_SoundButton = SoundToggle(root, 3, 0).gameObject;
		return Prefab(root);
	}

	static GameObject ResultScreen()
	{
		GameObject root = Make("ResultScreen", null, 0, 0, 0, 1, 1, 1);
		LevelCompleted2Controller result = root.AddComponent<LevelCompleted2Controller>();
		Shown("ResultPanel", root, 0, 0, 0.5f, 14, 10);
		result.m_fullStar = Tex("FullStar");
		result.m_emptyStar = Tex("EmptyStar");
		GameObject[] stars = new GameObject[5];
		TextMesh[] limits = new TextMesh[5];
		for (int i = 0; i < 5; ++i)
		{
			stars[i] = Shown("Star" + (i + 1), root, -4 + 2 * i, 1, 0, 1, 1, "ResultStar" + (i + 1));
			limits[i] = Text("Star" + (i + 1) + "Limit", root, -4 + 2 * i, 0);
		}
		result.m_star1 = stars[0]; result.m_star2 = stars[1]; result.m_star3 = stars[2]; result.m_star4 = stars[3]; result.m_star5 = stars[4];
		result.m_star1TextMesh = limits[0]; result.m_star2TextMesh = limits[1]; result.m_star3TextMesh = limits[2]; result.m_star4TextMesh = limits[3]; result.m_star5TextMesh = limits[4];
		result.m_levelTextMesh = Text("LevelText", root, 0, 3);
		result.m_message = Text("Message", root, 0, -1.2f);
		result.m_newLevelUnlockedMessage = Text("NewLevelUnlocked", root, 0, -2.2f, "New level unlocked!").gameObject;
		result.m_newLevelUnlockedMessage.AddComponent<Animation>();
		result.m_sparkPrefab = Prefab(Shown("StarSpark", null, 0, 0, 0));
		Button("ReplayButton", root, -4, -3.5f, 0);
		Button("MenuButton", root, 0, -3.5f, 0);
		Button("FacebookButton", root, 4, -3.5f, 0);
		result.m_facebook = root.AddComponent<TGFacebook>();
		return Prefab(root);
	}

	static GameObject FailedScreen()
	{
		GameObject root = Make("LevelFailedScreen", null, 0, 0, 0, 1, 1, 1);
		root.AddComponent<LevelFailedController>();
		GameObject content = Make("Content", root, 0, 0, 10, 1, 1, 1);
		Text("FailedText", content, 0, 2, "Level failed");
		Button("ReplayButton", content, -2, -2, 0).AddComponent<Animation>();
		Button("MenuButton", content, 2, -2, 0).AddComponent<Animation>();
		return Prefab(root);
	}
}
