using UnityEngine;

/// <summary>
/// Plays the music and sound effects unless they are muted.
/// </summary>
public static class SoundManager
{
	public enum SoundName
	{
		Button_Click_Sound,
	}

	public enum MusicName
	{
		bgmusic_1,
	}

	public static bool isMuteMusic;
	public static bool isMuteSound;

	// The music playing now, if any, and the last sound effect played.
	public static MusicName? playingMusic;
	public static SoundName? lastSound;

	public static void MuteMusic (bool mute)
	{
		isMuteMusic = mute;
		if (mute)
			playingMusic = null;
	}

	public static void MuteSound (bool mute)
	{
		isMuteSound = mute;
	}

	public static void PlayMusic (MusicName music, bool loop)
	{
		if (isMuteMusic)
			return;
		playingMusic = music;
		Debug.Log ("Music: " + music + (loop ? " (loop)" : string.Empty));
	}

	public static void PlaySound (SoundName sound)
	{
		if (isMuteSound)
			return;
		lastSound = sound;
		Debug.Log ("Sound: " + sound);
	}
}
