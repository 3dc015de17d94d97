/*
 * A MonoBehaviour with empty Start and Update methods, so attaching it has no effect.
 */
using UnityEngine;

public class PushAuthenticator : MonoBehaviour {
  void Start () {
  
  }
  
  void Update () {
  
  }
}
