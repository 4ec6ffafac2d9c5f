/*
 * Switches the scene between normal play and a mini-game by toggling three cameras and the
 * interface, and records the mode in isMiniGamePlaying.
 */
using UnityEngine;

public class MiniGamesManager : MonoBehaviour
{
    [SerializeField]
    private GameObject miniGameCamera;

    [SerializeField]
    private GameObject gameCamera;

    [SerializeField]
    private GameObject uiRootCamera;

    [HideInInspector]
    public bool isMiniGamePlaying;

    private static MiniGamesManager _instance;

    public static MiniGamesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Found on first access and then cached.
                _instance = FindObjectOfType<MiniGamesManager>().GetComponent<MiniGamesManager>();
            }
            return _instance;
        }
    }

    public void StartMiniGame()
    {
        // ExitFromMiniGame reverses each step; here the mini-game camera replaces both the game
        // and UI root cameras, and the interface is hidden.
        isMiniGamePlaying = true;
        miniGameCamera.SetActive(true);
        gameCamera.SetActive(false);
        uiRootCamera.SetActive(false);
        InterfaceManager.instance.SwitchInterface(InterfaceState.None);
    }

    public void ExitFromMiniGame()
    {
        isMiniGamePlaying = false;
        miniGameCamera.SetActive(false);
        gameCamera.SetActive(true);
        uiRootCamera.SetActive(true);
        InterfaceManager.instance.SwitchInterface(InterfaceState.Full);
    }
}
