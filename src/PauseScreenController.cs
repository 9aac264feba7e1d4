/*
 * Runs the pause overlay. It matches the sound button to the stored setting, and on Escape it
 * removes itself and resumes the game. Otherwise it maps the first touch or the left mouse button
 * to press and release handling. A press marks a tagged button as pressed and plays a click. A
 * release acts on the hit button only if it is pressed, then releases every tagged button. Menu
 * and Continue run after a 0.2 s Invoke delay; the sound toggle acts at once and calls the game
 * controller.
 */
using UnityEngine;

public class PauseScreenController : MonoBehaviour
{
	public AudioClip m_buttonAudioClip = null;
	public GameObject m_SoundButton = null;
	
	// Use this for initialization
	void Start()
	{
		// Sound enabled maps to state 2 and disabled maps to 1.
		m_SoundButton.GetComponent<ButtonState>().SetState(SoundManager.IsSoundEnabled() ? 2 : 1);
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Destroy takes effect at the end of the frame, so the lookup and ContinueGame below
			// still run.
			Destroy(gameObject);
			GameController gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
			gameController.ContinueGame();
			return;
		}
		
		HandleTouchActions();
	}
	
	// Called when the user touched anything on the screen
	void HandleTouchActions()
	{
		// Unlike the main menu, the first touch's phases are checked in a single else-if chain.
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
		{
			if(Input.touchCount > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					TouchDownAt(Input.GetTouch(0).position);
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					TouchUpAt(Input.GetTouch(0).position);
				}
				else if(Input.GetTouch(0).phase == TouchPhase.Canceled)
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
		// Hits farther than 1000 units, or on objects not tagged Button, are ignored.
		if(Physics.Raycast(ray, out hitInfo, 1000))
		{
			if(hitInfo.transform.tag == "Button")
			{
				ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
				
				buttonState.TouchDown();
				
				// Play the audio for click
				if(SoundManager.IsSoundEnabled()) AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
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
				
				// See if we can completely activate the button
				if(buttonState.m_bPressed)
				{
					if(hitInfo.transform.name == "MenuButton")
					{
						// Invoke calls these methods by name, so renaming MenuAction or
						// ContinueAction breaks these calls.
						Invoke("MenuAction", 0.2f);
					}
					else if(hitInfo.transform.name == "ContinueButton")
					{
						Invoke("ContinueAction", 0.2f);
					}
					else if(hitInfo.transform.name == "SoundButton")
					{
						// Flips the setting and sets the button to 2 when enabled or 1 when
						// disabled, matching Start.
						if(SoundManager.IsSoundEnabled())
						{
							SoundManager.SetSoundEnabled(false);
							m_SoundButton.GetComponent<ButtonState>().SetState(1);
						}
						else
						{
							SoundManager.SetSoundEnabled(true);
							m_SoundButton.GetComponent<ButtonState>().SetState(2);
						}
						
						// Called after the setting has changed, so it sees the new value; this
						// lookup uses the object's name, unlike the tag lookups on Escape and
						// Continue.
						GameObject.Find("GameController").GetComponent<GameController>().WorkOnBackgroundSounds();
					}	
				}
			}
		}
		
		// This runs even when nothing was hit, so all pressed states are always cleared on
		// release.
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
		// A cancel only clears pressed states; no action fires.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		
		// Reset all buttons
		for(int i = 0; i < buttons.Length; i++)
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void ContinueAction()
	{
		// Same steps as the Escape path in Update.
		Destroy(gameObject);
		GameController gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		gameController.ContinueGame();
	}
	
	void MenuAction()
	{
		// Leaves the pause state and the stored prefs unchanged and goes straight to level
		// selection.
		Application.LoadLevel("LevelSelection");
	}
}
