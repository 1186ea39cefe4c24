// Stand-in for the Unity engine: WWW and WWWForm, sent through HttpClient (which honours http_proxy) before the constructor returns.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		internal readonly List<Tuple<string, byte[], string>> files = new List<Tuple<string, byte[], string>> ();

		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value)); }
		public void AddBinaryData (string fieldName, byte[] contents, string fileName) { files.Add (Tuple.Create (fieldName, contents, fileName)); }

		internal HttpContent Content ()
		{
			if (files.Count == 0)
				return new FormUrlEncodedContent (fields);
			MultipartFormDataContent content = new MultipartFormDataContent ();
			foreach (KeyValuePair<string, string> field in fields)
				content.Add (new StringContent (field.Value), field.Key);
			foreach (Tuple<string, byte[], string> file in files)
				content.Add (new ByteArrayContent (file.Item2), file.Item1, file.Item3);
			return content;
		}
	}

	public class WWW : IDisposable
	{
		public string url { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString (bytes); } }
		public Texture2D texture { get { return Texture2D.FromPng (bytes); } }

		public WWW (string url) : this (url, null) { }

		/// <summary>
		/// This stub only drops the downloaded bytes; Unity's Dispose also aborts a download, and
		/// none can still be running here.
		/// </summary>
		public void Dispose () { bytes = null; }

		public WWW (string url, WWWForm form)
		{
			this.url = url;
			try {
				if (url.StartsWith ("file://")) {
					bytes = File.ReadAllBytes (new Uri (url).LocalPath);
					return;
				}
				using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (10) }) {
					HttpResponseMessage response = form == null ? client.GetAsync (url).Result : client.PostAsync (url, form.Content ()).Result;
					bytes = response.Content.ReadAsByteArrayAsync ().Result;
					if (!response.IsSuccessStatusCode)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = (e.InnerException ?? e).Message;
			}
		}
	}
}
