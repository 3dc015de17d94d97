/*
 * On the room's master client, builds the challenge question set and registers the game through
 * the backend cloud script "createGame". It then stores the returned battle data on OnlineCore. On
 * any other client Execute returns at once and IsComplete is already true. Execute generates the
 * questions, sends them with the battle id cached by CreateRoom, and arms RequestTimeout. Success
 * disarms the timer, decodes the result and sets isCreated, while a failed call resends the same
 * request. Property-change events are only logged.
 */
using System.Collections.Generic;
using UnityEngine;

using ExitGames.Client.Photon.LoadBalancing;
using Elnovex;
using MatchmakingRooms;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Serialization.JsonFx;

public class CreatingGame : MatchmakingCondition
{
	List<QuestionContainer> questions;
	bool isCreated;

	public override bool IsComplete {
		get {
			// Example: master id 1 and local id 2 gives true at once, since only the master
			// creates the game.
			if (OnlineCore.instance.multiplayer.photonClient.CurrentRoom.MasterClientId != OnlineCore.instance.multiplayer.photonClient.LocalPlayer.ID) {
				return true;
			}
			return isCreated;
		}
	}

	public override string LoadingText {
		get {
			return loadingText;
		}
	}

	public override void Execute ()
	{
		if (OnlineCore.instance.multiplayer.photonClient.CurrentRoom.MasterClientId != OnlineCore.instance.multiplayer.photonClient.LocalPlayer.ID) {
			return;
		}
		loadingText = "Generating Questions";
		// The count comes from the "numquestions_challenge" setting. Questions are built once per
		// Execute, so retries resend the same set.
		questions = LocalDatabase.instance.questionFactory.GenerateQuestions (Settings.instance.GetInt ("numquestions_challenge"));
		CreateGame ();
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.OnRequestTimedOut += OnTimedOut;
		RequestTimeout.Instance.SetTime (RequestTimeout.DEFAULT_TIME);
	}

	public override void OnComplete ()
	{
	}

	protected void CreateGame ()
	{
		// Matches the "gm" value set on the room in CreateRoom.
		var gameMode = (int)GameMode.Challenge;
		var opponentType = 0;
		// The parameters, in order, are the room's battle id, the mode, the opponent type, and the
		// questions serialized to JSON text.
		var parameters = new CreateGameParameters<string, int, int, string> (
			             OnlineCore.instance.matchmakerCore.battleIdCached,
			             gameMode,
			             opponentType,
			             JsonWriter.Serialize (questions));
		
		OnlineCore.instance.backend.RunCloudScript ("createGame", OnCreateGameDBSuccess, OnCreateGameDBFailed, parameters);
	}

	void OnCreateGameDBSuccess (RunCloudScriptResult result)
	{
		ElnovexSingleton<GoodPopupManager>.instance.HidePopup ();
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.Instance.Stop ();
		// The result is a JSON string-to-string map whose "battleData" entry is itself JSON, hence
		// two decodes. If that key is absent, the indexer throws and isCreated stays false.
		var results = JsonReader.Deserialize<Dictionary<string, string>> (result.ResultsEncoded);
		var battleData = JsonReader.Deserialize<BattleData> (results ["battleData"]);
		OnlineCore.instance.currentBattleData = battleData;
		isCreated = true;
	}

	void OnCreateGameDBFailed (PlayFabError error)
	{
		// Resends immediately. The timer armed in Execute is not stopped here, so repeated
		// failures end in the timeout popup.
		CreateGame ();
	}

	void OnEnable ()
	{
		PhotonClient.OnPropertiesChangeEvent -= OnPropertiesChange;
		// Remove-then-add keeps one handler even if OnEnable runs again without OnDisable.
		PhotonClient.OnPropertiesChangeEvent += OnPropertiesChange;
	}

	void OnDisable ()
	{
		PhotonClient.OnPropertiesChangeEvent -= OnPropertiesChange;
	}

	void OnDestroy ()
	{
		PhotonClient.OnPropertiesChangeEvent -= OnPropertiesChange;
	}

	void OnPropertiesChange (ExitGames.Client.Photon.Hashtable properties)
	{
		Debug.Log ("OnPropertiesChanged: " + JsonWriter.Serialize (properties));
	}

	void OnTimedOut ()
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup ("No Internet Connection. Verify data connection and try again.", "Ok", OnNoInternetCallback);
	}

	void OnNoInternetCallback (int idx)
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		OnlineCore.instance.multiplayer.AbandonGame ();
		Application.LoadLevel (Settings.instance.mainMenuScene);
	}
}
