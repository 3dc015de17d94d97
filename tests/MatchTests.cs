/*
 * Drives whole matches through the test host and checks the screen, the backend and the
 * multiplayer room against each other. The sign-in helpers register a player on PlayFabServer, and
 * lobby hooks then start a classic or challenge game. Each test answers questions by polling the
 * rendered screen text until an expected label appears. It then compares the screen with the
 * backend battle record, the room's custom properties and the stored statistics.
 * StartChallengeWith builds a challenge by hand on the backend, the room and the client singletons
 * before GameScene loads. Seat joins a second client so another player's moves can be published as
 * room properties. Question-type weights in title data are set before a match starts to force one
 * question type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using PathologicalGames;
using PlayFab;
using PlayFab.Serialization.JsonFx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class MatchTests : GameTest
{
	/// <summary>
	/// Registers the account and sets its coin balance on the backend before signing in, then
	/// returns the new player id.
	/// </summary>
	static string SignIn(int coins = 100)
	{
		string you = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		PlayFabServer.Get(you).coins = coins;
		SignIn("alice", "secret1");
		return you;
	}

	/// <summary>
	/// From the lobby against a random opponent: the backend's bot while alice plays alone.
	/// </summary>
	static string StartMatch(string mode, int coins = 100)
	{
		string you = SignIn(coins);
		// The two calls run in order: the mode's OnClick method picks Classic or Challenge, then
		// OnClickRandom starts matchmaking.
		Run("call LobbyHook OnClick" + mode, "call LobbyHook OnClickRandom");
		return you;
	}

	/// <summary>
	/// What the challenge setup leaves: a 3-question game with bob on the backend, its battle data
	/// and timer loaded, both players in its room; then GameScene. Returns bob's client.
	/// </summary>
	static LoadBalancingClient StartChallengeWith(string bob)
	{
		string you = SignIn();
		// Three questions are generated locally and stored on the backend game as one JSON string.
		string questions = JsonWriter.Serialize(LocalDatabase.instance.questionFactory.GenerateQuestions(3));
		PlayFabServer.RunCloudScript(you, "createGame", new { _gameId = "duel", _gm = 2, _questions = questions });
		// The second player joins the backend game before its battle data is fetched, so the
		// fetched data covers both players.
		PlayFabServer.RunCloudScript(bob, "addPlayer", new { _gameId = "duel" });
		BattleData battle = JsonReader.Deserialize<BattleData>(PlayFabServer.RunCloudScript(you, "fetchBattleData", new { gi = "duel" }));
		// The client singletons are set as the challenge flow would leave them. The timer end
		// comes from the remaining milliseconds: timeRemaining 90000 ends the game 90 s from now.
		OnlineCore.instance.currentBattleData = battle;
		OnlineCore.instance.matchmakerCore.battleIdCached = "duel";
		GameLogic.gameTimerEndTimestamp = DateTime.Now.AddMilliseconds(battle.timeRemaining);
		OnlineCore.instance.multiplayer.CreateRoom("duel", 2, battle.GetHashtable(), new[] { "gm" });
		// Waits half a second so the room exists before the second client tries to join it.
		Run("wait 0.5");
		LoadBalancingClient client = Seat("duel");
		// The scene loads last, so GameScene starts from the battle, timer and room already in
		// place.
		Run("load GameScene");
		return client;
	}

	/// <summary>
	/// Connects a new Photon client to the us region and joins the named room. Each Service call
	/// pumps the client, so the connect is processed before the join and the join before the
	/// return.
	/// </summary>
	static LoadBalancingClient Seat(string room)
	{
		LoadBalancingClient client = new LoadBalancingClient();
		client.ConnectToRegionMaster("us");
		client.Service();
		client.OpJoinRoom(room);
		client.Service();
		return client;
	}

	/// <summary>
	/// Looked up on every read, so it finds the GameLogic of whichever GameScene is currently
	/// loaded.
	/// </summary>
	static GameLogic Logic
	{
		get { return Object.FindObjectOfType<GameLogic>(); }
	}

	/// <summary>
	/// The next slot, wrapping at four choices, so it is never the right one: answerIndex 3 gives
	/// 0, and answerIndex 1 gives 2.
	/// </summary>
	static int Wrong
	{
		get { return (Logic.answerIndex + 1) % 4; }
	}

	/// <summary>
	/// Polls every half second for up to 100 rounds (50 s of game time), asserts the text is
	/// present, and returns a fresh snapshot for further checks.
	/// </summary>
	static string Await(string text)
	{
		for (int i = 0; i < 100 && !Program.Show().Contains(text); i++)
			Run("wait 0.5");
		Assert.Contains(text, Program.Show());
		return Program.Show();
	}

	static Transform Choice(int slot)
	{
		// Slots 0 to 3 index the ChoicesPool spawn pool. Button names are numbered from 1, so slot
		// 0 is ChoiceButton001.
		return PoolManager.Pools["ChoicesPool"][slot];
	}

	/// <summary>
	/// A swipe over the choice (heard on ninja questions only), then a tap (ignored on them), again
	/// while a shuffle question still shows its choices.
	/// </summary>
	static string Answer(int slot)
	{
		// Retries at most eight times, half a second apart, until this choice shows a mark
		// starting with /c. That prefix matches both /check and /cross. The screen after the last
		// try is returned either way.
		for (int i = 0; i < 8 && !Program.Show().Contains(Choice(slot).name + "/c"); i++)
		{
			EasyTouch.Swipe(new Gesture { position = new Vector2(Choice(slot).position.x, Choice(slot).position.y) });
			Choice(slot).GetComponent<UIButton>().Click();
			Run("wait 0.5");
		}
		return Program.Show();
	}

	static UIButton Button(string name)
	{
		// GameObject.Find returns null when no active object has that name, so the GetComponent
		// call then throws.
		return GameObject.Find(name).GetComponent<UIButton>();
	}

	/// <summary>
	/// Shuffle questions: the choices turn face down and trade places; the right button scores
	/// wherever it went. The answers are counted into the statistics the player had.
	/// </summary>
	[Fact]
	public void ClassicMatchAgainstTheBotPlaysEachTurnToTheResultsAndBackToTheLobby()
	{
		// Normal and ninja weights are zero, so every question is a shuffle question.
		PlayFabServer.titleData["questionpercent_normal"] = PlayFabServer.titleData["questionpercent_ninja"] = "0";
		string you = StartMatch("Classic");
		// Seven correct science answers exist before the game, so the totals checked at the end
		// include them.
		PlayFabServer.SetStatistic(you, "science_correct", 7);
		string screen = Await("theirNameCategory: Quiz Bot");
		Assert.Contains("yourScoreLabel: 0", screen);
		Assert.Contains("coinsLabel: 100", screen);
		Assert.Contains("chosenCategoryLabel: ", Await("categoryPromptPanel/chosenCategoryLabel"));
		// The overlay field is private, so it is read through reflection. Its alpha must be 130 of
		// 255.
		SpriteRenderer overlay = (SpriteRenderer)typeof(GameUi).GetField("backgroundOverlay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<GameUi>());
		Assert.Equal(130f / 255f, overlay.color.a);
		// Collects the right choice's x position on each turn. More than one distinct value shows
		// the right answer did not stay in one place.
		HashSet<float> places = new HashSet<float>();
		for (int turn = 1; turn <= 5; turn++)
		{
			Await("currentQuestionNum: " + turn + "/5");
			// Three seconds in, the choices are face down, so no choice label text is on screen.
			Run("wait 3");
			Assert.DoesNotContain("/Label", Program.Show());
			places.Add(Choice(Logic.answerIndex).localPosition.x);
			// Turns 1 to 3 are answered right and turns 4 and 5 wrong, giving a score of 3 from 5
			// moves.
			int slot = turn <= 3 ? Logic.answerIndex : Wrong;
			Assert.Contains(Choice(slot).name + (turn <= 3 ? "/check" : "/cross"), Answer(slot));
		}
		Assert.True(places.Count > 1);
		// The backend holds exactly one battle. The bot is whichever of its players is not the
		// signed-in one.
		PlayFabServer.Battle b = PlayFabServer.battles.Values.Single();
		string bot = b.players.Single(p => p != you);
		screen = Await("resultsPanel/reward");
		Assert.True(b.finished);
		Assert.Equal(new[] { 3, 5, 5 }, new[] { b.scores[you], b.moves[you], b.moves[bot] });
		// The bot's score against 3 picks the reward key: 2 gives win, so the reward is
		// coinreward_normal_win; 4 gives lost; 3 gives draw.
		string result = b.scores[bot] < 3 ? "win" : b.scores[bot] > 3 ? "lost" : "draw";
		Assert.Contains("resultsPanel/yourScore: 3", screen);
		Assert.Contains("resultsPanel/theirScore: " + b.scores[bot], screen);
		Assert.Contains("theirNameResult: Quiz", screen);
		Assert.Contains("reward: " + PlayFabServer.titleData["coinreward_normal_" + result], screen);
		// The room mirrors the end state. ct, which another test compares with the backend turn,
		// is empty. ps0 and mc0 hold 3 and 5, the first seat's score and move count.
		Hashtable room = PhotonServer.Find(b.id).CustomProperties;
		Assert.Equal(new object[] { "", 3, 5 }, new[] { room["ct"], room["ps0"], room["mc0"] });
		Dictionary<string, int> stats = PlayFabServer.Statistics(you);
		// Totals sum to five answers, and correct answers to 10 (the 7 set before plus 3).
		// player_level is 10 / 5 = 2.
		Assert.Equal(new[] { 5, 10, 5, 2 }, new[] { stats.Where(s => s.Key.EndsWith("_total")).Sum(s => s.Value),
			stats.Where(s => s.Key.EndsWith("_correct")).Sum(s => s.Value), stats["total_answered"], stats["player_level"] });
		Run("call GameUi BackButtonHandler", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		// Back in the lobby, the client's coin count matches the backend's.
		Assert.Equal(PlayFabServer.Get(you).coins, OnlineCore.instance.userPlayerData.coins);
	}

	[Fact]
	public void ChallengeAgainstTheBotSendsEveryMoveAtTheEndAndEveryThirdGameOpensTheMysteryBox()
	{
		string you = StartMatch("Challenge");
		// The backend's own bot, as a classic match against it leaves it, has the id BotFactory's bot gets.
		PlayFabServer.RunCloudScript(you, "fetchRandomOpponent", new { no = 10 });
		// Two games are already counted, so this one is the third and leads to the mystery box
		// instead of the lobby.
		PlayerPrefs.SetInt("GamesPlayed", 2);
		for (int q = 1; q <= 5; q++)
		{
			// The game timer reads 1 and some minutes. The backend still has no move from this
			// player before every question, because moves are only sent after the last one.
			Assert.Contains("GameTimer: 1:", Await("currentQuestionNum: " + q + "/5"));
			Assert.Equal(0, PlayFabServer.battles.Values.Single().moves[you]);
			// Odd questions are answered right and even ones wrong, so questions 1, 3 and 5 make a
			// score of 3.
			Answer(q % 2 == 1 ? Logic.answerIndex : Wrong);
		}
		string screen = Await("resultsPanel/reward");
		PlayFabServer.Battle b = PlayFabServer.battles.Values.Single();
		string bot = b.players.Single(p => p != you);
		Assert.Equal(new[] { 3, 5, 5 }, new[] { b.scores[you], b.moves[you], b.moves[bot] });
		Assert.Contains("resultsPanel/theirScore: " + b.scores[bot], screen);
		// The bot's profile is read from the pd1 room property. The results show only the first
		// word of its display name, followed by a newline.
		string botName = JsonReader.Deserialize<PlayerData>((string)PhotonServer.Find(b.id).CustomProperties["pd1"]).DisplayName;
		Assert.Contains("theirNameResult: " + botName.Split(' ')[0] + "\n", screen);
		Run("call GameUi BackButtonHandler", "wait 1");
		Assert.Equal("MysteryBoxScene", Application.loadedLevelName);
	}

	[Fact]
	public void NinjaQuestionsTakeASwipeAndNotATap()
	{
		PlayFabServer.titleData["questionpercent_normal"] = PlayFabServer.titleData["questionpercent_shuffle"] = "0";
		StartMatch("Classic");
		Await("ChoiceButton001: btn03");
		// A plain tap on the right choice is ignored on a ninja question: a tenth of a second
		// later no check mark shows.
		Choice(Logic.answerIndex).GetComponent<UIButton>().Click();
		Run("wait 0.1");
		Assert.DoesNotContain("/check", Program.Show());
		// Answer swipes before it taps, and here the swipe is what scores.
		Assert.Contains("ChoiceButton00" + (Logic.answerIndex + 1) + "/check", Answer(Logic.answerIndex));
		Assert.True(Logged("SFX ninjachop"));
	}

	[Fact]
	public void PowerupsCostTenCoinsOnceAQuestionAndOnlyWithTenOrMore()
	{
		// Only normal questions appear, so a tap answers directly.
		PlayFabServer.titleData["questionpercent_ninja"] = PlayFabServer.titleData["questionpercent_shuffle"] = "0";
		// 25 coins cover two ten-coin powerups on question 1 and one on question 2. That leaves 5,
		// below the price.
		string you = StartMatch("Classic", 25);
		Await("currentQuestionNum: 1/5");
		Button("halfItButton").Click();
		Button("extraTryButton").Click();
		// Both powerups on one question cost ten each: 25 - 20 = 15.
		Assert.Equal(15, Logic.Coins);
		// Half-it disables exactly two choices, and never the right one.
		int[] off = Enumerable.Range(0, 4).Where(i => !Choice(i).GetComponent<UIButton>().isEnabled).ToArray();
		Assert.Equal(2, off.Length);
		Assert.DoesNotContain(Logic.answerIndex, off);
		// Tapping a disabled choice gives no cross, and the right answer still scores afterwards.
		Assert.DoesNotContain("/cross", Answer(off[0]));
		Assert.Contains("/check", Answer(Logic.answerIndex));

		Await("currentQuestionNum: 2/5");
		// Extra try takes the balance to 5. A wrong answer then shows a cross but leaves a second
		// try that still scores.
		Button("extraTryButton").Click();
		Assert.Equal(5, Logic.Coins);
		int wrong = Wrong;
		Assert.Contains("ChoiceButton00" + (wrong + 1) + "/cross", Answer(wrong));
		Assert.Contains("/check", Answer(Logic.answerIndex));

		Await("currentQuestionNum: 3/5");
		// With 5 coins the half-it coin marker is not rendered, and calling both powerups directly
		// spends nothing.
		Assert.DoesNotContain("halfItButtonCoin", Program.Show());
		Run("call PowerupsLogic ActivateHalfItPowerup", "call PowerupsLogic ActivateExtryTryPowerup");
		Assert.Equal(5, Logic.Coins);
		PlayFabServer.Battle b = PlayFabServer.battles.Values.Single();
		// Two right answers so far, and the backend balance matches the client's 5.
		Assert.Equal(new[] { 2, 5 }, new[] { b.scores[you], PlayFabServer.Get(you).coins });
	}

	[Fact]
	public void ClassicAgainstAPlayerWaitsForTheirTurnAndBackForfeitsToTheLobby()
	{
		// Registering a second account before matchmaking makes the random match pair with that
		// player instead of the bot.
		string bob = PlayFabServer.Register("bobby", "bob@example.com", "secret1");
		string you = StartMatch("Classic");
		Await("currentQuestionNum: 1/5");
		Answer(Logic.answerIndex);
		// After one move the turn passes to the other player and the screen waits.
		Await("instructionLabel: Waiting");
		PlayFabServer.Battle b = PlayFabServer.battles.Values.Single();
		Assert.Equal(bob, b.turn);
		// The second player joins the room through its own client, so its move can be published as
		// room properties.
		LoadBalancingClient client = Seat(b.id);
		// The move is recorded twice: first on the backend through processMove, then as seat 1's
		// turn, score, move count and time in the room, which the screen then picks up.
		PlayFabServer.RunCloudScript(bob, "processMove", new { _battleId = b.id, _playerMove = "{\"correct\":true,\"time\":4000}" });
		client.OpSetCustomPropertiesOfRoom(new Hashtable { { "ct", b.turn }, { "ps1", 1 }, { "mc1", 1 }, { "mt1", 4000 } });
		Await("theirScoreLabel: 1");
		Await("currentQuestionNum: 2/5");
		// Back opens an Exit Game confirmation, and its second button confirms the forfeit.
		Run("call InGameBack OnBackButtonCallback", "wait 1");
		Assert.Contains("Exit Game", Program.Show());
		Object.FindObjectOfType<GoodPopupConfirmation>().GetComponentsInChildren<UIButton>()[1].Click();
		Run("wait 5");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		// After the forfeit only one player is left in the room.
		Assert.Single(PhotonServer.Find(b.id).Players);
	}

	[Fact]
	public void ChallengeAgainstAPlayerWaitsUntilTheyAreDone()
	{
		string bob = PlayFabServer.Register("bobby", "bob@example.com", "secret1");
		LoadBalancingClient client = StartChallengeWith(bob);
		// Three questions: the first two right and the last wrong, for a score of 2.
		for (int q = 1; q <= 3; q++)
		{
			Await("currentQuestionNum: " + q + "/3");
			Answer(q < 3 ? Logic.answerIndex : Wrong);
		}
		string screen = Await("waitingBlitzPanel/yourScore: 2");
		Assert.Contains("opponentName: bobby", screen);
		// Five more seconds without the opponent's moves still show no results.
		Run("wait 5");
		Assert.DoesNotContain("resultsPanel", Program.Show());
		// Only this player's three moves are on the backend.
		Assert.Equal(3, PlayFabServer.battles["duel"].moves.Values.Sum());
		// The opponent finishes with three right answers, on the backend and in the room. 3 beats
		// 2, so the reward shown is the challenge-lost one.
		PlayFabServer.RunCloudScript(bob, "processAllMoves", new { _battleId = "duel", _playerMoves = "[{\"correct\":true},{\"correct\":true},{\"correct\":true}]" });
		client.OpSetCustomPropertiesOfRoom(new Hashtable { { "ps1", 3 }, { "mc1", 3 }, { "mt1", 0 } });
		screen = Await("resultsPanel/reward: " + PlayFabServer.titleData["coinreward_challenge_lost"]);
		Assert.Contains("You Lost", screen);
		Assert.True(PlayFabServer.battles["duel"].finished);
	}

	[Fact]
	public void ChallengeEndsWhenTheGameTimerRunsOut()
	{
		StartChallengeWith(PlayFabServer.Register("bobby", "bob@example.com", "secret1"));
		Await("currentQuestionNum: 1/3");
		Answer(Logic.answerIndex);
		Await("currentQuestionNum: 2/3");
		// Setting the end timestamp to now runs the game timer out during question 2. The game
		// ends with one move made, and one right answer against none wins.
		GameLogic.gameTimerEndTimestamp = DateTime.Now;
		Await("resultsPanel/reward: " + PlayFabServer.titleData["coinreward_challenge_win"]);
		Assert.Equal(1, PlayFabServer.battles["duel"].moves.Values.Sum());
	}

	[Theory]
	[InlineData(GameMode.Classic, 3, 1, "You Won!", "20")]
	[InlineData(GameMode.Challenge, 1, 3, "You Lost", "5")]
	[InlineData(GameMode.Challenge, 2, 2, "Draw", "15")]
	public void ResultsHeaderAndRewardFollowTheScoresAndTheMode(GameMode mode, int yours, int theirs, string header, string reward)
	{
		// Shows the results panel directly on a fresh GameScene. The title data loaded into
		// Settings supplies the reward amounts.
		Start("GameScene");
		Settings.instance.Load(PlayFabServer.titleData);
		Object.FindObjectOfType<GameUi>().ShowResultsPanel(mode, yours, theirs, 0, 0, true);
		// Exactly one panel title line must exist, and it must end with the expected header.
		string[] titles = Program.Show().Split('\n').Where(l => l.Contains("Panel/Title")).ToArray();
		Assert.EndsWith(header, Assert.Single(titles));
		Assert.Contains("resultsPanel/reward: " + reward, Program.Show());
	}
}
