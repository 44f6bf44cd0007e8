/*
 * Loads the main menu scene by name when OnReturnToMenu is called.
 */
using UnityEngine.SceneManagement;

public class GameOverPanelController : UnityEngine.MonoBehaviour
{
    public void OnReturnToMenu()
    {
        SceneManager.LoadScene("L_MainMenu");
    }
}
