/*
 * Checks the backend console scene's email login, its push-notification buttons and its key-driven
 * logs, then the question factory and per-category statistics. The console tests wait out the
 * scene's logins and then read the host log and PlayFabServer's account table. Factory restarts
 * the console scene and loads only the three question-type weights, so each question test controls
 * which types a batch can contain.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using PlayFab;
using UnityEngine;
using Xunit;

public class QuestionAndConsoleTests : GameTest
{
	/// <summary>
	/// Account id used as the push recipient.
	/// </summary>
	const string Recipient = "0123456789ABCDEF";

	[Fact]
	public void ConsoleEmailLoginRegistersReachesTheLobbyAndLogsTheServerTime()
	{
		Start("BackendConsoleScene");
		// The number starts after the 13-character prefix "Server time: " and must lie within 2000
		// of the backend clock.
		long logged = long.Parse(UnityHost.log.First(l => l.StartsWith("Server time: ")).Substring(13));
		Assert.InRange(logged, PlayFabServer.Now - 2000, PlayFabServer.Now + 2000);
		Run("wait 3");
		// The console registers exactly one account, with the console email, and the client signs
		// in as that account.
		PlayFabServer.Account console = PlayFabServer.accounts.Values.Single();
		Assert.Equal("console@example.com", console.email);
		Assert.Equal(console.id, OnlineCore.instance.UserID);
		Assert.True(Logged("on-register") && Logged("on-get-login"));
		Assert.Equal(ClientState.JoinedLobby, OnlineCore.instance.multiplayer.photonClient.State);
		Assert.True(Settings.instance.IsInited);
		Assert.Equal("console", OnlineCore.instance.userPlayerData.userName);
		Assert.Contains("Creating Game Lobby", Program.Show());
		Assert.False(OnlineCore.instance.authenticationCore.isRunning);
	}

	[Fact]
	public void ConsoleWithAWrongPasswordStaysSignedOutAndRegistersNobody()
	{
		// The console email already belongs to an account with another password, so the console's
		// login fails and no new account is created.
		PlayFabServer.Register("someone", "console@example.com", "another1");
		Start("BackendConsoleScene");
		Run("wait 3");
		Assert.True(Logged("InvalidUsernameOrPassword"));
		Assert.False(Logged("on-register") || Logged("on-get-login"));
		Assert.Single(PlayFabServer.accounts);
		Assert.Null(OnlineCore.instance.UserID);
		Assert.NotEqual(ClientState.JoinedLobby, OnlineCore.instance.multiplayer.photonClient.State);
	}

	[Fact]
	public void LeavingTheConsoleEndsItsLoginHandlers()
	{
		Start("BackendConsoleScene");
		Run("wait 3", "load AndroidLoginScene");
		// The log is cleared after leaving the console scene, so only lines from the new
		// registration are checked; the console handlers write none of them.
		UnityHost.log.Clear();
		OnlineCore.instance.authenticationCore.RunRegister("bobby", "secret1", "bob@example.com");
		Run("wait 5");
		Assert.Equal(PlayFabServer.Login("bobby", "secret1"), OnlineCore.instance.UserID);
		Assert.False(Logged("on-register") || Logged("on-get-login"));
	}

	[Fact]
	public void ConsolePushButtonsRegisterTheDeviceAndSendToTheFixedRecipient()
	{
		// The recipient account exists beforehand, holding another push token.
		PlayFabServer.accounts[Recipient] = new PlayFabServer.Account { id = Recipient, push = "gcm-other" };
		Start("BackendConsoleScene");
		// Registering with PlayFab before GCM has given a token fails with "DeviceToken is
		// required."
		Run("wait 3", "call PushHook OnClickRegisterAndroidDevicePlayfab", "wait 1");
		Assert.True(Logged("DeviceToken is required."));
		Run("call PushHook OnClickRegisterAndroidDeviceGCM", "wait 1", "call PushHook OnClickRegisterAndroidDevicePlayfab", "wait 1");
		// Once GCM has registered, the PlayFab registration stores the GCM id as the account's
		// push token.
		Assert.Equal(PlayFabGoogleCloudMessaging.getRegistrationId(), PlayFabServer.Get(OnlineCore.instance.UserID).push);
		Run("call PushHook OnClickSendPushNotification", "wait 2");
		Assert.Equal(new[] { Recipient, "Welcome Sam!" }, PlayFabServer.sentPushes.Single());
		Run("call PushHook OnClickUnregisterAndroidDeviceGCM");
		Assert.False(PlayFabGoogleCloudMessaging.isRegistered());
	}

	[Fact]
	public void ConsoleLoginFetchesTheStatisticsAndKeysLogQuestions()
	{
		string id = PlayFabServer.Register("console", "console@example.com", "secret123");
		PlayFabServer.SetStatistic(id, "science_correct", 11);
		Start("BackendConsoleScene");
		// Keys B and A, pressed after login, write the fetched statistics and question details to
		// the log.
		Run("wait 3", "key B", "key A", "wait 1");
		Assert.True(Logged("userstats:  science_correct = 11"));
		Assert.True(Logged("Question : What gas do plants absorb from the air to make food?"));
		Assert.True(Logged("Question Answer: Carbon dioxide"));
		Assert.Equal(8, UnityHost.log.Count(l => l.StartsWith("Choice ")));
	}

	static QuestionFactory Factory(string normal, string ninja, string shuffle)
	{
		Start("BackendConsoleScene");
		Settings.instance.Load(new Dictionary<string, string> { { "questionpercent_normal", normal }, { "questionpercent_ninja", ninja }, { "questionpercent_shuffle", shuffle } });
		return LocalDatabase.instance.questionFactory;
	}

	[Fact]
	public void ABatchHasNoRepeatsAndTypesFollowTheWeights()
	{
		// With the normal weight at zero, only types 1 and 2 appear. Each of two 40-question
		// batches has 40 different ids.
		QuestionFactory factory = Factory("0", "1", "1");
		List<QuestionContainer> batch = factory.GenerateQuestions(40);
		Assert.Equal(40, batch.Select(q => q.questionId).Distinct().Count());
		Assert.Equal(40, factory.GenerateQuestions(40).Select(q => q.questionId).Distinct().Count());
		Assert.Equal(new[] { 1, 2 }, batch.Select(q => q.questionType).Distinct().OrderBy(t => t));
		Assert.Equal(2, factory.GenerateQuestions(2).Select(q => q.questionId).Distinct().Count());
	}

	[Fact]
	public void ChoiceOrderDependsOnlyOnTheTextLength()
	{
		QuestionFactory factory = Factory("1", "0", "0");
		List<QuestionContainer> batch = factory.GenerateQuestions(40);
		// With only normal questions, every choice sequence is an ordering of 0 to 3, and every
		// type is 0.
		Assert.All(batch, q => Assert.Equal(new[] { 0, 1, 2, 3 }, q.choiceSequence.OrderBy(i => i)));
		Assert.All(batch, q => Assert.Equal(0, q.questionType));
		// Questions with equal text length must share one choice order, yet the batch as a whole
		// has more than one order. The second batch gives each id the same order as the first.
		var byLength = batch.GroupBy(q => q.Data.text.Length).Where(g => g.Count() > 1).ToList();
		Assert.NotEmpty(byLength);
		Assert.All(byLength, g => Assert.Single(g.Select(q => string.Join(",", q.choiceSequence)).Distinct()));
		Assert.True(batch.Select(q => string.Join(",", q.choiceSequence)).Distinct().Count() > 1);
		Dictionary<int, string> first = batch.ToDictionary(q => q.questionId, q => string.Join(",", q.choiceSequence));
		Assert.All(factory.GenerateQuestions(40), q => Assert.Equal(first[q.questionId], string.Join(",", q.choiceSequence)));
	}

	[Fact]
	public void StatisticsCountPerCategoryAndTheLevelIsCorrectAnswersOverFive()
	{
		Start("BackendConsoleScene");
		UserStatisticsData stats = new UserStatisticsData();
		stats.New();
		// Category names are lowercased into keys, so Science counts under science_correct.
		for (int i = 0; i < 6; i++)
			stats.OnQuestionAnswered("Science", true);
		stats.OnQuestionAnswered("history", true);
		stats.OnQuestionAnswered("history", false);
		stats.OnQuestionAnswered("history", false);
		Assert.Equal(6, stats.Get("science_correct"));
		Assert.Equal(6, stats.Get("science_total"));
		Assert.Equal(1, stats.Get("history_correct"));
		Assert.Equal(3, stats.Get("history_total"));
		// A category never answered reads 0.
		Assert.Equal(0, stats.Get("sports_total"));
		// The level is correct answers over five, truncated: 6 + 1 = 7 correct gives 1.
		Assert.Equal(1, stats.Get(UserStatisticsData.LEVEL));
		for (int i = 0; i < 3; i++)
			stats.OnQuestionAnswered("animals", true);
		// Three more correct answers make 10, which gives 2.
		Assert.Equal(2, stats.Get(UserStatisticsData.LEVEL));
	}
}
