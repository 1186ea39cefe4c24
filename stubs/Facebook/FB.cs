// Stand-in for the Facebook SDK (a sign-in service, not rebuilt): answers from the graph file that FB_GRAPH_FILE names
// (default Facebook/graph.json beside the build); the login is kept in PlayerPrefs, as the SDK keeps its token, until Logout.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook
{
	public delegate void FacebookDelegate (FBResult result);
	public delegate void InitDelegate ();
	public delegate void HideUnityDelegate (bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }
}

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult (string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	const string TokenKey = "FB.UserId";
	static int requestCount;

	public static bool IsInitialized { get; private set; }
	public static string UserId { get { return PlayerPrefs.GetString (TokenKey); } }
	public static bool IsLoggedIn { get { return IsInitialized && UserId != string.Empty; } }

	internal static void Reset () { IsInitialized = false; }

	static JsonObject Graph ()
	{
		string file = Environment.GetEnvironmentVariable ("FB_GRAPH_FILE") ?? Path.Combine (AppContext.BaseDirectory, "Facebook", "graph.json");
		return (JsonObject)JsonNode.Parse (File.ReadAllText (file), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
	}

	static string PictureUrl (string id) { return "http://graph.facebook.com/" + id + "/picture?type=square"; }

	static JsonNode WithPicture (JsonNode user)
	{
		JsonObject copy = (JsonObject)user.DeepClone ();
		copy ["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = PictureUrl ((string)user ["id"]) } };
		return copy;
	}

	public static void Init (Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null)
	{
		IsInitialized = true;
		onInitComplete ();
	}

	public static void Login (string scope, Facebook.FacebookDelegate callback)
	{
		JsonNode me = Graph () ["me"];
		if (me == null) {
			callback (new FBResult (null, "The user refused the login."));
			return;
		}
		PlayerPrefs.SetString (TokenKey, (string)me ["id"]);
		PlayerPrefs.Save ();
		callback (new FBResult ("{\"access_token\":\"token-" + (string)me ["id"] + "\"}"));
	}

	public static void Logout ()
	{
		PlayerPrefs.DeleteKey (TokenKey);
		PlayerPrefs.Save ();
	}

	public static void API (string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback, WWWForm formData)
	{
		// This stub drops the form data, unlike the SDK, which sends the form with the request.
		API (query, method, callback, (Dictionary<string, string>)null);
	}

	// Answers /me, /me/friends and /{id}/picture; a POST gets a plain success.
	public static void API (string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		FBResult result;
		string[] path = query.Split ('?') [0].Trim ('/').Split ('/');
		JsonObject graph = Graph ();
		// A POST changes nothing and always answers success here, where the SDK sends it to the
		// Graph API.
		if (!IsLoggedIn)
			result = new FBResult (null, "Not logged in.");
		else if (method == Facebook.HttpMethod.POST)
			result = new FBResult ("{\"success\":true}");
		else if (path.Length == 2 && path [1] == "picture")
			result = new FBResult ("{\"data\":{\"url\":\"" + PictureUrl (path [0] == "me" ? UserId : path [0]) + "\"}}");
		else if (path [0] != "me")
			result = new FBResult (null, "Unknown query " + query);
		else if (path.Length == 1)
			result = new FBResult (WithPicture (graph ["me"]).ToJsonString ());
		else if (path [1] == "friends")
			result = new FBResult (new JsonObject { ["data"] = new JsonArray (((JsonArray)graph ["friends"] ?? new JsonArray ()).Select (WithPicture).ToArray ()) }.ToJsonString ());
		else
			result = new FBResult (null, "Unknown query " + query);
		Debug.Log ("[FB] " + method + " " + query);
		if (callback != null)
			callback (result);
	}

	/// <summary>
	/// This stub opens no dialog and ignores the message, filters, exclusions, recipient limit and
	/// data, unlike the SDK, which shows the request dialog to the player.
	/// </summary>
	public static void AppRequest (string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
	                               int? maxRecipients = null, string data = "", string title = "", Facebook.FacebookDelegate callback = null)
	{
		JsonArray recipients = new JsonArray ((to ?? new string[0]).Select (id => (JsonNode)id).ToArray ());
		Debug.Log ("[FB] app request \"" + title + "\" to " + recipients.ToJsonString ());
		if (callback != null)
			callback (new FBResult (new JsonObject { ["request"] = (++requestCount).ToString (), ["to"] = recipients }.ToJsonString ()));
	}

	/// <summary>
	/// This stub shows no dialog and posts nothing, and every call gets the same fixed id, unlike
	/// the SDK, which opens a share dialog.
	/// </summary>
	public static void Feed (string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "",
	                         string picture = "", string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
	                         Dictionary<string, string[]> properties = null, Facebook.FacebookDelegate callback = null)
	{
		Debug.Log ("[FB] feed post " + link);
		if (callback != null)
			callback (new FBResult ("{\"id\":\"post\"}"));
	}
}
