/*
 * Holds a Login entry point and PlayFab login success and error callbacks, which only write to the
 * Unity log.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

public class AuthenticationBackend : MonoBehaviour {
    public void Login()
    {
       
    }


    private void OnLoginSuccess(LoginResult result)
    {
        Debug.Log("Login Success");
    }

    /// <summary>
    /// Only the error's message text is logged, not its error code.
    /// </summary>
    private void OnPlayFabError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
    }
}
