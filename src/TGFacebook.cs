/*
 * Drives a Facebook share through a small step machine in m_fbStep, which OnGUI advances.
 * ShareFeed starts it at 4 when already logged in and at 1 otherwise. Step 1 waits for the static
 * isFBInit flag set by OnInitComplete; step 2 moves to 3 and requests login. LoginCallback sets 4
 * or 0 from the reply, and step 4 resets to 0 and opens the feed dialog. Start runs FB.Init only
 * while isFBInit is false, and because the flag is static, this holds across instances.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using MiniJSON;

public class TGFacebook : MonoBehaviour
{

	public int	m_fbStep;

    private Texture2D lastResponseTexture;

    private static FacebookDelegate g;


    private string FeedToId = String.Empty;
    private string FeedLink = String.Empty;
    private string FeedLinkName = String.Empty;
    private string FeedLinkCaption = "3 Dimensions";
    private string FeedLinkDescription = String.Empty;
    private string FeedPicture = "https://lh5.ggpht.com/mlatFaPECtJ5hrCW4OfokhVIf6jdQ_0oE2JSYR5_ZpGmlv9XsvcgbEottBGPvepAI5I=w100";
    private string FeedMediaSource = String.Empty;
    public string FeedActionName =  "3 Dimensions (Game for Everybody)";
    private string FeedActionLink = "https://play.google.com/store/apps/details?id=mivolio.dimensions";
    private string FeedReference = "http://dorrevan.example";
   
    string lastResponse = string.Empty;
    public string ApiQuery = string.Empty;
	static bool isFBInit = false;

	void Start()
	{
		CallFBInit();
	}

    void OnGUI()
    {
    	if( m_fbStep == 1){
			Debug.Log("m_fbStep = " + m_fbStep + "  isFBInit: " +  isFBInit);
			if(isFBInit){
				Debug.Log("Entering to 2nd step");
				m_fbStep = 2;
			}
		}
		if( m_fbStep ==2){
			Debug.Log("Calling login");
			// The step advances before the call because OnGUI can run several times per frame.
			// Step 3 does nothing until LoginCallback replaces it.
			m_fbStep = 3;
			CallFBLogin();
		}
		if (m_fbStep == 4){
			// Resetting to 0 first means the feed dialog opens once per ShareFeed call. Any
			// exception from the dialog is logged and swallowed.
			m_fbStep = 0;
				if (FB.IsLoggedIn){
					try{
						CallFBFeed();
						Debug.Log("FeedLink: Feed Doalog Called");	
					} catch (Exception e){
						Debug.Log("FeedLink: " + e.Message);
					}
				}
			}
	}
	
	public void ShareFeed(){
		Debug.Log("ShareFeed Called : isFBInit : " + isFBInit);
		if (FB.IsLoggedIn){
			m_fbStep = 4;
		} else {
			m_fbStep = 1;
		}
	}


	void CallFBInit()
	{
	 if(!isFBInit){
	    FB.Init(OnInitComplete,OnHideUnity);
	    }
	}

	void OnInitComplete()
	{
		Debug.Log("FB.Init completed");
        isFBInit = true;
        Debug.Log("isFBInit : " + isFBInit);
        CallGetAuthResponse();
        FB.PublishInstall(delegate(FBResult response) { Debug.Log("PublishInstall: "+response.Text); });
	}

	void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}

	void CallFBLogin()
	{
        if (!FB.IsLoggedIn)
            FB.Login("email,publish_actions", LoginCallback);
	}

	void CallGetAuthResponse()
	{
        FB.GetAuthResponse(AuthCallback);
	}

	void CallFBFeed()
	{
        // Passes the recipient, the action link, the action name, the caption and the picture,
        // with empty strings for the other text fields and null for the trailing arguments.
        FB.Feed(
			FeedToId,
			FeedActionLink,
			FeedActionName,
			FeedLinkCaption, 
			String.Empty,
			FeedPicture,
			String.Empty,
			String.Empty,
			String.Empty,
			String.Empty,
			null,
			null);
	}
	
    /// <summary>
    /// Stores the reply from CallFBAPI. Queries containing "/picture" keep the returned texture
    /// instead of the text.
    /// </summary>
    void Callback(FBResult result) {
        lastResponseTexture = null;
        if (result.Error != null) {
            lastResponse = "Error Response:\n" + result.Error;
        }
        else if (!ApiQuery.Contains("/picture")) {
            lastResponse = "Success Response:\n" + result.Text;
        }
        else {
            lastResponseTexture = result.Texture;
            lastResponse = "Success Response:\n";
        }
    }
        
	void AuthCallback(FBResult result)
	{
		Debug.Log("AuthCallback: " + result.Text + " Error : " + result.Error);
	}

	void LoginCallback(FBResult result)
	{
		Debug.Log("LoginCallback: " + result.Text + " Error : " + result.Error);
		// On error the step stays at 3, so nothing more happens until ShareFeed is called again.
		if(result.Error == null){
            var dict = Json.Deserialize(result.Text) as IDictionary;
            // The reply is parsed as JSON, and its is_logged_in value decides whether the flow
            // moves on to the feed step.
            bool isLoggedIn = (bool)dict["is_logged_in"];
			m_fbStep = isLoggedIn ? 4 : 0 ;
		}
	}

	void CallFBAPI(){
	        FB.API(ApiQuery, Facebook.HttpMethod.GET, Callback);
		}

}
