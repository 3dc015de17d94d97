// Stand-in for the Android native plugin's Google Analytics: logs what it is sent.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	public static T instance
	{
		get
		{
			if (_instance == null) _instance = FindObjectOfType<T>();
			if (_instance == null) _instance = new GameObject(typeof(T).Name).AddComponent<T>();
			return _instance;
		}
	}
}

public enum GPLogLevel { VERBOSE }

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
	/// <summary>
	/// Only logs; the real plugin sends these calls to Google Analytics.
	/// </summary>
	void Log(string line)
	{
		Debug.Log("AndroidGoogleAnalytics: " + line);
	}

	public void StartTracking() { Log("StartTracking"); }
	public void SetTrackerID(string trackerID) { Log("SetTrackerID " + trackerID); }
	public void SetLogLevel(GPLogLevel level) { Log("SetLogLevel " + level); }
	public void SetDryRun(bool mode) { Log("SetDryRun " + mode); }
	public void EnableAdvertisingIdCollection(bool mode) { Log("EnableAdvertisingIdCollection " + mode); }
	public void SendView(string appScreen) { Log("SendView " + appScreen); }
	public void SendEvent(string category, string action, string label) { Log("SendEvent " + category + " | " + action + " | " + label); }
	public void SendEvent(string category, string action, string label, long value) { Log("SendEvent " + category + " | " + action + " | " + label + " | " + value); }
}
