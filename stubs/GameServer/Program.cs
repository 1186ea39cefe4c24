// Stand-in for the game's PHP server and the picture host: every route is served by its path, whatever the host,
// so a client whose http_proxy points here reaches it. The store lives in memory; an optional seed file
// (players, messages, ad network list) is the first argument.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class GameServer
{
	static readonly Dictionary<string, JsonObject> players = new Dictionary<string, JsonObject> ();
	static readonly List<JsonObject> messages = new List<JsonObject> ();
	static JsonArray sdks = new JsonArray (new JsonObject { ["name"] = "unityads" }, new JsonObject { ["name"] = "adcolony" });
	static int nextMessageId;

	public static void Main (string[] args)
	{
		Build (args).Run ();
	}

	public static WebApplication Build (string[] args)
	{
		string seed = args.FirstOrDefault (a => !a.StartsWith ("--") && File.Exists (a));
		if (seed != null)
			Seed ((JsonObject)JsonNode.Parse (File.ReadAllText (seed)));
		WebApplicationBuilder builder = WebApplication.CreateBuilder (args.Where (a => a != seed).ToArray ());
		builder.Logging.SetMinimumLevel (LogLevel.Warning);
		WebApplication app = builder.Build ();
		app.MapPost ("/PickFlowerGame/pickflower.php", (HttpRequest r) => Json (Handle (r.Form ["type"], JsonNode.Parse (r.Form ["data"]))));
		app.MapPost ("/PickFlowerGame/api/player/add", (HttpRequest r) => Json (Player (r.Form ["facebookId"])));
		app.MapGet ("/PickFlowerGame/api/scores/me", (string id) => Json (new JsonArray (Scores (id, false).ToArray ())));
		app.MapGet ("/PickFlowerGame/api/scores/friends", (string ids) => Json (new JsonArray ((ids ?? "").Split (',').SelectMany (id => Scores (id, true)).ToArray ())));
		app.MapGet ("/PickFlowerGame/api/sdks", () => Json (sdks));
		// Every id gets the same blank 50x50 PNG here, whereas the real picture host serves that
		// user's own picture.
		app.MapGet ("/{id}/picture", (string id) => Results.Bytes (new UnityEngine.Texture2D (50, 50).EncodeToPNG (), "image/png"));
		return app;
	}

	static void Seed (JsonObject seed)
	{
		foreach (JsonNode player in (JsonArray)seed ["players"] ?? new JsonArray ())
			Merge (player.AsObject ());
		foreach (JsonNode message in (JsonArray)seed ["messages"] ?? new JsonArray ())
			Store ((string)message ["type"], (string)message ["from_id"], (string)message ["to"], message ["count"], message ["text"]);
		if (seed ["sdks"] != null)
			sdks = (JsonArray)seed ["sdks"].DeepClone ();
	}

	static IResult Json (JsonNode node)
	{
		lock (players)
			return Results.Text (node.ToJsonString (), "application/json");
	}

	static JsonNode Handle (string type, JsonNode data)
	{
		lock (players) {
			switch (type) {
			case "LoginRegister":
			case "UpdateUserInfo":
			case "UpdateRecord":
			case "UpdateInven":
			case "UpdateAllInfo":
				return Merge (data.AsObject ());
			case "GetUserInfoList":
				return new JsonArray (data.AsArray ().Select (e => e is JsonObject ? (string)e ["id"] : (string)e)
					.Where (players.ContainsKey).Select (id => players [id].DeepClone ()).ToArray ());
			case "Message":
				return Message (data.AsObject ());
			}
			return new JsonObject { ["error"] = "unknown type " + type };
		}
	}

	static JsonObject Player (string id)
	{
		JsonObject player;
		lock (players)
			if (!players.TryGetValue (id, out player))
				players [id] = player = new JsonObject { ["id"] = id, ["max_level"] = 1, ["records"] = new JsonArray (), ["inven"] = new JsonArray (), ["achieve"] = new JsonArray () };
		return player;
	}

	// The posted fields replace the stored ones; the answer is the stored player.
	static JsonObject Merge (JsonObject data)
	{
		JsonObject player = Player ((string)data ["id"]);
		foreach (KeyValuePair<string, JsonNode> field in data)
			player [field.Key] = field.Value == null ? null : field.Value.DeepClone ();
		return player;
	}

	static IEnumerable<JsonNode> Scores (string id, bool withId)
	{
		JsonObject player;
		lock (players)
			if (id == null || !players.TryGetValue (id, out player))
				return new JsonNode[0];
		return player ["records"].AsArray ().Select (r => {
			JsonObject score = new JsonObject { ["level"] = int.Parse (r ["level"].ToString ()), ["score"] = int.Parse (r ["score"].ToString ()), ["stars"] = int.Parse (r ["star"].ToString ()) };
			if (withId)
				score ["id"] = id;
			return (JsonNode)score;
		}).ToList ();
	}

	static JsonNode Message (JsonObject data)
	{
		string type = (string)data ["type"];
		if (type == "msg_check")
			return new JsonArray (messages.Where (m => (string)m ["to"] == (string)data ["id"])
				.Select (m => (JsonNode)new JsonObject { ["id"] = m ["id"].DeepClone (), ["type"] = m ["type"].DeepClone (), ["from_id"] = m ["from_id"].DeepClone (), ["count"] = m ["count"].DeepClone (), ["text"] = m ["text"].DeepClone () }).ToArray ());
		if (type == "msg_remove") {
			int removed = messages.RemoveAll (m => (string)m ["id"] == (string)data ["msg_id"]);
			return new JsonObject { ["removed"] = removed };
		}
		if (type != "heartsend" && type != "heartrequest")
			return new JsonObject { ["error"] = "unknown message type " + type };
		foreach (JsonNode to in data ["to_id"].AsArray ())
			Store (type, (string)data ["from_id"], (string)to ["id"], data ["count"], data ["text"]);
		return new JsonObject { ["sent"] = data ["to_id"].AsArray ().Count };
	}

	static void Store (string type, string from, string to, JsonNode count, JsonNode text)
	{
		messages.Add (new JsonObject { ["id"] = (++nextMessageId).ToString (), ["type"] = type, ["from_id"] = from, ["to"] = to, ["count"] = count == null ? 1 : count.DeepClone (), ["text"] = text == null ? "" : text.DeepClone () });
	}
}
