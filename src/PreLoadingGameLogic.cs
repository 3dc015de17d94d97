using UnityEngine;
using Elnovex;

/// <summary>
/// Loading screen shown while a match starts. Its only job is to handle the Android back key, which
/// Unity reports as Escape.
/// </summary>
public class PreLoadingGameLogic : MonoBehaviour 
{
	void Start () 
	{
	}
	
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnClickAndroidBack();
		}
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
	}
	
	public void OnTimeOut()
	{
	}
	
	private void OnClickAndroidBack()
	{
		// An open popup takes the back press as its first button, except the loading popup, which
		// must not be dismissed and ignores it. With no popup open, back leaves the match and
		// returns to the main menu.
		if (ElnovexSingleton<GoodPopupManager>.instance.HasPopupActive && !ElnovexSingleton<GoodPopupManager>.instance.HasLoadingPopupActive)
			ElnovexSingleton<GoodPopupManager>.instance.ButtonPressed(0);
		else if (!ElnovexSingleton<GoodPopupManager>.instance.HasLoadingPopupActive)
		{
			OnlineCore.instance.multiplayer.AbandonGame();
			RequestTimeout.Instance.Stop();
			Application.LoadLevel(Settings.instance.mainMenuScene);
		}
	}
}
