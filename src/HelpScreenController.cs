/*
 * Runs a help overlay that closes on Escape, or when the button named BackButton is released while
 * still marked pressed, and then tells whichever object tagged GameController or MenuController
 * exists to leave its paused state. Each frame, Update either closes the overlay at once on Escape
 * or passes input to TouchDownAt, TouchUpAt and TouchCanceled. On iPhone, Android and WP8 players
 * that input is the first touch; elsewhere it is the left mouse button. A press raycasts against
 * objects tagged Button and marks that button's ButtonState. Every release or cancel then clears
 * all Button objects, so a back press counts only if its button is still marked pressed when the
 * release ray lands on it.
 */
using UnityEngine;

public class HelpScreenController : MonoBehaviour 
{
	public  AudioClip	m_buttonAudioClip;
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Both controllers are looked up so that whichever one is present in the current scene
			// is resumed; a tag with no object returns null and is skipped.
			GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			if (gameController)
			{
				gameController.GetComponent<GameController>().ContinueFromPausedState();
			}
			
			GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
			if (menuController)
			{
				menuController.GetComponent<MenuController>().ContinueFromPausedState();
			}
			
			// Returning here skips touch handling for the frame in which the overlay is being
			// destroyed.
			DestroyObject(gameObject);
			return;
		}
		
		HandleTouchActions();
	}
	
	void HandleTouchActions() 
	{
		// On touch platforms only touch 0 is read and other fingers are ignored; elsewhere the
		// left mouse button stands in for it, and there is no cancel path.
		if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player){
			if( Input.touchCount > 0 ) 
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began) 
				{
					TouchDownAt( Input.GetTouch(0).position );
				}
				
				if(Input.GetTouch(0).phase == TouchPhase.Ended) 
				{
					TouchUpAt( Input.GetTouch(0).position );
       			}
				
				if( Input.GetTouch(0).phase == TouchPhase.Canceled) 
				{
					TouchCanceled( Input.GetTouch(0).position );
		        }
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0)) 
			{
				TouchDownAt( Input.mousePosition );
			}
			
			if(Input.GetMouseButtonUp(0)) 
			{
				TouchUpAt(  Input.mousePosition );
			}
		}
	}
	
	void TouchDownAt( Vector3 position) 
	{
		Ray ray = Camera.main.ScreenPointToRay( position );
						
		RaycastHit hitInfo;
		// The ray reaches 1000 units, hits on objects not tagged Button are ignored, and any hit
		// Button object is expected to carry a ButtonState.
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
			// m_bPressed is read before the loop below clears every button, so this check must
			// stay ahead of that loop.
			if (buttonState.m_bPressed && hitInfo.transform.name == "BackButton") 
			{
				// Unlike the Escape path, destruction waits 0.1 seconds, while the controllers are
				// resumed immediately.
				DestroyObject(gameObject, 0.1f);
				
				GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
				if (gameController)
				{
					gameController.GetComponent<GameController>().ContinueFromPausedState();
				}
				
				GameObject menuController = GameObject.FindGameObjectWithTag("MenuController");
				if (menuController)
				{
					menuController.GetComponent<MenuController>().ContinueFromPausedState();
				}
			}
		}
		
		// Releasing anywhere, even away from every button, clears the pressed state of all Button
		// objects.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttons.Length; i++) 
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
	
	void TouchCanceled( Vector3 position) 
	{	
		// A cancelled touch only clears all pressed states, so no button action fires.
		GameObject[] buttons = GameObject.FindGameObjectsWithTag("Button");
		for (int i = 0; i < buttons.Length; i++) 
		{
			ButtonState buttonState = buttons[i].GetComponent<ButtonState>();
			buttonState.TouchUp();
		}
	}
}
