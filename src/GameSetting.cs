/*
 * Holds the current player's profile as static state shared by every scene, together with fixed
 * prices and limits. GameManager fills the profile fields from PlayerPrefs and writes them back.
 * The mute flags are the only values saved here, under keys with no profile prefix, so guest and
 * Facebook players share them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The player's profile, friends, records, items and settings, with the game's prices and rewards.
/// </summary>
public static class GameSetting
{
	public const int FB_LOGIN_REWARD_COIN = 500;
	public const int FB_LOGIN_REWARD_DIAMOND = 10;
	public const int MAX_LEVELS_IN_PACKAGE = 20;
	public const int MAX_HEART = 5;
	public const int START_COIN = 300;
	public const int START_DIAMOND = 5;

	static readonly string MUTE_MUSIC = "MuteMusic";
	static readonly string MUTE_SOUND = "MuteSound";

	// Prices by item type, in coin and in diamond.
	static readonly Dictionary<GameItem.ItemType, int> coinPrices = new Dictionary<GameItem.ItemType, int> {
		{ GameItem.ItemType.remove_one_flower, 100 },
		{ GameItem.ItemType.more_move, 200 },
		{ GameItem.ItemType.more_time, 200 },
		{ GameItem.ItemType.more_flower_after_end, 300 },
	};
	static readonly Dictionary<GameItem.ItemType, int> diamondPrices = new Dictionary<GameItem.ItemType, int> {
		{ GameItem.ItemType.remove_one_flower, 2 },
		{ GameItem.ItemType.more_move, 5 },
		{ GameItem.ItemType.more_time, 5 },
		{ GameItem.ItemType.more_flower_after_end, 8 },
	};

	public static string user_id = string.Empty;
	public static string user_first_name = string.Empty;
	public static string user_last_name = string.Empty;
	public static string user_email = string.Empty;
	public static string user_photo_url = string.Empty;
	public static Texture userPhotoTexture;

	public static int coin;
	public static int diamond;
	public static int heart;
	public static int maxLevel = 1;
	public static int curLevel = 1;
	public static int isFirstFBLogin;

	public static DateTime lastBragTime;
	public static DateTime lastInvitePopupTime;

	public static bool isMuteMusic;
	public static bool isMuteSoundEffect;

	public static Dictionary<string, FriendInfo> friendInfoList = new Dictionary<string, FriendInfo> ();
	public static List<LevelPlayRecord> records = new List<LevelPlayRecord> ();
	/// <summary>
	/// Keyed by the item type's number rather than the enum, matching the (int)type keys that
	/// GameManager uses.
	/// </summary>
	public static Dictionary<int, GameItem> owned_items = new Dictionary<int, GameItem> ();

	public static LevelPlayRecord GetRecordedData (int level)
	{
		// Gives null when the level has no record.
		return records.Find (record => record.level == level);
	}

	public static int GetItemCount (GameItem.ItemType type)
	{
		GameItem item;
		return owned_items.TryGetValue ((int)type, out item) ? item.item_count : 0;
	}

	public static int GetItemPriceForCoin (GameItem.ItemType type)
	{
		// The four defined types all have prices; any other numeric value makes the dictionary
		// indexer throw.
		return coinPrices [type];
	}

	public static int GetItemPriceForDiamond (GameItem.ItemType type)
	{
		return diamondPrices [type];
	}

	public static bool CanPurchaseItemUsingCoin (GameItem.ItemType type)
	{
		// An exact amount is enough: 200 coins buy more_move and leave 0.
		return coin >= GetItemPriceForCoin (type);
	}

	public static bool CanPurchaseItemUsingDiamond (GameItem.ItemType type)
	{
		return diamond >= GetItemPriceForDiamond (type);
	}

	public static void MuteMusic (bool mute)
	{
		isMuteMusic = mute;
		PlayerPrefs.SetInt (MUTE_MUSIC, mute ? 1 : 0);
		PlayerPrefs.Save ();
	}

	public static void MuteSound (bool mute)
	{
		isMuteSoundEffect = mute;
		PlayerPrefs.SetInt (MUTE_SOUND, mute ? 1 : 0);
		PlayerPrefs.Save ();
	}

	public static void LoadEnvSetting ()
	{
		// Only a stored 1 counts as muted; a missing key or any other value reads as not muted.
		isMuteMusic = PlayerPrefs.GetInt (MUTE_MUSIC, 0) == 1;
		isMuteSoundEffect = PlayerPrefs.GetInt (MUTE_SOUND, 0) == 1;
	}
}
