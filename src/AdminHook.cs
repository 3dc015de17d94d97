using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Admin buttons that only log their clicks.
/// </summary>
public class AdminHook : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClickSetupPushNotification(){
		Debug.Log("OnClickSetupPushNotification");
	}

	public void OnClickResetUserData(){
		Debug.Log("OnClickResetUserData");
	}
}
