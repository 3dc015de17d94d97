/*
 * A MonoBehaviour whose Start and Update methods contain no code.
 */
using UnityEngine;

public class ConnectionListenerPreLobby : MonoBehaviour {

    void Start() {
	
    }

    void Update() {
	
    }
}
