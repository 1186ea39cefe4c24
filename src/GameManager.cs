/*
 * Keeps the player's profile in PlayerPrefs under a prefix that depends on whether the player is
 * logged in to Facebook, and copies it into GameSetting's static fields and back.
 * LoadProfileDataFromLocal fills GameSetting, and each change that must last, such as a heart
 * gained or an item bought, goes through UpdateProfileData, which writes every field and saves.
 * The inbox is stored as a JSON text under the same prefix and is held in FacebookManager's mail
 * list while the game runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.MiniJSON;

/// <summary>
/// Loading state, the local profile and inbox in PlayerPrefs, hearts and item purchases.
/// </summary>
public class GameManager : Singleton<GameManager>
{
	/// <summary>
	/// Scenes registers its builder under this name and the play screens load it, so all of them
	/// must use the same string.
	/// </summary>
	public static readonly string LEVEL_SELECT_SCENE = "LevelSelectScene";

	/// <summary>
	/// Keys ending in "_" are followed by a level or friend id; for a guest, level 3's score is
	/// "PickFlower_Guest_LevelRecordScore_3".
	/// </summary>
	public static readonly string LAST_BRAG = "LastBragTime";
	public static readonly string LAST_INVITE_TIME = "LastInviteTime";
	public static readonly string FB_LOGIN_TIME = "FBLoginTime";
	public static readonly string LEVEL_RECORD_SCORE = "LevelRecordScore_";
	public static readonly string LEVEL_RECORD_STAR = "LevelRecordStar_";
	public static readonly string HEART_REQUEST_TIME = "HeartRequestTime_";
	/// <summary>
	/// Every private key is read and written after the profile prefix, so guest and Facebook
	/// profiles never share values.
	/// </summary>
	static readonly string COIN = "Coin";
	static readonly string DIAMOND = "Diamond";
	static readonly string HEART = "Heart";
	static readonly string MAX_LEVEL = "MaxLevel";
	static readonly string CUR_LEVEL = "CurLevel";
	static readonly string FIRST_FB_LOGIN = "FirstFBLogin";
	static readonly string ITEM_COUNT = "ItemCount_";
	static readonly string INBOX = "InBox";

	// Milliseconds between two brag posts and between two invite popups.
	public const double BRAG_INTERVAL = 24 * 60 * 60 * 1000.0;
	/// <summary>
	/// Three times BRAG_INTERVAL: 259,200,000 milliseconds.
	/// </summary>
	public const double INVITE_INTERVAL = 3 * 24 * 60 * 60 * 1000.0;

	public bool isDisableLevelSelect = false;
	public bool IsLoadingData { get; private set; }
	public string LoadingMessage = string.Empty;
	public float LoadingProgressValue = 0;
	public string ErrorMessage = string.Empty;

	/// <summary>
	/// Only the progress is reset; LoadingMessage and ErrorMessage keep their last values until set
	/// again.
	/// </summary>
	public void StartLoadingData ()
	{
		IsLoadingData = true;
		LoadingProgressValue = 0;
	}

	public void FinishLoadingData ()
	{
		IsLoadingData = false;
	}

	public void OnPlayGame ()
	{
		// The profile is read before the scene change, so level select sees the current prefix's
		// values.
		LoadProfileDataFromLocal ();
		Application.LoadLevel (LEVEL_SELECT_SCENE);
	}

	/// <summary>
	/// The Facebook player's keys while logged in, the guest's otherwise.
	/// </summary>
	public string GetPrefixeString ()
	{
		// Logging in or out switches which set of keys is read and written, so the profile must be
		// loaded again afterwards; a guest's coins do not carry over.
		if (FacebookManager.Instance.IsLoggedIn ())
			return FacebookManager.Instance.GetPrefix ();
		return "PickFlower_Guest_";
	}

	public void LoadProfileDataFromLocal ()
	{
		string prefix = GetPrefixeString ();
		// A prefix with no saved keys starts with 300 coins, 5 diamonds, 5 hearts and level 1.
		GameSetting.coin = PlayerPrefs.GetInt (prefix + COIN, GameSetting.START_COIN);
		GameSetting.diamond = PlayerPrefs.GetInt (prefix + DIAMOND, GameSetting.START_DIAMOND);
		GameSetting.heart = PlayerPrefs.GetInt (prefix + HEART, GameSetting.MAX_HEART);
		GameSetting.maxLevel = PlayerPrefs.GetInt (prefix + MAX_LEVEL, 1);
		GameSetting.curLevel = PlayerPrefs.GetInt (prefix + CUR_LEVEL, 1);
		GameSetting.isFirstFBLogin = PlayerPrefs.GetInt (prefix + FIRST_FB_LOGIN, 0);

		GameSetting.owned_items.Clear ();
		// There is one count key per enum value, named by its number, so more_move's count is
		// "ItemCount_1"; a zero count adds no entry, and GetItemCount still gives 0 for it.
		foreach (GameItem.ItemType type in System.Enum.GetValues (typeof(GameItem.ItemType))) {
			int count = PlayerPrefs.GetInt (prefix + ITEM_COUNT + (int)type, 0);
			if (count > 0)
				GameSetting.owned_items [(int)type] = NewItem (type, count);
		}

		GameSetting.records.Clear ();
		// Only levels 1 to maxLevel are scanned; a level whose score key exists gets a record, and
		// a missing star key reads as 0.
		for (int level = 1; level <= GameSetting.maxLevel; level++) {
			if (PlayerPrefs.HasKey (prefix + LEVEL_RECORD_SCORE + level)) {
				LevelPlayRecord record = new LevelPlayRecord ();
				record.level = level;
				record.score = PlayerPrefs.GetInt (prefix + LEVEL_RECORD_SCORE + level);
				record.star = PlayerPrefs.GetInt (prefix + LEVEL_RECORD_STAR + level);
				GameSetting.records.Add (record);
			}
		}
	}

	public void UpdateProfileData ()
	{
		string prefix = GetPrefixeString ();
		PlayerPrefs.SetInt (prefix + COIN, GameSetting.coin);
		PlayerPrefs.SetInt (prefix + DIAMOND, GameSetting.diamond);
		PlayerPrefs.SetInt (prefix + HEART, GameSetting.heart);
		PlayerPrefs.SetInt (prefix + MAX_LEVEL, GameSetting.maxLevel);
		PlayerPrefs.SetInt (prefix + CUR_LEVEL, GameSetting.curLevel);
		PlayerPrefs.SetInt (prefix + FIRST_FB_LOGIN, GameSetting.isFirstFBLogin);
		// Each type is written, zero included, so an item that has been used up overwrites its old
		// count.
		foreach (GameItem.ItemType type in System.Enum.GetValues (typeof(GameItem.ItemType)))
			PlayerPrefs.SetInt (prefix + ITEM_COUNT + (int)type, GameSetting.GetItemCount (type));
		// Records are written but their keys are never deleted, so a level dropped from the list
		// keeps its stored values.
		foreach (LevelPlayRecord record in GameSetting.records) {
			PlayerPrefs.SetInt (prefix + LEVEL_RECORD_SCORE + record.level, record.score);
			PlayerPrefs.SetInt (prefix + LEVEL_RECORD_STAR + record.level, record.star);
		}
		PlayerPrefs.Save ();
	}

	public void UpdateInventoryWithFB ()
	{
		if (FacebookManager.Instance.IsLoggedIn ())
			FacebookManager.Instance.StartCoroutine (FacebookManager.Instance.UpdateInventoryData ());
	}

	public void LoadInBox ()
	{
		FacebookManager.Instance.TrashInBox ();
		// A missing key reads as "[]"; a value that is not a JSON array makes the "as" cast give
		// null, which the loop treats as empty.
		List<object> mails = Json.Deserialize (PlayerPrefs.GetString (GetPrefixeString () + INBOX, "[]")) as List<object>;
		foreach (object entry in mails ?? new List<object> ()) {
			// Each entry must be an object with all six keys; a missing key makes the dictionary
			// indexer throw.
			Dictionary<string, object> node = (Dictionary<string, object>)entry;
			GameMail mail = new GameMail ();
			mail.id = (string)node ["id"];
			// MiniJSON gives whole numbers as long, so the boxed value is unboxed as long before
			// narrowing; unboxing it straight to int would throw.
			mail.type = (GameMail.MailType)(long)node ["type"];
			mail.from = (string)node ["from"];
			mail.to = (string)node ["to"];
			mail.count = (int)(long)node ["count"];
			mail.text = (string)node ["text"];
			FacebookManager.Instance.PushMail (mail);
		}
	}

	public void SaveInBox ()
	{
		List<object> mails = new List<object> ();
		for (int i = 0; i < FacebookManager.Instance.GetMailCount (); i++) {
			GameMail mail = FacebookManager.Instance.GetMail (i);
			Dictionary<string, object> node = new Dictionary<string, object> ();
			node.Add ("id", mail.id);
			// The type is stored as a number; request_heart and ask_heart are both 0, so either
			// one loads back as ask_heart.
			node.Add ("type", (int)mail.type);
			node.Add ("from", mail.from);
			node.Add ("to", mail.to);
			node.Add ("count", mail.count);
			node.Add ("text", mail.text);
			mails.Add (node);
		}
		PlayerPrefs.SetString (GetPrefixeString () + INBOX, Json.Serialize (mails));
		PlayerPrefs.Save ();
	}

	public void SaveHeartRequestTime (string friendId)
	{
		// The time is local and formatted in the current culture, so a reader has to parse it with
		// that same culture.
		PlayerPrefs.SetString (GetPrefixeString () + HEART_REQUEST_TIME + friendId, System.DateTime.Now.ToString ());
		PlayerPrefs.Save ();
	}

	public bool IsFullHeart ()
	{
		return GameSetting.heart >= GameSetting.MAX_HEART;
	}

	public void IncreaseHeart ()
	{
		// At 5 hearts nothing changes and nothing is saved.
		if (IsFullHeart ())
			return;
		GameSetting.heart++;
		UpdateProfileData ();
	}

	/// <summary>
	/// Pays the coin price and adds one item; nothing happens when the coins do not pay it.
	/// </summary>
	public void PurchasePlayingGameItemUsingCoin (GameItem.ItemType type)
	{
		// With 250 coins, buying more_move at 200 leaves 50 and adds one to its count; with 150
		// coins nothing changes.
		if (!GameSetting.CanPurchaseItemUsingCoin (type))
			return;
		GameSetting.coin -= GameSetting.GetItemPriceForCoin (type);
		GameItem item;
		if (GameSetting.owned_items.TryGetValue ((int)type, out item))
			item.item_count++;
		else
			GameSetting.owned_items [(int)type] = NewItem (type, 1);
		UpdateProfileData ();
	}

	static GameItem NewItem (GameItem.ItemType type, int count)
	{
		GameItem item = new GameItem ();
		item.item_type = type;
		// The name comes from the numeric value, so more_move becomes "item_1".
		item.item_name = "item_" + (int)type;
		item.item_count = count;
		item.consumable = GameItem.IsConsumableItem (type);
		return item;
	}
}
