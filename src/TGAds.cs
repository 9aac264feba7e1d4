/*
 * Fetches a JSON list of promoted apps, downloads each app's image and keeps the results in one
 * shared list that the ads bar reads. DownloadAdsData runs as a coroutine on the single instance
 * from SharedTGAds and skips the running app and any installed app. After each app is added, it
 * switches on the ads bar once through the menu controller and asks the bar to refresh, so the bar
 * fills in while downloads continue.
 */
using UnityEngine;
using System.Collections;

public class TGApp
{
	public string m_pid;
	public string m_title;
	public string m_description;
	public string m_imageLink;
	public string m_applink;
	public string m_packagename;

	public Texture2D m_imageTexture2D;
}

public class TGAds {

    private static TGAds m_ads = null;

    /// <summary>
    /// Lazily creates the single instance; the app list and the ready flag live on it, so every
    /// caller sees the same data.
    /// </summary>
    public static TGAds SharedTGAds()
    {
        if (m_ads == null)
        {
            m_ads = new TGAds();
        }

        return m_ads;
    }

    private string m_getListUrl = 
            "http://belravan.example/android/index.php?method=getListForAndroidFenviLorAppsGoogle";

    /// <summary>
    /// Set once a non-empty response has been parsed, which stops later calls from downloading
    /// again.
    /// </summary>
    public bool m_bAdsReady = false;
	private bool m_adsBarActivated = false;
	
	public ArrayList m_apps = new ArrayList();
	
    #region Download_Categories


	public IEnumerator DownloadAdsData() 
	{
	    if (!m_bAdsReady && m_getListUrl != null)
	    {
	        WWW www = new WWW(m_getListUrl);

	        float elapsedTime = 0.0f;
	        // Polls once per frame and gives up after about ten seconds of frame time; a timed-out
	        // request is then handled like a failed one.
	        while (!www.isDone)
	        {
	            elapsedTime += Time.deltaTime;
	            if (elapsedTime >= 10.0f) break;
	            yield return null;
	        }

	        if (!www.isDone || !string.IsNullOrEmpty(www.error))
	        {
	            // On failure, show error message.
                var msg = string.Format("Fail Whale!\n{0}", www.error);
                Debug.LogError(msg);

				yield break;
	        }
			
	        string response = www.text;
			
	        // Load apps.
	        if (response.Length > 0)
	        {
	            var json = (IDictionary)MiniJSON.Json.Deserialize(response);
	            var allApps = (IList)json["Data"];
	            // Only a present Data list replaces the current apps, and they are cleared first.
	            if (null != allApps)
	            {
                    // clear apps.
                    m_apps.Clear();

	                // extract apps and save in app list.
	                for(int appIndex = 0; appIndex < allApps.Count; appIndex++)
	                {
						var appInfo = (IDictionary)allApps[appIndex];
						if (null != appInfo)
						{
							TGApp app = new TGApp();
							
							app.m_pid = (string)appInfo["PID"];
							
							app.m_packagename = (string)appInfo["Package_Name"];

							app.m_applink = (string)appInfo["ApplicationLink"];
							
							if (Utilities.GetPackageName() == app.m_packagename)
							{
								// we don't like this app being recommended within itself
								continue;
							}
							
							if (Utilities.IsAppInstalled(app.m_packagename))
							{
								// let's not show this app if it has been installed
								continue;
							}

							app.m_title = (string)appInfo["Title"];

							app.m_description = (string)appInfo["Message"];
								
							app.m_imageLink = (string)appInfo["ImageUrl"];

							// download image
							WWW imageWWW = new WWW(app.m_imageLink);
							
							elapsedTime = 0.0f;
							// Images get a shorter three-second budget; when it runs out, the app
							// is still listed, with a null texture.
							while (!imageWWW.isDone)
							{
								elapsedTime += Time.deltaTime;
								if (elapsedTime >= 3.0f) break;
								yield return null;
							}
							
							app.m_imageTexture2D = imageWWW.isDone ? imageWWW.texture : null;
							
							m_apps.Add(app);
							
							if (!m_adsBarActivated)
							{
								m_adsBarActivated = true;
																
								// set the ads icons visible
								GameObject controller = GameObject.FindGameObjectWithTag("MenuController");
								if (controller)
								{
									controller.GetComponent<MenuController>().ActivateAdsBar();
								}
							}
							
							GameObject adsBar = GameObject.FindGameObjectWithTag("TGAdsBar");
							if (adsBar)
							{
								adsBar.GetComponent<TGAdsBarController>().UpdateAds();
							}
						}
					}
	            }
			
	            m_bAdsReady = true;
	        }
	    }
    }
	#endregion  	
}
