/*
 * Tests that drive the game through sign-in by password, device id and Facebook, through failed
 * logins, the pre-lobby loading steps and their timeout, and through matchmaking loading screens.
 * Each test seeds accounts in PlayFabServer, starts a scene, feeds commands through the inherited
 * Run helper, and then checks the loaded level, the signed-in user, server account state or the
 * rendered screen text. Watch advances the host frame by frame and keeps every screen it renders,
 * so asserts can find scenes that only show briefly.
 */
using System.Linq;
using System.Text;
using ExitGames.Client.Photon.LoadBalancing;
using PlayFab;
using UnityEngine;
using Xunit;

public class SignInTests : GameTest
{
	/// <summary>
	/// Every screen shown while that much game time runs.
	/// </summary>
	static string Watch(float seconds)
	{
		StringBuilder screens = new StringBuilder();
		// Runs about seconds divided by frameTime frames, because game time advances one frame per
		// pass and the loop stops once the summed time reaches seconds.
		for (float t = 0; t < seconds; t += UnityHost.frameTime)
		{
			UnityHost.Frame();
			// Appending every frame keeps transient screens such as PreLoadingLobbyScene in the
			// result even after the lobby has replaced them.
			screens.Append(Program.Show());
		}
		return screens.ToString();
	}

	[Fact]
	public void LoginWithPasswordGoesThroughLoadingToTheLobby()
	{
		string id = PlayFab.PlayFabServer.Register("alice", "alice@example.com", "secret1");
		SignIn("alice", "secret1");
		Assert.Equal(id, OnlineCore.instance.UserID);
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}

	[Fact]
	public void DeviceIdAndFacebookSignInsGoThroughLoadingToTheLobby()
	{
		bool created;
		// Seeding an account for a different device first lets the test show that this device's
		// login makes its own account rather than reusing the only existing one.
		string other = PlayFabServer.LoginWithDevice("another-phone", true, out created);
		Start("AndroidLoginScene");
		Run("call AndroidLoginHook OnClickLoginWithAndroidDeviceId");
		Assert.Contains("[PreLoadingLobbyScene]", Watch(5));
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		string mine = OnlineCore.instance.UserID;
		Assert.NotEqual(other, mine);
		// The device login records this device's identifier on the account it signed in to.
		Assert.Contains(SystemInfo.deviceUniqueIdentifier, PlayFabServer.Get(mine).devices);
		// The pre-lobby linked this device's Facebook user to the account, so Facebook signs in to it.
		Run("load AndroidLoginScene", "call AuthenticationCore RunLoginWithFacebook");
		Assert.Contains("[PreLoadingLobbyScene]", Watch(5));
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		Assert.Equal(mine, OnlineCore.instance.UserID);
		// There are two accounts, one for the other phone and one for this device, so the Facebook
		// sign-in reused this device's account rather than making a third.
		Assert.Equal(2, PlayFabServer.accounts.Count);
		// Over both sign-ins, the log holds this entry exactly once.
		Assert.Equal(1, UnityHost.log.Count(l => l == "OnLoginSucess"));
	}

	[Fact]
	public void AWrongPasswordOrATakenUsernameStaysOnTheLoginSceneAndIsReported()
	{
		PlayFabServer.Register("alice", "alice@example.com", "secret1");
		Start("AndroidLoginScene");
		int failed = 0;
		string status = null;
		OnlineCore.instance.authenticationCore.OnLoginSequenceFailed += () => failed++;
		// OnStatusUpdate is static, so it outlives the test; the finally block removes this
		// handler even when an assert throws.
		AuthenticationCore.StatusUpdateAction report = s => status = s;
		AuthenticationCore.OnStatusUpdate += report;
		try
		{
			Run("call AuthenticationCore RunLoginWithPlayFab alice secret2", "wait 2");
			Assert.Equal(1, failed);
			Assert.Null(OnlineCore.instance.UserID);
			Run("call AuthenticationCore RunRegister alice secret2 other@example.com", "wait 2");
			Assert.Equal("Username not available", status);
			Assert.Equal("AndroidLoginScene", Application.loadedLevelName);
			// The rejected registration left the server with only alice's account.
			Assert.Single(PlayFabServer.accounts);
			// Neither failure holds the sequence: registering a free name logs in and loads on.
			Run("call AuthenticationCore RunRegister bob secret2 bob@example.com", "wait 5");
			Assert.Equal("LobbyScene", Application.loadedLevelName);
			Assert.Equal("bob", PlayFabServer.Get(OnlineCore.instance.UserID).username);
		}
		finally
		{
			AuthenticationCore.OnStatusUpdate -= report;
		}
	}

	[Fact]
	public void AFailedDeviceLoginIsReportedAndLetsTheNextLoginRun()
	{
		PlayFabServer.Register("alice", "alice@example.com", "secret1");
		Start("AndroidLoginScene");
		int failed = 0;
		OnlineCore.instance.authenticationCore.OnLoginSequenceFailed += () => failed++;
		string device = SystemInfo.deviceUniqueIdentifier;
		// The identifier is blanked for the device login only and restored in finally, so it is
		// back before the asserts and for later tests even if Run throws.
		SystemInfo.deviceUniqueIdentifier = "";
		try
		{
			Run("call AndroidLoginHook OnClickLoginWithAndroidDeviceId", "wait 2");
		}
		finally
		{
			SystemInfo.deviceUniqueIdentifier = device;
		}
		Assert.Equal(1, failed);
		Assert.Equal("AndroidLoginScene", Application.loadedLevelName);

		// Passing here shows the failed device login did not block the next login.
		Run("call AuthenticationCore RunLoginWithPlayFab alice secret1", "wait 5");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}

	[Fact]
	public void PreLobbyShowsEachStepAndLinksAndRegistersEachPlayerOnThisDevice()
	{
		string alice = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		string bob = PlayFabServer.Register("bob", "bob@example.com", "secret2");
		Start("AndroidLoginScene");
		Run("call AuthenticationCore RunLoginWithPlayFab alice secret1");
		string all = Watch(2);
		// Each of the four step labels must appear inside the pre-lobby screen in at least one
		// frame of the two seconds watched.
		foreach (string step in new[] { "Loading Player Data", "Creating Game Lobby", "Registering Device", "Configuring for Push Notification" })
			Assert.Contains("[PreLoadingLobbyScene]\n  label  LoaderLabel/label: " + step, all);
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		// The push step stores this device's registration id on alice's account.
		Assert.Equal(PlayFabGoogleCloudMessaging.getRegistrationId(), PlayFabServer.Get(alice).push);
		// A second player on this device: the Facebook link moves to bob, and the chain must not
		// link again and again on player data fetched before the link.
		Run("load AndroidLoginScene", "call AuthenticationCore RunLoginWithPlayFab bob secret2", "wait 5");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		Assert.Equal(bob, OnlineCore.instance.UserID);
		Assert.NotNull(PlayFabServer.Get(bob).facebook);
		Assert.Null(PlayFabServer.Get(alice).facebook);
		Assert.NotNull(PlayFabServer.Get(bob).push);
	}

	[Fact]
	public void APreLobbyRequestThatNeverAnswersTimesOutBackToLogin()
	{
		// Without a session every settings request fails and is sent again, so none ever answers.
		Start("PreLoadingLobbyScene");
		// No popup by 29 seconds but one by 31 brackets the timeout, and the label shows it fired
		// while still on the settings step.
		Run("wait 29");
		Assert.DoesNotContain("Connection Timed Out.", Program.Show());
		Run("wait 2");
		Assert.Contains("label  LoaderLabel/label: Loading Settings", Program.Show());
		Assert.Contains("bodyLabel: Connection Timed Out.", Program.Show());
		Assert.Equal(0.35f, Object.FindObjectOfType<LoadingLogic>().GetComponentInChildren<UISprite>().fillAmount);
		// Pressing the timeout popup's only button returns to the login scene.
		Run("call GoodPopupManager ButtonPressed 0", "wait 1");
		Assert.Equal("AndroidLoginScene", Application.loadedLevelName);
	}

	[Fact]
	public void ResumeAndBackOnAMatchLoadingScreenReturnToTheLobbyWithNoTimerLeft()
	{
		PlayFabServer.Register("alice", "alice@example.com", "secret1");
		Start("AndroidLoginScene");
		Run("call AuthenticationCore RunLoginWithPlayFab alice secret1", "wait 5",
			"call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom", "wait 0.5",
			"call MatchmakingAndroidHome OnApplicationPause False");
		Assert.Equal("LoadingScene(Challenge_Random)", Application.loadedLevelName);
		Assert.Contains("bodyLabel: Disconnected from server.", Program.Show());
		// Back presses the open popup's button: its Ok goes to the lobby.
		Run("key Escape", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom", "wait 0.5");
		Assert.Equal("LoadingScene(Challenge_Random)", Application.loadedLevelName);
		Run("key Escape", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		// The steps left behind armed the request timeout; it must not fire in the lobby.
		Run("wait 35");
		Assert.DoesNotContain("popup", Program.Show());
		// Back is ignored while the loading popup shows.
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom", "wait 0.5");
		// The loading popup is opened directly so the next Escape meets it.
		Elnovex.GoodPopupManager.instance.ShowLoadingPopup(string.Empty);
		Run("key Escape", "wait 1");
		Assert.Equal("LoadingScene(Challenge_Random)", Application.loadedLevelName);
	}

	[Fact]
	public void ADisconnectedClientReauthenticatesBeforeMatchmakingGoesOn()
	{
		PlayFabServer.Register("alice", "alice@example.com", "secret1");
		Start("AndroidLoginScene");
		Run("call AuthenticationCore RunLoginWithPlayFab alice secret1", "wait 5",
			"call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom");
		PhotonClient client = OnlineCore.instance.multiplayer.photonClient;
		// A forced disconnect shows as Disconnected within 0.05 seconds. Within a second the
		// client has reauthenticated and is back in the lobby, and the matchmaking status is on
		// screen.
		client.Disconnect();
		Run("wait 0.05");
		Assert.Equal(ClientState.Disconnected, client.State);
		Run("wait 1");
		Assert.Equal(ClientState.JoinedLobby, client.State);
		Assert.Contains("Attempting to Join Existing Games", Program.Show());
	}
}
