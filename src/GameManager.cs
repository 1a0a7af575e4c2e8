/*
 * Keeps the per-player round counters and reacts to game state changes. WinCounter scores a round
 * and, at the third, asks GameStateManager for the win state. The callbacks hooked up in Start
 * then freeze time and load the winner's scene, or show and hide the pause panel.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [SerializeField]
    private GameObject pause;

    [SerializeField]
    private Text marshmallowCounterText;
    [SerializeField]
    private Text cookieCounterText;

    private int cookieCounter;
    private int marshmallowCounter;
    private Player winningPlayer;

    
    /// <summary>
    /// Keeps the first instance as the shared one and destroys the game object of any later copy.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Subscribing in Start works because every Awake in the scene, including
        // GameStateManager's, has already set its instance.
        GameStateManager.instance.playing += Playing;
        GameStateManager.instance.win += WinGame;
        GameStateManager.instance.paused += PauseGame;

        pause.SetActive(false);
        Time.timeScale = 1f;

        marshmallowCounterText.text = 0.ToString();
        cookieCounterText.text = 0.ToString();
    }

    public void WinCounter(Player _player)
    {
        switch (_player)
        {
            case Player.NONE:
                break;
            case Player.MARSHMALLOW:
                ++marshmallowCounter;
                marshmallowCounterText.text = marshmallowCounter.ToString();
                // WinGame does not run here: GameStateManager fires win on its next Update, so the
                // scene switch comes a frame later.
                if (marshmallowCounter >=3)
                {
                    winningPlayer = Player.MARSHMALLOW;
                    GameStateManager.instance.SetState(GameStates.WIN);
                }
                break;
            case Player.COOKIE:
                ++cookieCounter;
                cookieCounterText.text = cookieCounter.ToString();
                if (cookieCounter >= 3)
                {
                    winningPlayer = Player.COOKIE;
                    GameStateManager.instance.SetState(GameStates.WIN);
                }
                break;
            default:
                break;
        }
    }

    private void WinGame()
    {
        Time.timeScale = 0f;
        switch (winningPlayer)
        {
            case Player.NONE:
                break;
            case Player.MARSHMALLOW:
                Application.LoadLevel("Win Marshmallow");
                break;
            case Player.COOKIE:
                Application.LoadLevel("Win Keks");
                break;
            default:
                break;
        }
    }
    private void PauseGame()
    {
        // Time.timeScale 0 stops scaled time, but Update still runs each frame, so a later state
        // change to PLAYING is still delivered and Playing restores the scale.
        Time.timeScale = 0;
        pause.SetActive(true);
    }
    private void Playing()
    {
        Time.timeScale = 1f;
        pause.SetActive(false);
    }
}
