using UnityEngine;

/// <summary>
/// SoundManager: handles sound options for the game: set/unset, save to PlayerPrefs.
/// </summary>
public class SoundManager: MonoBehaviour
{
	public SoundManager ()
	{
	}
	
    /// <summary>
    /// -1 means not read yet. The first call loads it from the saved flag, then 1 means on and 0
    /// means off.
    /// </summary>
    static int soundEnabled = -1;

    static public bool IsSoundEnabled()
    {
		if(soundEnabled == -1)
		{
			soundEnabled = (PreviewLabs.PlayerPrefs.GetBool("SoundDisabled") ? 0 : 1);
		}
        return soundEnabled == 1;
    }

    static public void SetSoundEnabled(bool bEnabled)
    {
        soundEnabled = bEnabled ? 1 : 0;
        // The key stores the inverse of bEnabled.
        PreviewLabs.PlayerPrefs.SetBool("SoundDisabled", bEnabled ? false : true);
        PreviewLabs.PlayerPrefs.Flush();
    }
}
