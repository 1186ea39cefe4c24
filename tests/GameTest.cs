using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test starts the game afresh on new PlayerPrefs, with the GameServer stand-in on a loopback port as http_proxy.
public abstract class GameTest
{
	static readonly string serverUrl;
	protected readonly string prefsFile = Path.Combine (Path.GetTempPath (), Guid.NewGuid () + ".json");
	// What the scripts and the stand-ins log during the test.
	protected readonly StringWriter log = new StringWriter ();

	static GameTest ()
	{
		Microsoft.AspNetCore.Builder.WebApplication app = GameServer.Build (new[] { "--urls", "http://127.0.0.1:0" });
		app.StartAsync ().Wait ();
		serverUrl = app.Urls.First ();
		Environment.SetEnvironmentVariable ("http_proxy", serverUrl);
	}

	protected GameTest ()
	{
		Console.SetOut (log);
		Environment.SetEnvironmentVariable ("FB_GRAPH_FILE", null);
		GameSetting.user_id = string.Empty;
		ServerManager.error = string.Empty;
		GameSetting.friendInfoList.Clear ();
		GameSetting.records.Clear ();
		GameSetting.owned_items.Clear ();
		SoundManager.MuteMusic (false);
		SoundManager.MuteSound (false);
		Restart ();
	}

	// A new start of the game: the objects go, the PlayerPrefs file stays.
	protected void Restart ()
	{
		Host.Reset (prefsFile);
		Scenes.Register ();
	}

	protected static T Find<T> () where T : Component
	{
		return Host.AllObjects ().Select (g => g.GetComponent<T> ()).First (c => c != null);
	}

	protected static GameObject Named (string name)
	{
		return Host.AllObjects ().First (g => g.name == name);
	}

	protected static void Open (string scene, int frames = 3)
	{
		Application.LoadLevel (scene);
		Host.RunFrames (frames);
	}

	protected StartSceneManager StartScene ()
	{
		Open (Scenes.Start);
		return Find<StartSceneManager> ();
	}

	protected void Login ()
	{
		StartScene ().OnConnectFacebook ();
		Host.RunFrames (3);
	}

	// Runs one of ServerManager's requests and gives the callback's answer.
	protected static string Call (Func<ServerManager.ServerManagerDelegate, IEnumerator> request)
	{
		string answer = null;
		ServerManager.Instance.StartCoroutine (request (result => answer = result));
		Host.RunFrames (2);
		return answer;
	}
}
