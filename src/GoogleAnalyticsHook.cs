/*
 * Static helpers forward game events to the shared Android Google Analytics singleton, mapping
 * their arguments onto a view name or an event category, action and label. They keep no state, so
 * any code can call them without an instance of this component.
 */
using UnityEngine;

public class GoogleAnalyticsHook : MonoBehaviour {
	public static void SendScene(Scene sceneName){
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendView(sceneName.ToString());
	}

	public static void SendAchvUnlockedEvent(string achievementKey){
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Achievement", "Unlocked", achievementKey);
	}

	/// <summary>
	/// The answer outcome becomes the action and the question id the label, e.g. question 12
	/// answered "Correct" sends Question / Correct / "12".
	/// </summary>
	public static void SendQuestionAnsweredEvent(int questionId, string result){
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Question", result, questionId.ToString());
	}

	public static void SendQuestionPowerupEvent(int questionId, string powerup){
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Question", powerup, questionId.ToString());
	}

	/// <summary>
	/// The play count goes as the numeric event value under the label "Times", not as the label.
	/// </summary>
	public static void SendStartGameEvent(long times){
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Game", "Start", "Times", times);
	}

	public static void SendInitiatedClassicEvent(string result){
		SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("Classic Game", "Initiated ", result);
	}
}
