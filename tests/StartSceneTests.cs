using UnityEngine;
using Xunit;

public class StartSceneTests : GameTest
{
	[Fact]
	public void StartSceneRunsAndShowsLoginWhileLoggedOut ()
	{
		StartScene ();
		Host.RunFrames (3);
		Assert.Empty (Host.errors);
		Assert.True (Named ("FacebookLoginButton").activeSelf);
		Assert.False (Named ("FacebookLogoutButton").activeSelf);
	}
}
