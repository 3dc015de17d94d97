using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine and fresh servers, and plays the user's part through the host's commands.
/// </summary>
public abstract class GameTest
{
	protected GameTest()
	{
		Reset();
	}

	protected static void Reset()
	{
		UnityHost.Reset();
		// A step an earlier test left waiting must not answer this test's timeout.
		typeof(RequestTimeout).GetField("OnRequestTimedOut", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		PlayFab.PlayFabServer.Reset();
		ExitGames.Client.Photon.LoadBalancing.PhotonServer.Reset();
		Facebook.FB.Reset();
		Telco.TelcoServer.Reset();
	}

	protected static void Start(string scene)
	{
		Scenes.Start(scene);
	}

	/// <summary>
	/// Signs in with a password from the login scene and lets the loading run on to the lobby, as a player does.
	/// </summary>
	protected static void SignIn(string name, string password)
	{
		Start("AndroidLoginScene");
		Run("call AuthenticationCore RunLoginWithPlayFab " + name + " " + password, "wait 5");
	}

	protected static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Assert.True(Program.Run(command));
	}

	/// <summary>
	/// The timeout popup is up and no more lines starting so are logged behind it: the retries stopped.
	/// </summary>
	protected static void TimedOutWithNoMoreTries(string line)
	{
		Assert.Contains("No Internet Connection.", Program.Show());
		int tries = UnityHost.log.Count(l => l.StartsWith(line));
		Run("wait 1");
		Assert.Equal(tries, UnityHost.log.Count(l => l.StartsWith(line)));
	}

	protected static bool Logged(string text)
	{
		return UnityHost.log.Any(l => l.Contains(text));
	}
}
