/*
 * Reads both players' keys and axes each frame while the game is playing and drives their
 * FoamHeads through foaming and Move. Escape pauses the game in any state.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoBehaviour
{    
    public static InputManager instance;

    [SerializeField]
    private FoamHead p1;

    [SerializeField]
    private FoamHead p2;
    public float p1X;
    public float p1Z;
    public float p2X;
    public float p2Z;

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

    private void Update()
    {
        if (GameStateManager.instance.GetState() == GameStates.PLAYING)
        {
            PlayerOneInput();
            PlayerTwoInput();

            // Horizontal input moves along world z, negated, and vertical input moves along world
            // x, so Move receives the vertical axis first.
            p1Z = Input.GetAxis("Player1Horizontal");
            p1X = Input.GetAxis("Player1Vertical");
            p1.Move(p1X, -p1Z);
            p2Z = Input.GetAxis("Player2Horizontal");
            p2X = Input.GetAxis("Player2Vertical");
            p2.Move(p2X, -p2Z);
        }
        // GetKey is true on every frame the key is held, and each of those frames just stores
        // PAUSED again.
        if (Input.GetKey(KeyCode.Escape))
        {
            GameStateManager.instance.SetState(GameStates.PAUSED);
        }
    }

    private void PlayerOneInput()
    {
        if (Input.GetKey(KeyCode.Space)) p1.PutFHInCoffeMakeWaves();
        else p1.MakingWaves = false;
    }

    private void PlayerTwoInput()
    {
        if (Input.GetKey(KeyCode.Minus)) p2.PutFHInCoffeMakeWaves();
        else p2.MakingWaves = false;
    }
}
