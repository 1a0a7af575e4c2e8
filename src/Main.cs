/*
 * Gives scene-wide access to the WaveManager through a static instance and loads the Environment
 * scene additively. It keeps a static list of boats that Reset walks through. While the waves run,
 * it drops marshmallows above the water at a shrinking interval.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(WaveManager))]
public class Main : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null during any Awake.
    /// </summary>
    public WaveManager WaveManager { get; private set; }
    private static Main _instance;
    public static Main Instance
    {
        get { return _instance; }
    }

    [SerializeField]
    private GameObject MarshmallowTemplate;
    private float deltaTime;
    [SerializeField]
    private bool SpawnMallows = true;
    [SerializeField]
    private float decrease = 0.9999f;
    [SerializeField]
    private float cap = 1;
    [SerializeField]
    private float spawnDelay = 3;

    public void Awake()
    {
        _instance = this;

        SceneManager.LoadScene("Environment", LoadSceneMode.Additive);
    }

    public void Start()
    {
        WaveManager = GetComponent<WaveManager>();
    }

    private static List<BoatController> boats = new List<BoatController>();
    internal static void Register(BoatController boatController)
    {
        boats.Add(boatController);
    }
    internal static void UnRegister(BoatController boatController)
    {
        boats.Remove(boatController);
    }


    public static void Reset()
    {
        for (int i = 0; i < boats.Count; ++i)
        {
            boats[i].Reset();
        }
    }

    public void Update()
    {
        deltaTime += Time.deltaTime;

        if (!SpawnMallows) { return; }

        if (this.WaveManager.IsEnded) { return; }

        if (deltaTime > spawnDelay)
        {
            // Subtracting keeps the leftover time. Time also accumulates while spawning is
            // skipped, so afterwards one marshmallow drops per frame until the backlog falls below
            // the delay.
            deltaTime -= spawnDelay;

            var location = Random.insideUnitSphere;
            var width = WaveManager.DesiredWidth / 2;

            Instantiate(MarshmallowTemplate, WaveManager.transform.position + new Vector3(location.x * width, width * 4, location.z * width), Quaternion.identity);

            // With the defaults, the first drop comes after 3 seconds. min(1, 2.9997) then sets
            // the delay to 1, and each later drop multiplies it by 0.9999.
            spawnDelay = Mathf.Min(cap, spawnDelay * decrease);
        }
    }

}
