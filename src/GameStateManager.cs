/*
 * Holds the game state and turns changes into callbacks. SetState only stores the new value;
 * Update compares it with the last state it acted on and calls the matching delegate once. Several
 * SetState calls in one frame therefore fire only for the final state, and setting a state back
 * before Update runs fires nothing.
 */
using UnityEngine;
public enum GameStates
{
    PLAYING,
    WIN,
    PAUSED
}
public class GameStateManager : MonoBehaviour
{        
    public static GameStateManager instance;

    [SerializeField]
    private GameStates currentState;
    private GameStates oldState;
    public delegate void GameStateDelegate();
    public GameStateDelegate playing;
    public GameStateDelegate win;
    public GameStateDelegate paused;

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
        // Start overrides the serialized value and syncs oldState, so no callback fires for the
        // opening state.
        currentState = GameStates.PLAYING;
        oldState = currentState;
    }

    // Update is called once per frame
    void Update()
    {
        if (currentState != oldState)
        {
            switch (currentState)
            {
                case GameStates.PLAYING:
                    if (playing != null)
                        playing();
                    break;
                case GameStates.WIN:
                    if (win != null)
                        win();
                    break;
                case GameStates.PAUSED:
                    if (paused != null)
                        paused();
                    break;
                default:
                    break;
            }
            oldState = currentState;
        }
    }

    public void SetState(GameStates _state)
    {
        currentState = _state;
    }
    public GameStates GetState()
    {
        return currentState;
    }
}
