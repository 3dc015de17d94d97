using Elnovex;
using UnityEngine;
using UnityEngine.Events;

public class PopupCore : MonoBehaviour
{
	public void ShowReturnToLobbyPopup()
	{
		// Every popup here needs a GoodPopupManager instance to exist.
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Something went wrong. Returning to the lobby.", "Ok", ReturnToLobby);
	}

	public void ShowGameExpiredPopup()
	{
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Game has expired.", "Ok", ReturnToLobby);
	}

	public void ShowReturnToLoginPopup()
	{
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Connection lost. Please log in again.", "Ok", ReturnToLogin);
	}

	public void ShowNoMoreTicketsPopup()
	{
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("You have no more tickets.", "Ok", null);
	}

	public void ShowLoginFailedPopup(string message, UnityAction<int> callback)
	{
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup(message, "Ok", callback);
	}

	/// <summary>
	/// The int argument is ignored.
	/// </summary>
	void ReturnToLobby(int idx)
	{
		// Matchmaking stops and the game is abandoned before the lobby scene loads.
		OnlineCore.instance.matchmakerCore.StopSafeSequence();
		OnlineCore.instance.multiplayer.AbandonGame();
		Application.LoadLevel(Settings.instance.mainMenuScene);
	}

	void ReturnToLogin(int idx)
	{
		Application.LoadLevel(Settings.instance.authenticationScene);
	}
}
