/// <summary>
/// Web addresses, PlayerPrefs keys and ad network ids.
/// </summary>
public static class Values
{
	public static readonly string URL_SERVER = "http://games.studio.example/PickFlowerGame/";
	public static readonly string URL_PLAYER_ADD = URL_SERVER + "api/player/add";
	/// <summary>
	/// These query strings end at "=", so callers append the player's id, or the friends' ids,
	/// directly after them.
	/// </summary>
	public static readonly string URL_SCORES_ME = URL_SERVER + "api/scores/me?id=";
	public static readonly string URL_SCORE_FRIENDS = URL_SERVER + "api/scores/friends?ids=";
	public static readonly string URL_SDKS = URL_SERVER + "api/sdks";
	public static readonly string URL_SHARE = URL_SERVER + "images/share.png";
	/// <summary>
	/// A friend's picture address is URL_FACEBOOK_IMAGE1, then the friend's id, then
	/// URL_FACEBOOK_IMAGE2, the same form FB.PictureUrl builds.
	/// </summary>
	public static readonly string URL_FACEBOOK_IMAGE1 = "http://graph.facebook.com/";
	public static readonly string URL_FACEBOOK_IMAGE2 = "/picture?type=square";

	public static readonly string STORAGE_PLAYER = "storage_player";
	public static readonly string STORAGE_FRIENDS = "storage_friends";
	public static readonly string STORAGE_FRIENDS_LEVELS = "storage_friends_levels";
	/// <summary>
	/// AdManager stores the raw downloaded network list under this key, unparsed and only when the
	/// download succeeds.
	/// </summary>
	public static readonly string STORAGE_SDKS = "storage_sdks";

	public const int ADS_UNITYADS = 0;
	public const int ADS_ADCOLONY = 1;
	public static readonly string ADS_ADCOLONY_APP = "app_pickflower";
	public static readonly string ADS_ADCOLONY_ZONE = "zone_rewarded";
}
