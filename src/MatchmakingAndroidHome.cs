/*
 * On resume from pause, shows a disconnect popup whose button stops the request timer, abandons
 * the online game and returns to the main menu.
 */
using UnityEngine;
using Elnovex;

public class MatchmakingAndroidHome : MonoBehaviour {
	void OnApplicationPause(bool paused){
		// Entering pause does nothing; only resuming shows the popup.
		if(paused){
		}else{
			Debug.Log("UnPaused");
			ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Disconnected from server.", "Ok", OnDisconnectedCallback);
		}
	}
	
	void OnDisconnectedCallback(int idx){
		RequestTimeout.Instance.Stop();
		OnlineCore.instance.multiplayer.AbandonGame();
		Application.LoadLevel(Settings.instance.mainMenuScene);
	}
}
