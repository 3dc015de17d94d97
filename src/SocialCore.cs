using UnityEngine;

public class SocialCore : MonoBehaviour {

    public static SocialCore instance;

    public FacebookManager facebook;
    public FriendManager friendmanager;
    public PictureManager picturemanage;

    void Awake()
    {
        // The last Awake wins; earlier copies are not destroyed.
        instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
