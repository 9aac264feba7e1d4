/*
 * Handles a failure screen that offers Replay and Menu and is driven only by touch 0. Pressing
 * either named button plays that button's animation along with the click sound. Releasing it while
 * it is still marked pressed loads GamePlay or LevelSelection after 0.5 seconds. Escape loads the
 * Menu scene, and touch handling still runs in that frame.
 */
using UnityEngine;

public class LevelFailedController : MonoBehaviour 
{
	public AudioClip m_buttonAudioClip;

	void Start () 
	{
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// There is no return after this load, so HandleTouchActions still runs in this frame.
			Application.LoadLevel("Menu");
		}

		HandleTouchActions();
	}
	
	void HandleTouchActions() 
	{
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
		if( Physics.Raycast(ray, out hitInfo, 1000) && hitInfo.transform.tag == "Button" )
		{
			ButtonState buttonState = hitInfo.transform.GetComponent<ButtonState>();
			buttonState.TouchDown();	
			
			if (SoundManager.IsSoundEnabled())
			{
				AudioSource.PlayClipAtPoint(m_buttonAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
			}
			
			// Only these two named buttons animate on press, and each must carry an Animation
			// component.
			if (hitInfo.transform.name == "ReplayButton" || hitInfo.transform.name == "MenuButton")
			{				
				hitInfo.transform.animation.Play();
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
			// m_bPressed is read before the loop below clears every button, so the press must have
			// landed on a Button object first.
			if (buttonState.m_bPressed)
			{
			  if (hitInfo.transform.name == "ReplayButton") 
			  {
			   	// The 0.5-second delay before the load lets the press animation run; Invoke finds
			   	// the target method by its name string.
			   	Invoke("ReplayAction", 0.5f);
		  	   }
			  else if (hitInfo.transform.name == "MenuButton")
			  {
				Invoke("MenuAction", 0.5f);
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
		// A cancelled touch only clears the pressed states, so neither scene load is scheduled.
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
	
	void MenuAction()
	{
		Application.LoadLevel("LevelSelection");
	}
}
