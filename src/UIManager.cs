using UnityEngine;

public class UIManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void RestartGame()
    {
        // Reloads the Main scene; GameManager.Start puts timeScale back to 1.
        Application.LoadLevel("Main");
    }
    public void ResumeGame()
    {
        // Clearing the pause is done by GameStateManager's playing event, not here.
        GameStateManager.instance.SetState(GameStates.PLAYING);
    }
    public void QuitGame()
    {
        Application.Quit();
    }
}
