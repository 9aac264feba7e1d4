// Stand-ins for the phone's native side (Utilities: store, dialogs, analytics, installed apps) and
// the ad network (InterstitialAds, AdBannerObserver): they print what they would show or do.
using UnityEngine;

public static class Utilities
{
	public static string GetPackageName()
	{
		return "com.example.colourcubes";
	}

	public static bool IsAppInstalled(string packageName)
	{
		return packageName == GetPackageName();
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}

	public static void GotoRating()
	{
		Application.OpenURL("market://details?id=" + GetPackageName());
	}

	public static void ShowMoreApps()
	{
		Application.OpenURL("market://search?q=pub:Example");
	}

	public static void ShowRatingDialog()
	{
		System.Console.WriteLine("Rating dialog shown");
	}

	public static void StartSessionLog()
	{
		System.Console.WriteLine("Session log started");
	}
}

public static class InterstitialAds
{
	public static void StartAds()
	{
		System.Console.WriteLine("Interstitial ads started");
	}

	public static void ShowAds()
	{
		System.Console.WriteLine("Interstitial ad shown");
	}
}

public static class AdBannerObserver
{
	public static void Initialize()
	{
		System.Console.WriteLine("Ad banner started");
	}
}
