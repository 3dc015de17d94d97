/*
 * Both methods start a login through the shared OnlineCore authentication core and pass this
 * device's unique identifier; they differ only in their log text.
 */
using UnityEngine;

public class AndroidLoginHook : MonoBehaviour {
	public void OnCallLoginWithAndroidDeviceId(){
		Debug.Log("OnCallLoginAndroid");
		OnlineCore.instance.authenticationCore.RunLoginWithAndroidDeviceId(SystemInfo.deviceUniqueIdentifier);
	}

	public void OnClickLoginWithAndroidDeviceId(){
		Debug.Log("OnClickLoginWithAndroidDeviceId");
		OnlineCore.instance.authenticationCore.RunLoginWithAndroidDeviceId(SystemInfo.deviceUniqueIdentifier);
	}
}
