using UnityEngine;
using Xunit;

public class SignInTests : GameTest
{
	[Fact]
	public void LoginWithPasswordGoesThroughLoadingToTheLobby()
	{
		string id = PlayFab.PlayFabServer.Register("alice", "alice@example.com", "secret1");
		Start("AndroidLoginScene");
		OnlineCore.instance.authenticationCore.RunLoginWithPlayFab("alice", "secret1");
		Run("wait 5");
		Assert.Equal(id, OnlineCore.instance.UserID);
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}
}
