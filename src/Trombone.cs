/*
 * Defines the Player enum and a goal that scores a round when hit by the matching player's tagged
 * object. Scoring ends the waves, and one second later the boats are reset and the waves
 * restarted. A 3 second cooldown then blocks further hits.
 */
using UnityEngine;
using System.Collections;

public enum Player
{
    NONE, 
    MARSHMALLOW, 
    COOKIE,
    COUNT
}

public class Trombone : MonoBehaviour
{
    [SerializeField]
    private Player player;

    private bool canCollide = true;
    private float collideCDTimer;
    private float collideCD = 3;

    /// <summary>
    /// Any collision, matching or not, starts the cooldown, because canCollide is cleared after the
    /// switch.
    /// </summary>
    private void OnCollisionEnter(Collision _other)
    {
        if(canCollide)
        {
            switch(player)
            {
                case Player.MARSHMALLOW:
                    if (_other.gameObject.tag == "Player1")
                    {
                        Debug.Log("Marshmallow Queen WINS!");
                        GameManager.instance.WinCounter(Player.MARSHMALLOW);
                        StartCoroutine(Restart());
                    }
                    break;
                case Player.COOKIE:
                    if (_other.gameObject.tag == "Player2")
                    {
                        Debug.Log("Cookiemonster WINS!");
                        GameManager.instance.WinCounter(Player.COOKIE);
                        StartCoroutine(Restart());
                    }
                    break;
                default:
                    break;
            }
            canCollide = false;
        }
    }

    /// <summary>
    /// End raises the water during the pause, and Restart lowers it again. Only the boats
    /// registered with Main are reset.
    /// </summary>
    IEnumerator Restart()
    {
        Main.Instance.WaveManager.End();
        yield return new WaitForSeconds(1);
        Main.Reset();
        Main.Instance.WaveManager.Restart();
    }

    public void OnEnable()
    {
    }

    private void Update()
    {
        if (canCollide == false)
        {
            collideCDTimer += Time.deltaTime;
            if (collideCDTimer >= collideCD)
            {
                collideCDTimer = 0f;
                canCollide = true;
            }

        }
    }
}
