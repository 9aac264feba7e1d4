/*
 * Shows the locked-level popup: Start fills one text with the stars the level needs, read from
 * RequiredStars, and another with the total saved stars. Escape, or any touch or click whose ray
 * hits a collider, tells the LevelsController to resume input and destroys this popup.
 */
using UnityEngine;
using PreviewLabs;

public class LockedInfoScreenController : MonoBehaviour 
{
	public TextMesh m_requiredStarsTextMesh;
	public TextMesh m_totalStarsTextMesh;

	// Use this for initialization
	void Start () 
	{
		//Get the required stars for the level
		m_requiredStarsTextMesh.text = "" + PreviewLabs.PlayerPrefs.GetInt("RequiredStars", 1);
		
		//Find total stars
		int totalStars = 0;
		for(int i = 0; i < 100; ++i)
		{
			int nStars = PreviewLabs.PlayerPrefs.GetInt("Stars_4Level"+i, 0);
			totalStars += nStars;
		}
		m_totalStarsTextMesh.text = "" + totalStars;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// The controller is found by tag, so the level-select object must carry the
			// LevelsController tag.
			GameObject levelsController = GameObject.FindGameObjectWithTag("LevelsController");
			levelsController.GetComponent<LevelsController>().ContinueFromPausedState();
			DestroyObject(this.gameObject);	
			return;	
		}
		HandleTouchActions();
	}
	
	void HandleTouchActions()
	{	
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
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
		RaycastHit hit;
		// Any collider hit closes the popup; presses that hit nothing leave it open.
		if(Physics.Raycast(ray, out hit, 1000f))
		{
			GameObject levelsController = GameObject.FindGameObjectWithTag("LevelsController");
			levelsController.GetComponent<LevelsController>().ContinueFromPausedState();
			DestroyObject(this.gameObject);		
			return;
		}
	}
	
	void TouchUpAt(Vector3 position)
	{
		
	}
	
	
	void TouchCanceled(Vector3 position)
	{
		
	}
}
