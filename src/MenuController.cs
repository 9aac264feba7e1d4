/*
 * Drives the main menu. On start it begins session logging and ad setup, starts a coroutine that
 * downloads ad data, and matches the sound button and menu music to the stored sound setting. Each
 * frame it either opens a rating screen on the Back or Menu key, or turns the first touch or the
 * left mouse button into press and release events. A press raycasts into the scene and marks a
 * button tagged Button as pressed. A release acts on the hit button only if it reports being
 * pressed, then releases every tagged button. While m_bPause is set, no input is handled until
 * ContinueFromPausedState clears it.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
	public AudioClip m_buttonAudioClip = null;
	public GameObject m_helpScreenPrefab = null;
	public GameObject m_loadingScreenPrefab = null;
	public GameObject m_soundButton = null;
	public GameObject m_ratingScreenPrefab = null;
	public GameObject m_ratingScreenWithoutAdsPrefab = null;
	public GameObject m_adsBar = null;
	/// <summary>
	/// Optional: when null, unmatched button names are dropped instead of being forwarded.
	/// </summary>
	public TGAdsBarController m_adsBarController = null;
	public TGFacebook m_facebook = null;
	
	/// <summary>
	/// Set when an overlay opens or a scene load is pending; while it is true, Update ignores all
	/// keys and touches.
	/// </summary>
	bool m_bPause = false;
	
	// Use this for initialization
	void Start()
	{
		Utilities.StartSessionLog();
		AdBannerObserver.Initialize();
		InterstitialAds.StartAds();
		StartCoroutine(TGAds.SharedTGAds().DownloadAdsData());
		
		// Sound enabled maps to button state 2 and disabled maps to 1, the same mapping the sound
		// button tap uses.
		if(SoundManager.IsSoundEnabled())
		{
			m_soundButton.GetComponent<ButtonState>().SetState(2);
		}
		else
		{
			m_soundButton.GetComponent<ButtonState>().SetState(1);
		}
		
		if(SoundManager.IsSoundEnabled())
		{
			// Starts or stops this object's AudioSource so the menu music matches the setting.
			audio.Play();
		}
		else
		{
			audio.Stop();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(m_bPause)
		{
			return;
		}

		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Menu))
		{
			// Pausing first stops a second key press from opening another rating screen.
			m_bPause = true;
            
            // A non-empty downloaded app list picks the rating screen with ads; an empty list, for
            // example before the download finishes, picks the one without ads.
            if (TGAds.SharedTGAds().m_apps.Count > 0)
            {
                Instantiate(m_ratingScreenPrefab, m_ratingScreenPrefab.transform.position, m_ratingScreenPrefab.transform.rotation);
            }
            else
            {
                Instantiate(m_ratingScreenWithoutAdsPrefab, m_ratingScreenWithoutAdsPrefab.transform.position, m_ratingScreenWithoutAdsPrefab.transform.rotation);
            }
			
			return;
		}
		
		HandleTouchActions();
	}
	
	// Called when the user touched anything on the screen
	void HandleTouchActions()
	{
		// Only the first touch is read. Its phase is tested three times, but a touch has one phase
		// per frame, so at most one handler fires.
		if(Application.platform == RuntimePlatform.Android ||
						Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
			}
			
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
			}
			
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					TouchCanceled(Input.GetTouch(0).position);
				}
			}
		}
		else
		{
			// Elsewhere the left mouse button stands in for touch; a click that goes down and up
			// in the same frame triggers both calls.
			if(Input.GetMouseButtonDown(0))
			{
				TouchDownAt(Input.mousePosition);
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				TouchUpAt(Input.mousePosition);
			}
		}
	}
	
	void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hitInfo = new RaycastHit();
		// Hits farther than 1000 units, and objects not tagged Button, are ignored.
		if(Physics.Raycast(ray, out hitInfo, 1000))
		{
			if(hitInfo.transform.tag == "Button")
			{
				ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
				
				buttonState.TouchDown();
				
				// Play the audio for click
				if(SoundManager.IsSoundEnabled()) AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
				
				// Add an animation to the play button
				if(hitInfo.transform.name == "PlayButton")
				{
					// Only the play button plays an animation on press, taken from its Animation
					// component.
					hitInfo.transform.animation.Play();
				}
			}
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hitInfo = new RaycastHit();
		if(Physics.Raycast(ray, out hitInfo, 1000))
		{
			if(hitInfo.transform.tag == "Button")
			{
				ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
				
				// See if touching the button was enabled
				if(buttonState.m_bPressed)
				{
					// Make an action corresponding to the button
					if(hitInfo.transform.name == "HelpButton")
					{
						// Input stays blocked until ContinueFromPausedState is called.
						m_bPause = true;
						
						Instantiate(m_helpScreenPrefab, m_helpScreenPrefab.transform.position, m_helpScreenPrefab.transform.rotation);
					}
					else if(hitInfo.transform.name == "HighScoreButton")
					{
						PreviewLabs.PlayerPrefs.SetInt("ShowReplay", 0);
						// Flushed before the scene load so the value is written before this scene
						// goes away.
						PreviewLabs.PlayerPrefs.Flush();
						
						Application.LoadLevel("HighScores");
					}
					else if(hitInfo.transform.name == "PlayButton")
					{
						// Pausing blocks further taps during the 0.6 s wait before
						// LoadLevelSelection runs; that method is called by name, so renaming it
						// breaks this call.
						m_bPause = true;
						
						Invoke("LoadLevelSelection", 0.6f);
					}
					else if(hitInfo.transform.name == "SoundButton")
					{
						SoundManager.SetSoundEnabled(!SoundManager.IsSoundEnabled());
						
						if(SoundManager.IsSoundEnabled())
						{
							m_soundButton.GetComponent<ButtonState>().SetState(2);
						}
						else
						{
							m_soundButton.GetComponent<ButtonState>().SetState(1);
						}
						
						if(SoundManager.IsSoundEnabled())
						{
							audio.Play();
						}
						else
						{
							audio.Stop();
						}
					}
					else if(hitInfo.transform.name == "MoreFreeAppsButton")
					{
						Utilities.ShowMoreApps();
					}
					else if(hitInfo.transform.name == "FacebookButton")
					{
                        m_facebook.ShareFeed();
					}
					else if(m_adsBarController != null)
					{
						m_adsBarController.TappedOnButton(hitInfo.transform.name);
					}
				}
			}
		}
		
		// This runs whether or not anything was hit, so releasing outside every button still
		// clears all pressed states.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		
		// Reset all buttons
		for(int i = 0; i < buttons.Length; i++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void TouchCanceled(Vector3 position)
	{
		// A cancel only clears pressed states; no button action fires.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		
		// Reset all buttons
		for(int i = 0; i < buttons.Length; i++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void LoadLevelSelection()
	{
		// Stores pack 1 and flushes before the level selection scene loads.
		PreviewLabs.PlayerPrefs.SetInt("LevelsPack", 1);
		PreviewLabs.PlayerPrefs.Flush();
		
		Application.LoadLevel("LevelSelection");
	}
	
	/// <summary>
	/// Re-enables input handling after an overlay or pending action set m_bPause.
	/// </summary>
	public void ContinueFromPausedState()
	{
		m_bPause = false;
	}
	
	public void ActivateAdsBar()
	{
		m_adsBar.SetActive(true);
	}
}
