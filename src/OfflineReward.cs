using UnityEngine;

public class OfflineReward : MonoBehaviour {
    public void FetchOfflineCoins()
    {
        int checker = PlayerPrefs.GetInt("OfflineMB");

        print("Get rewards");
    }
}
