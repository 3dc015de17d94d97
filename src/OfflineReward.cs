/*
 * Provides one method that only prints a log message.
 */
using UnityEngine;

public class OfflineReward : MonoBehaviour {
    public void FetchOfflineCoins()
    {
        print("Get rewards");
    }
}
