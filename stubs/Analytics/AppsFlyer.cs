// Stand-in for the AppsFlyer plugin: logs what it is sent.
using UnityEngine;

public static class AppsFlyer
{
	/// <summary>
	/// Only logs; the AppsFlyer plugin calls its SDK.
	/// </summary>
	static void Log(string line)
	{
		Debug.Log("AppsFlyer: " + line);
	}

	public static void setAppsFlyerKey(string key) { Log("setAppsFlyerKey " + key); }
	public static void setAppID(string appID) { Log("setAppID " + appID); }
	public static void setIsDebug(bool shouldEnable) { Log("setIsDebug " + shouldEnable); }
	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod) { Log("createValidateInAppListener " + aObject + " " + callbackMethod + " " + callbackFailedMethod); }
	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod) { Log("loadConversionData " + callbackObject + " " + callbackMethod + " " + callbackFailedMethod); }
	public static void trackAppLaunch() { Log("trackAppLaunch"); }
}
