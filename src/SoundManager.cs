using UnityEngine;

/// <summary>
/// The sound setting, kept in the player prefs so that it outlives a restart; on by default.
/// </summary>
public class SoundManager
{
	public static bool IsSoundEnabled()
	{
		return PreviewLabs.PlayerPrefs.GetInt("SoundEnabled", 1) == 1;
	}
	
	public static void SetSoundEnabled(bool bEnabled)
	{
		PreviewLabs.PlayerPrefs.SetInt("SoundEnabled", bEnabled ? 1 : 0);
		PreviewLabs.PlayerPrefs.Flush();
	}
}
