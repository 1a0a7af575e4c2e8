/*
 * Runs one player's foam head: a pressure gauge drained while foaming and refilled while idle, a
 * dial that shows it, and a wave emitter. Input code calls PutFHInCoffeMakeWaves each frame the
 * foam key is held and clears MakingWaves otherwise. Switching that flag to true starts the
 * WaveEmitter coroutine, which feeds waves to the WaveManager until the flag is cleared.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class FoamHead : MonoBehaviour
{
    public float speed = 25;
    [SerializeField]
    private float maxPressure = 20f;
    [SerializeField]
    private float pressureDecrease = 0.2f;
    [SerializeField]
    private float pressureIncrease = 0.1f;
    /// <summary>
    /// Start sets this to maxPressure. With the defaults, each foaming call drains 0.2 and each
    /// idle frame refills 0.1, so a full tank lasts 100 calls.
    /// </summary>
    private float pressure = 20f;

    private float pressureMaxRot = 225f;
    private float pressureMinRot = 135f;

    [SerializeField]
    private GameObject pressurePointer;
    private float finalRot;

    [HideInInspector]
    public bool canUseFoam = true;

    private bool makingWaves;
    private Rigidbody rigidBody;
    public bool MakingWaves
    {
        get { return makingWaves; }
        set
        {
            if (makingWaves == value) { return; }

            makingWaves = value;
            if (makingWaves)
            {
                // The last emitter is stopped, so that it neither adds waves beside the new one nor
                // stops its sound at the end of its fade-out.
                if (waveEmitter != null) { StopCoroutine(waveEmitter); }
                waveEmitter = StartCoroutine(WaveEmitter());
            }
        }
    }

    private Coroutine waveEmitter;

    private AudioSource sound;
    private ParticleSystem steam;
    public void Awake()
    {
        sound = GetComponent<AudioSource>();
        steam = transform.GetComponentInChildren<ParticleSystem>();
    }


    void Start()
    {
        pressure = maxPressure;
        rigidBody = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (GameStateManager.instance.GetState() == GameStates.PLAYING)//if game is on
        {
            if (pressure < maxPressure && MakingWaves == false)
            {
                pressure += pressureIncrease;
            }
            // After running dry, foaming stays locked until pressure climbs back to half of
            // maxPressure. With the defaults that is 10, about 100 idle frames from empty.
            if (canUseFoam == false && pressure >= maxPressure / 2)
            {
                canUseFoam = true;
            }

            //arrow
            if (pressure >= 10f)
            {
                float pres = pressure - 10;
                // The dial angle is measured from the mark for pressure 10. Pressure 20 gives 360
                // - 10 * 12 = 240 degrees and 10 gives 360. Pressure 0 takes the other branch and
                // gives 120, so the pointer sweeps 120 degrees to either side of zero.
                finalRot = 360 - pres * 12f;
            }
            else
            {
                float pres = 10f - pressure;
                finalRot = pres * 12f;
            }
            pressurePointer.transform.localEulerAngles = new Vector3(pressurePointer.transform.localEulerAngles.x, pressurePointer.transform.localEulerAngles.y, finalRot);
        }
    }

    public void PutFHInCoffeMakeWaves()
    {
        if (pressure > 0 && canUseFoam == true )
        {
            pressure -= pressureDecrease;
            MakingWaves = true;
        }
        else
        {
            MakingWaves = false;
            canUseFoam = false;
        }
    }

    private int waveID;
    private System.Collections.IEnumerator WaveEmitter()
    {
        var wait = new WaitForSeconds(0.5f);

        var waitShort = new WaitForSeconds(0.05f);

        float duration = 0.1f;
        sound.volume = 0;
        sound.Play();
        steam.Play();
        // DateTime.Now is wall-clock time, so the 0.1 second fade ignores Time.timeScale, while
        // the 0.05 second waits between volume steps use scaled time.
        var startTime = System.DateTime.Now;
        while ((System.DateTime.Now - startTime).TotalSeconds < duration)
        {
            float progress = (float)(System.DateTime.Now - startTime).TotalSeconds / duration;
            sound.volume = Mathf.Clamp01(progress);
            yield return waitShort;
        }

        sound.volume = 1;

        // Each pass adds a wave of radius 1 at this object's local x and z, which the WaveManager
        // fades out after 3 seconds. The flag is rechecked only after each 0.5 second wait, so the
        // fade-out starts up to half a second after foaming stops.
        while (makingWaves)
        {
            waveID = Main.Instance.WaveManager.Add(new Vector2(transform.localPosition.x, transform.localPosition.z), 3, 1);
            yield return wait;
        }

        steam.Stop();

        //and fade out
        startTime = System.DateTime.Now;
        while ((System.DateTime.Now - startTime).TotalSeconds < duration)
        {
            float progress = (float)(System.DateTime.Now - startTime).TotalSeconds / duration;
            sound.volume = Mathf.Clamp01(1 - progress);
            yield return waitShort;
        }
        sound.Stop();
        sound.volume = 0;
    }

    public void Move(float _x, float _z)
    {
        // Speed is in units per second at full input, whatever the frame rate.
        rigidBody.velocity = new Vector3(_x * speed, 0, _z * speed);
    }
}
