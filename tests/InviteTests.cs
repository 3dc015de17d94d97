/*
 * Tests challenge invites sent by push. SignIn registers alice and bob, gives only bob a push
 * registration, and signs alice in. Invite opens a hidden two-seat Photon room on a separate
 * client, has bob create the game and send the invite through cloud scripts, and then waits so the
 * popup can appear. The tests answer with popup button 1 to accept or 0 to decline, then check the
 * scene, the selected game, PlayFabServer's invites and its sent pushes.
 */
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using PlayFab;
using UnityEngine;
using Xunit;

/// <summary>
/// Challenge invites by push: alice plays on this device; bob and carol act through the stand-ins.
/// </summary>
public class InviteTests : GameTest
{
	/// <summary>
	/// Both ids are set by SignIn, so every test calls it first.
	/// </summary>
	string alice, bob;

	void SignIn()
	{
		alice = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		bob = PlayFabServer.Register("bob", "bob@example.com", "secret2");
		PlayFabServer.RegisterPush(bob, "bob-phone");
		SignIn("alice", "secret1");
	}

	void Invite(string game)
	{
		// The room is created with a client separate from alice's, so it exists before the invite
		// names it.
		LoadBalancingClient room = new LoadBalancingClient();
		room.ConnectToRegionMaster("us");
		room.Service();
		room.OpCreateRoom(game, new RoomOptions { MaxPlayers = 2, IsVisible = false });
		room.Service();
		PlayFabServer.RunCloudScript(bob, "createGame", new { _gameId = game, _gm = 2 });
		PlayFabServer.RunCloudScript(bob, "sendChallengeInvite", new { recipient = alice, senderName = "bob", gameId = game });
		Run("wait 1");
	}

	[Fact]
	public void InvitesReachTheSignedInPlayerAndAcceptJoinsTheNewest()
	{
		SignIn();
		// Signing in registers alice's push target as gcm- plus the device id.
		Assert.Equal("gcm-" + SystemInfo.deviceUniqueIdentifier, PlayFabServer.Get(alice).push);
		Invite("g1");
		Invite("g2");
		Assert.Contains("bob challenged you. Do you wish to play?", Program.Show());
		// Of the two invites, accepting picks the newest one, g2.
		Run("call GoodPopupManager ButtonPressed 1", "wait 0.5");
		Assert.Equal("LoadingScene(JoinInvite)", Application.loadedLevelName);
		Assert.Equal("g2", OnlineCore.instance.matchmakerCore.selectedGameId);
	}

	[Fact]
	public void FriendChallengeSaysNoPushOrInvitesAndWaitsUntilTheFriendDeclines()
	{
		SignIn();
		string carol = PlayFabServer.Register("carol", "carol@example.com", "secret3");
		OnlineCore.instance.matchmakerCore.selectedOpponent = new PlayerData { playerId = carol };
		Run("load LoadingScene(Challenge_Friend)", "wait 2");
		// carol has no push registration, so challenging her only shows this notice.
		Assert.Contains("Push notification is disabled for opponent.", Program.Show());
		Run("call GoodPopupManager ButtonPressed 0", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);

		OnlineCore.instance.matchmakerCore.selectedOpponent = new PlayerData { playerId = bob };
		Run("load LoadingScene(Challenge_Friend)", "wait 3");
		// The room name links the stored invite, the push and the reject below.
		string room = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
		Assert.Contains(PlayFabServer.invites, x => x.recipient == bob && x.sender == alice && x.gameId == room);
		Assert.Contains(PlayFabServer.sentPushes, x => x[0] == bob && x[1].EndsWith(" wants to challenge you!"));
		Assert.Contains("Waiting for players", Program.Show());
		object reject = new { recipient = alice, senderName = "bob", gameId = room };
		PlayFabServer.RunCloudScript(bob, "sendChallengeReject", reject);
		Run("wait 1");
		Assert.Contains("bob declined your challenge.", Program.Show());
		Run("call GoodPopupManager ButtonPressed 0", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		Assert.Null(OnlineCore.instance.multiplayer.photonClient.CurrentRoom);
		// Once alice is back in the lobby with no room, a second reject for the same game shows no
		// popup.
		PlayFabServer.RunCloudScript(bob, "sendChallengeReject", reject);
		Run("wait 1");
		Assert.DoesNotContain("popup", Program.Show());
	}

	[Fact]
	public void DeclinePushesTheRejectionForTheNewestInviteToItsSender()
	{
		SignIn();
		Invite("g1");
		Invite("g2");
		Run("call GoodPopupManager ButtonPressed 0", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		Assert.Contains(PlayFabServer.sentPushes, x => x[0] == bob && x[1].EndsWith(" declined your challenge."));
		// Declining removes only the newest invite and leaves g1 in place.
		Assert.Equal(new[] { "g1" }, PlayFabServer.invites.Where(x => x.recipient == alice).Select(x => x.gameId));
	}

	[Fact]
	public void FetchedInvitesNameTheirSenderAndAnAcceptThatTimesOutStopsAsking()
	{
		SignIn();
		Invite("g1");
		// HidePopup clears the push popup before the fetch, so the screen then shows the fetched
		// invite's text.
		Run("call GoodPopupManager HidePopup", "call MessagingCore RunFetchInvites", "wait 1");
		Assert.Contains(bob + Settings.instance.GetString("push_msg_invite"), Program.Show());
		Run("call GoodPopupManager HidePopup");

		Invite("g2");
		// With no session id, the test expects PlayFab calls to log errors; the accept then times
		// out, and TimedOutWithNoMoreTries checks that the retries stopped.
		PlayFabClientAPI.SessionPlayerId = null;
		Run("call GoodPopupManager ButtonPressed 1", "wait 31");
		TimedOutWithNoMoreTries("PlayFab error");
	}

	[Fact]
	public void AcceptWithNoLiveInviteSaysExpiredAndANewInviteWaitsForThePopup()
	{
		SignIn();
		Invite("g1");
		// Waiting 31 seconds before accepting lets g1 lapse; g2's invite then waits until the
		// expired popup is closed.
		Run("wait 31", "call GoodPopupManager ButtonPressed 1", "wait 1");
		Assert.Contains("Game has expired.", Program.Show());
		Invite("g2");
		Assert.DoesNotContain("challenged you", Program.Show());
		Run("call GoodPopupManager ButtonPressed 0", "wait 1");
		Assert.Contains("bob challenged you", Program.Show());
	}
}
