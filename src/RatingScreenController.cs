/*
 * Fills a rating screen's featured-app slots from the TGAds app list and turns taps on its buttons
 * into actions. Start clears every slot's texts and sets up two lists that run parallel to the
 * slots: one image flag and one placeholder TGApp per slot. CheckAndUpdateApps runs from Start and
 * then every Update. It shuffles the ads and copies titles, descriptions and textures into the
 * slots, using the same indices as those lists. Update also handles Escape and passes touch or
 * mouse input to TouchDownAt, TouchUpAt and TouchCanceled. These raycast into the scene, drive
 * RatingButtonState on tagged buttons and choose the action by the hit object's name.
 */
using UnityEngine;
using System.Collections;

public class RatingScreenController : MonoBehaviour {

	public GameObject[]	m_AppGOs; // this array contains the menu item containers
	
	/// <summary>
	/// Countdown in seconds. It starts at zero, so the first call from Start passes the throttle;
	/// after that the slots are re-checked every m_durationToCheckAds.
	/// </summary>
	private float 		m_timeToCheckForAds;
	private float 		m_durationToCheckAds = 0.1f;
	/// <summary>
	/// Set once every slot has received a texture. From then on CheckAndUpdateApps no longer
	/// rewrites the slots.
	/// </summary>
	private bool 		m_bPopulated;

	/// <summary>
	/// A copy of m_AppGOs in the same order, not shuffled. Slot i here matches index i in
	/// m_allButtonImages and m_appInfos.
	/// </summary>
	private ArrayList m_AppGOsRandom = new ArrayList();
	private ArrayList m_allButtonImages = new ArrayList(); // this ArrayList keeps track if the images are loaded already
	/// <summary>
	/// The TGApp shown in each slot. TouchUpAt reads it for AppButton1 to AppButton3 through
	/// indices 0 to 2.
	/// </summary>
	private ArrayList m_appInfos = new ArrayList();

	void Start () {
	
		foreach (GameObject go in m_AppGOs)
		{
			m_AppGOsRandom.Add(go);
		}

		for (int i=0;i<m_AppGOsRandom.Count;i++)
		{ 
			GameObject appGO = (GameObject)m_AppGOsRandom[i];	
			RatingScreenFeaturedApp app = appGO.GetComponent<RatingScreenFeaturedApp>();

			app.m_appTitle1.text = "";
			app.m_appTitle2.text = "";

			app.m_appDescription1.text = "";
			app.m_appDescription2.text = "";		
			
			// 0 means no texture yet, 1 means loaded. Values are unboxed later with an (int) cast,
			// so only ints may be stored here.
			m_allButtonImages.Add(0);	
			
			// A placeholder, so m_appInfos has an entry for every slot before any ads arrive and
			// TouchUpAt can index it safely.
			TGApp blank = new TGApp();
			m_appInfos.Add(blank);
		}
	
		CheckAndUpdateApps();	
	}

	void CheckAndUpdateApps()
	{
		// Throttle: with the 0.1 s duration at 60 fps, the body runs about every sixth frame and
		// returns early on the others.
		m_timeToCheckForAds -= Time.deltaTime;
		if (m_timeToCheckForAds <= 0.0f)
		{
			m_timeToCheckForAds = m_durationToCheckAds;
		} else {
			return;
		}
		
		if (!m_bPopulated && TGAds.SharedTGAds().m_apps.Count > 0 && m_AppGOs.Length > 0)
		{
			ArrayList resortedArray = new ArrayList();
			
			for (int i=0;i<TGAds.SharedTGAds().m_apps.Count;i++) 
			{
				resortedArray.Add (TGAds.SharedTGAds().m_apps[i]);	
			}
			
			ArrayList appAppsRandom = new ArrayList();
			// Each pass picks a random remaining entry, moves it to appAppsRandom and removes it
			// from resortedArray, so every ad appears once in the new order.
			while (resortedArray.Count > 0)
			{
				int randomIndex = TGUnityUtilities.RandomNumber(0,resortedArray.Count-1);
				
				appAppsRandom.Add(resortedArray[randomIndex]);
				resortedArray.RemoveAt(randomIndex);
			}

			// The smaller of the ad count and the slot count. For example, 5 ads and 3 slots give
			// 3: the first 3 shuffled ads fill slots 0 to 2, and the loop below breaks at the
			// fourth ad.
			int iLoopSize = TGAds.SharedTGAds().m_apps.Count > m_AppGOsRandom.Count ? m_AppGOsRandom.Count : TGAds.SharedTGAds().m_apps.Count;
			
			int counter = -1;
			
			for (int i=0;i<appAppsRandom.Count;i++)
			{ 
				TGApp app = (TGApp)appAppsRandom[i];
				
				counter++;
				if (counter>=iLoopSize)
				{break;}
				
				GameObject appGO = (GameObject)m_AppGOsRandom[counter];	
				appGO.SetActive(true);

				RatingScreenFeaturedApp appButton = appGO.GetComponent<RatingScreenFeaturedApp>();
				
                if (app.m_imageTexture2D != null)
				{
					// The renderer's material is replaced with a fresh copy before the texture is
					// set, and the previous instance is destroyed, so repeated populate passes
					// swap materials instead of piling them up.
					Material newMaterial = new Material(appGO.renderer.material);
					Destroy(appGO.renderer.material);
	                appGO.renderer.material = newMaterial;
					
                    appGO.renderer.material.mainTexture = app.m_imageTexture2D;
					
					m_allButtonImages[counter] = 1;
				} else {
					appGO.renderer.material.mainTexture = null;
					m_allButtonImages[counter] = 0;
				}

				
				// setup text
				string myTitle = app.m_title;
				// Titles longer than 22 characters keep 20 characters plus "..". A 25-character
				// title becomes 22 characters, while titles of 21 or 22 characters stay unchanged.
				if (myTitle.Length > 22)
				{
					myTitle = myTitle.Remove(20,myTitle.Length-20);
					myTitle = myTitle + ".." ;
				}
				
				string description = app.m_description;
				// Same rule as for titles, but capped at 30: a longer description keeps 28
				// characters plus "..".
				if (description.Length > 30)
				{
					description = description.Remove(28,description.Length-28);
					description = description + "..";
				}
				
				appButton.m_appTitle1.text = myTitle;
				appButton.m_appTitle2.text = myTitle;
				appButton.m_appDescription1.text = description;
				appButton.m_appDescription2.text = description;		
							
				m_appInfos[counter] = app;
			}
							
				// check if all the images are loaded
				
			bool bImageMissing = false;
			// Any slot still flagged 0, including a slot no ad reached, keeps m_bPopulated false.
			// The next throttled pass then refills every slot with a fresh shuffle.
			for (int k=0;k<m_allButtonImages.Count;k++)
			{
				if ((int)m_allButtonImages[k]==0)
				{
					bImageMissing = true;
					break;
				}
			}
			
			if (!bImageMissing)
			{
				m_bPopulated  = true;
			}
		}
	}
	
	
	void Update () 
	{
		CheckAndUpdateApps();
	
		// Escape resumes whichever controllers exist and destroys the screen immediately, not
		// after a delay.
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			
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
    	    
			Destroy(this.gameObject);
		}
	
		HandleTouchActions();
	}
	
	private void HandleTouchActions()
	{
        // Mobile players read only the first touch. Other platforms use the left mouse button and
        // have no cancel path.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
        {
	        if (Input.touchCount > 0) { if (Input.GetTouch(0).phase == TouchPhase.Began)    TouchDownAt(Input.GetTouch(0).position); }
	        if (Input.touchCount > 0) { if (Input.GetTouch(0).phase == TouchPhase.Ended)    TouchUpAt(Input.GetTouch(0).position); }	
	        if (Input.touchCount > 0) { if (Input.GetTouch(0).phase == TouchPhase.Canceled) TouchCanceled(Input.GetTouch(0).position);} 
        
        } else {
            if (Input.GetMouseButtonDown(0)) { TouchDownAt(Input.mousePosition); }
            if (Input.GetMouseButtonUp(0))   { TouchUpAt(Input.mousePosition); }    	
		}	
	}
	
	private void TouchDownAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay (position);
        RaycastHit hit;
        // Only hits within 1000 units count, and only on objects tagged "Button".
        if (Physics.Raycast (ray, out hit,1000.0f)) 
        {
			if (hit.transform.tag == "Button")
			{
				RatingButtonState state = hit.transform.GetComponent<RatingButtonState>();
				state.TouchDown();	
			}			
		}
	}
	
	private void TouchUpAt(Vector3 position)
	{
		Ray ray = Camera.main.ScreenPointToRay (position);
        RaycastHit hit;
        if (Physics.Raycast (ray, out hit,1000.0f)) 
        {
			if (hit.transform.tag == "Button")
			{
				RatingButtonState state = hit.transform.GetComponent<RatingButtonState>();
				// Acts only when the hit button's m_bPressed flag is set. Otherwise the release
				// simply falls through to the reset loop below.
				if (state.m_bPressed) 
				{
					if (hit.transform.name == "AppButton1")
					{
					    // Until the slots are populated, this is the placeholder from Start, and a
					    // link is opened only when m_applink is non-null.
					    TGApp appInfo = (TGApp)m_appInfos[0];
					    if (appInfo.m_applink != null)
					    {
					        string url = appInfo.m_applink;
					        Utilities.OpenURL(url);
					    } 					
					}
					else if (hit.transform.name == "AppButton2")
					{
					    TGApp appInfo = (TGApp)m_appInfos[1];
					    if (appInfo.m_applink != null)
					    {
					        string url = appInfo.m_applink;
					        Utilities.OpenURL(url);
					    }						
					}
					else if (hit.transform.name == "AppButton3")
					{
					    TGApp appInfo = (TGApp)m_appInfos[2];
					    if (appInfo.m_applink != null)
					    {
					        string url = appInfo.m_applink;
					        Utilities.OpenURL(url);
					    }	
					}
					else if (hit.transform.name == "CancelButton")
					{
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
						// Destruction is delayed by 0.1 s, and the return skips the button reset
						// loop at the end of the method.
						Destroy(this.gameObject,0.1f);
						return;
					}
					else if (hit.transform.name == "QuitButton")
					{
						Application.Quit();
						return;
					}
					else if (hit.transform.name == "ReviewButton")
					{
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
	            	    
						Destroy(this.gameObject,0.1f);
						
						// The screen is already scheduled for destruction when the rating page is
						// opened.
						Utilities.GotoRating();
						return;
					}
				}
			}			
		}

        // A release on empty space, on a button that was not pressed or on an unhandled button
        // clears the pressed state of every tagged button.
        GameObject[] buttonGOs = GameObject.FindGameObjectsWithTag("Button");
                
        for (int i=0;i<buttonGOs.Length;i++)
        {
	        RatingButtonState myState = buttonGOs[i].GetComponent<RatingButtonState>();
	        if (myState!=null) {myState.TouchUp();}	
        }
	}
	
	private void TouchCanceled(Vector3 position)
	{
        // A cancelled touch resets every tagged button without triggering any action.
        GameObject[] buttonGOs = GameObject.FindGameObjectsWithTag("Button");
        for (int i=0;i<buttonGOs.Length;i++)
        {
	        RatingButtonState myState = buttonGOs[i].GetComponent<RatingButtonState>();
	        if (myState!=null) {myState.TouchUp();}	
        }		
	}
	
}
