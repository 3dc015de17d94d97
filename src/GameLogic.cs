using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

/// <summary>
/// The match flow: questions and answers, each move to the backend and the room, turns and results.
/// The backend keeps the scores, turns and winner; its answers (OnSyncedMoveReceived) and the
/// opponent's room data drive the next step.
/// </summary>
public class GameLogic : MonoBehaviour
{
	public static DateTime gameTimerEndTimestamp;

	// The display slot of the right answer.
	public int answerIndex;

	[SerializeField]
	protected GameUi gameUi;

	[SerializeField]
	protected PowerupsLogic powerupsLogic;

	[SerializeField]
	protected SwipeHandler swipeHandler;

	private int questionId;
	private BattleData battle;
	private GameMode mode;
	private PlayerData opponent;
	private bool isBot;
	private string turn;
	private int yourScore, theirScore, yourMoves, theirMoves, yourTime, theirTime;
	private List<PlayerMove> moves = new List<PlayerMove>();
	private QuestionContainer current;
	private bool answered, correct, synced;
	private int powerupsUsed;
	private UserStatisticsData stats = new UserStatisticsData();

	public int Coins
	{
		get { return OnlineCore.instance.userPlayerData.coins; }
		set { OnlineCore.instance.userPlayerData.coins = value; }
	}

	private string You
	{
		get { return OnlineCore.instance.UserID; }
	}

	void Start()
	{
		NetworkingCore networking = OnlineCore.instance.networkingCore;
		if (OnlineCore.instance.currentBattleData == null || networking.RunStartGame(null, OnUpdateRoundData, null) == null)
			return;
		NetworkingCore.OnSyncedMoveReceived += OnSyncedMoveReceived;
		PlayFabBackend.OnGetUserStatistics += OnGetUserStatistics;
		stats.New();
		OnlineCore.instance.backend.GetUserStatistics();

		battle = networking.GetCurrentBattleData();
		mode = (GameMode)battle.gameMode;
		opponent = battle.OpponentData;
		// Bots (BotFactory's and the backend's) have no client: their moves come with ours.
		isBot = opponent.playerId.StartsWith("bot-");
		turn = battle.currentPlayerTurn;
		yourScore = battle.playerScores[You];
		yourMoves = battle.playerMovesCount[You];
		theirScore = battle.playerScores[opponent.playerId];
		theirMoves = battle.playerMovesCount[opponent.playerId];

		gameUi.CreateChoicesButtons();
		gameUi.UpdatePlayerNames(OnlineCore.instance.userPlayerData.DisplayName, opponent.DisplayName, true);
		gameUi.UpdatePlayerPics(You, opponent.playerId, true);
		gameUi.UpdateTotalScore(yourScore, theirScore);
		StartCoroutine(mode == GameMode.Classic ? CoPlayClassic() : CoPlayChallenge());
	}

	void OnDestroy()
	{
		NetworkingCore.OnSyncedMoveReceived -= OnSyncedMoveReceived;
		PlayFabBackend.OnGetUserStatistics -= OnGetUserStatistics;
		swipeHandler.UnsubscribeEvents();
	}

	/// <summary>
	/// Classic: a question a turn, its category from the randomizer, until the backend ends the game
	/// (an empty turn). A bot's turn goes with ours.
	/// </summary>
	IEnumerator CoPlayClassic()
	{
		int total = Settings.instance.GetInt("numrounds_classic");
		while (turn != string.Empty)
		{
			if (turn != You)
			{
				gameUi.ShowWaiting(GameMode.Classic);
				while (turn != You && turn != string.Empty)
					yield return null;
				continue;
			}
			gameUi.ShowCategoryPanel();
			yield return new WaitForSeconds(2f);
			List<string> categories = LocalDatabase.instance.multipleChoiceDataPool.GetCategories();
			string category = categories[UnityEngine.Random.Range(0, categories.Count)];
			yield return StartCoroutine(gameUi.ShowPromptPanel(category));
			yield return StartCoroutine(CoAsk(LocalDatabase.instance.questionFactory.GenerateQuestion(category), yourMoves + 1, total));
			synced = false;
			OnlineCore.instance.networkingCore.ProcessMove(moves[moves.Count - 1], You, isBot ? BotMove(category) : null);
			while (!synced)
				yield return null;
		}
		ShowResults();
	}

	/// <summary>
	/// Challenge: the shared questions while the game timer runs, then every move at once (a bot's
	/// too), then the waiting panel until the other side is done or the time is up.
	/// </summary>
	IEnumerator CoPlayChallenge()
	{
		gameUi.ShowChallengeBackground();
		int total = battle.questions.Count;
		for (int i = yourMoves; i < total && DateTime.Now < gameTimerEndTimestamp; i++)
			yield return StartCoroutine(CoAsk(battle.questions[i], i + 1, total));

		List<PlayerMove> botMoves = null;
		if (isBot)
		{
			botMoves = new List<PlayerMove>();
			for (int i = theirMoves; i < total; i++)
				botMoves.Add(BotMove(battle.questions[i].Data.category));
		}
		OnlineCore.instance.networkingCore.ProcessAllMoves(moves, You, botMoves);
		gameUi.ShowWaitingBlitz(You, opponent.playerId, OnlineCore.instance.userPlayerData.DisplayName, opponent.DisplayName, yourScore, (gameTimerEndTimestamp - DateTime.Now).TotalMilliseconds);
		while (!synced || theirMoves < total && DateTime.Now < gameTimerEndTimestamp)
			yield return null;
		ShowResults();
	}

	PlayerMove BotMove(string category)
	{
		return new PlayerMove { category = category, correct = UnityEngine.Random.value < 0.5f, time = UnityEngine.Random.Range(2000, 8000) };
	}

	IEnumerator CoAsk(QuestionContainer question, int number, int total)
	{
		powerupsLogic.ResetUsage();
		powerupsUsed = 0;
		questionId = question.questionId;
		answerIndex = question.Type == QuestionType.JackAttack ? question.Data.answerIndex : question.choiceSequence.IndexOf(question.Data.answerIndex);
		PlaceChoiceButtons(false);
		gameUi.ShowGamePanel();
		gameUi.UpdateQuestion(question);
		gameUi.UpdateChoices(question);
		gameUi.UpdateCurrentQuestionNum(number, total);
		if (question.Type == QuestionType.DisOrDat)
			swipeHandler.SubscribeEvents();
		if (question.Type == QuestionType.JackAttack)
			yield return StartCoroutine(CoShuffle());
		float askedAt = Time.time;
		answered = false;
		current = question;
		while (!answered && (mode == GameMode.Classic || DateTime.Now < gameTimerEndTimestamp))
			yield return null;
		current = null;
		swipeHandler.UnsubscribeEvents();
		gameUi.FlipChoiceButtons(false);
		if (!answered)
			yield break;
		moves.Add(new PlayerMove { category = question.Data.category, difficulty = question.Data.difficulty, time = (long)((Time.time - askedAt) * 1000),
			correct = correct, questionType = question.questionType, timestamp = Time.time, powerupUsed = powerupsUsed });
		stats.OnQuestionAnswered(question.Data.category, correct);
		OnlineCore.instance.backend.UpdateUserStatistics(stats);
		gameUi.UpdateTotalScore(yourScore, theirScore);
		yield return new WaitForSeconds(1.5f);
	}

	/// <summary>
	/// Shuffle: the choices shown, then face down while the buttons change places; a tap finds the
	/// right one by its ChoiceIndex.
	/// </summary>
	IEnumerator CoShuffle()
	{
		yield return new WaitForSeconds(2f);
		gameUi.FlipChoiceButtons(true);
		gameUi.DisableClickFunctionOfChoiceButtons();
		gameUi.PlaceChoiceButtonsOnScreenBottom();
		yield return new WaitForSeconds(0.5f);
		PlaceChoiceButtons(true);
		gameUi.EnableClickFunctionOfChoiceButtons();
	}

	/// <summary>
	/// The grid lays the choice buttons out by name: they take the names in pool order, or at random.
	/// </summary>
	void PlaceChoiceButtons(bool atRandom)
	{
		List<string> names = new List<string>();
		for (int i = 0; i < 4; i++)
			names.Add(PoolManager.Pools["ChoicesPool"][i].name);
		names.Sort(StringComparer.Ordinal);
		for (int i = 0; i < 4; i++)
		{
			int pick = atRandom ? UnityEngine.Random.Range(0, names.Count) : 0;
			PoolManager.Pools["ChoicesPool"][i].name = names[pick];
			names.RemoveAt(pick);
		}
		gameUi.RepositionButtonsOnGrid();
	}

	/// <summary>
	/// A tap answers, or a swipe on a ninja question; a wrong answer under an extra try leaves the
	/// question open once more.
	/// </summary>
	public void OnChoiceButtonInteraction(int slot, string text, bool isTap)
	{
		if (current == null || answered || isTap == (current.Type == QuestionType.DisOrDat))
			return;
		ChoiceButton button = PoolManager.Pools["ChoicesPool"][slot].GetComponent<ChoiceButton>();
		correct = slot == answerIndex;
		if (correct)
		{
			button.ShowCorrectState();
			yourScore++;
		}
		else
		{
			button.ShowWrongState();
			if (powerupsLogic.IsExtraTryActivated)
			{
				powerupsLogic.IsExtraTryActivated = false;
				return;
			}
		}
		answered = true;
		GoogleAnalyticsHook.SendQuestionAnsweredEvent(questionId, correct ? "Correct" : "Wrong");
	}

	/// <summary>
	/// The backend's state after our moves: it goes on to the room for the opponent.
	/// </summary>
	void OnSyncedMoveReceived(MoveSyncData sync)
	{
		turn = sync.currentPlayerTurn;
		yourScore = sync.playerScores[You];
		yourMoves = sync.playerMovesCount[You];
		yourTime = sync.playerMovesTime[You];
		theirScore = sync.playerScores[opponent.playerId];
		theirMoves = sync.playerMovesCount[opponent.playerId];
		theirTime = sync.playerMovesTime[opponent.playerId];
		synced = true;
		OnlineCore.instance.networkingCore.SendRoundData(turn, sync.roundNumber, yourScore, yourMoves, yourTime);
		gameUi.UpdateTotalScore(yourScore, theirScore);
	}

	/// <summary>
	/// The statistics the player has, over the new counters (all of them for a player with none).
	/// </summary>
	void OnGetUserStatistics(UserStatisticsData data)
	{
		foreach (KeyValuePair<string, int> stat in data.Get())
			stats.Get()[stat.Key] = stat.Value;
	}

	/// <summary>
	/// The opponent's own room data; a bot writes none.
	/// </summary>
	void OnUpdateRoundData(string currentPlayerTurn, int currentRound, Dictionary<string, int> playerScores, Dictionary<string, int> movesCount, Dictionary<string, int> movesTime)
	{
		if (isBot || !playerScores.ContainsKey(opponent.playerId))
			return;
		turn = currentPlayerTurn;
		theirScore = playerScores[opponent.playerId];
		theirMoves = movesCount[opponent.playerId];
		theirTime = movesTime[opponent.playerId];
		gameUi.UpdateTotalScore(yourScore, theirScore);
	}

	void ShowResults()
	{
		PlayerPrefs.SetInt("GamesPlayed", PlayerPrefs.GetInt("GamesPlayed") + 1);
		gameUi.UpdatePlayerNames(OnlineCore.instance.userPlayerData.DisplayName, opponent.DisplayName, false);
		gameUi.UpdatePlayerPics(You, opponent.playerId, false);
		gameUi.ShowResultsPanel(mode, yourScore, theirScore, yourTime, theirTime, true);
	}

	public void ForfeitGame()
	{
		OnlineCore.instance.networkingCore.RunCloseGame(true);
	}

	public void SendHalfItEvent()
	{
		powerupsUsed++;
		GoogleAnalyticsHook.SendQuestionPowerupEvent(questionId, "HalfIt");
	}

	public void SendExtraTryEvent()
	{
		powerupsUsed++;
		GoogleAnalyticsHook.SendQuestionPowerupEvent(questionId, "ExtraTry");
	}

	/// <summary>
	/// Reads a DateTime stored with ToBinary() under key; "0", empty or unreadable gives defaultValue.
	/// </summary>
	public static DateTime ReadTimestamp(string key, DateTime defaultValue)
	{
		long binary;
		if (!long.TryParse(PlayerPrefs.GetString(key), out binary) || binary == 0)
			return defaultValue;
		return DateTime.FromBinary(binary);
	}
}
