/*
 * Falls at a fixed speed until it enters a trigger. It then adds an open-ended wave at its x and
 * z, slows to a fifth of its speed, and two seconds later retires the wave and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Marshmallow : MonoBehaviour
{
    private Rigidbody rigid;
    private int waveID;
    [SerializeField]
    private float speed = 667;

    public void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }
    public void Update()
    {
        rigid.velocity = Vector3.down * speed;//fall down until the collider is triggered
    }

    private void OnTriggerEnter(Collider _other)
    {
        // Removing the collider keeps the trigger from firing again, so each marshmallow adds one
        // wave.
        Destroy(GetComponent<Collider>());
        speed *= 0.2f;
        waveID = Main.Instance.WaveManager.Add(new Vector2(transform.localPosition.x, transform.localPosition.z), -1, 0.5f);
        StartCoroutine(Die());
    }

    IEnumerator Die()
    {
        yield return new WaitForSeconds(2);
        Main.Instance.WaveManager.KillById(waveID);
        Destroy(gameObject);
    }
}
