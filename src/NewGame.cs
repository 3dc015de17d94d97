/*
 * Switches between the lobby, new-game and friends panels by setting UIPanel alpha to 0 or 1, and
 * records the active screen in LobbyHook.CurrentMenuScreen.
 */
using UnityEngine;

public class NewGame : MonoBehaviour {
    public UIPanel lobbyPanel;
    public UIPanel newGamePanel;
    public UIPanel friendsPanel;
    public UIButton cancelButton;
    public UIButton newGameButton;
    public FriendsMode friendmode;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    // In Unity, the Android back button arrives as KeyCode.Escape.
	    if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnAndroidBack();    
        }
	}

    /// <summary>
    /// Steps back one level: friends goes to new game, and new game goes to the lobby. Any other
    /// screen ignores the key.
    /// </summary>
    private void OnAndroidBack()
    {
        if (LobbyHook.CurrentMenuScreen == LobbyHook.MenuScreens.Friends)
        {
            OnClickCancelFriendsMode();
            return;
        }

        if (LobbyHook.CurrentMenuScreen == LobbyHook.MenuScreens.NewGame) {
            onClickCancelButton();
            return;
        }
    }

    public void onClickNewGameButton()
    {
        LobbyHook.CurrentMenuScreen = LobbyHook.MenuScreens.NewGame;
        lobbyPanel.alpha   = 0.0f;
        newGamePanel.alpha = 1.0f;

    }

    public void onClickCancelButton()
    {
        LobbyHook.CurrentMenuScreen = LobbyHook.MenuScreens.Lobby;
        lobbyPanel.alpha   = 1.0f;
        newGamePanel.alpha = 0.0f;
    }

    public void onClickCreateNewGame()
    {                      
         Application.LoadLevel("GameScene");
    } 

    
    public void OnClickCancelFriendsMode() {
        LobbyHook.CurrentMenuScreen = LobbyHook.MenuScreens.NewGame;
        friendsPanel.alpha  = 0.0f; 
        newGamePanel.alpha  = 1.0f; 
    }
    public void OnClickFriendsMode() {
        LobbyHook.CurrentMenuScreen = LobbyHook.MenuScreens.Friends;
        friendsPanel.alpha = 1.0f;
        lobbyPanel.alpha   = 0.0f;
    }

}
