using UnityEngine;
using Xunit;

public class SignInTests : GameTest
{
	[Fact]
	public void LoginWithPasswordSignsInAndGoesToLoading()
	{
		string id = PlayFab.PlayFabServer.Register("alice", "alice@example.com", "secret1");
		Start("AndroidLoginScene");
		OnlineCore.instance.authenticationCore.RunLoginWithPlayFab("alice", "secret1");
		Run("wait 1");
		Assert.Equal(id, OnlineCore.instance.UserID);
		Assert.Equal(Settings.instance.loadingScene, Application.loadedLevelName);
	}
}
