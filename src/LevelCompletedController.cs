/*
 * Handles a result screen with Replay, Next and Menu buttons, driven only by touch 0 through
 * press, release and cancel, with no mouse path. A release on a button still marked pressed
 * schedules a scene load 0.1 seconds later, and Next also advances the stored CurrentLevel before
 * reloading gameplay. Escape opens a rating dialog through Utilities instead of leaving the
 * screen, and touch handling still runs in the same frame.
 */
using UnityEngine;

public class LevelCompletedController : MonoBehaviour 
{
	public AudioClip m_buttonAudioClip;
	public GameObject m_previousStar1;
	public GameObject m_previousStar2;
	public GameObject m_previousStar3;
	public GameObject m_currentStar1;
	public GameObject m_currentStar2;
	public GameObject m_currentStar3;
	public Texture2D m_emptyStarTex;
	public Texture2D m_fullStarTex;
	public Texture2D m_haldStarTex;

	void Start () 
	{
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Utilities.ShowRatingDialog();
		}

		HandleTouchActions();
	}
	
	void HandleTouchActions() 
	{
		// These are three separate checks on touch 0, but a touch has one phase per frame, so at
		// most one handler runs.
		if( Input.touchCount > 0 ) 
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began) 
			{
				TouchDownAt( Input.GetTouch(0).position );
			}		
		}

		if( Input.touchCount > 0 ) 
		{
			if(Input.GetTouch(0).phase == TouchPhase.Ended) 
			{
				TouchUpAt( Input.GetTouch(0).position );
       		}
		}

		if( Input.touchCount > 0 ) 
		{
			if( Input.GetTouch(0).phase == TouchPhase.Canceled) 
			{
				TouchCanceled( Input.GetTouch(0).position );
		    }
		}
	}
	
	void TouchDownAt( Vector3 position) 
	{
		Ray ray = Camera.main.ScreenPointToRay( position );
						
		RaycastHit hitInfo;
		// The ray reaches 1000 units, and only objects tagged Button that carry a ButtonState are
		// handled.
		if( Physics.Raycast(ray, out hitInfo, 1000) && hitInfo.transform.tag == "Button" )
		{
			ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
			buttonState.TouchDown();	
			
			if (SoundManager.IsSoundEnabled())
			{
				AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
			}
		}
	}
	
	void TouchUpAt( Vector3 position) 
	{
		Ray ray = Camera.main.ScreenPointToRay( position );
		
		RaycastHit hitInfo;
		if( Physics.Raycast(ray, out hitInfo, 1000) && hitInfo.transform.tag == "Button" )
		{
			ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
			// m_bPressed is read before the loop below clears every button, so releasing on a
			// button that was never pressed does nothing.
			if (buttonState.m_bPressed)
			{
			  if (hitInfo.transform.name == "ReplayButton") 
			  {
			   	Invoke("ReplayAction", 0.1f);
			  } 
			  else if (hitInfo.transform.name == "NextButton")
			  {
				Invoke("NextAction", 0.1f);
			  }
			  else if (hitInfo.transform.name == "MenuButton")
			  {
				Invoke("MenuAction", 0.1f);
			  }	
			}	
		}
		
		// Every release clears the pressed state of all Button objects, wherever it lands.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttons.Length; i++) 
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void TouchCanceled( Vector3 position) 
	{	
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttons.Length; i++) 
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void ReplayAction()
	{
		Application.LoadLevel("GamePlay");
	}
	
	void NextAction()
	{
		int currentLevel = PreviewLabs.PlayerPrefs.GetInt("CurrentLevel", 1);
		currentLevel ++;
		// The level is clamped at 10; for example, 7 becomes 8, and 10 stays 10, so Next on level
		// 10 replays it.
		if (currentLevel > 10)
		{
			currentLevel = 10;
		}
		PreviewLabs.PlayerPrefs.SetInt("CurrentLevel", currentLevel);
		Application.LoadLevel("GamePlay");
	}
	
	void MenuAction()
	{
		Application.LoadLevel("LevelSelection");
	}	
}
