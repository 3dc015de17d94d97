/*
 * Matchmaking step that counts as complete at once and sets its loading text. While it is enabled,
 * it logs every room property change as JSON.
 */
using UnityEngine;
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;

public class PreparingGame : MatchmakingCondition {
	[UnityEngine.SerializeField]
	private string text;
	
	[UnityEngine.SerializeField]
	private UI2DSpriteAnimation anim;
	
	private bool isPrepared;
	
	public override bool IsComplete { get {return true;}}
	
	public override string LoadingText {
		get {
			return loadingText;
		}
	}
	
	public override void Execute()
	{
		// Both branches set the same text, so master and other clients show the same label;
		// CurrentRoom is dereferenced, so a room must already be joined.
		if(OnlineCore.instance.multiplayer.photonClient.CurrentRoom.MasterClientId != OnlineCore.instance.multiplayer.photonClient.LocalPlayer.ID)
		{
			loadingText = "Starting Game";
		}
		else
		{
			loadingText = "Starting Game";
		}
	}
	
	public override void OnComplete()
	{
		
	}
	
	void OnEnable()
	{
		PhotonClient.OnPropertiesChangeEvent -= OnPropertiesChange;
		// Removing before adding keeps one handler if OnEnable runs again without OnDisable.
		PhotonClient.OnPropertiesChangeEvent += OnPropertiesChange;
	}
	
	void OnDisable()
	{
		PhotonClient.OnPropertiesChangeEvent -= OnPropertiesChange;
	}
	
	void OnDestroy()
	{
		PhotonClient.OnPropertiesChangeEvent -= OnPropertiesChange;
	}
	
	void OnPropertiesChange(ExitGames.Client.Photon.Hashtable properties)
	{
		UnityEngine.Debug.Log("OnPropertiesChanged: " + PlayFab.Serialization.JsonFx.JsonWriter.Serialize(properties));
	}
}
