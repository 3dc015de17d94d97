/*
 * Static storage for the logged-in user's profile fields and picture, which FacebookManager fills.
 */
using UnityEngine;
using System.Collections.Generic;

public static class FacebookHolder {

    public static Dictionary<string, string> profile;
    public static Texture UserTexture;
}
