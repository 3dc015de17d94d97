/*
 * Drives carrier registration, the subscription check and the mystery box through the host's text
 * commands, and checks the screen text that Program.Show returns. Register submits a number and
 * then types the SMS code TelcoServer recorded for it, so a test starts the first scene before
 * calling it. OpenBox reloads the mystery box scene for each opening and returns the resulting
 * screen. Reward tests sign in first, so they can read coin and ticket balances from the
 * PlayFabServer account before and after an opening.
 */
using System.Collections.Generic;
using PlayFab;
using Telco;
using UnityEngine;
using Xunit;

public class CarrierTests : GameTest
{
	/// <summary>
	/// The tests expect the prefix to pick the carrier: 0917 numbers get Globe's promo and prize
	/// text, and 0918 numbers get Smart's.
	/// </summary>
	const string Globe = "09171234567", Smart = "09181234567";

	/// <summary>
	/// Types the number into the first scene's registration panel and the code the carrier's SMS gave.
	/// </summary>
	static void Register(string number)
	{
		// The one-second wait lets the submit run before the next line reads the SMS the submit
		// caused.
		Run("type Subscription MINinputfield " + number, "call Subscription TapSubmitMIN", "wait 1");
		// LastSms is only filled after the submit above, so these two steps cannot swap; the
		// two-second wait covers verification.
		Run("type Subscription verifycodefield " + TelcoServer.LastSms(number), "call Subscription TapVerifyButton", "wait 2");
	}

	/// <summary>
	/// Each call loads the scene again, so each call is a separate box opening; the three-second
	/// wait covers the reward request.
	/// </summary>
	static string OpenBox()
	{
		Run("load MysteryBoxScene", "call MysteryBox TapMysteryBox", "wait 3");
		return Program.Show();
	}

	[Fact]
	public void VerifiedNumberIsFoundUnpaidAndOfferedItsCarriersPromoWhichIsRefused()
	{
		Start(Scenes.FirstScene);
		Register(Globe);
		Assert.Equal(Globe, PlayerPrefs.GetString("UserMobileNumber"));
		// A verified number that is not subscribed is offered its carrier's promo.
		Assert.Contains("globeItems: globe-promo", Program.Show());
		Run("type Subscription promoCodeInput KUYA2016", "call Subscription CallPromoCodeCheckRoutine", "wait 1");
		Assert.Contains("subsButtonErrorMessage: Invalid Promo Code", Program.Show());
		// The tests expect auto-subscribe to show the server error label and to leave the scene
		// unchanged.
		Run("call Subscription AutoSubscribe", "wait 1");
		Assert.Contains("subsErrorLabel: Server error. Please try again.", Program.Show());
		Assert.Equal(Scenes.FirstScene, Application.loadedLevelName);

		// A telco check the server can't answer says so and takes the loading screen down.
		Run("load " + Scenes.FirstScene);
		Subscription sub = Object.FindObjectOfType<Subscription>();
		// The URL is changed after the scene loads but before the wait, so the check that runs
		// during the wait uses this address.
		sub.telcoCheckURL = "http://127.0.0.1:1/telcocheck";
		Run("wait 2");
		Assert.Contains("subsButtonErrorMessage: Server Error. Please try again later.", Program.Show());
		Assert.False(sub.loadingKuyaKim.activeSelf);
		Assert.Equal(Scenes.FirstScene, Application.loadedLevelName);
	}

	[Fact]
	public void WrongNumbersAndCodesGetTheirPopups()
	{
		Start(Scenes.FirstScene);
		// Covers a number one digit short, a number with the wrong prefix, and an empty field;
		// each is refused before any request is made, and the popup is closed before the next try.
		foreach (string number in new[] { "0917123456", "08171234567", "" })
		{
			Run("type Subscription MINinputfield " + number, "call Subscription TapSubmitMIN", "wait 1");
			Assert.Contains("popupErrorLabel: Please enter a valid number", Program.Show());
			Run("call Subscription TapOkayErrorButton");
		}
		// This number is well formed but is refused by the server, and no SMS is recorded for it.
		Run("type Subscription MINinputfield 09001234567", "call Subscription TapSubmitMIN", "wait 1");
		Assert.Contains("popupErrorLabel: Invalid number.", Program.Show());
		Assert.Null(TelcoServer.LastSms("09001234567"));
		Run("call Subscription TapOkayErrorButton");

		Run("type Subscription MINinputfield " + Smart, "call Subscription TapSubmitMIN", "wait 1");
		// Verify is tapped with the code field left empty.
		Run("call Subscription TapVerifyButton", "wait 1");
		Assert.Contains("popupErrorLabel: Please enter a valid verification code", Program.Show());
		Run("call Subscription TapOkayErrorButton");
		// A wrong code shows a different label from the empty-code case, and the number is not
		// saved.
		Run("type Subscription verifycodefield 12345", "call Subscription TapVerifyButton", "wait 1");
		Assert.Contains("popupErrorLabelNull: Invalid code.", Program.Show());
		Assert.False(PlayerPrefs.HasKey("UserMobileNumber"));
	}

	[Fact]
	public void SubscriptionCheckSendsUnpaidNumbersToTheirPromoAndOnlySubscribedOnesToSignIn()
	{
		Start(Scenes.FirstScene);
		Register(Smart);
		string screen = Program.Show();
		Assert.Contains("smartItems: smart-promo", screen);
		Assert.DoesNotContain("globe-promo", screen);
		Run("call Subscription CallPromoCodeCheckRoutine", "wait 1");
		Assert.Contains("Invalid Promo Code", Program.Show());

		// Reloading reruns the subscription check; the number is still unpaid, so the promo shows
		// again.
		Run("load " + Scenes.FirstScene, "wait 2");
		Assert.Contains("smartItems: smart-promo", Program.Show());

		TelcoServer.SetSubscribed(Smart, true);
		Run("load " + Scenes.FirstScene, "wait 2");
		Assert.Contains("popupLabel: You are subscribed", Program.Show());
		Run("call Subscription TapOkayButton", "wait 1");
		Assert.Equal("AndroidLoginScene", Application.loadedLevelName);
		// Once subscribed, loading the first scene ends on the login scene.
		Run("load " + Scenes.FirstScene, "wait 2");
		Assert.Equal("AndroidLoginScene", Application.loadedLevelName);
	}

	[Fact]
	public void OlderLoginFormRegistersTheNumberThroughItsOwnReplies()
	{
		Start(Scenes.FirstScene);
		Run("type Login MINinputfield " + Globe, "call Login SubmitRegData", "wait 1");
		Assert.NotNull(TelcoServer.LastSms(Globe));
		// The Login object must be set as JsonHandler's receiver, so that the server's replies go
		// to this form.
		Assert.Same(Program.Find("Login").gameObject, JsonHandler.Instance.receiver);
	}

	[Fact]
	public void MysteryBoxShowsThePlayFabRewardAndOkGoesToTheLobby()
	{
		// The assertions below expect a new account to start at 100 coins and 3 tickets; an
		// account left with 150 coins shows a value of 50.
		string id = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		SignIn("alice", "secret1");
		string screen = OpenBox();
		PlayFabServer.Account a = PlayFabServer.Get(id);
		Assert.True(a.coins > 100 || a.tickets > 3);
		Assert.Contains("cointicketValue: " + (a.coins > 100 ? a.coins - 100 : a.tickets - 3), screen);
		Run("call OkButtonHandler OnOkButtonClick", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
		// After OK, the client's coins and tickets must match the server account.
		Assert.Equal(new[] { a.coins, a.tickets }, new[] { OnlineCore.instance.userPlayerData.coins, OnlineCore.instance.userPlayerData.tickets });
	}

	[Fact]
	public void CoinAndTicketRewardsShowTheirOwnPanelAndLabel()
	{
		string id = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		SignIn("alice", "secret1");
		HashSet<string> seen = new HashSet<string>();
		// Opens at most 12 boxes, stopping once coins, a single ticket and several tickets have
		// each been seen; an opening that changes neither balance is skipped.
		for (int i = 0; i < 12 && seen.Count < 3; i++)
		{
			int coins = PlayFabServer.Get(id).coins, tickets = PlayFabServer.Get(id).tickets;
			string screen = OpenBox();
			coins = PlayFabServer.Get(id).coins - coins;
			tickets = PlayFabServer.Get(id).tickets - tickets;
			if (coins > 0)
			{
				Assert.Contains("sprite MysteryBox/coinReward", screen);
				Assert.Contains("cointicketValue: " + coins, screen);
				Assert.DoesNotContain("ticketReward", screen);
				seen.Add("coins");
			}
			else if (tickets > 0)
			{
				Assert.Contains("sprite MysteryBox/ticketReward", screen);
				Assert.Contains("cointicketValue: " + tickets, screen);
				// One ticket uses the singular TICKET label, and more than one uses TICKETS.
				Assert.Contains(tickets == 1 ? "ticketLabel: TICKET" : "ticketsLabel: TICKETS", screen);
				Assert.DoesNotContain(tickets == 1 ? "TICKETS" : "ticketLabel", screen);
				seen.Add(tickets == 1 ? "ticket" : "tickets");
			}
		}
		Assert.Equal(3, seen.Count);
	}

	[Fact]
	public void RealWorldPrizeTextFollowsTheNumbersCarrier()
	{
		foreach (string number in new[] { Globe, Smart })
		{
			// The loop is inside a single test, so each number gets its own reset.
			Reset();
			// The number is stored directly, without registering or signing in.
			PlayerPrefs.SetString("UserMobileNumber", number);
			Start("MysteryBoxScene");
			OpenBox();
			OpenBox();
			// The third opening is the real-world prize.
			string screen = OpenBox();
			Assert.Contains("sprite MysteryBox/realWorldReward", screen);
			// Only the Globe number gets the prize text.
			Assert.Equal(number == Globe, screen.Contains("textValue: You got a prize"));
		}
	}

	[Fact]
	public void ATicketReportIsNoDrawSoEveryThirdBoxIsTheRealWorldPrize()
	{
		string id = PlayFabServer.Register("alice", "alice@example.com", "secret1");
		SignIn("alice", "secret1");
		PlayerPrefs.SetString("UserMobileNumber", Globe);
		int reports = 0;
		// Runs until at least two ticket rewards are counted and a group of three boxes has just
		// ended: if tickets came at boxes 1 and 2, the loop stops once box reaches 4.
		for (int box = 1; reports < 2 || box % 3 != 1; box++)
		{
			int tickets = PlayFabServer.Get(id).tickets;
			// Boxes 3, 6 and 9 show the real-world prize whatever came before them, so ticket
			// rewards do not shift the count.
			Assert.Equal(box % 3 == 0, OpenBox().Contains("sprite MysteryBox/realWorldReward"));
			if (PlayFabServer.Get(id).tickets > tickets)
				reports++;
		}
	}

	[Fact]
	public void NoConnectionGivesOnlyTheRetryPopupAndTheOfflineBoxGivesCoins()
	{
		// The scene starts without signing in, so the online box cannot claim.
		Start("MysteryBoxScene");
		string screen = OpenBox();
		Assert.Contains("bodyLabel: Please connect to the internet to claim your reward.", screen);
		// Button 0 retries, and the 31-second wait runs past the timeout; the popup stays and no
		// coin reward appears.
		Run("call GoodPopupManager ButtonPressed 0", "wait 31");
		screen = Program.Show();
		Assert.Contains("Please connect to the internet", screen);
		Assert.DoesNotContain("coinReward", screen);
		// The offline box gives 10 coins, and its OK button leads to the lobby.
		Run("call OfflineMysteryBox TapMysteryBox", "wait 2");
		Assert.Contains("OfflineMysteryBox/textHud/cointicketValue: 10 Coins", Program.Show());
		Run("call OfflineMysteryBox TapOkayReward", "wait 1");
		Assert.Equal("LobbyScene", Application.loadedLevelName);
	}
}
