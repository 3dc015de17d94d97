/*
 * Loads each listed scene after a fresh reset, lets one second pass, and checks that it is
 * current, named in the screen dump, and free of logged ERROR lines, which the failure message
 * lists.
 */
using UnityEngine;
using Xunit;

public class HostTests : GameTest
{
	[Fact]
	public void EverySceneLoadsWithoutAnError()
	{
		foreach (string scene in new[] { Scenes.FirstScene, "AndroidLoginScene", "PreLoadingLobbyScene", "LobbyScene", "GameScene",
			"MysteryBoxScene", "WaitingForOpponentScene", "LoadingScene(Challenge_Random)", "LoadingScene(Challenge_Friend)",
			"LoadingScene(ReJoin)", "LoadingScene(JoinInvite)", "BackendConsoleScene", "PopupExampleScene" })
		{
			Reset();
			Start(scene);
			Run("wait 1");
			Assert.Equal(scene, Application.loadedLevelName);
			Assert.Contains("[" + scene + "]", Program.Show());
			Assert.False(Logged("ERROR"), scene + ": " + string.Join("\n", UnityHost.log.FindAll(l => l.Contains("ERROR"))));
		}
	}
}
