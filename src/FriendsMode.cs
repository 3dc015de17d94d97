using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friends list of the new-game screen, filled from the polling core's friends while the
/// Friends screen is open; a picked entry starts a game against that friend.
/// </summary>
public class FriendsMode : MonoBehaviour
{
	[SerializeField]
	protected LobbyHook lobbyHook;

	// Entries are added under this grid, which sits under this object so their upward message
	// reaches it.
	[SerializeField]
	protected UIGrid grid;

	[SerializeField]
	protected FriendsModeEntries entryPrefab;

	private List<FriendsModeEntries> entries = new List<FriendsModeEntries>();

	void OnEnable()
	{
		LobbyHook.OnMenuChanged += OnMenuChanged;
	}

	void OnDisable()
	{
		LobbyHook.OnMenuChanged -= OnMenuChanged;
	}

	void OnMenuChanged(LobbyHook.MenuScreens screen)
	{
		if (screen == LobbyHook.MenuScreens.Friends)
			lobbyHook.CallRunGetFriends(OnFetchFriends);
		else
			lobbyHook.CallStopGetFriends();
	}

	void OnFetchFriends(List<PlayerData> friends)
	{
		int count = friends == null ? 0 : friends.Count;
		for (int i = 0; i < count; i++)
		{
			if (i == entries.Count)
				entries.Add(NGUITools.AddChild(grid.gameObject, entryPrefab.gameObject).GetComponent<FriendsModeEntries>());
			entries[i].gameObject.SetActive(true);
			entries[i].setFriendsModeData(friends[i]);
		}
		for (int i = count; i < entries.Count; i++)
			entries[i].gameObject.SetActive(false);
		grid.Reposition();
	}

	void OnUpwardMessageFriendsEntry(string playerId)
	{
		lobbyHook.OnSelectFriend(playerId);
	}
}
