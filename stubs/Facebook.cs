// Stand-in for the Facebook SDK (a sign-in service): Init and Login answer at once as a logged-in
// user, Feed prints what would be posted, API answers with an error.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate(FBResult result);
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }

	public class FBResult
	{
		public FBResult(string text, string error)
		{
			Text = text;
			Error = error;
		}

		public string Text { get; private set; }
		public string Error { get; private set; }
		public Texture2D Texture { get { return null; } }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			onInitComplete();
		}

		public static void Login(string scope, FacebookDelegate callback)
		{
			IsLoggedIn = true;
			callback(new FBResult("{\"is_logged_in\":true}", null));
		}

		public static void GetAuthResponse(FacebookDelegate callback)
		{
			callback(new FBResult("{\"is_logged_in\":" + (IsLoggedIn ? "true" : "false") + "}", null));
		}

		public static void PublishInstall(FacebookDelegate callback)
		{
			callback(new FBResult("{}", null));
		}

		public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
			string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
		{
			System.Console.WriteLine("Facebook feed: " + linkName + " | " + linkCaption + " | " + link);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate callback)
		{
			callback(new FBResult(string.Empty, "The Facebook API is not available here"));
		}
	}
}
