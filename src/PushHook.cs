/*
 * Button and call handlers for push messaging. Each logs its own name and then hands the work to
 * OnlineCore.instance.messagingCore, except the invite demo, which only logs.
 */
using UnityEngine;

using PlayFab;

public class PushHook : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void OnClickSendPushNotification()
	{
		Debug.Log("OnClickSendPushNotification");
		
		Debug.Log("PlayFabId: " + OnlineCore.instance.UserID);
		// The arguments are fixed literals, so every press sends the same notification.
		OnlineCore.instance.messagingCore.RunSendPushNotification("0123456789ABCDEF", "Welcome Sam!", "helloworld");
	}

	public void OnClickRegisterAndroidDeviceGCM()
	{
		Debug.Log("OnClickRegisterAndroidDeviceGCM");
		OnlineCore.instance.messagingCore.RunAndroidDeviceGCMRegistration();
	}

	public void OnClickUnregisterAndroidDeviceGCM()
	{
		Debug.Log("OnClickUnregisterAndroidDeviceGCM");
		OnlineCore.instance.messagingCore.RunAndroidDeviceGCMUnregister();
	}

	public void OnClickRegisterAndroidDevicePlayfab()
	{
		Debug.Log("OnClickRegisterAndroidDevicePlayfab");
		OnlineCore.instance.messagingCore.RunAndroidDevicePushNotificationRegistration();
	}

	/// <summary>
	/// Watch the argument order: messagingCore receives the opponent first and the game id second,
	/// reversed from this method's parameters.
	/// </summary>
	public void OnCallSendPushChallengeInvite(string gameId, string opponent)
	{
		Debug.Log("OnCallSendPushChallengeInvite");
		OnlineCore.instance.messagingCore.RunSendPushChallengeInvite(opponent, gameId);
	}

	/// <summary>
	/// Same parameter swap as the invite: the opponent goes first to messagingCore.
	/// </summary>
	public void OnCallSendPushChallengeRejection(string gameId, string opponent)
	{
		Debug.Log("OnCallSendPushChallengeRejection");
		OnlineCore.instance.messagingCore.RunSendPushChallengeRejection(opponent, gameId);
	}

	public void OnClickSendPushChallengeInviteDemo()
	{
		Debug.Log("OnClickSendPushChallengeInviteDemo");

	}
	
	public void OnClickSendPushChallengeRejectionDemo()
	{
		Debug.Log("OnClickSendPushChallengeRejectionDemo");
		// Goes through the rejection handler with an empty game id and an empty opponent.
		OnCallSendPushChallengeRejection(string.Empty, string.Empty);
	}
}
