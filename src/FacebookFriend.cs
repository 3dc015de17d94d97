/*
 * Plain data holder tying a Facebook friend ID to a player ID, a scene entry and picture textures.
 */
using UnityEngine;
using System.Collections.Generic;



public class FacebookFriend
{
    public string facebookFriendID;
    public GameObject gameEntry;
    public Texture friendsPicTexture;

    public string playerID;
	public Texture facebookPic;

    private static List<object> friends = null;

    

 }
