/*
 * Checks the lobby against data built by Seed, which calls PlayFabServer cloud scripts directly
 * rather than going through the game. The class's SignIn hides the base one and also asserts that
 * the lobby was reached. Tests cover the saved-game lists, Escape navigation between menus, friend
 * entries and their pictures, random challenges, the ticket check and reconnection, polling
 * intervals and cached friends, and the leaderboard contents. Pictures reads the texture name of
 * each friend entry in the order FindObjectsOfType returns them.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using PlayFab;
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
	/// <summary>
	/// These are set by Seed; bobGame is read later to check rejoining and to play that game to its
	/// end.
	/// </summary>
	string alice, bob, carol, bobGame;

	/// <summary>
	/// alice, with friends bob (shown as Bobby, level 3) and carol (level 5), and two saved games:
	/// bob's classic game where bob scored and it is alice's turn, and a challenge carol won 2-1.
	/// </summary>
	void Seed()
	{
		alice = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		bob = PlayFabServer.Register("bob", "bob@example.com", "secret2");
		carol = PlayFabServer.Register("carol", "carol@example.com", "secret3");
		PlayFabServer.SetDisplayName(bob, "Bobby");
		PlayFabServer.AddFriend(alice, bob);
		PlayFabServer.AddFriend(alice, carol);
		// createGame replies with JSON, and the new game's id is read from its gameId field.
		bobGame = (string)JObject.Parse(PlayFabServer.RunCloudScript(bob, "createGame", new { _gm = 0, _ot = 1 }))["gameId"];
		PlayFabServer.RunCloudScript(bob, "challengeOpponent", new { gi = bobGame, dev_uid = alice });
		PlayFabServer.RunCloudScript(bob, "processMove", new { _battleId = bobGame, _playerMove = "{\"correct\":true}" });
		// Two empty questions give the challenge two rounds.
		string won = (string)JObject.Parse(PlayFabServer.RunCloudScript(carol, "createGame", new { _gm = 2, _questions = "[{},{}]" }))["gameId"];
		PlayFabServer.RunCloudScript(carol, "addPlayer", new { _gameId = won, _playerId = alice });
		PlayFabServer.RunCloudScript(carol, "processAllMoves", new { _battleId = won, _playerMoves = "[{\"correct\":true},{\"correct\":true}]" });
		PlayFabServer.RunCloudScript(alice, "processAllMoves", new { _battleId = won, _playerMoves = "[{\"correct\":true},{}]" });
		PlayFabServer.SetStatistic(bob, "player_level", 3);
		PlayFabServer.SetStatistic(carol, "player_level", 5);
	}

	/// <summary>
	/// Declared new, so calls inside this class also assert the lobby; the base is called by name
	/// to avoid recursion.
	/// </summary>
	new static void SignIn(string name, string password)
	{
		GameTest.SignIn(name, password);
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}

	static string[] Pictures()
	{
		return Object.FindObjectsOfType<FriendsModeEntries>().Select(e => e.FBFriendsImage.mainTexture.name).ToArray();
	}

	[Fact]
	public void SavedGamesAreListedMenusGoBackAndAClickedGameIsRejoined()
	{
		Seed();
		SignIn("alice", "secret1");
		BattleDataContainer fetched = null;
		// The callback stores the fetched container, and the wait lets the reply arrive before the
		// count is checked.
		OnlineCore.instance.authenticationCore.RunFetchSavedGames(c => fetched = c);
		Run("wait 1");
		Assert.Equal(2, fetched.battles.Count);
		string lobby = Program.Show();
		foreach (string line in new[] { "/NameEntry: Bobby", "/Score1: 0", "/Score2: 1", "/RoundLabel: Your Turn",
			"/CompletedNameEntry: carol", "/CompletedScore1: 1", "/CompletedScore2: 2", "/CompletedGameStatus: You Lost" })
			Assert.Contains(line, lobby);

		Run("call NewGame onClickNewGameButton");
		Assert.Equal(LobbyHook.MenuScreens.NewGame, LobbyHook.CurrentMenuScreen);
		Assert.DoesNotContain("NameEntry", Program.Show());
		// Escape from friends mode goes back one level to the new-game menu, and a second Escape
		// returns to the lobby.
		Run("call NewGame OnClickFriendsMode", "key Escape");
		Assert.Equal(LobbyHook.MenuScreens.NewGame, LobbyHook.CurrentMenuScreen);
		Assert.Contains("newGamePanel/Title", Program.Show());
		Assert.DoesNotContain("NameEntry", Program.Show());
		Run("key Escape");
		Assert.Equal(LobbyHook.MenuScreens.Lobby, LobbyHook.CurrentMenuScreen);
		Assert.Contains("/NameEntry: Bobby", Program.Show());

		// Clicking this entry must select bob's game and load the rejoin scene.
		Run("call GameEntries#1 OnClickGameEntries");
		Assert.Equal("LoadingScene(ReJoin)", Application.loadedLevelName);
		Assert.Equal(bobGame, OnlineCore.instance.matchmakerCore.selectedGameId);
	}

	[Fact]
	public void AGameThatFinishedBetweenTwoFetchesShowsOnlyItsCompletedLabels()
	{
		Seed();
		SignIn("alice", "secret1");
		Run("call LobbyHook OnClickFetchSavedGames", "wait 1");
		// Five moves each by alice and bob play bobGame out, so the second fetch lists it only as
		// completed.
		for (int i = 0; i < 5; i++)
			foreach (string player in new[] { alice, bob })
				PlayFabServer.RunCloudScript(player, "processMove", new { _battleId = bobGame, _playerMove = "{\"correct\":true}" });
		Run("call LobbyHook OnClickFetchSavedGames", "wait 1");
		string lobby = Program.Show();
		Assert.Contains("/CompletedNameEntry: Bobby", lobby);
		Assert.DoesNotContain("/RoundLabel:", lobby);
		Assert.DoesNotContain("/NameEntry:", lobby);
	}

	[Fact]
	public void FriendsAreListedWithPicturesAndAPickedFriendIsChallenged()
	{
		Seed();
		SignIn("alice", "secret1");
		Run("call NewGame onClickNewGameButton", "call LobbyHook OnClickChallenge", "call LobbyHook OnClickFriend",
			"call NewGame OnClickFriendsMode", "wait 1");
		string friends = Program.Show();
		foreach (string line in new[] { "/playerID: Bobby", "/playerLevel: 3", "/userName: bob", "/playerID: carol", "/playerLevel: 5" })
			Assert.Contains(line, friends);
		// While linked to Facebook, each picture texture is named after the friend's id.
		Assert.Equal(new[] { "picture " + bob, "picture " + carol }, Pictures());

		// Unlinked from Facebook, the same friends show the default picture.
		Run("call AuthenticationCore UnlinkFacebookAccount", "call AuthenticationCore FetchPlayerData", "wait 1",
			"key Escape", "call NewGame OnClickFriendsMode", "wait 1");
		Assert.Equal(new[] { "userdefaultpic", "userdefaultpic" }, Pictures());

		// The second entry is carol, so clicking it must select her and load the friend challenge.
		Run("call FriendsModeEntries#2 OnClickFBFriend");
		Assert.Equal(carol, OnlineCore.instance.matchmakerCore.selectedOpponent.playerId);
		Assert.Equal("LoadingScene(Challenge_Friend)", Application.loadedLevelName);
	}

	[Fact]
	public void ChallengeWithARandomOpponentLoadsItsMatchmaking()
	{
		Seed();
		SignIn("alice", "secret1");
		// Battle data is set beforehand so the test can show that a random challenge clears it.
		OnlineCore.instance.currentBattleData = new BattleData();
		Run("call LobbyHook OnClickChallenge", "call LobbyHook OnClickRandom");
		Assert.Null(OnlineCore.instance.currentBattleData);
		Assert.Equal("LoadingScene(Challenge_Random)", Application.loadedLevelName);
	}

	[Fact]
	public void NewGameIsRefusedWithoutTicketsAndADropInTheLobbyReturnsToLogin()
	{
		Seed();
		// Setting tickets to zero before sign-in makes the client start with none.
		PlayFabServer.Get(alice).tickets = 0;
		SignIn("alice", "secret1");
		Run("call LobbyHook OnClickNewGame", "wait 1");
		Assert.Contains("bodyLabel: You have no more tickets.", Program.Show());
		// The popup's button is clicked directly instead of through GoodPopupManager.
		Object.FindObjectOfType<GoodPopupError>().GetComponentInChildren<UIButton>().Click();
		Run("wait 1");
		Assert.DoesNotContain("popup", Program.Show());

		// Dropping the Photon connection in the lobby must show the log-in-again popup; after
		// logging in again, tickets are still zero.
		OnlineCore.instance.multiplayer.photonClient.Disconnect();
		Run("wait 1");
		Assert.Contains("bodyLabel: Connection lost. Please log in again.", Program.Show());
		Run("call GoodPopupManager ButtonPressed 0", "wait 1", "call AuthenticationCore RunLoginWithPlayFab alice secret1", "wait 5", "call LobbyHook OnClickNewGame", "wait 1");
		Assert.Contains("bodyLabel: You have no more tickets.", Program.Show());
	}

	[Fact]
	public void PollingKeepsToItsIntervals()
	{
		Seed();
		SignIn("alice", "secret1");
		PollingCore polling = OnlineCore.instance.pollingCore;
		// Counts only log lines that match exactly, so each fetch is counted once.
		System.Func<string, int> count = text => UnityHost.log.Count(l => l == text);
		polling.StartPolling();
		Run("wait 130");
		polling.StopPolling();
		Run("wait 100");
		// In 130 seconds of polling the leaderboard is fetched three times and the friends list
		// once; the 100 seconds after stopping add none.
		Assert.Equal(3, count("GetGlobalLeaderboard"));
		Assert.Equal(1, count("GetFriendsList"));

		// Within the friends interval the cached list is handed back without a fetch.
		List<PlayerData> heard = null;
		// Inside the interval the callback runs right away with the cached pair of friends, and
		// nothing is logged.
		polling.CallRunGetFriends(f => heard = f);
		Assert.Equal(2, heard.Count);
		Assert.Equal(1, count("GetFriendsList"));
		Run("wait 100");
		heard = null;
		// After 100 more seconds the cache is stale, so the callback waits for a new fetch, which
		// arrives within one second.
		polling.CallRunGetFriends(f => heard = f);
		Assert.Null(heard);
		Run("wait 1");
		Assert.Equal(2, count("GetFriendsList"));
		Assert.Equal(2, heard.Count);
	}

	[Fact]
	public void LeaderboardsKeepTheTopTenByLevelWithDetailsMerged()
	{
		Seed();
		for (int i = 1; i <= 10; i++)
			PlayFabServer.SetStatistic(PlayFabServer.Register("player" + i, "p" + i + "@example.com", "secret" + i), "player_level", i);
		SignIn("alice", "secret1");
		OnlineCore.instance.pollingCore.FetchLeaderboard();
		Run("wait 1");

		List<PlayerData> global = OnlineCore.instance.pollingCore.GlobalLeaderboard;
		// The top ten by level are 10 to 6, carol and player5 at 5, 4, then bob and player3 at 3;
		// alice has no level and is left out.
		Assert.Equal(new[] { 10, 9, 8, 7, 6, 5, 5, 4, 3, 3 }, global.Select(p => p.playerLevel));
		Assert.Equal("player10", global[0].DisplayName);
		Assert.Contains(global, p => p.playerId == carol && p.userName == "carol" && p.DisplayName == "carol");
		Assert.Contains(global, p => p.playerId == bob && p.userName == "bob" && p.DisplayName == "Bobby");
		List<PlayerData> friends = OnlineCore.instance.pollingCore.FriendLeaderboard;
		// The friend board orders carol (5), bob (3), then alice, who has no level.
		Assert.Equal(new[] { carol, bob, alice }, friends.Select(p => p.playerId));
		Assert.Equal("carol", friends[0].DisplayName);
	}
}
