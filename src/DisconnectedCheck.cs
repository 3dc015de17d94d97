/*
 * Waits until the Photon client is back in the lobby, pushing it there from its current state. If
 * it is already JoinedLobby, Execute returns and IsComplete is true at once. Otherwise Execute
 * arms RequestTimeout and starts CoUpdate, which reauthenticates when disconnected or abandons a
 * joined room, checking every ten seconds. OnComplete hides popups, disarms the timer and stops
 * the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;
using Elnovex;
using UnityEngine;

public class DisconnectedCheck : MatchmakingCondition
{
	public override bool IsComplete {
		get {
			if (OnlineCore.instance.multiplayer.photonClient.State != ClientState.JoinedLobby) {
				return false;
			}
			return true;
		}
	}

	public override string LoadingText {
		get {
			return loadingText;
		}
	}

	public override void Execute ()
	{
		if (OnlineCore.instance.multiplayer.photonClient.State == ClientState.JoinedLobby) {
			return;
		}
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.OnRequestTimedOut += OnTimedOut;
		RequestTimeout.Instance.SetTime (RequestTimeout.DEFAULT_TIME);
		// Started by name so that StopCoroutine("CoUpdate") in OnComplete and OnNoInternetCallback
		// can stop it.
		StartCoroutine ("CoUpdate");
	}

	IEnumerator CoUpdate ()
	{
		while (OnlineCore.instance.multiplayer.photonClient.State != ClientState.JoinedLobby) {
			// States other than Disconnected and Joined are left alone and checked again after the
			// wait.
			if (OnlineCore.instance.multiplayer.photonClient.State == ClientState.Disconnected) {
				OnlineCore.instance.backend.AuthenticatePhoton ();
			}

			if (OnlineCore.instance.multiplayer.photonClient.State == ClientState.Joined) {
				OnlineCore.instance.multiplayer.AbandonGame ();
			}

			// Completion is still noticed within a frame, because the loader polls IsComplete
			// every frame rather than waiting for this loop.
			yield return new WaitForSeconds (10);
		}
		yield return null;
	}

	public override void OnComplete ()
	{
		ElnovexSingleton<GoodPopupManager>.instance.HidePopup ();
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.Instance.Stop ();
		StopCoroutine ("CoUpdate");
	}

	void OnTimedOut ()
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup ("No Internet Connection. Verify data connection and try again.", "Ok", OnNoInternetCallback);
	}

	void OnNoInternetCallback (int idx)
	{
		StopCoroutine ("CoUpdate");
		// Only stops the polling before loading the menu; no AbandonGame call is made here.
		Application.LoadLevel (Settings.instance.mainMenuScene);
	}
}
