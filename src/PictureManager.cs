/*
 * Returns userdefaultpic unless IsLinkedFacebook is true and the friend manager returns a non-null
 * texture for the given player ID.
 */
using UnityEngine;

public class PictureManager : MonoBehaviour {
    public Texture userdefaultpic;
    public Texture battleDefaultpic;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public Texture FetchPictureWithPlayerID(string playerid)
    {
        if (OnlineCore.instance.userPlayerData.IsLinkedFacebook == false)
        {
            return userdefaultpic;
        } 
          
        Texture fetchpic =  SocialCore.instance.friendmanager.FetchPlayerPicture(playerid);
        if(fetchpic == null)
        {
            return userdefaultpic;
        }
        
        return fetchpic;

    }

    public Texture FetchPictureWithFriendID(string friendid)
    {
        return null;
    }
  
}
