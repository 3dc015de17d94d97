using UnityEngine;

/// <summary>
/// Start and Update are empty, so it does nothing at runtime.
/// </summary>
public class Profile : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
