/*
 * Keeps friends and leaderboard data in step with the backend held by OnlineCore.instance. Each
 * fetch takes two steps: a friends-list or leaderboard request returns ids, then the
 * "fetchPlayerDataFromPlayerIds" cloud script returns PlayerData details. The friends details
 * replace the friends list, while leaderboard details are merged into preliminary lists before the
 * public delegates fire. StartPolling runs a per-frame coroutine that re-requests leaderboards
 * every leaderboardPollTime seconds and friends every friendsPollTime seconds, both measured
 * against Time.time. Mystery box rewards come from another cloud script and are reported through
 * static events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Serialization;

public class PollingCore : OnlineCoreElement
{
	/// <summary>
	/// The success delegates receive the lists after the cloud script details are applied; the
	/// failure delegates carry no error information.
	/// </summary>
	public delegate void FetchFriendsAction(List<PlayerData> friends);
	public delegate void GetFriendLeaderboardAction(List<PlayerData> leaderboard);
	public delegate void GetGlobalLeaderboardAction(List<PlayerData> leaderboard);
	public delegate void GetFriendLeaderboardFailed();
	public delegate void GetGlobalLeaderboardFailed();
	public delegate void FetchMysteryBoxRewardEvent(MysteryRewardData data);
	public delegate void FetchMysteryBoxRewardFailed();

	bool isGetFriendsList = false;
	bool isGetFriendsPlayerData = false;
	bool isGetFriendLeaderboard = false;
	bool isGetGlobalLeaderboard = false;

	protected List<PlayerLeaderboardEntry> globalLeaderboard;
	protected List<PlayerLeaderboardEntry> friendLeaderboard;
	public List<FriendInfo> friendInfos;
	[System.NonSerialized]
	public List<PlayerData> friendsPlayerData;
	protected List<PlayerData> globalLeaderboardPlayerData;
	protected List<PlayerData> friendLeaderboardPlayerData;

	public FetchFriendsAction OnFetchFriendsCallback;

	public GetFriendLeaderboardAction OnGetFriendLeaderboard;
	public GetGlobalLeaderboardAction OnGetGlobalLeaderboard;

	public GetFriendLeaderboardFailed OnFriendLeaderboardFailed;
	public GetGlobalLeaderboardFailed OnGlobalLeaderboardFailed;

	public static event FetchMysteryBoxRewardEvent OnFetchMysteryBoxReward;
	public static event FetchMysteryBoxRewardFailed OnFetchMysterBoxFailed;

	[SerializeField]
	private bool isPolling = false;

	/// <summary>
	/// Starting at -999 lets the first check pass at once, since -999 + 320 = -679 is below any
	/// Time.time.
	/// </summary>
	float lastFriendsPollTime = -999.0f;
	[SerializeField]
	private float friendsPollTime = 320.0f;

	float lastLeaderboardPollTime = -999.0f;
	[SerializeField]
	private float leaderboardPollTime = 60.0f;


	public List<PlayerData> GlobalLeaderboard {
		get {
			return globalLeaderboardPlayerData;
		}
	}

	public List<PlayerData> FriendLeaderboard {
		get {
			return friendLeaderboardPlayerData;
		}
	}

	// Use this for initialization
	void Start ()
	{
		
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyUp (KeyCode.I)) {
			FetchMysteryBoxReward ();
		}

	}

	void OnEnable ()
	{
	}

	/// <summary>
	/// Linear search by playerId that returns the first match or null. It needs friendsPlayerData
	/// to be non-null, so check HasFriends first.
	/// </summary>
	public PlayerData FetchFriendWithId (string id)
	{
		foreach (PlayerData data in friendsPlayerData) {
			if (data.playerId == id) {
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// The PlayerData lists keep their values, so HasLeaderboard and HasFriends are unchanged. With
	/// both stamps at 0, each poll waits until Time.time reaches its interval.
	/// </summary>
	public override void Reset ()
	{
		globalLeaderboard = null;
		friendLeaderboard = null;
		friendInfos = null;

		lastFriendsPollTime = 0f;
		lastLeaderboardPollTime = 0f;
	}

	protected override void ResetAllFlags ()
	{
		isGetFriendsList = isGetFriendsPlayerData = isGetGlobalLeaderboard = isGetFriendLeaderboard = false;
		base.ResetAllFlags ();
	}

	public void StartPolling ()
	{
		// This guard stops a second call from starting another coroutine while isPolling is set.
		if (this.isPolling) {
			return;
		}
		this.isPolling = true;
		StartCoroutine (CoPolling ());
	}

	public void StopPolling ()
	{
		// The coroutine reads the flag only after its next frame's polls, so one more round can
		// run. Later friends results reach no listener because the callback is cleared.
		this.isPolling = false;
		OnFetchFriendsCallback = null;
	}

	public void PollGetFriends ()
	{
		// The throttle is checked before the link check. While the account is unlinked, no time is
		// stamped, so the fetch runs as soon as the account is linked.
		if (lastFriendsPollTime + friendsPollTime > Time.time) {
			return;
		}

		if (!OnlineCore.instance.userPlayerData.IsLinkedFacebook) {
			return;
		}

		lastFriendsPollTime = Time.time;
		GetFriendsList ();

		Debug.Log ("PollGetFriends");
	}

	public void PollGetLeaderboard ()
	{
		if (lastLeaderboardPollTime + leaderboardPollTime > Time.time) {
			return;
		}
		lastLeaderboardPollTime = Time.time;

		GetGlobalLeaderboard ();
		GetFriendLeaderboard ();

		Debug.Log ("PollGetLeaderboard");
	}

	public void FetchLeaderboard ()
	{
		if(GlobalLeaderboard != null){}
		if(FriendLeaderboard != null){}
		GetGlobalLeaderboard ();
		GetFriendLeaderboard ();
	}

	public void FetchGlobalLeaderboard ()
	{
		GetGlobalLeaderboard ();
	}

	public void FetchFriendsLeaderboard ()
	{
		GetFriendLeaderboard ();
	}

	/// <summary>
	/// The stored callback also receives every later friends result until CallStopGetFriends or
	/// StopPolling clears it. Inside the throttle window it answers at once with the cached list,
	/// which is null if no fetch has succeeded yet.
	/// </summary>
	public void CallRunGetFriends (FetchFriendsAction callback)
	{
		Debug.Log ("CallRunGetFriends");
		OnFetchFriendsCallback = callback;
		if (lastFriendsPollTime + friendsPollTime <= Time.time) {
			lastFriendsPollTime = Time.time;
			GetFriendsList ();
		} else {
			if (OnFetchFriendsCallback != null) {
				OnFetchFriendsCallback (friendsPlayerData);
			}
		}
	}

	public void CallStopGetFriends ()
	{
		OnFetchFriendsCallback = null;
	}

	public void StopGetLeaderboard ()
	{
	}

	IEnumerator CoPolling ()
	{
		// The first run fetches leaderboards at once and stamps the time, so PollGetLeaderboard
		// waits a full interval. Friends are fetched on the first loop frame if their throttle has
		// elapsed.
		if (globalLeaderboardPlayerData == null) {
			GetGlobalLeaderboard ();
			GetFriendLeaderboard ();
			lastLeaderboardPollTime = Time.time;
		}
		do {
			yield return null;

			if (OnlineCore.instance.userPlayerData.IsLinkedFacebook) {
				PollGetFriends ();
			}
			PollGetLeaderboard ();

		} while (isPolling);
	}

	/// <summary>
	/// True once both leaderboard requests have succeeded at least once, preliminary lists
	/// included. While the account is unlinked the friend request returns early, so this can stay
	/// false.
	/// </summary>
	public bool HasLeaderboard {
		get {
			return globalLeaderboardPlayerData != null && friendLeaderboardPlayerData != null;
		}
	}

	public bool HasFriends {
		get {
			return friendsPlayerData != null;
		}
	}

	public void FetchFriendsPlayerData (List<string> playerIdList)
	{
		// ArrayWrapper wraps the id list as the script argument. All three Fetch*PlayerData
		// methods call the same script and differ only in which success handler receives the
		// result.
		ArrayWrapper<List<string>> argus = new ArrayWrapper<List<string>> (playerIdList);
		OnlineCore.instance.backend.RunCloudScript ("fetchPlayerDataFromPlayerIds", OnFetchFriendsPlayerDataSuccess, OnFetchPlayerDataListFailed, argus);
	}

	public void FetchFriendLeaderboardPlayerData (List<string> playerIdList)
	{
		ArrayWrapper<List<string>> argus = new ArrayWrapper<List<string>> (playerIdList);
		OnlineCore.instance.backend.RunCloudScript ("fetchPlayerDataFromPlayerIds", OnFetchFriendLeaderboardPlayerDataSuccess, OnFetchPlayerDataListFailed, argus);
	}

	public void FetchGlobalLeaderboardPlayerData (List<string> playerIdList)
	{
		ArrayWrapper<List<string>> argus = new ArrayWrapper<List<string>> (playerIdList);
		OnlineCore.instance.backend.RunCloudScript ("fetchPlayerDataFromPlayerIds", OnFetchGlobalLeaderboardPlayerDataSuccess, OnFetchPlayerDataListFailed, argus);
	}

	public void FetchMysteryBoxReward ()
	{
		OnlineCore.instance.backend.RunCloudScript ("rewardMysteryBox", OnFetchMysteryBoxRewardSuccess, OnFetchMysteryBoxRewardFailed, null);
	}

	void OnFetchMysteryBoxRewardSuccess (PlayFab.ClientModels.RunCloudScriptResult result)
	{
		OnRunCloudScriptSuccess (result);
		MysteryRewardData data = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<MysteryRewardData> (result.ResultsEncoded);
		Debug.Log ("reward: coins: " + data.coins + " :tickets: " + data.tickets);
		if (OnFetchMysteryBoxReward != null) {
			OnFetchMysteryBoxReward (data);
		}
	}

	void OnFetchMysteryBoxRewardFailed (PlayFab.PlayFabError error)
	{
		OnRunCloudScriptFailed (error);
		if (OnFetchMysterBoxFailed != null) {
			OnFetchMysterBoxFailed ();
		}
	}

	internal protected List<string> getFriendsPlayerId (List<FriendInfo> friends)
	{
		List<string> ret = new List<string> ();
		foreach (FriendInfo f in friends) {
			ret.Add (f.FriendPlayFabId);
		}
		return ret;
	}

	public void GetFriendsList ()
	{
		Debug.Log ("GetFriendsList");
		OnlineCore.instance.backend.RunGetFriendsList (OnGetFriendsListSuccess, OnGetFriendsListFailed);
	}

	public void GetFriendLeaderboard ()
	{
		Debug.Log ("GetFriendLeaderboard");
		if (!OnlineCore.instance.userPlayerData.IsLinkedFacebook) {
			return;
		}
		// Uses statistic UserStatisticsData.LEVEL with 10 as the count argument. When unlinked,
		// the request is skipped silently, so neither OnGetFriendLeaderboard nor
		// OnFriendLeaderboardFailed fires.
		OnlineCore.instance.backend.RunGetFriendLeaderboard (UserStatisticsData.LEVEL, 10, OnGetFriendLeaderboardSuccess, OnGetFriendLeaderboardFailed);
	}

	public void GetGlobalLeaderboard ()
	{
		Debug.Log ("GetGlobalLeaderboard");
		OnlineCore.instance.backend.RunGetLeaderboard (UserStatisticsData.LEVEL, 10, OnGetGlobalLeaderboardSuccess, OnGetGlobalLeaderboardFailed);
	}

	internal protected List<PlayerData> createPlayerDataList (List<PlayerLeaderboardEntry> entries)
	{
		List<PlayerData> ret = new List<PlayerData> ();
		foreach (PlayerLeaderboardEntry e in entries) {
			PlayerData data = new PlayerData ();
			data.UpdateFromPlayerLeaderboardEntry (e);
			ret.Add (data);
		}
		return ret;
	}

	/// <summary>
	/// Updates the original objects in place, matched by playerId, and returns the same list, so
	/// order and count come from the leaderboard. Example: original [A, B] with update [B2, C]
	/// copies B2's four fields onto B; A keeps its entry values and C is dropped.
	/// </summary>
	internal protected List<PlayerData> mergePlayerDataList (List<PlayerData> original, List<PlayerData> update)
	{
		foreach (PlayerData o in original) {
			foreach (PlayerData u in update) {
				if (o.playerId == u.playerId) {
					o.userName = u.userName;
					o.fullName = u.fullName;
					o.playerLevel = u.playerLevel;
					o.titleDisplayName = u.titleDisplayName;
				}
			}
		}
		return original;
	}

	internal protected List<PlayerData> createPlayerDataList (List<FriendInfo> friends)
	{
		List<PlayerData> ret = new List<PlayerData> ();
		foreach (FriendInfo e in friends) {
			PlayerData data = new PlayerData ();
			data.UpdateFromFriendInfo (e);
			ret.Add (data);
		}
		return ret;
	}

	void OnGetGlobalLeaderboardFailed (PlayFab.PlayFabError error)
	{
		Debug.Log ("OnGetGlobalLeaderboardFailed");
		OnRunCloudScriptFailed (error);	
		if (OnGlobalLeaderboardFailed != null) {
			OnGlobalLeaderboardFailed ();
		}
	}

	/// <summary>
	/// The preliminary list is stored before the details request, so GlobalLeaderboard can be read
	/// early, while OnGetGlobalLeaderboard waits for the merge. An empty leaderboard still calls
	/// the script, with an empty id list.
	/// </summary>
	void OnGetGlobalLeaderboardSuccess (PlayFab.ClientModels.GetLeaderboardResult result)
	{
		globalLeaderboard = result.Leaderboard;
		globalLeaderboardPlayerData = createPlayerDataList (globalLeaderboard);

		FetchGlobalLeaderboardPlayerData (GetPlayerIdsFromLeaderboard (globalLeaderboard));
	}

	void OnGetFriendLeaderboardSuccess (PlayFab.ClientModels.GetLeaderboardResult result)
	{
		Debug.Log ("OnGetFriendLeaderboardSuccess");
		// A null or empty result skips the details script and reports an empty list at once. This
		// also makes friendLeaderboardPlayerData non-null for HasLeaderboard.
		if (result.Leaderboard == null || result.Leaderboard.Count == 0) {
			friendLeaderboardPlayerData = new List<PlayerData> ();
			if (OnGetFriendLeaderboard != null)
				OnGetFriendLeaderboard (friendLeaderboardPlayerData);
			return;
		}

		friendLeaderboard = result.Leaderboard;
		friendLeaderboardPlayerData = createPlayerDataList (friendLeaderboard);
		FetchFriendLeaderboardPlayerData (GetPlayerIdsFromLeaderboard (friendLeaderboard));
	}

	void OnGetFriendLeaderboardFailed (PlayFab.PlayFabError error)
	{
		Debug.Log ("OnGetFriendLeaderboardFail");
		OnRunCloudScriptFailed (error);
		if (OnFriendLeaderboardFailed != null) {
			OnFriendLeaderboardFailed ();
		}

	}

	void OnFetchFriendsPlayerDataSuccess (PlayFab.ClientModels.RunCloudScriptResult result)
	{
		Debug.Log ("OnFetchFriendsPlayerDataSuccess");

		OnRunCloudScriptSuccess (result);

		PlayerDataContainer data = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<PlayerDataContainer> (result.ResultsEncoded);

		friendsPlayerData = data.players;

		if (OnFetchFriendsCallback != null) {
			OnFetchFriendsCallback (friendsPlayerData);
		}
	}

	void OnFetchFriendLeaderboardPlayerDataSuccess (PlayFab.ClientModels.RunCloudScriptResult result)
	{
		Debug.Log ("OnFetchFriendLeaderboardPlayerDataSuccess");

		OnRunCloudScriptSuccess (result);

		PlayerDataContainer data = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<PlayerDataContainer> (result.ResultsEncoded);

		List<PlayerData> updatedLeaderboardData = data.players;
		friendLeaderboardPlayerData = mergePlayerDataList (friendLeaderboardPlayerData, updatedLeaderboardData);

		if (OnGetFriendLeaderboard != null)
			OnGetFriendLeaderboard (friendLeaderboardPlayerData);
	}

	void OnFetchGlobalLeaderboardPlayerDataSuccess (PlayFab.ClientModels.RunCloudScriptResult result)
	{
		Debug.Log ("OnFetchGlobalLeaderboardPlayerDataSuccess");

		OnRunCloudScriptSuccess (result);

		PlayerDataContainer data = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<PlayerDataContainer> (result.ResultsEncoded);

		List<PlayerData> updatedLeaderboardData = data.players;
		globalLeaderboardPlayerData = mergePlayerDataList (globalLeaderboardPlayerData, updatedLeaderboardData);

		if (OnGetGlobalLeaderboard != null)
			OnGetGlobalLeaderboard (globalLeaderboardPlayerData);
	}

	/// <summary>
	/// Only logs and forwards to the base handler. No success or failure delegate fires, and the
	/// leaderboard lists keep their preliminary contents.
	/// </summary>
	void OnFetchPlayerDataListFailed (PlayFab.PlayFabError error)
	{
		Debug.Log ("OnFetchPlayerDataListFailed");
		OnRunCloudScriptFailed (error);
	}

	public List<string> GetPlayerIdsFromFriendsList (List<FriendInfo> infos)
	{
		List<string> ids = new List<string> ();

		foreach (FriendInfo i in infos) {
			ids.Add (i.FriendPlayFabId);
		}
		return ids;
	}

	public List<string> GetPlayerIdsFromLeaderboard (List<PlayerLeaderboardEntry> leaderboard)
	{
		List<string> ids = new List<string> ();

		foreach (PlayerLeaderboardEntry e in leaderboard) {
			ids.Add (e.PlayFabId);
		}
		return ids;
	}

	void OnGetFriendsListSuccess (PlayFab.ClientModels.GetFriendsListResult result)
	{
		// friendInfos keeps the raw friend entries. friendsPlayerData changes only once the
		// details script succeeds.
		friendInfos = result.Friends;
		FetchFriendsPlayerData (GetPlayerIdsFromFriendsList (friendInfos));
	}

	void OnGetFriendsListFailed (PlayFab.PlayFabError error)
	{
		Debug.Log ("OnGetFriendsListFailed");
		OnRunCloudScriptFailed (error);	
		// Of the failure handlers here, only this one also calls StopSafeSequence.
		StopSafeSequence ();
	}

	void OnLevelWasLoaded (int level)
	{
		// Unity calls this after a scene load; it sets the inherited isLevelLoaded flag.
		isLevelLoaded = true;
	}
}
