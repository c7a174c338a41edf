/*
 * Reacts to login results: success loads the player, and a failure with RequestNotFound opens the
 * new-player scene, NickNameInputUI by default; other failure reasons do nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoginToSocialServer : MonoBehaviour
{
    public string sceneForNewPlayer = "NickNameInputUI";

    public bool useServer = false;

    void Start() { }

    private void OnPlayerLoggedIn()
    {
        Player.Load(null, null);
    }

    private void OnPlayerLoginFailed(PlayerRequestFailReason failedReason)
    {
        if (failedReason == PlayerRequestFailReason.RequestNotFound)
        {
            SceneManager.LoadScene(sceneForNewPlayer);
        }
    }
}
