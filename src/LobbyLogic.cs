using UnityEngine;

/// <summary>
/// Holds no behaviour of its own; the empty Start and Update do nothing each frame.
/// </summary>
public class LobbyLogic : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
