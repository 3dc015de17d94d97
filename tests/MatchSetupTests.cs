/*
 * Checks match setup through three views that must agree: the Photon room properties (Props), the
 * player ids in room entries pd0 and pd1 (Pds), and the player list in currentBattleData
 * (Players), often also compared with PlayFabServer's battles. bob acts through his own
 * LoadBalancingClient from Bob; BobsRoom gives him a challenge room, optionally with a game and
 * his entry in slot 0, and Write fills a slot with his player data. Ok clicks the error popup's
 * button and waits. Each test first calls SignIn, which registers bob and alice as friends and
 * reaches the lobby.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using PlayFab;
using PlayFab.Serialization.JsonFx;
using UnityEngine;
using Xunit;

/// <summary>
/// Classic and challenge match setup, rejoin and invited join. Bob is seated through the stand-ins.
/// </summary>
public class MatchSetupTests : GameTest
{
	string alice, bob;

	void SignIn()
	{
		bob = PlayFabServer.Register("bob", "bob@example.com", "secret1");
		alice = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		PlayFabServer.AddFriend(alice, bob);
		SignIn("alice", "secret1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}

	static Hashtable Props
	{
		get { return OnlineCore.instance.multiplayer.RoomProperties; }
	}

	static string[] Pds
	{
		// Reads slots 0 and 1 in order, so the array lists players by seat.
		get { return Enumerable.Range(0, 2).Select(i => JsonReader.Deserialize<PlayerData>((string)Props["pd" + i]).playerId).ToArray(); }
	}

	static string[] Players
	{
		get { return OnlineCore.instance.currentBattleData.playerInfos.Select(p => p.playerId).ToArray(); }
	}

	static void Ok()
	{
		Object.FindObjectOfType<GoodPopupError>().GetComponentInChildren<UIButton>().Click();
		Run("wait 1");
	}

	LoadBalancingClient Bob()
	{
		// Setting UserId makes the room actions of this client count as bob's.
		LoadBalancingClient c = new LoadBalancingClient { UserId = bob };
		c.ConnectToRegionMaster("us");
		c.Service();
		return c;
	}

	void Write(LoadBalancingClient c, int slot)
	{
		c.OpSetCustomPropertiesOfRoom(new Hashtable { { "pd" + slot, JsonWriter.Serialize(new PlayerData { playerId = bob, userName = "bob" }) } });
	}

	/// <summary>
	/// Bob's challenge room, with his game and his entry unless told otherwise.
	/// </summary>
	LoadBalancingClient BobsRoom(bool visible, bool createGame = true)
	{
		LoadBalancingClient c = Bob();
		// gm is listed among the lobby properties, so clients searching the lobby can see it.
		c.OpCreateRoom(null, new RoomOptions { MaxPlayers = 2, IsVisible = visible, CustomRoomProperties = new Hashtable { { "gm", 2 } }, CustomRoomPropertiesForLobby = new[] { "gm" } });
		c.Service();
		if (createGame)
		{
			// Five questions are generated locally, the game is created under the room's name, and
			// bob takes slot 0.
			string questions = JsonWriter.Serialize(LocalDatabase.instance.questionFactory.GenerateQuestions(5));
			PlayFabServer.RunCloudScript(bob, "createGame", new { _gameId = c.CurrentRoom.Name, _gm = 2, _ot = 0, _questions = questions });
			Write(c, 0);
		}
		return c;
	}

	[Fact]
	public void ClassicGameAgainstAFriend()
	{
		SignIn();
		Run("call LobbyHook OnClickClassic", "call LobbyHook OnClickFriend", "call LobbyHook OnClickFriends", "wait 1", "call LobbyHook OnSelectFriend " + bob, "wait 3");
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.Equal(0, Props["gm"]);
		Assert.Equal(1, Props["ot"]);
		Assert.Equal(new[] { alice, bob }, Pds);
		Assert.Equal(alice, Props["ct"]);
		// Checks only that these keys exist, not their values.
		Assert.True(new[] { "st", "tr", "mc0", "mc1", "mt0", "mt1", "ps0", "ps1", "r#" }.All(Props.ContainsKey));
		Assert.Equal(OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name, OnlineCore.instance.currentBattleData.gameId);
		Assert.Equal(new[] { alice, bob }, Players);
		Assert.Equal(new[] { alice, bob }, PlayFabServer.battles[OnlineCore.instance.currentBattleData.gameId].players);
	}

	[Fact]
	public void RandomChallengeJoinsAWaitingRoom()
	{
		SignIn();
		LoadBalancingClient b = BobsRoom(true);
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom", "wait 3");
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.Equal(b.CurrentRoom.Name, OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name);
		// bob owns the room, so he is first and alice, who joined, is second.
		Assert.Equal(new[] { bob, alice }, Pds);
		Assert.Equal(new[] { bob, alice }, Players);
		Assert.Equal(5, OnlineCore.instance.currentBattleData.questions.Count);
	}

	[Fact]
	public void RandomChallengeRetriesThenCreatesAndAddsABotAfterTheWait()
	{
		SignIn();
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom", "wait 7");
		// Seven seconds allow six join attempts before a room is created.
		Assert.Equal(6, UnityHost.log.Count(l => l.StartsWith("JoinRandomRoom - Attempt")));
		Room room = PhotonServer.rooms.Single();
		Assert.Equal(2, room.MaxPlayers);
		Assert.Equal(2, room.CustomProperties["gm"]);
		Assert.Equal(5, PlayFabServer.battles[room.Name].questions.Count);
		Run("wait 7");
		// After 14 seconds the room is open to others and alice is still loading; three seconds
		// more add a bot named bot- plus alice's id and hide the room.
		Assert.Equal("LoadingScene(Challenge_Random)", Application.loadedLevelName);
		Assert.True(room.IsVisible);
		Run("wait 3");
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.False(room.IsVisible);
		string[] both = { alice, "bot-" + alice };
		Assert.Equal(both, Pds);
		Assert.Equal(both, Players);
		Assert.Equal(both, PlayFabServer.battles[room.Name].players);
	}

	[Fact]
	public void ChallengeSequenceRetriesJoinsThenCreatesARoomAndAddsABot()
	{
		SignIn();
		// Reset to the minimum so that the check at the end proves starting the game set it more
		// than a minute ahead.
		GameLogic.gameTimerEndTimestamp = System.DateTime.MinValue;
		Run("call MatchmakerCore RunNewChallengeGame", "wait 1");
		// Three join attempts fail before a five-seat room is created.
		Assert.Equal(3, UnityHost.log.Count(l => l == "JoinChallengeRoom"));
		Room room = PhotonServer.rooms.Single();
		Assert.Equal(5, room.MaxPlayers);
		// Eight seconds are not enough for the bot, but three more seconds are.
		Run("wait 8");
		Assert.NotEqual("GameScene", Application.loadedLevelName);
		Run("wait 3");
		Assert.Equal("GameScene", Application.loadedLevelName);
		string[] both = { alice, "bot-" + alice };
		Assert.Equal(both, Pds);
		Assert.True(new[] { "qt0", "qt4", "st", "tr" }.All(Props.ContainsKey));
		Assert.Equal(both, Players);
		Assert.True(GameLogic.gameTimerEndTimestamp > System.DateTime.Now.AddMinutes(1));
		Assert.Equal(both, PlayFabServer.battles[room.Name].players);
	}

	[Fact]
	public void ChallengeSequenceThatTwoJoinAtOnceReturnsToTheLobby()
	{
		SignIn();
		Run("call MatchmakerCore RunNewChallengeGame", "wait 1");
		LoadBalancingClient b = Bob();
		b.OpJoinRoom(PhotonServer.rooms.Single().Name);
		b.Service();
		Write(b, 1);
		// A pd2 entry for a third player, written after bob fills pd1, must send alice back to the
		// lobby.
		b.OpSetCustomPropertiesOfRoom(new Hashtable { { "pd2", JsonWriter.Serialize(new PlayerData { playerId = "carol" }) } });
		Run("wait 3");
		Assert.Contains("Returning to the lobby.", Program.Show());
		Ok();
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}

	[Fact]
	public void FriendChallengeHidesTheRoomInvitesAndWaitsForTheFriend()
	{
		SignIn();
		PlayFabServer.RegisterPush(bob, "bob-device");
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickFriend", "call LobbyHook OnClickFriends", "wait 1", "call LobbyHook OnSelectFriend " + bob, "wait 20");
		Assert.Equal("LoadingScene(Challenge_Friend)", Application.loadedLevelName);
		Room room = PhotonServer.rooms.Single();
		Assert.False(room.IsVisible);
		Assert.Equal(room.Name, PlayFabServer.invites.Single(i => i.recipient == bob).gameId);
		// After 20 seconds alone in the hidden room, one player is counted.
		Assert.Equal(1, OnlineCore.instance.networkingCore.SyncPlayerCount);

		LoadBalancingClient b = Bob();
		b.OpJoinRoom(room.Name);
		b.Service();
		// bob is added to the battle on the server before taking slot 1, and alice's game then
		// starts.
		PlayFabServer.RunCloudScript(bob, "addPlayer", new { _gameId = room.Name });
		Write(b, 1);
		Run("wait 3");
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.Equal(new[] { alice, bob }, Pds);
		Assert.Equal(new[] { alice, bob }, Players);
	}

	[Fact]
	public void ClassicStartsAfterALeftChallengeLoadingScreen()
	{
		SignIn();
		// Resuming the app during challenge loading shows the disconnect popup; a classic random
		// game started afterwards still reaches the game scene.
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom", "wait 7", "call MatchmakingAndroidHome OnApplicationPause False");
		Assert.Contains("Disconnected from server.", Program.Show());
		Run("call GoodPopupManager ButtonPressed 0", "wait 1", "call LobbyHook OnClickClassic", "call LobbyHook OnClickRandom", "wait 8");
		Assert.Equal("GameScene", Application.loadedLevelName);
	}

	[Fact]
	public void ASavedGameIsRejoinedButAOnePlayerGameGoesBackToTheLobby()
	{
		SignIn();
		string[] ids = new string[2];
		for (int i = 0; i < 2; i++)
			ids[i] = JsonReader.Deserialize<Dictionary<string, string>>(PlayFabServer.RunCloudScript(alice, "createGame", new { _gm = 0, _ot = 1 }))["gameId"];
		// Only the second game gets bob as opponent; joining the first one, which has only alice,
		// shows the no-connection popup and returns to the lobby.
		PlayFabServer.RunCloudScript(alice, "challengeOpponent", new { gi = ids[1], dev_uid = bob });
		Run("call LobbyHook OnClickFetchSavedGames", "wait 1", "call LobbyHook OnClickJoinGame " + ids[0] + " 0", "wait 3");
		Assert.Contains("No Internet Connection.", Program.Show());
		Ok();
		Assert.Equal("LobbyScene", Application.loadedLevelName);

		Run("call LobbyHook OnClickFetchSavedGames", "wait 1", "call LobbyHook OnClickJoinGame " + ids[1] + " 0", "wait 3");
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.Equal(ids[1], OnlineCore.instance.currentBattleData.gameId);
		Assert.Equal(new[] { alice, bob }, Players);
		Assert.Equal(new[] { alice, bob }, Pds);
		Assert.Equal(0, Props["gm"]);
		Assert.Equal(alice, Props["ct"]);
	}

	void Invited(string gameId)
	{
		// Sets both game ids and clears battle data before loading the join scene, as an accepted
		// invite would.
		OnlineCore.instance.matchmakerCore.selectedGameId = OnlineCore.instance.matchmakerCore.battleIdCached = gameId;
		OnlineCore.instance.currentBattleData = null;
		Run("load LoadingScene(JoinInvite)", "wait 3");
	}

	[Fact]
	public void AnInvitedGameIsJoinedButAGoneOneTimesOutToTheLobby()
	{
		SignIn();
		LoadBalancingClient b = BobsRoom(false);
		// bob leaves, so the room is gone, and the join keeps failing until it times out.
		b.OpLeaveRoom();
		Invited(b.CurrentRoom.Name);
		// At 28 seconds the join is still shown as in progress; TimedOutWithNoMoreTries then
		// checks the popup and that Join-Room-Failed attempts stopped.
		Run("wait 28");
		Assert.Contains("Joining Game", Program.Show());
		Assert.Empty(PhotonServer.rooms);
		TimedOutWithNoMoreTries("Join-Room-Failed");
		Ok();
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		Assert.DoesNotContain("popup", Program.Show());

		// A player the backend never registers times out too, and is not sent again behind the popup.
		b = BobsRoom(false);
		// With no session id the test expects the player registration to fail; the id is restored
		// before the popup is closed.
		PlayFabClientAPI.SessionPlayerId = null;
		Invited(b.CurrentRoom.Name);
		Run("wait 28");
		TimedOutWithNoMoreTries("PlayFab error");
		PlayFabClientAPI.SessionPlayerId = alice;
		Ok();

		// So is a battle the backend never sends.
		b = BobsRoom(false);
		OnlineCore.instance.matchmakerCore.selectedGameId = OnlineCore.instance.matchmakerCore.battleIdCached = b.CurrentRoom.Name;
		OnlineCore.instance.currentBattleData = null;
		Run("load LoadingScene(JoinInvite)");
		// Steps up to 100 frames until the battle load shows, and only then clears the session id,
		// so the failure falls on the battle fetch.
		for (int i = 0; i < 100 && !Program.Show().Contains("Loading Game Data"); i++)
			UnityHost.Frame();
		PlayFabClientAPI.SessionPlayerId = null;
		Run("wait 31");
		TimedOutWithNoMoreTries("PlayFab error");
		PlayFabClientAPI.SessionPlayerId = alice;
		Ok();

		// With the session restored, the invited join succeeds and bob stays first.
		b = BobsRoom(false);
		Invited(b.CurrentRoom.Name);
		Assert.Equal("GameScene", Application.loadedLevelName);
		Assert.Equal(new[] { bob, alice }, Pds);
		Assert.Equal(new[] { bob, alice }, Players);
	}

	[Fact]
	public void AJoinTheOwnerNeverAnswersTimesOutToTheLobby()
	{
		SignIn();
		// The room has no game and no entry, so alice's join gets no answer; no popup by 29
		// seconds, then the timeout popup by 31.
		BobsRoom(true, false);
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom", "wait 29");
		Assert.DoesNotContain("popup", Program.Show());
		Run("wait 2");
		Assert.Contains("No Internet Connection. Verify data connection and try again.", Program.Show());
		Ok();
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}
}
