/*
 * Holds the app-wide services and session state in one object that survives scene loads. The first
 * instance keeps the static reference, later copies destroy themselves, and the reference is
 * cleared only when the kept instance is destroyed. The user id comes from the backend's PlayFab
 * id, and Disconnected reads the Photon client's state.
 */
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

public class OnlineCore : MonoBehaviour
{
	public static OnlineCore instance;

	public MultiplayerService multiplayer;
	public PlayFabBackend backend;
	public AuthenticationCore authenticationCore;
	public MatchmakerCore matchmakerCore;
	public MessagingCore messagingCore;
	public NetworkingCore networkingCore;
	public PollingCore pollingCore;
	public PopupCore popupCore;

	public Settings settings = new Settings();
	public PlayerData userPlayerData = new PlayerData();
	public BattleData currentBattleData;
	public BattleDataContainer preLoadedBattleDataContainer;
	public string previousScene;

	public string UserID
	{
		get { return backend.playfabId; }
	}

	public bool Disconnected
	{
		get { return multiplayer.photonClient.State == ClientState.Disconnected; }
	}

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		// Only the kept instance gets a RequestTimeout component, because copies return before
		// this line.
		gameObject.AddComponent<RequestTimeout>();
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}
}
