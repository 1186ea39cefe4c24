/*
 * Names the music tracks and sound effects as two enums whose values run from 0 in declaration
 * order.
 */
using UnityEngine;

public class SoundIndex {
	public enum MusicIdx
	{
		/// <summary>
		/// Each value is its position in the list: playback_music1 is 1, playback_time_warning is 6
		/// and playback_bonus_music1 is 7, so inserting a member renumbers every member after it.
		/// </summary>
		background_music,
		
		playback_music1,
		playback_music2,
		playback_music3,
		playback_music4,
		playback_music5,
		playback_time_warning,
		
		playback_bonus_music1,
		playback_bonus_music2,
		playback_bonus_music3,
		playback_bonus_music4,
		playback_bonus_music5
	}
	
	
	public enum SoundIdx
	{	
		/// <summary>
		/// Numbered the same way: click_soundeffect is 0 and score_effect_sound is 6.
		/// </summary>
		click_soundeffect,
		pickflower_soundeffect,
		flowerget_soundeffect,
		game_win_effect,
		game_over_effect,
		game_middle_success,
		score_effect_sound
	}
}
