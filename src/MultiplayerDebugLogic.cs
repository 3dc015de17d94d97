/*
 * Test driver for the online backend. After one second it logs in with the inspector email and
 * password, then waits until the multiplayer client reaches the joined-lobby state. Backend events
 * are subscribed in Awake and removed in OnDestroy. A registration event triggers a fresh login,
 * and a statistics update triggers a statistics fetch whose result is printed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon; 
using ExitGames.Client.Photon.LoadBalancing;
using Elnovex;

public class MultiplayerDebugLogic : MonoBehaviour
{
	public MatchmakerCore matchmaker;
	public string email;
	public string username;
	public string password;

	void Awake()
	{
		PlayFabBackend.OnRegister += OnRegister;
		PlayFabBackend.OnUpdateUserStatistics += OnUpdateUserStatistics;
		PlayFabBackend.OnGetUserStatistics += OnGetUserStatistics;
		PlayFabBackend.OnLogin += OnLogin;
	}

	void OnDestroy()
	{
		// Removing the handlers here stops the static events from calling into this destroyed
		// object.
		PlayFabBackend.OnRegister -= OnRegister;
		PlayFabBackend.OnUpdateUserStatistics -= OnUpdateUserStatistics;
		PlayFabBackend.OnGetUserStatistics -= OnGetUserStatistics;
		PlayFabBackend.OnLogin -= OnLogin;
	}
	
	void Start() 
	{
		StartCoroutine(CoRun());
	}
	
	void Update() 
	{
	}

	IEnumerator CoRun() 
	{
		yield return new WaitForSeconds(1.0f);
		OnlineCore.instance.backend.LoginWithEmail(email, password);
		while (OnlineCore.instance.multiplayer.photonClient.State != ClientState.JoinedLobby) 
		{
			yield return null;
		}
	}

	void OnUpdateUserStatistics() 
	{
		Debug.Log("on-update-user-statistics");
		OnlineCore.instance.backend.GetUserStatistics();
	}

	void OnGetUserStatistics(UserStatisticsData data) 
	{
		Debug.Log("on-get-user-statistics");
		data.print();
	}
	
	void OnRegister() 
	{
		Debug.Log("on-register");
		OnlineCore.instance.backend.LoginWithEmail(email, password);
	}

	void OnLogin() 
	{
		Debug.Log("on-get-login");
	}
}
