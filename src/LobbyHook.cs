/*
 * Lobby menu controller that passes UI button presses to the shared OnlineCore instance's
 * matchmaker, authentication, polling and messaging parts. Button handlers store the chosen game
 * mode, opponent type and friend in fields, and OnClickNewGame reads those fields when it starts
 * matchmaking. The current menu screen is static, and setting CurrentMenuScreen raises
 * OnMenuChanged only when the value differs. Starting or joining a game clears the current battle
 * data first.
 */
using Elnovex;
using UnityEngine;

public class LobbyHook : MultiplayerHook
{
    public delegate void MenuChanged(MenuScreens screen);

    public enum MenuScreens
    {
        Lobby,
        Leaderboard,
        Profile,
        Settings,
        Achievements,
        Friends,
        NewGame,
        HowToPlay
    }

    public enum OvertimeReferrer { NONE }

    /// <summary>
    /// This field is public, so writing it directly skips the OnMenuChanged notification that the
    /// property setter raises.
    /// </summary>
    public static MenuScreens currentMenuScreen;

    [SerializeField]
    private OpponentType selectedOpponentType;

    private PlayerData selectedPlayerData;

    [SerializeField]
    private string selectedGameid;

    [SerializeField]
    private int selectedActorNumber;

    [SerializeField]
    public bool debugOpponent = false;

    [SerializeField]
    private GameMode selectedGameMode = GameMode.Classic;

    public static event MenuChanged OnMenuChanged;

    public static MenuScreens CurrentMenuScreen
    {
        get { return LobbyHook.currentMenuScreen; }
        set
        {
            // Listeners are notified before the new value is stored, so a handler that reads
            // CurrentMenuScreen during the event still sees the previous screen.
            if (currentMenuScreen != value)
            {
                if (OnMenuChanged != null)
                {
                    OnMenuChanged(value);
                }
            }
            currentMenuScreen = value;
        }
    }


    private void Start()
    {
        // Clears any battle id cached by the matchmaker each time this lobby component starts.
        OnlineCore.instance.matchmakerCore.battleIdCached = null;
    }

    private void Update()
    {
    }

    #region BUTTONS

    public void OnClickFetchSavedGames()
    {
        OnlineCore.instance.authenticationCore.FetchSavedGames();
    }

    public void OnClickFetchRandomOpponent()
    {
        OnlineCore.instance.matchmakerCore.FetchRandomOpponent();
    }

    public void OnClickCreateGame()
    {
        OnlineCore.instance.matchmakerCore.CreateGame(selectedGameMode, selectedOpponentType, string.Empty);
    }

    public void OnClickChallengeOpponent()
    {
        // Saved-game fetching is stopped before challenging, and the same happens before joining a
        // game.
        OnlineCore.instance.authenticationCore.StopFetchSavedGames();

        OnlineCore.instance.matchmakerCore.ChallengeOpponent();
    }

    public void OnClickNewGame()
    {
        // The checks run in order, connection first and tickets second, and either failure shows a
        // popup and returns before battle data is cleared or matchmaking runs.
        if (OnlineCore.instance.Disconnected)
        {
            ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("No internet connection.", "Ok",
                OnShowNoInternetConnection);
            return;
        }

        if (!OnlineCore.instance.userPlayerData.HasTickets)
        {
            OnlineCore.instance.popupCore.ShowNoMoreTicketsPopup();
            return;
        }

        OnlineCore.instance.currentBattleData = null;

        // Uses whatever mode, opponent type and friend earlier handlers left in the fields. For
        // example, OnClickRandom sets Randm and null player data and then calls this method.
        OnlineCore.instance.matchmakerCore.RunNewGame(selectedGameMode, selectedOpponentType, selectedPlayerData);
    }

    /// <summary>
    /// This is the callback for the no-connection popup, and it does nothing with the button index
    /// it receives.
    /// </summary>
    private void OnShowNoInternetConnection(int idx)
    {
    }


    public void OnClickJoinGame(string gameId, int actorNumber)
    {
        // Battle data is cleared before joining, as it is before a new game.
        OnlineCore.instance.currentBattleData = null;

        selectedGameid = gameId;
        selectedActorNumber = 0;

        OnlineCore.instance.authenticationCore.StopFetchSavedGames();

        OnlineCore.instance.matchmakerCore.RunJoinGame(selectedGameid, selectedActorNumber);
    }

    public void CallStopFetchSavedGames()
    {
        OnlineCore.instance.authenticationCore.StopFetchSavedGames();
    }

    public void CallStopGetLeaderboard()
    {
        OnlineCore.instance.pollingCore.StopGetLeaderboard();
    }

    public void CallRunGetFriends(PollingCore.FetchFriendsAction action)
    {
        OnlineCore.instance.pollingCore.CallRunGetFriends(action);
    }

    public void CallStopGetFriends()
    {
        OnlineCore.instance.pollingCore.CallStopGetFriends();
    }

    public void OnDisableLeaderboard()
    {
        OnlineCore.instance.pollingCore.StopGetLeaderboard();
    }

    public void OnClickFriends()
    {
        OnlineCore.instance.pollingCore.GetFriendsList();
    }

    public void OnClickChallenge()
    {
        // The mode buttons only store the choice, which takes effect on the next OnClickNewGame or
        // OnClickCreateGame.
        selectedGameMode = GameMode.Challenge;
    }

    public void OnClickClassic()
    {
        selectedGameMode = GameMode.Classic;
    }

    public void OnClickRandom()
    {
        selectedOpponentType = OpponentType.Randm;
        selectedPlayerData = null;
        OnClickNewGame();
    }

    public void OnClickFriend()
    {
        // Unlike OnClickRandom, this does not start a game. The game starts later through
        // OnSelectFriend once a friend is picked.
        selectedOpponentType = OpponentType.Friend;
        selectedPlayerData = null;
    }

    public void OnClickDemoInvite()
    {
        // Needs a selected friend; selectedPlayerData is null after OnClickRandom or
        // OnClickFriend, and then nothing is sent.
        if (selectedPlayerData != null)
            OnlineCore.instance.messagingCore.RunSendPushChallengeInvite(selectedPlayerData.playerId, "0000");
    }

    #endregion BUTTONS

    public void OnSelectFriend(string friendId)
    {
        // The lookup result is stored even when it is null. In that case OnClickDemoInvite sends
        // nothing until another friend is selected.
        var selected = OnlineCore.instance.pollingCore.FetchFriendWithId(friendId);
        selectedPlayerData = selected;

        // The game is started only when a friend matched friendId; a null is logged.
        if (selected != null)
            OnClickNewGame();
        else
        {
            Debug.Log("selected friend data is null");
        }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
