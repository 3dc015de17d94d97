/*
 * Polls PlayerPrefs every frame for a stored challenge invite and shows it as an accept or decline
 * popup once the main menu is loaded and no other popup is open. Accepting runs the fetchInvites
 * cloud script under a RequestTimeout watchdog and retries on failure until a result arrives or
 * the timeout fires. A result loads the join scene for the newest invite. Declining hands off to
 * the messaging core. The isTimedOut flag is the shared state that stops late answers and retries
 * once the timeout popup has been shown.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Serialization.JsonFx;
using Elnovex;

public class InvitesListener : MonoBehaviour {
	bool isTimedOut;

	public bool HasPendingInvite{
		// A stored empty string counts as no invite, the same as a missing key, and
		// CheckShowInvite relies on this to clear the invite.
		get { return (PlayerPrefs.GetString("challenge-invite", string.Empty) != string.Empty);}
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(HasPendingInvite){
			CheckShowInvite();
		}
	}

	protected void CheckShowInvite(){
		string notification = PlayerPrefs.GetString("challenge-invite", string.Empty);

		if(notification == string.Empty){
			return;
		}

		if(Application.loadedLevelName != Settings.instance.mainMenuScene){
			return;
		}

		if(ElnovexSingleton<GoodPopupManager>.instance.HasPopupActive){
			return;
		}

		// The invite is cleared before the popup opens, so the next Update finds nothing pending
		// and does not show it again.
		PlayerPrefs.SetString("challenge-invite", string.Empty);

		ElnovexSingleton<GoodPopupManager>.instance.ShowConfirmationPopup(notification, "A Challenge", "Decline", "Accept", OnInviteButtonsPressed);
	}

	void OnInviteButtonsPressed(int responseIndex){
		if(responseIndex == 1){
			Debug.Log("challengeAccepted");
			//FetchInvites
			ElnovexSingleton<GoodPopupManager>.instance.ShowLoadingPopup(string.Empty);
			// Removing the handler before adding it keeps exactly one subscription, even if the
			// player accepts several times.
			RequestTimeout.OnRequestTimedOut -= OnFetchInvitesTimedOut;
			RequestTimeout.OnRequestTimedOut += OnFetchInvitesTimedOut;
			RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
			// The flag is reset after the timer is armed, so a timeout from an earlier accept does
			// not block this round's callbacks and retries.
			isTimedOut = false;
			RunFetchInvitesOnAccept();
		}
		if(responseIndex == 0){
			Debug.Log("challengeRejected");
			OnlineCore.instance.messagingCore.RunFetchInvitesOnDecline();
		}
	}

	protected void RunFetchInvitesOnAccept(){
		OnlineCore.instance.backend.RunCloudScript("fetchInvites", OnFetchInvitesAcceptSuccess, OnFetchInvitesAcceptFailed);
	}

	void OnFetchInvitesAcceptSuccess(RunCloudScriptResult result){
		// An answer after the timeout popup is dropped.
		if(isTimedOut){
			return;
		}
		RequestTimeout.OnRequestTimedOut -= OnFetchInvitesTimedOut;
		ElnovexSingleton<GoodPopupManager>.instance.HideLoadingPopup();
		RequestTimeout.Instance.Stop();

		// A null or empty payload means the server returned no invite to join.
		if(result.ResultsEncoded == string.Empty ||
			result.ResultsEncoded == string.Empty ||
			result.ResultsEncoded == null){
			ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Game has expired.", "Ok", OnGameExpiredCallback);
			return;
		}

		InviteDataContainer container = JsonReader.Deserialize<InviteDataContainer>(result.ResultsEncoded);

		if(container.invites == null || container.invites.Count == 0){
			ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Game has expired.", "Ok", OnGameExpiredCallback);
			return;
		}
		// Only the last entry is joined when there are several invites.
		InviteData invite = container.invites[container.invites.Count - 1];
		// Both matchmaker ids get the invite's game id, and currentBattleData is cleared so the
		// loading scene starts fresh for this game.
		OnlineCore.instance.matchmakerCore.selectedGameId = OnlineCore.instance.matchmakerCore.battleIdCached = invite.gameId;
		OnlineCore.instance.currentBattleData = null;
		Application.LoadLevel("LoadingScene(JoinInvite)");
	}

	void OnFetchInvitesAcceptFailed(PlayFabError error){
		// Retries with no limit until the RequestTimeout handler ends the loop.
		if(!isTimedOut){
			RunFetchInvitesOnAccept();
		}
	}

	void OnGameExpiredCallback(int idx){
	}

	void OnNoInternetConnection(int idx){
	}

	/// <summary>
	/// The handler unsubscribes first, so it runs once per accept; setting isTimedOut then makes
	/// any later success or failure callback return without acting.
	/// </summary>
	void OnFetchInvitesTimedOut(){
		RequestTimeout.OnRequestTimedOut -= OnFetchInvitesTimedOut;
		isTimedOut = true;
		ElnovexSingleton<GoodPopupManager>.instance.HideLoadingPopup();
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("No Internet Connection. Verify data connection and try again.", "Ok", OnNoInternetConnection);
	}
}
