/*
 * Fetches the battle's data from a backend cloud script using the cached battle id, under the
 * shared request timeout. Failed calls are retried straight away. A result that is null or has
 * fewer than two player entries shows the no-connection popup instead. A good result is built,
 * stored as the current battle data, and used to set the game timer end, shifted back by how long
 * the request took. Only then does IsComplete turn true.
 */
using System.Collections;
using PlayFab;
using PlayFab.ClientModels;
using System;

using ExitGames.Client.Photon.LoadBalancing;

public class LoadBattleData : MatchmakingCondition {
	[UnityEngine.SerializeField]
	bool forceLoad;
	/// <summary>
	/// Local time the latest fetch was sent, used to subtract the round trip from timeRemaining.
	/// </summary>
	public DateTime time;
	
	private bool isLoaded;
	private bool isTimedOut;
	
	public override bool IsComplete { get {return isLoaded;}}
	
	public override string LoadingText {
		get {
			return loadingText;
		}
	}
	
	public override void Execute()
	{
		loadingText = "Loading Game Data";

		loadingText = "Loading Game Data";
		 RequestBattleData();
	}
	
	public override void OnComplete()
	{
		
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{

	}
	
	void OnEnable()
	{
		
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
	}

	public override void Stop ()
	{

	}

	public void RequestBattleData()
	{
		RequestTimeout.OnRequestTimedOut -= OnLoadBattleDataTimedOut;
		RequestTimeout.OnRequestTimedOut += OnLoadBattleDataTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);


		// The id is the one stored by the join steps, so this step depends on running after one of
		// them succeeds.
		object parameter = new CloudScriptParameter<string>(OnlineCore.instance.matchmakerCore.battleIdCached);
		
		OnlineCore.instance.backend.RunCloudScript("fetchBattleData",
		                                           OnLoadBattleDataSuccess,
		                                           OnLoadBattleDataFailed,
		                                           parameter);

		// Stamped after the call starts, so the measured span covers the wait for the reply.
		time = System.DateTime.Now;
	}

	void OnLoadBattleDataSuccess(RunCloudScriptResult result)
	{
		
		ElnovexSingleton<Elnovex.GoodPopupManager>.instance.HidePopup();
		
		
		RequestTimeout.OnRequestTimedOut -= OnLoadBattleDataTimedOut;
		RequestTimeout.Instance.Stop();

		
		BattleData response = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<BattleData>(result.ResultsEncoded);
		
		// Null and short player lists both end here with no retry and isLoaded left false.
		if(response == null)
		{
			OnlineCore.instance.popupCore.ShowLoginFailedPopup(
				"No Internet Connection. Verify data connection and try again.", 
				OnNoConnection);
			
			return;
		}
		
		if(response.playerInfos.Count < 2)
		{
			OnlineCore.instance.popupCore.ShowLoginFailedPopup(
				"No Internet Connection. Verify data connection and try again.", 
				OnNoConnection);
			return;
		}
		
		response.Build();
		
		OnlineCore.instance.currentBattleData = response;
		
		// Writes "0" under the same key that ReadTimestamp reads a few lines below.
		UnityEngine.PlayerPrefs.SetString("gameTimer", "0");
		
		// This is now minus the time the request was sent. Example: timeRemaining 60000 ms and a
		// 500 ms request give 500, so the end is now plus 59500 ms.
		var timespan = System.DateTime.Now - time;

		GameLogic.gameTimerEndTimestamp = GameLogic.ReadTimestamp("gameTimer", System.DateTime.Now.AddMilliseconds (response.timeRemaining - timespan.TotalMilliseconds));
		
		isLoaded = true;
	}
	
	void OnLoadBattleDataFailed(PlayFabError error)
	{
		// Retries at once with no limit, until the timeout, and restamps the time. The timeout is
		// not restarted here.
		if (isTimedOut)
			return;
		object parameter = new CloudScriptParameter<string>(OnlineCore.instance.matchmakerCore.battleIdCached);
		
		OnlineCore.instance.backend.RunCloudScript("fetchBattleData",
		                                           OnLoadBattleDataSuccess,
		                                           OnLoadBattleDataFailed,
		                                           parameter);

		time = System.DateTime.Now;
	}
	
	void OnLoadBattleDataTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnLoadBattleDataTimedOut;
		// The flag stops OnLoadBattleDataFailed from retrying once the popup shows.
		isTimedOut = true;
		
		OnlineCore.instance.popupCore.ShowLoginFailedPopup(
			"No Internet Connection. Verify data connection and try again.", 
			OnNoConnection);
	}
	
	void OnNoConnection(int idx)
	{

		OnlineCore.instance.multiplayer.AbandonGame();

		UnityEngine.Application.LoadLevel(Settings.instance.mainMenuScene);
		
	}

	void OnPropertiesChange(ExitGames.Client.Photon.Hashtable properties)
	{
		
	}
}
