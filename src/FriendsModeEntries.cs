/*
 * Fills one friend row from PlayerData and toggles its online and offline marks. It shows the
 * picture the picture manager returns at once. It then listens to the friend manager's shared
 * OnLoadedPicture event so a picture that finishes loading later replaces it. A click sends this
 * row's player ID up the hierarchy.
 */
using UnityEngine;

public class FriendsModeEntries : MonoBehaviour
{

    public UILabel playerID;
    public UILabel playerLevel;
    public UILabel userName;
	public UITexture FBFriendsImage;


    public UIPanel friendsPanel;
    public UIPanel newgamePanel;

	[SerializeField]
	private GameObject offline;

	[SerializeField]
	private GameObject online;

	public enum StatusMode
	{
		ONLINE,
		OFFLINE,
		INGAME
	}

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

	}

	/// <summary>
	/// Each enable starts the row as offline. It does not resubscribe to OnLoadedPicture, so
	/// picture updates resume only after setFriendsModeData runs again.
	/// </summary>
	void OnEnable () {
		
		SetOnline (false);
	}

	/// <summary>
	/// The two child objects are always set to opposite active states, and the flag mirrors them.
	/// </summary>
	public void SetOnline(bool isOnline)
	{
		if (isOnline)
		{
			NGUITools.SetActive(online, true);
			NGUITools.SetActive(offline, false);
		}
		else
		{
			NGUITools.SetActive(online, false);
			NGUITools.SetActive(offline, true);
		}
		this.isOnline = isOnline;
	}

    public string playerId;
	public string displayName;

    public bool isOnline = false;


    public void setFriendsModeData(PlayerData data)
    {
        playerID.text = data.DisplayName;
        playerLevel.text = data.playerLevel.ToString();
        userName.text = data.userName;
		displayName = data.DisplayName;
		playerId = data.playerId;

        Texture tex = SocialCore.instance.picturemanage.FetchPictureWithPlayerID(data.playerId);

        FBFriendsImage.mainTexture = tex;

		// Removing before adding keeps exactly one subscription when the same row is filled more
		// than once.
		SocialCore.instance.friendmanager.OnLoadedPicture -= OnPictureLoaded;
		SocialCore.instance.friendmanager.OnLoadedPicture += OnPictureLoaded;
    }

	/// <summary>
	/// Unsubscribing here and in OnDestroy stops the shared event from calling into a row that is
	/// disabled or gone.
	/// </summary>
	void OnDisable()
	{
		SocialCore.instance.friendmanager.OnLoadedPicture -= OnPictureLoaded;

	}

	void OnDestroy()
	{
		SocialCore.instance.friendmanager.OnLoadedPicture -= OnPictureLoaded;
	}

	/// <summary>
	/// Every subscribed row receives every loaded picture, so the ID check keeps only this row's
	/// own.
	/// </summary>
	void OnPictureLoaded(string playerId, Texture texture)
	{
		if (this.playerId == playerId)
		{
			FBFriendsImage.mainTexture = texture;
		}
	}
		
    public void OnClickFBFriend() {
		Debug.Log ("CLICK FB FRIEND");
		// Unity calls OnUpwardMessageFriendsEntry on every script on this object and its
		// ancestors, passing the player ID.
		SendMessageUpwards ("OnUpwardMessageFriendsEntry", playerId);

    }

}
