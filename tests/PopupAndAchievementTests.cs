/*
 * Exercises the popup managers, the achievement panel and analytics. The popup managers are driven
 * through host commands and direct calls, and each test reads the rendered screen text and the
 * values their callbacks set. Click finds a button by its label and presses it through the host,
 * the same route scripted clicks take. The achievement tests use powerups in a game, load the
 * lobby, and read each achievement's name, percentage, description and icon. They also check what
 * PlayerPrefs holds after achievements are reset or moved to a new key. The last test checks which
 * screen views reach the analytics log.
 */
using System.Linq;
using Elnovex;
using UnityEngine;
using Xunit;

public class PopupAndAchievementTests : GameTest
{
	/// <summary>
	/// Clicks the live button that carries this label, as the host's "call UIButton#N Click" does.
	/// </summary>
	static void Click(string label)
	{
		// Lists the active UIButtons in host object order and picks the first whose child label
		// reads exactly this text. The host's UIButton#N numbering starts at 1, so list index 0
		// becomes #1.
		var buttons = UnityHost.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<UIButton>()).ToList();
		int n = buttons.FindIndex(b => b.GetComponentInChildren<UILabel>() != null && b.GetComponentInChildren<UILabel>().text == label);
		Assert.True(n >= 0, "no button " + label);
		Run("call UIButton#" + (n + 1) + " Click");
	}

	[Fact]
	public void ExampleButtonsShowEachPopupAndWriteTheirStatus()
	{
		Start("PopupExampleScene");
		Run("call ElnovexPopupExampleNGUI SimpleOKPressed");
		Assert.Contains("This is a simple popup with one button.", Program.Show());
		Click("OK");
		Run("call ElnovexPopupExampleNGUI OneButtonCustomPressed");
		Assert.Contains("error-popup001/bodyLabel: No internet connection!", Program.Show());
		Click("Reconnect");
		Run("call ElnovexPopupExampleNGUI ThreeButtonPressed");
		Click("Never Again");
		Assert.Contains("statusText: User selected item 2 on the Three Button Popup", Program.Show());
		// The input text is typed through the host before Submit, and the status text echoes it
		// back.
		Run("call ElnovexPopupExampleNGUI InputPopupPressed", "type PopupManagerNGUI inputWidget Kuya Kim");
		Click("Submit");
		Assert.Contains("statusText: User input the string: Kuya Kim", Program.Show());
		// The context popup opens at the ContextAnchor object, and its button parent must sit at
		// that anchor's position.
		Run("call ElnovexPopupExampleNGUI ContextPopupPressed ContextAnchor");
		Assert.Contains("contextButtonParent/ContextButton(Clone): ctx1", Program.Show());
		Assert.Equal(GameObject.Find("ContextAnchor").transform.position, PopupManagerNGUI.instance.contextButtonParent.transform.position);
		// The first button is the first context item. Picking it reports item 0 and removes every
		// context button.
		Run("call UIButton#1 Click");
		string screen = Program.Show();
		Assert.Contains("statusText: User selected item 0 on the Context Popup", screen);
		Assert.DoesNotContain("ctx", screen);
		// The loading screen is still up at 2.9 s and gone by 3.1 s.
		Run("call ElnovexPopupExampleNGUI LoadingScreenPressed", "wait 2.9");
		Assert.Contains("Loading screens are just popups", Program.Show());
		Run("wait 0.2");
		Assert.DoesNotContain("Loading screens", Program.Show());
		Run("call ElnovexPopupExampleNGUI TwoButtonPressed");
		Assert.Contains("notification-popup-achievement001/icon: blitz00", Program.Show());
		// The achievement notification is gone 2.4 s after it shows.
		Run("wait 2.4");
		Assert.DoesNotContain("Fastest Time", Program.Show());
		Assert.False(Logged("ERROR"));
	}

	[Fact]
	public void OneWindowAtATimeASecondRequestIsDroppedWithItsCallback()
	{
		Start("PopupExampleScene");
		int pressed = -1, dropped = -1;
		// The confirmation replaces the loading popup, so afterwards no loading popup is active.
		GoodPopupManager.instance.ShowLoadingPopup("wait");
		GoodPopupManager.instance.ShowConfirmationPopup("Accept the challenge?", "A Challenge", "Decline", "Accept", i => pressed = i);
		Assert.False(GoodPopupManager.instance.HasLoadingPopupActive);
		// While the confirmation is open, the error and rewards requests are not shown and their
		// callback never runs, so dropped stays -1.
		GoodPopupManager.instance.ShowErrorPopup("Second", "Ok", i => dropped = i);
		GoodPopupManager.instance.ShowRewardsPopup("50 coins", "Claim", i => dropped = i);
		string screen = Program.Show();
		Assert.Contains("titleLabel: A Challenge", screen);
		Assert.DoesNotContain("Second", screen);
		Assert.DoesNotContain("50 coins", screen);
		// Accept is the second button, index 1. Pressing it leaves no popup active.
		Click("Accept");
		Assert.Equal(1, pressed);
		Assert.False(GoodPopupManager.instance.HasPopupActive);
		// With the window free, the same rewards request shows. Its only button reports 0, so
		// pressed becomes 10.
		GoodPopupManager.instance.ShowRewardsPopup("50 coins", "Claim", i => pressed = i + 10);
		Click("Claim");
		Assert.Equal(10, pressed);
		Assert.Equal(-1, dropped);
	}

	[Fact]
	public void ANotificationHidesItselfAfterItsSecondsAndDropsASecondMeanwhile()
	{
		Start("PopupExampleScene");
		// The first notification shows at 0 s. The second is requested at 1 s and still has not
		// appeared 0.8 s later.
		Run("call ElnovexPopupExampleNGUI OneButtonWithCallbackPressed", "wait 1", "call ElnovexPopupExampleNGUI TwoButtonPressed", "wait 0.8");
		string screen = Program.Show();
		Assert.Contains("You've Leveled Up", screen);
		Assert.DoesNotContain("Fastest Time", screen);
		// By 2.4 s the first has hidden itself, and a new request now shows.
		Run("wait 0.6");
		Assert.DoesNotContain("You've Leveled Up", Program.Show());
		Run("call ElnovexPopupExampleNGUI TwoButtonPressed");
		Assert.Contains("Fastest Time", Program.Show());
	}

	[Fact]
	public void InputPopupsHandTheTextToTheInputCallbackAndButtonPopupsTheIndex()
	{
		Start("PopupExampleScene");
		string text = null;
		int index = -1;
		// The input starts empty. When Ok is pressed, the typed number goes to the string
		// callback.
		GoodPopupManager.instance.ShowInputPopup("Your number", "Ok", "09...", "", s => text = s);
		Run("type GoodPopupInput input 09171234567");
		Click("Ok");
		Assert.Equal("09171234567", text);
		// A button popup reports its button index instead and leaves the text untouched.
		GoodPopupManager.instance.ShowErrorPopup("Oops", "Ok", i => index = i);
		Click("Ok");
		Assert.Equal(0, index);
		Assert.Equal("09171234567", text);

		PopupManagerNGUI ngui = PopupManagerNGUI.instance;
		// Submitting without typing hands back the preset text the field was given.
		ngui.ShowInputPopup("Name?", "name", "Kim", "Submit", s => text = s);
		Click("Submit");
		Assert.Equal("Kim", text);
		ngui.ShowPopup("Sure?", "Yes", "No", i => index = i);
		Click("No");
		Assert.Equal(1, index);
		// A popup shown over an open one takes the place of its buttons.
		ngui.ShowPopup("Sure?", "Yes", "No", i => index = i);
		// The color tag is rewritten into NGUI's bracket color markup, and the earlier Yes/No
		// labels are gone.
		ngui.ShowPopup("Hello <color=highlight>you</color>");
		Run("wait 0.1");
		Assert.Contains("textWidget: Hello [FFCC00]you[-]", Program.Show());
		Assert.DoesNotContain("Label: Yes", Program.Show());
		// OK closes the panel without changing the input text.
		Click("OK");
		Assert.Equal("Kim", text);
		Assert.False(ngui.popupPanel.activeSelf);
	}

	/// <summary>
	/// Uses a powerup n times, one a question, in a game of a signed-in player, then opens the lobby.
	/// </summary>
	static void UsePowerupsThenOpenTheLobby(int halfIt, int extraTry)
	{
		PlayFab.PlayFabServer.Register("alice", "alice@example.com", "secret1");
		SignIn("alice", "secret1");
		Run("load GameScene", "wait 1");
		// Each round calls half-it twice, but only one use per question is counted. ResetUsage
		// starts the next question, so halfIt equals the number of counted uses.
		for (int i = 0; i < halfIt; i++)
			Run("call PowerupsLogic ActivateHalfItPowerup", "call PowerupsLogic ActivateHalfItPowerup", "call PowerupsLogic ResetUsage");
		for (int i = 0; i < extraTry; i++)
			Run("call PowerupsLogic ActivateExtryTryPowerup", "call PowerupsLogic ResetUsage");
		Run("load LobbyScene", "wait 1");
	}

	[Fact]
	public void PowerupUseCountsTowardItsAchievementShownInTheLobby()
	{
		// Two half-it uses toward a goal of 3 show as 66%, truncated from 66.7. One extra try
		// shows as 33%. Three paid uses at ten coins each leave 70.
		UsePowerupsThenOpenTheLobby(2, 1);
		string screen = Program.Show();
		Assert.Contains("halfit_use/nameLabel: Half-it Hero", screen);
		Assert.Contains("halfit_use/percentageLabel: 66% Completed", screen);
		Assert.Contains("extratry_use/percentageLabel: 33% Completed", screen);
		Assert.Contains("halfit_use/descriptionLabel: Use Half-it 3 times", screen);
		Assert.Contains("halfit_use/icon: achv-locked", screen);
		Assert.Equal(70, OnlineCore.instance.userPlayerData.coins);
		Assert.Equal(2, UnityHost.log.Count(l => l.Contains("SendEvent Question | HalfIt")));
		Assert.True(Logged("SendEvent Question | ExtraTry"));
	}

	[Fact]
	public void AReachedGoalUnlocksTheTextAndIconOnceAndKeepsItsPercentage()
	{
		// Four uses pass the goal of 3, yet the percentage stops at 100 and the unlock event is
		// sent only once.
		UsePowerupsThenOpenTheLobby(4, 0);
		string screen = Program.Show();
		Assert.Contains("halfit_use/descriptionLabel: Used Half-it 3 times", screen);
		Assert.Contains("halfit_use/icon: achv-unlocked", screen);
		Assert.Contains("halfit_use/percentageLabel: 100% Completed", screen);
		Assert.Contains("extratry_use/percentageLabel: 0% Completed", screen);
		Assert.Contains("extratry_use/icon: achv-locked", screen);
		Assert.Equal(1, UnityHost.log.Count(l => l.Contains("SendEvent Achievement | Unlocked | halfit_use")));
	}

	[Fact]
	public void KillMeStartsAnAchievementAfreshAndCommitChangesMovesItToANewKey()
	{
		// One use of each is recorded before the lobby loads.
		AchvIncrementingHook.IncreaseUseHalfItAchv();
		AchvIncrementingHook.IncreaseUseExtraTryAchv();
		Start("LobbyScene");
		// KillMe resets the first achievement to zero, and CommitChanges saves that.
		Run("wait 1", "call AchvComponent#1 KillMe", "call AchvComponent#1 CommitChanges");
		// The second achievement gets a new key, name and goal before its commit. Its progress
		// moves to the new key, while the reloaded lobby still shows the name set in the scene.
		AchvComponent extra = (AchvComponent)Program.Find("AchvComponent#2");
		extra.key = "extratry_use_v2";
		extra.myName = "Try Again";
		extra.goal = 2;
		Run("call AchvComponent#2 CommitChanges", "load LobbyScene", "wait 1");
		string screen = Program.Show();
		Assert.Contains("halfit_use/percentageLabel: 0% Completed", screen);
		Assert.Contains("extratry_use/nameLabel: Second Chance", screen);
		Assert.Equal("Try Again", PlayerPrefs.GetString("achv_extratry_use_v2_name"));
		Assert.Equal(1, PlayerPrefs.GetInt("achv_extratry_use_v2_progress"));
		// The stored unlocked text keeps the scene's wording rather than being rebuilt from the
		// new goal of 2.
		Assert.Equal("Used Extra try 3 times", PlayerPrefs.GetString("achv_extratry_use_v2_unlocked"));
		// Three more half-it uses after the reset reach the goal again.
		for (int i = 0; i < 3; i++)
			AchvIncrementingHook.IncreaseUseHalfItAchv();
		Run("load LobbyScene", "wait 1");
		Assert.Contains("halfit_use/descriptionLabel: Used Half-it 3 times", Program.Show());
	}

	[Fact]
	public void AnalyticsHearsTheScreensButNoVerificationForAnEmptyCode()
	{
		Start(Scenes.FirstScene);
		Assert.True(Logged("AndroidGoogleAnalytics: StartTracking") && Logged("SetTrackerID UA-XXXXXXXX-X"));
		// A phone number is submitted, then Verify is tapped with the code field empty. The
		// registration view is sent, but no verification view.
		Run("wait 2", "type Subscription MINinputfield 09171234567", "call Subscription TapSubmitMIN", "wait 3", "call Subscription TapVerifyButton");
		Assert.True(Logged("SendView Registration"));
		Assert.False(Logged("SendView Verification"));
		// With a code typed and the error dismissed, Verify sends the verification view, and the
		// mystery box scene sends its own view.
		Run("type Subscription verifycodefield 1234", "call Subscription TapOkayErrorButton", "call Subscription TapVerifyButton", "load MysteryBoxScene", "wait 1");
		Assert.True(Logged("SendView Verification") && Logged("SendView MysteryBox"));
	}
}
