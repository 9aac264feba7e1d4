/*
 * Runs a pair-matching puzzle in which the player taps two cubes of the same color to hide both,
 * and drags on empty space to orbit the camera around the world origin. Start reads the current
 * level from PreviewLabs.PlayerPrefs and builds the cube lists either from a fixed scene hierarchy
 * or from a text resource. Colors are assigned later, when Update's countdown runs out, and from
 * then on Update routes touch or mouse input and advances the timer. When no cube from the active
 * list is still visible, the results and level progress are saved and a completion screen is
 * shown. m_bPause stops all per-frame work until ContinueGame or ContinueFromPausedState clears
 * it. GetAsString writes the layout in the same text format that LoadLevelFromFile parses.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour, LevelInfo
{
	// game controller properties
	public AudioClip				m_buttonAudioClip;
	public AudioClip				m_rightAudioClip;
	public AudioClip				m_choseAudioClip;
	
	/// <summary>
	/// Only element 0 is read, by LoadActiveCubes.
	/// </summary>
	public GameObject[]				m_levels;
	
	/// <summary>
	/// Indexed by a box's m_type; m_nColors is capped at this length.
	/// </summary>
	public Material[]				m_materials;
	/// <summary>
	/// Highlight for the selected cube, indexed by the same m_type, so it needs at least as many
	/// entries as the colors in use.
	/// </summary>
	public Material[]				m_materialsBright;
	
	public GameObject				m_sparkPrefab;
	public GameObject				m_levelCompletedPrefab;
	public GameObject				m_levelFailedPrefab;
	public GameObject				m_helpScreen;
	public GameObject				m_pauseScreen;
	
	public float					m_rotationSpeed = 50;
	
	/// <summary>
	/// Distance that overlays are pushed along the camera's local z after being spawned at the
	/// camera's position.
	/// </summary>
	public float					m_zPauseScreenFarFromCamera = 10;
	
	public TextMesh					m_scoreTextMesh;
	public TextMesh					m_levelTextMesh;
	// item
	public GameObject				m_boxPrefab;
	
	// container
	public GameObject				m_boxContainer;
	/// <summary>
	/// True builds the level from the scene hierarchy; false parses a text resource named after the
	/// level.
	/// </summary>
	public bool						m_bLoadFromScene;
	
	/// <summary>
	/// Used as the local y offset of the level-failed screen.
	/// </summary>
	public float					m_xFarFromCameraForRating	= 0;
	
	float							m_duration;
	float							m_timeElapsed;
	
	/// <summary>
	/// Set in LoadLevel2 to one color per three active cubes, capped by m_materials.Length.
	/// </summary>
	int								m_nColors = 0;
	
	
	/// <summary>
	/// Nested lists: rows, then sub-rows, then Box entries, including inactive boxes; GetAsString
	/// walks this structure.
	/// </summary>
	ArrayList						m_cubes = new ArrayList();
	/// <summary>
	/// Boxes that were active at load, in shuffled order after RandomizeColors; matched cubes stay
	/// in the list but are deactivated, which CheckForGameOver relies on.
	/// </summary>
	ArrayList						m_activeCubes = new ArrayList();
	
	// tmp
	Box								m_currentSelectedCube = null;
	
	/// <summary>
	/// On non-touch platforms, true between mouse down and mouse up so that TouchMovedAt runs every
	/// frame in between.
	/// </summary>
	bool							m_bTrackMouse = false;
	/// <summary>
	/// -100 means no drag is in progress; a drag starts only when a press hits no collider.
	/// </summary>
	float							previousX = -100;
		
	bool							m_bGameOver = false;
	
	/// <summary>
	/// Seconds before colors are assigned; input and the timer are blocked until then.
	/// </summary>
	float							m_loadLevelCompleteTime = 3f;
	
	bool							m_bPause = false;
	/// <summary>
	/// Count of active cubes at color assignment, saved as "ActiveCubes" when the level ends.
	/// </summary>
	int								m_activeCubesCount = 0;
	int								m_currentLevel = 1;
	
	public GameObject				m_ratingScreenPrefab;
	public GameObject				m_ratingScreenWithoutAdsPrefab;
	
	public Light					m_directionLight;
	public Light					m_spotLight;
	
	// Use this for initialization
	void Start()
	{
		
		// Defaults to level 1 when nothing is stored.
		m_currentLevel = PreviewLabs.PlayerPrefs.GetInt("CurrentLevel", 1);
		
		m_levelTextMesh.text = "Level " + m_currentLevel;

		// Fills m_cubes and m_activeCubes; colors are not set until LoadLevel2 runs after the
		// countdown.
		LoadLevel();
		
		WorkOnBackgroundSounds();
		
		// show help screen the first time only
		if (PreviewLabs.PlayerPrefs.GetInt("HelpShown1Time", 0) == 0)
		{
			PreviewLabs.PlayerPrefs.SetInt("HelpShown1Time", 1);
			// Flushed at once, so the help screen is not shown again even if the app stops before
			// the next save.
			PreviewLabs.PlayerPrefs.Flush();
			// Stays paused until ContinueGame or ContinueFromPausedState is called.
			m_bPause = true;
			
			// instantiate the help screen and place it infront of the camera
			GameObject helpScreenPrefab = ((GameObject)Instantiate(m_helpScreen, Camera.main.transform.position, Camera.main.transform.rotation * m_helpScreen.transform.rotation));
			// The screen spawns at the camera's position with the camera's rotation, so moving it
			// along its local z places it in front of the camera.
			helpScreenPrefab.transform.Translate(0, 0, m_zPauseScreenFarFromCamera);
		}
		
	}
	
	// Update is called once per frame
	void Update()
	{
		// While paused or after the level ends, even the Escape key is ignored.
		if (m_bGameOver || m_bPause)
			return;
		
		// Escape or Menu pauses the game and opens a rating screen; nothing in this method
		// unpauses it.
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			m_bPause = true;
			
			// -----------------------------------------------------
			// if apps are loaded - load the one with their advertisments
			// instantiate the rating screen and place it infront of the camera
			// Picks which rating screen to show by whether any apps were loaded. The two prefabs
			// use different vertical offsets.
			if (TGAds.SharedTGAds().m_apps.Count > 0)
			{
				GameObject ratingScreen = ((GameObject)Instantiate(m_ratingScreenPrefab, Camera.main.transform.position, Camera.main.transform.rotation * m_ratingScreenPrefab.transform.rotation));
		        ratingScreen.transform.Translate(0, -3, 0.2f);
			}
			// otherwise load the one without advertisments
			else
			{
				GameObject ratingScreen = ((GameObject)Instantiate(m_ratingScreenWithoutAdsPrefab, Camera.main.transform.position, Camera.main.transform.rotation * m_ratingScreenWithoutAdsPrefab.transform.rotation));
		        ratingScreen.transform.Translate(0, -3.5f, 0);
			}
			
			return;
		}
		
		
		// this control infrom us how to distruct our attension (Delay Effect) at the end of level so that our mind mixes and it became easier to solsve for the next level
		// That's why we think that this is a good practice
		if (m_loadLevelCompleteTime > 0)
		{
			// The counter drops below zero once, so LoadLevel2 runs a single time and this block
			// is skipped afterwards.
			m_loadLevelCompleteTime -= Time.deltaTime;
			if (m_loadLevelCompleteTime < 0)
			{
				LoadLevel2();
			}
			// Returning here keeps taps and the elapsed time frozen during the countdown.
			return;
		}
			
		
		HandleTouchActions();
		
		// timer
		m_timeElapsed += Time.deltaTime;
		// Truncates to whole seconds, so 12.7 shows as "Time: 12".
		m_scoreTextMesh.text = "Time: " + (int)m_timeElapsed;
	}
	
	/// <summary>
	/// Walks m_levels[0]/Row1..Row7/CubeContainer1..7/Box1..Box7, which is 343 boxes; every one of
	/// these children must exist, because Find returns null for a missing name and .gameObject then
	/// throws.
	/// </summary>
	void LoadActiveCubes()
	{
		// get the currentLevel
		GameObject currentLevelContainer = m_levels[0];
		
		ArrayList rows = new ArrayList();
		rows.Add(currentLevelContainer.transform.Find("Row1").gameObject);
		rows.Add(currentLevelContainer.transform.Find("Row2").gameObject);
		rows.Add(currentLevelContainer.transform.Find("Row3").gameObject);
		rows.Add(currentLevelContainer.transform.Find("Row4").gameObject);
		rows.Add(currentLevelContainer.transform.Find("Row5").gameObject);
		rows.Add(currentLevelContainer.transform.Find("Row6").gameObject);
		rows.Add(currentLevelContainer.transform.Find("Row7").gameObject);
		
		for (int rowIndex = 0; rowIndex < rows.Count; ++ rowIndex)
		{
			ArrayList rowCubes = new ArrayList();
			
			GameObject row = (GameObject)rows[rowIndex];
			
			// An inactive row makes all of its containers count as inactive, whatever their own
			// state.
			bool activeRow = row.activeSelf;
			
			ArrayList rowSubs = new ArrayList();
			rowSubs.Add(row.transform.Find("CubeContainer1").gameObject);
			rowSubs.Add(row.transform.Find("CubeContainer2").gameObject);
			rowSubs.Add(row.transform.Find("CubeContainer3").gameObject);
			rowSubs.Add(row.transform.Find("CubeContainer4").gameObject);
			rowSubs.Add(row.transform.Find("CubeContainer5").gameObject);
			rowSubs.Add(row.transform.Find("CubeContainer6").gameObject);
			rowSubs.Add(row.transform.Find("CubeContainer7").gameObject);
			
			for (int cubeContainerIndex = 0; cubeContainerIndex < rowSubs.Count; ++ cubeContainerIndex)
			{
				GameObject cubeContainer = (GameObject)rowSubs[cubeContainerIndex];
				
				bool activeCubeContainer = false;
				if (activeRow)
				{
					activeCubeContainer = cubeContainer.activeSelf;
				}
				
				// create box 1
				ArrayList allBoxes = new ArrayList();
				Box box1 = new Box();
				box1.m_cube = cubeContainer.transform.Find("Box1").gameObject;
				box1.m_row = rowIndex;
				box1.m_subrow = cubeContainerIndex;
				box1.m_col = 0;
				// Renames the object to a unique name such as "Box3_4_0" (column 3, container 4,
				// row 0), which TouchDownAt uses to map a raycast hit back to its Box.
				box1.m_cube.name = "Box1_" + cubeContainerIndex + "_" + rowIndex;
				
				// create box 2
				Box box2 = new Box();
				box2.m_cube = cubeContainer.transform.Find("Box2").gameObject;
				box2.m_row = rowIndex;
				box2.m_subrow = cubeContainerIndex;
				box2.m_col = 1;
				box2.m_cube.name = "Box2_" + cubeContainerIndex + "_" + rowIndex;
				
				// create box 3
				Box box3 = new Box();
				box3.m_cube = cubeContainer.transform.Find("Box3").gameObject;
				box3.m_row = rowIndex;
				box3.m_subrow = cubeContainerIndex;
				box3.m_col = 2;
				box3.m_cube.name = "Box3_" + cubeContainerIndex + "_" + rowIndex;
				
				// create box 4
				Box box4 = new Box();
				box4.m_cube = cubeContainer.transform.Find("Box4").gameObject;
				box4.m_row = rowIndex;
				box4.m_subrow = cubeContainerIndex;
				box4.m_col = 3;
				box4.m_cube.name = "Box4_" + cubeContainerIndex + "_" + rowIndex;
				
				// create box 5
				Box box5 = new Box();
				box5.m_cube = cubeContainer.transform.Find("Box5").gameObject;
				box5.m_row = rowIndex;
				box5.m_subrow = cubeContainerIndex;
				box5.m_col = 4;
				box5.m_cube.name = "Box5_" + cubeContainerIndex + "_" + rowIndex;
				
				// create box 6
				Box box6 = new Box();
				box6.m_cube = cubeContainer.transform.Find("Box6").gameObject;
				box6.m_row = rowIndex;
				box6.m_subrow = cubeContainerIndex;
				box6.m_col = 5;
				box6.m_cube.name = "Box6_" + cubeContainerIndex + "_" + rowIndex;
				
				// create box 7
				Box box7 = new Box();
				box7.m_cube = cubeContainer.transform.Find("Box7").gameObject;
				box7.m_row = rowIndex;
				box7.m_subrow = cubeContainerIndex;
				box7.m_col = 6;
				box7.m_cube.name = "Box7_" + cubeContainerIndex + "_" + rowIndex;
				
				allBoxes.Add(box1);
				allBoxes.Add(box2);
				allBoxes.Add(box3);
				allBoxes.Add(box4);
				allBoxes.Add(box5);
				allBoxes.Add(box6);
				allBoxes.Add(box7);
								
				// keep only the active boxes
				if (activeCubeContainer)
				{
					for (int index = 0; index < allBoxes.Count; ++ index)
					{
						Box box = (Box)allBoxes[index];
						if (box.m_cube.activeSelf)
						{
							box.m_bActive = true;
							m_activeCubes.Add(box);
						}
					}
				}
								
				rowCubes.Add(allBoxes);
			}
			
			m_cubes.Add(rowCubes);
		}
		
		Debug.Log("m_activeCubes.Count = " + m_activeCubes.Count);
	}
	
	
	/// <summary>
	/// Needs an even number of active cubes, because an odd count makes the last pair's i + 1 index
	/// one past the end.
	/// </summary>
	void RandomizeColors()
	{
		ArrayList shuffeledCubes = new ArrayList();
		while (m_activeCubes.Count > 0)
		{
			// Draws a random position from the remaining boxes and moves that box to the new list,
			// until m_activeCubes is empty.
			int rndIndex = TGUnityUtilities.RandomNumber(0, m_activeCubes.Count - 1);
			Box box = (Box)m_activeCubes[rndIndex];
			shuffeledCubes.Add(box);
			
			m_activeCubes.RemoveAt(rndIndex);
		}
		
		// Refills m_activeCubes in the shuffled order.
		for (int i = 0; i < shuffeledCubes.Count; ++ i)
		{
			m_activeCubes.Add(shuffeledCubes[i]);
		}

		// Consecutive shuffled boxes become pairs with the same type, so every color appears an
		// even number of times and every cube has a partner; different pairs may share a color.
		for (int i = 0; i < shuffeledCubes.Count; i += 2)
		{
			Box box1 = (Box)shuffeledCubes[i];
			Box box2 = (Box)shuffeledCubes[i + 1];
			
			box1.m_type = TGUnityUtilities.RandomNumber(0, m_nColors - 1);
			box1.m_cube.renderer.material = m_materials[box1.m_type];
			
			box2.m_type = box1.m_type;
			box2.m_cube.renderer.material = m_materials[box2.m_type];
		}
	}

	void LoadLevel()
	{
		if (m_bLoadFromScene)
		{
			LoadActiveCubes();
		}
		else
		{
			// load pack1 level
			string path = "LevelsPack1";
			// Every branch as shown uses LevelsPack1, so level 4 loads the resource
			// "LevelsPack1/Level4".
			int pack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack",1);
			if (pack == 1)
			{
				path = "LevelsPack1";
			}
			
			LoadLevelFromFile(path + "/" + "Level" + m_currentLevel);
		}
	}
	
	void LoadLevel2()
	{
		// For example, 60 active cubes give 20 colors, which is cut to 8 if only 8 materials are
		// assigned.
		m_nColors = m_activeCubes.Count / 3;
		if (m_nColors > m_materials.Length)
			m_nColors = m_materials.Length;
		
		// randomize colors
		RandomizeColors();
		
		// Level 1 gets 20; levels 2 to 10 get 80% of the active cube count in integer math (45
		// cubes give 3600 / 100 = 36); other levels leave m_duration as it was.
		switch(m_currentLevel)
		{
		case 1:
			m_duration = 20;
			break;
		case 2:
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
			m_duration = m_activeCubes.Count * 80 / 100;
			break;
		}
		
		m_activeCubesCount = m_activeCubes.Count;
	}
	
	void HandleTouchActions()
	{
		// On touch platforms only the first touch is read, and each of its phases is passed to the
		// matching handler.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
		{
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
				
				if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					TouchMovedAt(Input.GetTouch(0).position);
				}
				
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
				
				if (Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		else
		{
			// test on simulator
			if (Input.GetMouseButtonDown(0))
			{
				TouchDownAt(Input.mousePosition);
				// Set after TouchDownAt, so the move handler also runs on the same frame as the
				// press.
				m_bTrackMouse = true;
			}
			
			if (Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
				// Cleared before the tracking check below, so no move is processed on the release
				// frame.
				m_bTrackMouse = false;
			}
			
			if (m_bTrackMouse)
			{
				TouchMovedAt(Input.mousePosition);
			}
		}
	}
	
	
	
	void TouchDownAt(Vector3 position)
	{
		// test hit
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		// A hit on an object tagged neither "Button" nor "Box" does nothing, and it does not start
		// a drag either.
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if (hit.transform.tag == "Button")
			{
				// play audio
				if (SoundManager.IsSoundEnabled())
				{
					AudioSource.PlayClipAtPoint( m_buttonAudioClip, new Vector3(0, 0 , Camera.main.transform.position.z));
				}
				
				// start tween animation
				if (hit.transform.name == "BottomLeftButton")
				{
					hit.transform.animation.Play();
				}
				else if (hit.transform.name == "BottomRightButton")
				{
					hit.transform.animation.Play();
				}
				
				// Buttons are matched by name, so each object tagged "Button" needs a unique name;
				// only the first match is pressed.
				GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
				for (int i = 0; i < buttons.Length; ++ i)
				{
					// if we hit this button
					if (hit.transform.name == buttons[i].name)
					{
						buttons[i].GetComponent<ButtonState>().TouchDown();
						break;
					}
				}
			}
			else if (hit.transform.tag == "Box")
			{
				// Linear search by object name, which depends on the unique names given at load.
				for (int i = 0; i < m_activeCubes.Count; ++ i)
				{
					Box box = (Box)m_activeCubes[i];
					
					// if I going to hit the cube
					if (hit.transform.name == box.m_cube.name)
					{
						// if this is the first cube, save it
						if (m_currentSelectedCube == null)
						{
							// The first tap highlights the cube with its bright material and
							// remembers it.
							box.m_cube.renderer.material = m_materialsBright[box.m_type];
							m_currentSelectedCube = box;
							
							// play audio
							if (SoundManager.IsSoundEnabled())
							{
								AudioSource.PlayClipAtPoint( m_choseAudioClip, new Vector3(0, 0 , Camera.main.transform.position.z));
							}
						}
						else
						{
							// are we trying to remove the same cube ?
							if(m_currentSelectedCube.m_cube.name == box.m_cube.name)
							{
								// Tapping the selected cube again leaves it selected.
								return;
							}
							
							// if both cubes are the same
							if (m_currentSelectedCube.m_type == box.m_type)
							{
								// make action here -------------------------------
								// remove the two cubes
								m_currentSelectedCube.m_cube.SetActive(false);
								// Deactivated cubes stop receiving raycast hits but stay in
								// m_activeCubes.
								box.m_cube.SetActive(false);
								
								// play audio
								if (SoundManager.IsSoundEnabled())
								{
									AudioSource.PlayClipAtPoint( m_rightAudioClip, new Vector3(0, 0 , Camera.main.transform.position.z));
								}
								
								// add spark effect
								GameObject spark1 = (GameObject)Instantiate(m_sparkPrefab, m_currentSelectedCube.m_cube.transform.position, Quaternion.identity);
								GameObject spark2 = (GameObject)Instantiate(m_sparkPrefab, box.m_cube.transform.position, Quaternion.identity);
								Destroy(spark1, 1.5f);
								// The sparks are removed after 1.5 seconds.
								Destroy(spark2, 1.5f);
								
								// clear current saved one
								m_currentSelectedCube = null;
								
								// check for end game
								CheckForGameOver();
							}
							else
							{
								// restore last saved box
								m_currentSelectedCube.m_cube.renderer.material = m_materials[m_currentSelectedCube.m_type];
							
								// set new saved box
								box.m_cube.renderer.material = m_materialsBright[box.m_type];
								m_currentSelectedCube = box;
								
								// play audio
								if (SoundManager.IsSoundEnabled())
								{
									AudioSource.PlayClipAtPoint( m_choseAudioClip, new Vector3(0, 0 , Camera.main.transform.position.z));
								}
							}
						}
						
						break;
					}
				}
			}
			
		}
		else
		{
			// A press that hits nothing stores its x so that later moves rotate the camera.
			previousX = position.x;
		}
	}

	void TouchMovedAt(Vector3 position)
	{
		// test hit
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000))
		{
			
		}
		
		if (previousX != -100)
		{
			// Orbits around the world origin about the vertical axis by the horizontal pixel
			// change; with speed 50, a 10-pixel move and a 0.02 s frame, that is 50 × 10 × 0.02 =
			// 10 degrees.
			Camera.main.transform.RotateAround(Vector3.zero, Vector3.up, m_rotationSpeed * (position.x - previousX) * Time.deltaTime);
			previousX = position.x;
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		// test hit
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if (hit.transform.tag == "Button")
			{
				// Acts only when that button's ButtonState reports it as pressed.
				if (hit.transform.GetComponent<ButtonState>().m_bPressed)
				{
					if (hit.transform.name == "PauseButton")
					{
						// instantiate the pause screen and place it infront of the camera
						GameObject pauseScreenPrefab = ((GameObject)Instantiate(m_pauseScreen, Camera.main.transform.position, Camera.main.transform.rotation * m_pauseScreen.transform.rotation));
						pauseScreenPrefab.transform.Translate(0, 0, m_zPauseScreenFarFromCamera);
						m_bPause = true;
					}
					else if (hit.transform.name == "HelpButton")
					{
						// instantiate the help screen and place it infront of the camera
						m_bPause = true;
						GameObject helpScreenPrefab = ((GameObject)Instantiate(m_helpScreen, Camera.main.transform.position, Camera.main.transform.rotation * m_helpScreen.transform.rotation));
						helpScreenPrefab.transform.Translate(0, 0, m_zPauseScreenFarFromCamera);
						
					}
					else if (hit.transform.name == "BottomLeftButton")
					{
						// A fixed step per release: 50 × 20 × 0.02 s gives 20 degrees in one
						// direction, and the right button turns the same amount the other way.
						Camera.main.transform.RotateAround(Vector3.zero, Vector3.up, m_rotationSpeed * 20 * Time.deltaTime);
					}
					else if (hit.transform.name == "BottomRightButton")
					{
						Camera.main.transform.RotateAround(Vector3.zero, Vector3.up, m_rotationSpeed * -20 * Time.deltaTime);
					}

				}
			}
			
		}
		
		// Every button is released on every touch-up, wherever it lands.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttons.Length; ++ i)
		{
			buttons[i].GetComponent<ButtonState>().TouchUp();
		}
		
		// Ends any drag in progress.
		previousX = -100;
	}
	
	/// <summary>
	/// Releases buttons and ends a drag the same way TouchUpAt does, but runs no button action.
	/// </summary>
	void TouchCanceled(Vector3 position)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttons.Length; ++ i)
		{
			buttons[i].GetComponent<ButtonState>().TouchUp();
		}
		
		previousX = -100;
	}
	
	/// <summary>
	/// The level is complete when no cube in m_activeCubes is still active in the scene.
	/// </summary>
	void CheckForGameOver()
	{
		bool bAnyActive = false;
		for (int i = 0; i < m_activeCubes.Count; ++ i)
		{
			Box box = (Box)m_activeCubes[i];
			if (box.m_cube.activeSelf)
			{
				bAnyActive = true;
				break;
			}
		}
		
		// check for game over
		if (!bAnyActive)
		{
			ShowGameOver();
		}
	}
	
	// show the final reward result screen
	void ShowGameOver()
	{
		// Guards against saving and spawning the completion screen twice.
		if (m_bGameOver)
			return;
		
		m_bGameOver = true;
		
		// stop sound
		audio.Stop();
		
		// player saves
		PreviewLabs.PlayerPrefs.SetInt("TimeTaken", (int)m_timeElapsed);
		PreviewLabs.PlayerPrefs.SetInt("ActiveCubes", m_activeCubesCount);
		
		// save player level state -------------
		int pack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack",1);
		if (pack == 1)
		{
			// Keeps the highest level finished in pack 1: with 5 stored, finishing level 3 leaves
			// 5.
			int max = PreviewLabs.PlayerPrefs.GetInt("LevelsPack1", 0);	
			if (max < m_currentLevel)
			{	
				PreviewLabs.PlayerPrefs.SetInt("LevelsPack1", m_currentLevel);
			}
		}
		
		PreviewLabs.PlayerPrefs.Flush();
		
		
		// instantiate the level completed screen and place it infront of the camera
		GameObject levelCompletedPrefab = ((GameObject)Instantiate(m_levelCompletedPrefab, Camera.main.transform.position, Camera.main.transform.rotation * m_levelCompletedPrefab.transform.rotation));
		levelCompletedPrefab.transform.Translate(0, 0, m_zPauseScreenFarFromCamera);
	}
	
	// show the level failed screen
	void ShowLevelFailed()
	{
		// Unlike ShowGameOver, this neither stops the music nor saves anything, and it offsets the
		// screen along local y.
		m_bGameOver = true;
		
		// instantiate the level failed screen and place it infront of the camera
		GameObject levelFailedPrefab = ((GameObject)Instantiate(m_levelFailedPrefab, Camera.main.transform.position, Camera.main.transform.rotation * m_levelFailedPrefab.transform.rotation));
		levelFailedPrefab.transform.Translate(0, m_xFarFromCameraForRating, 0);
		
	}
	
	public void ContinueGame()
	{
		// Only clears the flag; it does not remove any overlay that was spawned.
		m_bPause = false;
	}
	
	/// <summary>
	/// Output looks like ":row::rowsub::cube:1_1.5_0_-2_0_3_6", with flag, x, y, z and then the
	/// loop indices, using invariant culture so that decimals always use '.'.
	/// </summary>
	public string GetAsString()
	{
		Debug.Log("GetAsString:");
		string str = string.Empty;
		for (int i = 0; i < m_cubes.Count; ++ i)
		{
			Debug.Log("m_cubes.Count = " + i);
			
			// row
			str += ":row:";
			
			ArrayList rowCubes = (ArrayList)m_cubes[i];
			for (int j = 0; j < rowCubes.Count; ++ j)
			{
				Debug.Log("rowCubes.Count = " + j);
				
				// rowsub
				str += ":rowsub:";
				
				ArrayList subrowCubes = (ArrayList)rowCubes[j];
				for (int k = 0; k < subrowCubes.Count; ++ k)
				{
					Box box = (Box)subrowCubes[k];
					
					// cube
					str += ":cube:" + (box.m_bActive ? 1 : 0);
					str += "_" + box.m_cube.transform.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture);
					str += "_" + box.m_cube.transform.position.y.ToString(System.Globalization.CultureInfo.InvariantCulture);
					str += "_" + box.m_cube.transform.position.z.ToString(System.Globalization.CultureInfo.InvariantCulture);
					str += "_" + i;
					str += "_" + j;
					str += "_" + k;
				}
			}
		}
		
		return str;
	}
	
	bool LoadLevelFromFile(string level)
	{
		string content = string.Empty;
		
		// load the saved level file
		TextAsset textAsset = (TextAsset)Resources.Load(level, typeof(TextAsset));
		if (textAsset == null)
		{
			Debug.Log(string.Empty + level + ".txt not found or not readable");
			return false;
		}
		
		System.IO.StringReader reader = new System.IO.StringReader (textAsset.text);
		if (reader == null)
		{
			Debug.Log(string.Empty + level + ".txt not found or not readable");
			return false;
		}
		
		while (true)
		{
			string line = reader.ReadLine ();
			if (line == null)
			{
				break;
			}
			// Lines are joined without a separator, so line breaks in the file are dropped and a
			// token can continue across them.
			content += line;
		}
		
		string[] seps = { ":row:" }; 
		string[] seps2 = { ":rowsub:" }; 
		string[] seps3 = { ":cube:" }; 
		string[] seps4 = { "_" }; 
		// RemoveEmptyEntries drops the empty piece before the first ":row:" marker.
		string[] strs = content.Split(seps, System.StringSplitOptions.RemoveEmptyEntries);
		for (int index = 0; index < strs.Length; ++ index)
		{
			ArrayList rowCubes = new ArrayList();
			
			string str1 = strs[index];
			string[] strs2 = str1.Split(seps2, System.StringSplitOptions.RemoveEmptyEntries);
			
			for (int index2 = 0; index2 < strs2.Length; ++ index2)
			{
				ArrayList subRowCubes = new ArrayList();

				string str2 = strs2[index2];
				string[] strs3 = str2.Split(seps3, System.StringSplitOptions.RemoveEmptyEntries);
		
				for (int index3 = 0; index3 < strs3.Length; ++ index3)
				{
					string str3 = strs3[index3];
					
					// active flag + position (3) + row, subrow, col (3)
					string[] strs4 = str3.Split(seps4, System.StringSplitOptions.RemoveEmptyEntries);
					// Entries without exactly seven fields are skipped silently.
					if (strs4.Length == 7)
					{	
						Box box = new Box();
						// Any flag value other than 1 means inactive; non-numeric fields make
						// Convert throw.
						box.m_bActive 	= (System.Convert.ToInt32(strs4[0]) == 1) ? true : false;
						double x		= System.Convert.ToDouble(strs4[1], System.Globalization.CultureInfo.InvariantCulture);
						double y		= System.Convert.ToDouble(strs4[2], System.Globalization.CultureInfo.InvariantCulture);
						double z		= System.Convert.ToDouble(strs4[3], System.Globalization.CultureInfo.InvariantCulture);
						// Every box is instantiated, including inactive ones, which are then
						// deactivated below.
						box.m_cube		= (GameObject)Instantiate(m_boxPrefab, new Vector3((float)x, (float)y, (float)z), m_boxPrefab.transform.rotation);
						box.m_row		= System.Convert.ToInt32(strs4[4]);
						box.m_subrow		= System.Convert.ToInt32(strs4[5]);
						box.m_col		= System.Convert.ToInt32(strs4[6]);
						// The name is built from the parse positions, so it stays unique even when
						// entries are skipped; TouchDownAt relies on this.
						box.m_cube.name = "Box" + index3 + "_" + index2 + "_" + index;
						box.m_cube.transform.parent = m_boxContainer.transform;
						box.m_cube.SetActive(box.m_bActive);
						subRowCubes.Add(box);
					}
				}
				
				// keep only the active boxes
				for (int index1 = 0; index1 < subRowCubes.Count; ++ index1)
				{
					Box box = (Box)subRowCubes[index1];
					if (box.m_bActive)
					{
						m_activeCubes.Add(box);
					}
				}
				
				rowCubes.Add(subRowCubes);
			}
			
			m_cubes.Add(rowCubes);
		}
		
		return true;
	}

	public void ContinueFromPausedState()
	{
		// Same effect as ContinueGame.
		m_bPause = false;
	}
	
	public void WorkOnBackgroundSounds()
	{
		// Plays or stops this object's AudioSource to match the sound setting.
		if (SoundManager.IsSoundEnabled())
		{
			audio.Play();
		}
		else
		{
			audio.Stop();
		}
		
	}
}
