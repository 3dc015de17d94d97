/*
 * On start, plays the mystery-box sound and reports the MysteryBox scene. The OK button plays a
 * click, requests player data and loads LobbyScene.
 */
using UnityEngine;

public class OkButtonHandler : MonoBehaviour {
    [SerializeField] protected SoundsHook soundPlayer;

	// Use this for initialization
	void Start () {
        soundPlayer.SFXMysteryBox();

        GoogleAnalyticsHook.SendScene(Scene.MysteryBox);
    }
	
    public void OnOkButtonClick() {

        soundPlayer.SFXClickSound();
        OnlineCore.instance.authenticationCore.FetchPlayerData();

        Application.LoadLevel("LobbyScene");
    }
}
