/*
 * Builds and drives a level-select screen. Start lays out the level pages side by side, numbers
 * six buttons per page, locks levels by total stars and fills each button's five star icons from
 * saved PlayerPrefs. Each frame, Update routes touch or mouse input through TouchDownAt,
 * TouchMovedAt and TouchUpAt. These drag the pages horizontally, use a coroutine to snap the page
 * nearest x = 0 into place, and on release either start a level, show the locked-info screen or
 * return to the menu. The fields previousX and m_touchStartX hold -100 when no drag is in
 * progress, and m_bPause blocks input until ContinueFromPausedState is called.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using PreviewLabs;


public class LevelsController : MonoBehaviour 
{
	
	public AudioClip m_buttonAudioClip;

	public GameObject[] m_levelImages;
	
	public GameObject m_loadingScreenPrefab;
	
	public Texture2D m_completedImage;
	public Texture2D m_incompleteImage;
	public Texture2D m_lockedImage;
	
	public GameObject m_lockedScreenPrefab;
	
	public Texture2D m_fullStar;
	public Texture2D m_emptyStar;
	
	public float m_distanceBetweenLevelScreens = 1f;
	
	/// <summary>
	/// World units moved per screen pixel of drag, so a 100-pixel swipe shifts every page by 0.7
	/// units.
	/// </summary>
	private float m_movingSpeed = .007f;
	
	/// <summary>
	/// -100 marks "no drag in progress" for both fields; TouchMovedAt and TouchUpAt only act on a
	/// drag when previousX differs from it.
	/// </summary>
	private float previousX = -100f;
	private float m_touchStartX = -100f;
	private bool m_bTrackMouse = false;
	/// <summary>
	/// X position of the first page; Start shifts it left so the page holding the latest progress
	/// ends up at x = 0.
	/// </summary>
	private float m_xStartX = 0f;
	/// <summary>
	/// Button pressed on touch down, kept so that release acts on that button rather than on
	/// whatever is under the finger; cleared on every release that hits a collider and on cancel.
	/// </summary>
	private GameObject m_button;
	
	public GameObject m_ratingScreenPrefab;
	
	/// <summary>
	/// Set while the locked-info screen is shown; Update ignores all input until
	/// ContinueFromPausedState clears it.
	/// </summary>
	private bool m_bPause = false;
	
	/// <summary>
	/// When true, every level is treated as unlocked both in the layout and on release; nothing in
	/// this class sets it.
	/// </summary>
	private bool m_bAllUnlocked = false;

	// Use this for initialization
	void Start () 
	{
		int n =0;
        // Progress only counts for pack 1; any other pack leaves n at 0 and the first page
        // centred.
        int pack = PreviewLabs.PlayerPrefs.GetInt("LevelsPack", 1);
        if(pack == 1)
        {
             n = PreviewLabs.PlayerPrefs.GetInt("LevelsPack1", 0);
        }

        // Each ten levels of progress moves the start by one page: with n = 15 the start shifts by
        // one page distance so page 1 lands at x = 0, and with n = 25 page 2 does.
        if (n > 20)
        {
            m_xStartX = m_xStartX - m_distanceBetweenLevelScreens * 2;
        }
        else if (n > 10)
        {
            m_xStartX = m_xStartX - m_distanceBetweenLevelScreens;
        }

		//Find total stars
		int totalStars = 0;
		// Sums saved stars over keys Stars_4Level0 to Stars_4Level99, with unset keys counting as
		// 0; TouchUpAt and LockedInfoScreenController compute the same sum.
		for(int i = 0; i < 100; ++i)
		{
			int nStars = PreviewLabs.PlayerPrefs.GetInt("Stars_4Level"+i, 0);
			totalStars += nStars;
		}
		
		
		//Instantiate the Level Images
		for(int i = 0; i < m_levelImages.Length; ++i)
		{
			
			// Places page i at m_xStartX plus i page distances, keeping its y and z.
			m_levelImages[i].transform.position = new Vector3(m_xStartX + m_distanceBetweenLevelScreens*i, m_levelImages[i].transform.position.y, m_levelImages[i].transform.position.z);
			
			//Change the text of the button
			GameObject button1 = m_levelImages[i].transform.Find("Button1").gameObject;
			GameObject button2 = m_levelImages[i].transform.Find("Button2").gameObject;
			GameObject button3 = m_levelImages[i].transform.Find("Button3").gameObject;
			GameObject button4 = m_levelImages[i].transform.Find("Button4").gameObject;
			GameObject button5 = m_levelImages[i].transform.Find("Button5").gameObject;
			GameObject button6 = m_levelImages[i].transform.Find("Button6").gameObject;

			ArrayList buttonList = new ArrayList();
			buttonList.Add(button1);
			buttonList.Add(button2);
			buttonList.Add(button3);
			buttonList.Add(button4);
			buttonList.Add(button5);
			buttonList.Add(button6);
			
			for(int j = 0; j < buttonList.Count; ++j)
			{
                GameObject button = (GameObject)buttonList[j];
                // Gives each button its own material copy so the texture ButtonState sets for one
                // button does not change others sharing the material.
                button.renderer.material = new Material(button.renderer.material);
                // Levels are numbered from 1, six per page: page 1, slot j = 2 gives level 9.
                int level = i * 6 + (j + 1);
				//Find total stars
				int nStars = PreviewLabs.PlayerPrefs.GetInt("Stars_4Level" + level, 0);
				bool bLevelLocked = false;
				button.GetComponent<LevelButton>().SetText("" + level);
				// Renames buttons to a unique "Button{page}_{slot}" so TouchDownAt can pick the
				// hit button by name among all Button-tagged objects.
				button.name = "Button"+i + "_" + (j+1);
				//Find the Required Stars component
				GameObject requiredStars = button.transform.Find("StarsRequired").gameObject;
				// Levels 1 to 4 are always open; later levels need (level - 4) * 5 total stars, so
				// level 9 needs 25 and stays locked at 24.
				if(level <= 4)
					bLevelLocked = false;
				else if(totalStars < (level-4)*5)
					bLevelLocked = true;
				else
					bLevelLocked = false;
				
				if(m_bAllUnlocked)
					bLevelLocked = false;
				
				// The required-stars label shows only on locked buttons and displays the same
				// threshold as the unlock test.
				requiredStars.SetActive(bLevelLocked);
				if(bLevelLocked)
					requiredStars.GetComponent<TextMesh>().text = "x "+(level-4)*5;
				
				SetImageForLevelButton(button, bLevelLocked);
				
				//Get the star components of the levels
				GameObject objectStar1 = button.transform.Find("Star1").gameObject;
				GameObject objectStar2 = button.transform.Find("Star2").gameObject;
				GameObject objectStar3 = button.transform.Find("Star3").gameObject;
				GameObject objectStar4 = button.transform.Find("Star4").gameObject;
				GameObject objectStar5 = button.transform.Find("Star5").gameObject;

                // Each star gets its own material before its texture is set, so assigning through
                // sharedMaterial changes only that star; stars 2 to 5 are built from star 1's
                // copy.
                objectStar1.renderer.material = new Material(objectStar1.renderer.material);
                objectStar2.renderer.material = new Material(objectStar1.renderer.material);
                objectStar3.renderer.material = new Material(objectStar1.renderer.material);
                objectStar4.renderer.material = new Material(objectStar1.renderer.material);
                objectStar5.renderer.material = new Material(objectStar1.renderer.material);
				
				// Star k shows full when the level has at least k saved stars, so with 3 stars,
				// stars 1 to 3 are full and 4 and 5 empty.
				if(nStars >= 1)
					objectStar1.renderer.sharedMaterial.mainTexture = m_fullStar;
				else
					objectStar1.renderer.sharedMaterial.mainTexture = m_emptyStar;
				
				if(nStars >= 2)
					objectStar2.renderer.sharedMaterial.mainTexture = m_fullStar;
				else
					objectStar2.renderer.sharedMaterial.mainTexture = m_emptyStar;
				
				if(nStars >= 3)
					objectStar3.renderer.sharedMaterial.mainTexture = m_fullStar;
				else
					objectStar3.renderer.sharedMaterial.mainTexture = m_emptyStar;
				
				if(nStars >= 4)
					objectStar4.renderer.sharedMaterial.mainTexture = m_fullStar;
				else
					objectStar4.renderer.sharedMaterial.mainTexture = m_emptyStar;
				
				if(nStars >= 5)
					objectStar5.renderer.sharedMaterial.mainTexture = m_fullStar;
				else
					objectStar5.renderer.sharedMaterial.mainTexture = m_emptyStar;

			}
		}
	}
	
	/// <summary>
	/// Sets both ButtonState textures to the locked image or the completed image, then calls
	/// SetState(1) to apply them.
	/// </summary>
	void SetImageForLevelButton(GameObject levelButton, bool bLocked)
	{
		if(bLocked)
		{
			levelButton.GetComponent<ButtonState>().m_texture1 = m_lockedImage;
			levelButton.GetComponent<ButtonState>().m_texture2 = m_lockedImage;
		}
		else
		{
			levelButton.GetComponent<ButtonState>().m_texture1 = m_completedImage;
			levelButton.GetComponent<ButtonState>().m_texture2 = m_completedImage;			
		}
		levelButton.GetComponent<ButtonState>().SetState(1);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(m_bPause)
			return;

		// Escape returns to the menu before any touch handling this frame.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevel("Menu");
			return;
		}
		
		HandleTouchActions();
	}
	
	
	void HandleTouchActions()
	{	
		// Touch platforms read only the first touch and dispatch by its phase; other platforms
		// emulate it with the left mouse button.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
				if(Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					TouchMovedAt(Input.GetTouch(0).position);
				}
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
				
				if(Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
			{
				TouchDownAt(Input.mousePosition);
				
				// While the button is held, TouchMovedAt runs every frame, including the press
				// frame, where the offset is 0.
				m_bTrackMouse = true;
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
				m_bTrackMouse = false;
			}
			if(m_bTrackMouse)
			{
				TouchMovedAt(Input.mousePosition);
			}
		}
	}
	
	/// <summary>
	/// Raycasts for a Button-tagged collider, plays the click sound if sound is enabled, marks the
	/// matching button pressed and stores it in m_button. The drag start is recorded only when the
	/// ray hits some collider, so a press over empty space starts no drag.
	/// </summary>
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000f))
		{
			if(hit.transform.tag == "Button")
			{
				if(SoundManager.IsSoundEnabled())
					AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0,0,Camera.main.transform.position.z));
				//Check which button it is
				GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
				// Matches by name, which is why Start renames buttons; the first object with the
				// hit name wins.
				for(int i = 0; i < buttons.Length; ++i)
				{
					if(hit.transform.name == buttons[i].name)
					{
						buttons[i].GetComponent<ButtonState>().TouchDown();
						m_button = buttons[i];
						break;
					}
				}
			}
			
			m_touchStartX = position.x;
			previousX = position.x;
		}
	}
	
	/// <summary>
	/// Shifts every page by the pixel change since the last call times m_movingSpeed; nothing moves
	/// when the ray misses all colliders or no drag has started.
	/// </summary>
	void TouchMovedAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000f))
		{
			if(previousX != -100f)
			{
				float xOffset = position.x - previousX;
				//Move the images
				for(int i = 0; i < m_levelImages.Length; ++i)
				{
					m_levelImages[i].transform.Translate(new Vector3(xOffset * m_movingSpeed, 0f,0f));
				}
				
				previousX = position.x;
			}
		}
	}
	
	/// <summary>
	/// On release over a collider, acts on the button pressed at touch down, then treats the
	/// gesture as either a tap or a swipe that snaps the pages to the one nearest x = 0. Every
	/// Button-tagged object is released at the end, even when the ray hits nothing.
	/// </summary>
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 1000f))
		{
			if(hit.transform.tag == "Button")
			{
				if(hit.transform.name == "BackButton")
				{
					// The back button leaves only if ButtonState still reports it pressed.
					if(hit.transform.GetComponent<ButtonState>().m_bPressed)
					{
						Application.LoadLevel("Menu");
					}
				}
				else 
				{
                    if (null != m_button)
                    {
                        if (m_button.transform.name == "CreateButton")
                        {
                            // The create button saves CurrentLevel 0 before loading gameplay.
                            PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", 0);
                            PreviewLabs.PlayerPrefs.Flush();
                            // Gameplay loads 0.2 seconds later, after the loading screen is
                            // spawned at the prefab's own position and rotation.
                            Invoke("StartGamePlay", 0.2f);
                            Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
                            m_button.GetComponent<ButtonState>().TouchUp();
                        }
                        else
                        {

                            // The level number is read back from the button text set in Start, so
                            // that text must stay a plain integer.
                            int level = Convert.ToInt32(m_button.GetComponent<LevelButton>().GetText());
                            bool bLevelLocked = false;
                            //Find total stars
                            int totalStars = 0;
                            for (int i = 0; i < 100; ++i)
                            {
                                int nStars = PreviewLabs.PlayerPrefs.GetInt("Stars_4Level" + i, 0);
                                totalStars += nStars;
                            }

                            {
                                // Same unlock rule as Start; the two must stay in step so the
                                // button image and the action agree.
                                if (level <= 4)
                                    bLevelLocked = false;
                                else if (totalStars < (level - 4) * 5)
                                    bLevelLocked = true;
                                else
                                    bLevelLocked = false;

                                if (m_bAllUnlocked)
                                    bLevelLocked = false;
                            }

                            if (bLevelLocked)
                            {
                                // The threshold reaches LockedInfoScreenController through
                                // PlayerPrefs, and input stays paused until that screen calls
                                // ContinueFromPausedState.
                                PreviewLabs.PlayerPrefs.SetInt("RequiredStars", (level - 4) * 5);
                                PreviewLabs.PlayerPrefs.Flush();
                                m_bPause = true;
                                Instantiate(m_lockedScreenPrefab, m_lockedScreenPrefab.transform.position, m_lockedScreenPrefab.transform.rotation);
                            }
                            else
                            {
                                PreviewLabs.PlayerPrefs.SetInt("ShowHelp", 1);
                                PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", level);
                                PreviewLabs.PlayerPrefs.Flush();
                                Invoke("StartGamePlay", 0.2f);
                                Instantiate(m_loadingScreenPrefab, m_loadingScreenPrefab.transform.position, m_loadingScreenPrefab.transform.rotation);
                            }

                            m_button.GetComponent<ButtonState>().TouchUp();
                        }
                    }
				}
			}
			m_button = null;
			
			
			
			if(previousX != -100f)
			{
				//Check nearest screen
				float nearestDistance = 100;
				// Picks the page whose x is closest to 0; pages 100 or more units away are never
				// chosen, which leaves index 0.
				int nearestIndex = 0;
				for(int i = 0; i < m_levelImages.Length; ++i)
				{
					GameObject levelImage = m_levelImages[i];
					float distance = Mathf.Abs(levelImage.transform.position.x);
					if(distance < nearestDistance)
					{
						nearestDistance = distance;
						nearestIndex = i;
					}
				}
				
				
				// Resetting previousX ends the drag and lets SmoothMoveEnds run, since its loop
				// stops whenever previousX is set again.
				previousX = -100f;
				
				// A release less than 0.1 pixels from the press position counts as a tap rather
				// than a swipe.
				if(Mathf.Abs(m_touchStartX - position.x) < 0.1f)
				{
					//Clicked
					CheckClick(nearestIndex, hit.point);
				}
				else
				{
					//Smooth move toward nearest index
				    StartCoroutine(SmoothMoveEnds(nearestIndex));
				}
				m_touchStartX = -100f;
			}			

		}

		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].GetComponent<ButtonState>().TouchUp();
		}
	}
	
	/// <summary>
	/// For a tap inside the nearest page's bounds, only logs; otherwise snaps to the first page
	/// whose bounds contain the point. The point's z is moved onto the page plane so that only x
	/// and y decide containment.
	/// </summary>
	void CheckClick(int nearestIndex, Vector3 clickPosition)
	{
		Debug.Log("index selected = "+nearestIndex);
		GameObject closeObject = m_levelImages[nearestIndex];
		//Check the nearest image position
		clickPosition.z = closeObject.transform.position.z;
		if(closeObject.transform.renderer.bounds.Contains(clickPosition))
		{
			Debug.Log("Clicked on index: "+nearestIndex);
		}
		else
		{
			for(int i =0; i < m_levelImages.Length; ++i)
			{
				GameObject levelImage = m_levelImages[i];
				if(levelImage.transform.renderer.bounds.Contains(clickPosition))
				{
					StartCoroutine(SmoothMoveEnds(i));
					break;
				}
			}
		}
	}
	
	
	/// <summary>
	/// Releases the first Button-tagged object found and the stored pressed button, then clears
	/// both drag markers so the next touch starts afresh.
	/// </summary>
	void TouchCanceled(Vector3 position)
	{
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for(int i = 0; i < buttons.Length; ++i)
		{
			buttons[i].GetComponent<ButtonState>().TouchUp();
			break;
		}
		
		if(m_button != null)
			m_button.GetComponent<ButtonState>().TouchUp();
		m_button = null;
		
		m_touchStartX = -100f;
		previousX = -100f;
	}

	/// <summary>
	/// Every 0.02 seconds, moves each page 20% of the way to its slot (j - imageIndex) page
	/// distances from 0, so a target page at x = 1 goes to 0.8, then 0.64. Stops when the target
	/// page is within 0.1 of 0 or a new drag sets previousX.
	/// </summary>
	IEnumerator SmoothMoveEnds(int imageIndex)
	{
		while( Mathf.Abs(m_levelImages[imageIndex].transform.position.x ) > 0.1f && previousX == -100f)
		{
			for(int j = 0; j < m_levelImages.Length; ++j)
			{
				GameObject levelImage = m_levelImages[j];
				Vector3 newPos = new Vector3(  (j - imageIndex) * m_distanceBetweenLevelScreens  , levelImage.transform.position.y, levelImage.transform.position.z);
				levelImage.transform.position = Vector3.Lerp(levelImage.transform.position, newPos, 0.2f);	
			}
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	
	/// <summary>
	/// Resets HelpShown1Time before loading the GamePlay scene; it is called through Invoke by
	/// name, so renaming it breaks the delayed start.
	/// </summary>
	void StartGamePlay()
	{
		PreviewLabs.PlayerPrefs.SetInt("HelpShown1Time", 0);
		PreviewLabs.PlayerPrefs.Flush();
		Application.LoadLevel("GamePlay");
	}
	
	/// <summary>
	/// Called by LockedInfoScreenController to resume input once the locked-info screen closes.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
}
