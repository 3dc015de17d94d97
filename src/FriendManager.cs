/*
 * Caches Facebook pictures by player id. The first request for an id records an entry, starts a
 * download and returns null. Later requests return the cached texture, which stays null until the
 * download ends, and OnLoadedPicture reports the texture at that point.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook;

public class FriendManager : MonoBehaviour {

    public event Action<string, Texture> OnLoadedPicture;

    List<FacebookFriend> friends = new List<FacebookFriend>();

    public Texture FetchPlayerPicture(string playerId)
    {
        FacebookFriend friend = friends.Find(f => f.playerID == playerId);
        if (friend != null)
        {
            return friend.facebookPic;
        }

        friend = new FacebookFriend();
        friend.playerID = playerId;
        // The entry is added before the download, so repeated requests for the same id don't start
        // a second download.
        friends.Add(friend);

        FB.Picture(playerId, texture =>
        {
            friend.facebookPic = texture;
            if (OnLoadedPicture != null)
            {
                OnLoadedPicture(playerId, texture);
            }
        });
        return null;
    }
}
