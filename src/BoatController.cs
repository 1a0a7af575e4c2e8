using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BoatController : MonoBehaviour
{
    [SerializeField]
    private float strength = 20f;

    private Rigidbody rigidBody;
    private Vector3 startPosition;

    public void Awake()
    {
        // Main keeps the boats in a static list, so each boat unregisters itself in OnDestroy.
        Main.Register(this);
    }

    void Start()
    {
        rigidBody = GetComponent<Rigidbody>();
        startPosition = transform.localPosition;
    }

    void Update()
    {
        float height;
        var force = Main.Instance.WaveManager.GetForceAt(new Vector2(transform.localPosition.x, transform.localPosition.z), out height);
        // While the water is ended the round is over: as Main holds back the marshmallows, the
        // boats hold still and only ride the surface up and down.
        if (Main.Instance.WaveManager.IsEnded) { force = Vector2.zero; }
        rigidBody.velocity = new Vector3(force.x * strength, 0, force.y * strength);
        // Heights are scaled by 5, as WaveManager.SetMesh scales the surface.
        transform.localPosition = new Vector3(transform.localPosition.x, height * 5, transform.localPosition.z);
    }

    public void Reset()
    {
        transform.localPosition = startPosition;
        rigidBody.velocity = Vector3.zero;
    }

    public void OnDestroy()
    {
        Main.UnRegister(this);
    }
}
