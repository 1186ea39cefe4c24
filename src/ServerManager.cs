/*
 * Talks to one game server through form posts: a type field names the operation and a data field
 * carries JSON. Every request method is a coroutine that the caller must start. It waits for the
 * response, sets the shared static error to the transport error or to an empty string, and calls
 * the callback with the response text, or with an empty string on failure. The message methods
 * build their JSON here with MiniJSON; the others take it ready-made from the caller.
 * ParseUserInfo only logs the fields of an already-parsed user object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class ServerManager : Singleton<ServerManager>
{

		/// <summary>
		/// Every request posts to this one address; the form's type field selects the operation.
		/// </summary>
		private string server_url = "http://games.studio.example/PickFlowerGame/pickflower.php";
	
		/// <summary>
		/// Receives the response body, or an empty string when the request failed.
		/// </summary>
		public delegate void ServerManagerDelegate (string result);
	
		/// <summary>
		/// Static and shared by all requests, so while several are in flight it holds the result of
		/// whichever finished last; each method sets it before calling its callback, so the
		/// callback sees the value for its own request.
		/// </summary>
		public static string error = string.Empty;
	
		// Use this for initialization
		void Start ()
		{
	
		}
	
		// Update is called once per frame
		void Update ()
		{
	
		}
	
		#region Login
	
		public IEnumerator LoginRegister (string jsonData, ServerManagerDelegate callback)
		{
				Util.Log ("LoginRegister  ");
				WWWForm form = new WWWForm ();
				form.AddField ("type", "LoginRegister");
				form.AddField ("data", jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				// IsNullOrEmpty counts both a null and an empty error as success.
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						// The raw body is passed on; an empty body on success reaches the callback
						// just like a failure, and only error tells the two apart.
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}
		#endregion
	
		#region Update
	
		public IEnumerator UpdateUserInfo (string jsonData, ServerManagerDelegate callback)
		{
				Debug.Log ("UpdateUserInfo  ");
				WWWForm form = new WWWForm ();
				form.AddField ("type", "UpdateUserInfo");
				form.AddField ("data", jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}
	
		/// <summary>
		/// Expects the keys id, max_level, records, inven and achieve. A missing key throws
		/// KeyNotFoundException, and a value of another type throws InvalidCastException, because
		/// values are indexed and cast directly.
		/// </summary>
		public void ParseUserInfo (Dictionary<string,object> obj)
		{
		
				Util.Log ("id:" + obj ["id"].ToString ());
		
				string max_level = obj ["max_level"].ToString ();
				Util.Log ("max_level:" + max_level);
				
				// Each record must hold level, score and star, and each is logged with ToString.
				List<object> records = (List<object>)obj ["records"];
				Util.Log ("---------- Records: ------------");
				for (int i = 0; i < records.Count; i++) {
						Dictionary<string,object> record = (Dictionary<string,object>)records [i];
						Util.Log ("level:" + record ["level"].ToString ());
						Util.Log ("score:" + record ["score"].ToString ());
						Util.Log ("star:" + record ["star"].ToString ());
				}
		
				// Each inventory item must hold name and count.
				List<object> inven = (List<object>)obj ["inven"];
				Util.Log ("---------- Inven: ------------");
				for (int i = 0; i < inven.Count; i++) {
						Dictionary<string,object> item = (Dictionary<string,object>)inven [i];
						Util.Log ("name:" + item ["name"].ToString ());
						Util.Log ("count:" + item ["count"].ToString ());
				}

				List<object> achieve = (List<object>)obj ["achieve"];
				Util.Log ("---------- achieve: ------------");
				// Each achievement entry must hold achievement and status.
				for (int i = 0; i < achieve.Count; i++) {
					Dictionary<string,object> item = (Dictionary<string,object>)achieve [i];
					Util.Log ("name:" + item ["achievement"].ToString ());
					Util.Log ("status:" + item ["status"].ToString ());
				}
		}
	
		public IEnumerator UpdateRecord (string jsonData, ServerManagerDelegate callback)
		{
				WWWForm form = new WWWForm ();
				form.AddField ("type", "UpdateRecord");
				form.AddField ("data", jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}
	
		public IEnumerator UpdateItem (string jsonData, ServerManagerDelegate callback)
		{
				WWWForm form = new WWWForm ();
				// The operation sent is UpdateInven, not the method's own name.
				form.AddField ("type", "UpdateInven");
				form.AddField ("data", jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}

	
		#endregion
	
		#region Get
	
		/// <summary>
		/// The caller supplies the JSON; the response text goes to the callback unparsed.
		/// </summary>
		public IEnumerator GetUserInfoList (string jsonData, ServerManagerDelegate callback)
		{
				WWWForm form = new WWWForm ();
				form.AddField ("type", "GetUserInfoList");
				form.AddField ("data", jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}
				
		public IEnumerator UpdateAllInfo (string jsonData, ServerManagerDelegate callback)
		{
				WWWForm form = new WWWForm ();
				// Same post-and-callback flow as the update methods, with the operation named
				// UpdateAllInfo.
				form.AddField ("type", "UpdateAllInfo");	
				form.AddField ("data", jsonData);			
		
				WWW www = new WWW (server_url, form);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}
	
		#endregion
	
		#region Message
	
		/// <summary>
		/// Builds {type, from_id, to_id, count, text} and posts it under the form type Message; the
		/// type argument goes inside the JSON, not in the form.
		/// </summary>
		public IEnumerator SendMessage (string type, string from_id, string[] to_ids, int count, string text, ServerManagerDelegate callback)
		{
				Dictionary<string,object> node = new Dictionary<string, object> ();
		
				node.Add ("type", type);
				node.Add ("from_id", from_id);
				List<object> to_ids_objects = new List<object> ();
				
				// Each id is wrapped in its own object: {"a","b"} becomes [{"id":"a"},{"id":"b"}].
				// An empty array sends an empty list, and a null array throws here.
				foreach (string to_id in to_ids) {
						Dictionary<string,object> to_id_obj = new Dictionary<string, object> ();
						to_id_obj.Add ("id", to_id);
						to_ids_objects.Add (to_id_obj);
				}
				node.Add ("to_id", to_ids_objects);
				node.Add ("count", count);
				node.Add ("text", text);
		
				string jsonData = Json.Serialize (node);
				
				WWWForm form = new WWWForm ();
				form.AddField ("type", "Message");
				form.AddField ("data", jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}
	
		public IEnumerator MessageCheck (string my_id, ServerManagerDelegate callback)
		{
				Dictionary<string,object> node = new Dictionary<string, object> ();
				node.Add ("type", "msg_check");
				node.Add ("id", my_id);
		
				string jsonData = Json.Serialize (node);
		
				WWWForm form = new WWWForm ();
				form.AddField ("type", "Message");
				form.AddField ("data", jsonData);
		
				Util.Log (jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				// Same result rules as the other methods, written as an early exit; the success
				// text goes to the callback without being logged.
				if (string.IsNullOrEmpty (www.error) == false) {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
						yield break;
				}
				error = string.Empty;
				callback (www.text);
		}
	
		public IEnumerator MessageRemove (string my_id, string message_id, ServerManagerDelegate callback)
		{
				// Identifies the message to remove by the player's id and msg_id, sent under the
				// form type Message.
				Dictionary<string,object> node = new Dictionary<string, object> ();
				node.Add ("type", "msg_remove");
				node.Add ("id", my_id);
				node.Add ("msg_id", message_id);
		
				string jsonData = Json.Serialize (node);
		
				WWWForm form = new WWWForm ();
				form.AddField ("type", "Message");
				form.AddField ("data", jsonData);
		
				Util.Log (jsonData);
		
				WWW www = new WWW (server_url, form);
				yield return www;
				if (string.IsNullOrEmpty (www.error)) {
						string result = www.text;
						error = string.Empty;
						Util.Log (result);
						callback (result);
				} else {
						error = www.error;
						callback (string.Empty);
						Util.Log (error);
				}		
		}
	
		#endregion

}
