/*
 * Initializes the Facebook SDK on Awake. After initialization, and again after each login, it
 * loads the user's profile and then the user's picture into FacebookHolder. Login subscribers
 * receive the access token once the profile load has started.
 */
using UnityEngine;
using System;
using Facebook;

public class FacebookManager : MonoBehaviour {

    public event Action<string> OnLoggedInCallback;

    public string UserAccessToken
    {
        get { return FB.AccessToken; }
    }

    void Awake()
    {
        FB.Init(LoadProfile);
    }

    public void RunLogin()
    {
        FB.Login(OnLogin);
    }

    void OnLogin(string accessToken)
    {
        LoadProfile();

        if (OnLoggedInCallback != null)
        {
            OnLoggedInCallback(accessToken);
        }
    }

    void LoadProfile()
    {
        FacebookHolder.profile = FB.Me(FB.AccessToken);
        // The picture request needs the profile's "id", so it has to run after FB.Me.
        FB.Picture(FacebookHolder.profile["id"], OnLoadedUserPicture);
    }

    void OnLoadedUserPicture(Texture texture)
    {
        FacebookHolder.UserTexture = texture;
    }
}
