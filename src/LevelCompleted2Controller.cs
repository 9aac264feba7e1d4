/*
 * Shows the result after a level. It reads the time taken, the active cube count and the level
 * number, turns them into five time limits, awards 0 to 5 stars, keeps the best star count for
 * each level and animates the outcome. Start hides the level label, the stars and their labels and
 * resets the star material to empty, then starts the UpdateRating coroutine, which reveals these
 * over time. Update sends Escape to LevelSelection and otherwise routes the first touch or the
 * mouse through the press and release button handling. Released Replay and Menu buttons load
 * scenes after a delay, and the Facebook button posts the result.
 */
using UnityEngine;
using System.Collections;

public class LevelCompleted2Controller : MonoBehaviour 
{
	public AudioClip 	m_buttonAudioClip;
	public GameObject 	m_star1;
	public GameObject 	m_star2;
	public GameObject 	m_star3;
	public GameObject 	m_star4;
	public GameObject 	m_star5;
	public Texture2D 	m_fullStar;
	public Texture2D 	m_emptyStar;
	public TextMesh 	m_star1TextMesh;
	public TextMesh 	m_star2TextMesh;
	public TextMesh 	m_star3TextMesh;
	public TextMesh 	m_star4TextMesh;
	public TextMesh 	m_star5TextMesh;
	
	public TextMesh 	m_levelTextMesh;
	public GameObject 	m_sparkPrefab;
	public TextMesh   	m_message;
	public GameObject	m_newLevelUnlockedMessage;
	
	public AudioClip 	m_levelCompletedAudioClip;
    public AudioClip 	m_levelFailedAudioClip;
	public AudioClip 	m_star1AudioClip;
	public AudioClip 	m_star2AudioClip;
	public AudioClip 	m_star3AudioClip;
	public AudioClip 	m_star4AudioClip;
	public AudioClip 	m_star5AudioClip;
	
	public TGFacebook      m_facebook;
	
	/// <summary>
	/// UpdateRating sets these during Start, because a coroutine runs synchronously up to its first
	/// yield; the Facebook share reads them.
	/// </summary>
	private int 			m_completedLevel;
	private int 			m_nStars;

	void Start () 
	{
		m_levelTextMesh.gameObject.SetActive(false);
		// Textures are written to sharedMaterial, which changes the material asset for every
		// renderer using it, so they are reset to empty each time the screen opens.
		m_star1.renderer.sharedMaterial.mainTexture = m_emptyStar;
		m_star2.renderer.sharedMaterial.mainTexture = m_emptyStar;
		m_star3.renderer.sharedMaterial.mainTexture = m_emptyStar;	
		m_star4.renderer.sharedMaterial.mainTexture = m_emptyStar;	
		m_star5.renderer.sharedMaterial.mainTexture = m_emptyStar;	
		
		m_star1.SetActive(false);
		m_star2.SetActive(false);
		m_star3.SetActive(false);
		m_star4.SetActive(false);
		m_star5.SetActive(false);
		
		m_star1TextMesh.gameObject.SetActive(false);
		m_star2TextMesh.gameObject.SetActive(false);
		m_star3TextMesh.gameObject.SetActive(false);
		m_star4TextMesh.gameObject.SetActive(false);
		m_star5TextMesh.gameObject.SetActive(false);
		
		// The coroutine is started by name, so renaming UpdateRating also requires changing this
		// string.
		StartCoroutine("UpdateRating");
	}
	
	void Update()
	{

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.LoadLevel("LevelSelection");
			return;
		}

		HandleTouchActions();
	}
	
	void HandleTouchActions() 
	{
		if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player){
			if( Input.touchCount > 0 ) 
			{
				// This else-if chain lets at most one of the three handlers run for touch 0 in a
				// frame.
				if(Input.GetTouch(0).phase == TouchPhase.Began) 
				{
					TouchDownAt( Input.GetTouch(0).position );
				} 
				else if(Input.GetTouch(0).phase == TouchPhase.Ended) 
				{
					TouchUpAt( Input.GetTouch(0).position );
       			}
				else if( Input.GetTouch(0).phase == TouchPhase.Canceled) 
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
			if (buttonState.m_bPressed)
			{
			  if (hitInfo.transform.name == "ReplayButton") 
			  {
			   	// Scene loads are deferred by 0.2 seconds through Invoke, which finds the method
			   	// by its name string.
			   	Invoke("ReplayAction", 0.2f);
			  }
			  else if (hitInfo.transform.name == "MenuButton")
			  {
				Invoke("MenuAction", 0.2f);
			  }	
			  else if (hitInfo.transform.name == "FacebookButton")
			  {
				// The share text uses the level and star count stored by UpdateRating, and
				// m_facebook must be assigned in the scene.
				m_facebook.FeedActionName = "I Completed level " + m_completedLevel + " with " + m_nStars + " stars in 3 Dimensions.";
		  	  	m_facebook.ShareFeed();
			  }	
			}	
		}
		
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
		// An interstitial ad is requested before each scene change.
		InterstitialAds.ShowAds();
		Application.LoadLevel("GamePlay");
	}
	
	void MenuAction()
	{
		InterstitialAds.ShowAds();
		Application.LoadLevel("LevelSelection");
	}
	
	IEnumerator UpdateRating()
	{
		m_message.text = string.Empty;
		
		// TimeTaken and ActiveCubes default to 0 and CurrentLevel defaults to 1 if the keys are
		// missing.
		int timeElapsed =  PreviewLabs.PlayerPrefs.GetInt("TimeTaken", 0);
		int activeCubes = PreviewLabs.PlayerPrefs.GetInt("ActiveCubes", 0);
		int currentLevel = PreviewLabs.PlayerPrefs.GetInt("CurrentLevel", 1);
			
		int durationForStar5 = 0;
        int durationForStar4 = 0;
        int durationForStar3 = 0;
        int durationForStar2 = 0;
        int durationForStar1 = 0;
		
		//
		// Easy
		//
		if (currentLevel <= 10)
		{
			// Each limit is a percentage of the active cube count, and integer division truncates
			// it; for example, 20 cubes on level 5 give limits of 14, 16, 17, 18 and 19.
			durationForStar5 = (activeCubes * 70) / 100;
			durationForStar4 = (activeCubes * 80) / 100;
			durationForStar3 = (activeCubes * 85) / 100;
			durationForStar2 = (activeCubes * 90) / 100;
			durationForStar1 = (activeCubes * 95) / 100;	
		}
		//
		// Meduim
		//
		else if (currentLevel >=  11 && currentLevel <= 20)
		{
			// Levels 11 to 20 use tighter percentages for the upper star counts.
			durationForStar5 = (activeCubes * 60) / 100;
			durationForStar4 = (activeCubes * 65) / 100;
			durationForStar3 = (activeCubes * 75) / 100;
			durationForStar2 = (activeCubes * 85) / 100;
			durationForStar1 = (activeCubes * 95) / 100;
		}
		//
		// Hard
		//
		else 
		{
			// Every level above 20 falls into this table.
			durationForStar5 = (activeCubes * 50) / 100;
			durationForStar4 = (activeCubes  * 60) / 100;
			durationForStar3 = (activeCubes  * 70) / 100;
			durationForStar2 = (activeCubes  * 85) / 100;
			durationForStar1 = (activeCubes  * 95) / 100;
		}	
					
		// These steps force the limits to rise strictly from five stars down to one; for example,
		// 3 easy cubes truncate to 2, 2, 2, 2, 2, which become 2, 3, 4, 5, 6, and 0 cubes give 0,
		// 1, 2, 3, 4.
		if (durationForStar4 <= durationForStar5){
			durationForStar4 = durationForStar5 + 1;
		}
		if (durationForStar3 <= durationForStar4){
			durationForStar3 = durationForStar4 + 1;
		}
		if (durationForStar2 <= durationForStar3){
			durationForStar2 = durationForStar3 + 1;
		}
		if (durationForStar1 <= durationForStar2){
			durationForStar1 = durationForStar2 + 1;
		}
		
		
		int nStars = 0;
		// The star count comes from the first limit the time does not exceed, and a time above the
		// one-star limit leaves 0; for example, time 17 against 14, 16, 17, 18, 19 gives 3 stars.
		if (timeElapsed <= durationForStar5)
			nStars = 5;
		else if (timeElapsed <= durationForStar4)
			nStars = 4;
		else if (timeElapsed <= durationForStar3)
			nStars = 3;
		else if (timeElapsed <= durationForStar2)
			nStars = 2;
		else if (timeElapsed <= durationForStar1)
			nStars = 1;
		
		
		m_completedLevel = currentLevel;
		m_nStars = nStars;
		
		if (SoundManager.IsSoundEnabled())
		{
			// Zero stars plays the failed clip; any other count plays the completed clip.
			AudioSource.PlayClipAtPoint(nStars == 0 ? m_levelFailedAudioClip : m_levelCompletedAudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
		}
		
		//Save it
		int totalStarsEarned = 0;
		// Stars are summed over the keys for levels 0 to 99, before and after saving, so the end
		// of the coroutine can tell whether this run raised the overall total.
		for (int i = 0; i < 100; i ++)
		{
			int stars = PreviewLabs.PlayerPrefs.GetInt("Stars_4Level" + i, 0);
			totalStarsEarned += stars;
		}
		
		int oldstars = PreviewLabs.PlayerPrefs.GetInt("Stars_4Level" + currentLevel, 0);
		// Only a better result is written and flushed; an equal or worse result keeps the stored
		// count.
		if (nStars > oldstars)
		{
			
			PreviewLabs.PlayerPrefs.SetInt("Stars_4Level" + currentLevel, nStars);
		 	PreviewLabs.PlayerPrefs.Flush();
		}
		
		int newtotalStarsEarned = 0;
		for (int i = 0; i < 100; i ++)
		{
			int stars = PreviewLabs.PlayerPrefs.GetInt("Stars_4Level" + i, 0);
			newtotalStarsEarned += stars;
		}

		
		// Everything after this yield runs over later frames: a wait of 2.2 seconds, then the
		// level label, then one star every 0.2 seconds.
		yield return new WaitForSeconds(2.2f);
				
		m_levelTextMesh.text = "Level: " + currentLevel;
		m_levelTextMesh.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(.2f);
		
		// All five stars appear with their time limits, starting with star 1, which has the
		// loosest limit; they are filled only in the later loop.
		int counter = 0;
		while (counter < 5)
		{
			counter ++;
			
			switch(counter)
			{
				case 1:
					m_star1.SetActive(true);
					m_star1TextMesh.gameObject.SetActive(true);
					m_star1TextMesh.text = "" + durationForStar1;
				break;
				case 2:
					m_star2.SetActive(true);
					m_star2TextMesh.gameObject.SetActive(true);
					m_star2TextMesh.text = "" + durationForStar2;
				break;
				case 3:
					m_star3.SetActive(true);
					m_star3TextMesh.gameObject.SetActive(true);
					m_star3TextMesh.text = "" + durationForStar3;
				break;	
				case 4:
					m_star4.SetActive(true);
					m_star4TextMesh.gameObject.SetActive(true);
					m_star4TextMesh.text = "" + durationForStar4;
				break;	
				case 5:
					m_star5.SetActive(true);
					m_star5TextMesh.gameObject.SetActive(true);
					m_star5TextMesh.text = "" + durationForStar5;
				break;	
			}
			
			yield return new WaitForSeconds(.2f);
		}

		
		// The message depends only on the star count, so a count of 0 shows the retry text.
		if (nStars == 0)
		{
			m_message.text = "Try Again";
		}
		else if (nStars == 1)
		{
			m_message.text = "Try your best";
		}
		else if (nStars == 2)
		{
			m_message.text = "Need lots of Work";
		}
		else if (nStars == 3)
		{
			m_message.text = "Average";
		}
		else if (nStars == 4)
		{
			m_message.text = "Very Near";
		}
		else if (nStars == 5)
		{
			m_message.text = "Wow! You did it";
		}
		
		counter = 0;
		// Only the earned stars are filled, each one with a spark and its own clip, 0.2 seconds
		// apart; with 0 stars the loop does not run.
		while (counter < nStars)
		{
			counter ++;
			
			switch(counter)
			{
				case 1:
					m_star1.renderer.sharedMaterial.mainTexture = m_fullStar;
					Instantiate(m_sparkPrefab, m_star1.transform.position, m_sparkPrefab.transform.rotation);
					if (SoundManager.IsSoundEnabled())
					{
						AudioSource.PlayClipAtPoint(m_star1AudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
					}
				break;
				case 2:
					m_star2.renderer.sharedMaterial.mainTexture = m_fullStar;
					Instantiate(m_sparkPrefab, m_star2.transform.position, m_sparkPrefab.transform.rotation);
					if (SoundManager.IsSoundEnabled())
					{
						AudioSource.PlayClipAtPoint(m_star2AudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
					}
				break;
				case 3:
					m_star3.renderer.sharedMaterial.mainTexture = m_fullStar;	
					Instantiate(m_sparkPrefab, m_star3.transform.position, m_sparkPrefab.transform.rotation);
					if (SoundManager.IsSoundEnabled())
					{
						AudioSource.PlayClipAtPoint(m_star3AudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
					}
				break;	
				case 4:
					m_star4.renderer.sharedMaterial.mainTexture = m_fullStar;	
					Instantiate(m_sparkPrefab, m_star4.transform.position, m_sparkPrefab.transform.rotation);
					if (SoundManager.IsSoundEnabled())
					{
						AudioSource.PlayClipAtPoint(m_star4AudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
					}
				break;	
				case 5:
					m_star5.renderer.sharedMaterial.mainTexture = m_fullStar;	
					Instantiate(m_sparkPrefab, m_star5.transform.position, m_sparkPrefab.transform.rotation);
					if (SoundManager.IsSoundEnabled())
					{
						AudioSource.PlayClipAtPoint(m_star5AudioClip, new Vector3(0, 0, Camera.main.transform.position.z));
					}
				break;	
			}
			
			yield return new WaitForSeconds(.2f);
		}
		
		// The unlock message plays only if this run raised the stored total and the new total is a
		// multiple of 5; for example, a total rising from 8 to 10 triggers it, but one rising from
		// 10 to 12 does not.
		if (newtotalStarsEarned > totalStarsEarned && newtotalStarsEarned % 5 == 0)
		{
			yield return new WaitForSeconds(.2f);
			m_newLevelUnlockedMessage.animation.Play();
		}		
	}
}
