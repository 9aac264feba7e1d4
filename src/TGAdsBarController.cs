/*
 * Shows promoted apps from the shared TGAds list on a row of image buttons with shortened titles,
 * and opens an app's link when its button is tapped. Start hides every button and makes one
 * placeholder slot per button, then fills the bar or hides it. UpdateAds can run again as each new
 * app arrives, and it reshuffles and refills until every slot shows an image.
 */
using UnityEngine;
using System.Collections;

public class TGAdsBarController : MonoBehaviour {

	public GameObject[] m_buttons;
	public TextMesh[] m_titles;
	
	public GameObject m_adsBar;
	
	private bool m_bPopulated = false;
	
	/// <summary>
	/// One entry per button: 1 when the slot shows a downloaded image, otherwise 0; populating
	/// stops only when no entry is 0.
	/// </summary>
	private ArrayList m_allButtonImages = new ArrayList();
	private ArrayList m_appInfos = new ArrayList();
	
	// Use this for initialization
	void Start () {
		// Expects m_titles to have at least as many entries as m_buttons.
		for (int x=0; x < m_buttons.Length; x++)
		{	
			m_buttons[x].SetActive(false);
			m_titles[x].text = string.Empty;
			
			m_allButtonImages.Add(0);
			
			TGApp app = new TGApp();
			m_appInfos.Add(app);
		}
		
		if (TGAds.SharedTGAds().m_apps.Count > 0)
		{
			UpdateAds();
		}
		else
		{
			m_adsBar.SetActive(false);
		}
	}
	
	public void UpdateAds () 
	{
		if (m_bPopulated) return;
		
		if (TGAds.SharedTGAds().m_apps.Count > 0)
		{
            try
            {

                ArrayList availableApps = new ArrayList();
			
			
                // Pick an app randomly and assign to a button;
                for (int x = 0; x < TGAds.SharedTGAds().m_apps.Count; x ++)
                {
				    availableApps.Add(TGAds.SharedTGAds().m_apps[x]);
                }

                ArrayList appsToDisplay = new ArrayList();
				
                // Shuffles by moving a random remaining app into the display list each time, so
                // each call can order the apps differently.
                while(availableApps.Count > 0)
                {
    				int randomNumber = TGUnityUtilities.RandomNumber(0, availableApps.Count - 1);
				
	    			appsToDisplay.Add(availableApps[randomNumber]);
    				availableApps.RemoveAt(randomNumber);
	    		}

                int buttonIndex = -1;
				
				int numberOfButtonsToEnable = m_buttons.Length;
				
				// Fills at most one button per app: with 3 apps and 5 buttons, buttons 0 to 2 are
				// enabled and slots 3 and 4 stay at 0, so later calls keep refilling.
				if (TGAds.SharedTGAds().m_apps.Count < m_buttons.Length)
				{
					numberOfButtonsToEnable = TGAds.SharedTGAds().m_apps.Count;
				}
				
				for (int x = 0; x < appsToDisplay.Count; x++) 
				{
					TGApp app = (TGApp)appsToDisplay[x];


					buttonIndex ++;
					
					if (buttonIndex >= numberOfButtonsToEnable)
					{
						break;
					}
					
    				GameObject buttonGO = m_buttons[buttonIndex];
    				buttonGO.SetActive(true);
    			
					if (app.m_imageTexture2D != null)
					{
                        // Copies the current material and destroys the old one, so this button has
                        // its own material before its texture is set.
                        Material newMat = new Material(buttonGO.renderer.material);
                        Destroy(buttonGO.renderer.material);
    					buttonGO.renderer.material = newMat;
    					
	    				buttonGO.renderer.material.mainTexture = app.m_imageTexture2D;
	    				buttonGO.GetComponent<ButtonState>().m_texture1 = app.m_imageTexture2D;
	    				buttonGO.GetComponent<ButtonState>().m_texture2 = app.m_imageTexture2D;
    				
						m_allButtonImages[buttonIndex] = 1;
    				}
    				else
    				{
						buttonGO.renderer.material.mainTexture = null;
	    				buttonGO.GetComponent<ButtonState>().m_texture1 = null;
	    				buttonGO.GetComponent<ButtonState>().m_texture2 = null;
						
						m_allButtonImages[buttonIndex] = 0;
    				}
					
					string appTitle = app.m_title;
					// Longer titles keep their first 11 characters plus two dots, so a
					// 20-character title becomes 13 characters.
					if (appTitle.Length > 13)
					{
						appTitle = appTitle.Remove(11, appTitle.Length - 11);
						appTitle += "..";
					}
					m_titles[buttonIndex].text = appTitle;

    				m_appInfos[buttonIndex] = app;
    			}
				
				bool reCheck = false;
				for(int x=0; x < m_allButtonImages.Count; x++)
				{
					if ((int)m_allButtonImages[x] == 0) 
					{
						reCheck = true;
						break;
					}
				}
				
				if (!reCheck)
				{
					m_bPopulated = true;
				}
			}
			catch (System.Exception ex)
			{
				// Failures while filling are only logged, which leaves the bar as far as it got.
				Debug.Log("Exception happening" + ex.Message);
			}
		}
	}
	
	public void TappedOnButton(string hitName)
	{
		// AppImage1 to AppImage9 map to slots 0 to 8; a slot still holding its Start placeholder
		// has no link, so tapping it does nothing.
		int triggerIndex = -1;
		if (hitName == "AppImage1")
		{
			triggerIndex = 0;
		}
		else if (hitName == "AppImage2")
		{
			triggerIndex = 1;
		}
		else if (hitName == "AppImage3")
		{
			triggerIndex = 2;
		}
		else if (hitName == "AppImage4")
		{
			triggerIndex = 3;
		}
		else if (hitName == "AppImage5")
		{
			triggerIndex = 4;
		}
		else if (hitName == "AppImage6")
		{
			triggerIndex = 5;
		}
		else if (hitName == "AppImage7")
		{
			triggerIndex = 6;
		}
		else if (hitName == "AppImage8")
		{
			triggerIndex = 7;
		}
		else if (hitName == "AppImage9")
		{
			triggerIndex = 8;
		}
		
		if (triggerIndex >= 0)
		{
			TGApp app = (TGApp)m_appInfos[triggerIndex];
			
			if (app.m_applink != null)
			{
				Utilities.OpenURL(app.m_applink);
			}
		}
	}
}
