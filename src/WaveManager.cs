/*
 * Simulates the water as a 70 by 70 height grid drawn as a circular mesh. Callers add emitters,
 * each a ripple spreading out from a centre, and get back an id for KillById. Update sums all
 * emitters per cell into heights and push directions, then writes the heights into the mesh;
 * GetForceAt reads those grids. End fades every emitter and raises the whole surface over two
 * seconds, and Restart lowers it again and clears the ended state.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveManager : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// This is the number of grid cells per side. DesiredWidth world units span all 70, so with the
    /// default 200 one cell is about 2.86 units.
    /// </summary>
    private const int length = 70;

    private float[,] heights;
    private Vector2[,] directions;

    float deltaTime;
    float updateDelta = .5f;

    float lifeTime;
    /// <summary>
    /// The lifeTime at which End or Restart was last called; -1 means the waves are running
    /// normally.
    /// </summary>
    float endTime = -1f;

    Mesh waveMesh;
    Vector3[] verticeList;
    public Material SurfaceMaterial;

    class Emitter
    {
        private Vector2 center;
        private float spawnTime;
        private float radius;

        private float unspawnTime = -1;

        public Emitter(Vector2 center, float lifeTime, float killTime, float radius)
        {
            this.center = center;
            this.spawnTime = lifeTime;
            this.unspawnTime = killTime;
            this.radius = radius;
        }

        public bool IsDying(float timeNow)
        {
            return unspawnTime >= 0;
        }

        public bool IsDead(float timeNow)
        {
            // An emitter is dead once more than 0.5 seconds have passed since its fade-out began.
            // By then ComputeHeightAt has already faded it to zero.
            return unspawnTime >= 0 && (timeNow - unspawnTime) / 0.5f > 1f;
        }

        public void Decease(float lifeTime)
        {
            unspawnTime = lifeTime;
        }

        public Vector2 ComputeDirectionAt(Vector2 checkPoint, float timeNow)
        {
            return (-center + checkPoint).normalized;
        }
        public float ComputeHeightAt(Vector2 checkPoint, float timeNow)
        {
            float height;

            // Radius scales both reach and timing: radius 1 reaches 20 grid cells, and its crests
            // move outward as push grows over 20 seconds.
            float lifeTime = 20 * radius;
            float l = lifeTime * lifeTime;
            float distanceSqr = (checkPoint - center).sqrMagnitude;
            float fadein = Mathf.Clamp01((timeNow - spawnTime) / 0.5f);

            //inverse w00t
            float wave = 1 - Mathf.Clamp01(distanceSqr / l);
            float push = Mathf.Clamp01((timeNow - spawnTime) / lifeTime) * 10;
            // Example with radius 1, 10 seconds after spawn: a cell 10 cells away has wave 1 -
            // 100/400 = 0.75 and push 5, so height is sin(5.75 * 1.5π) * 0.75, about 0.92 * 0.75 =
            // 0.69. Cells beyond 20 cells have wave 0 and stay flat.
            height = Mathf.Sin((wave + push) * Mathf.PI * 1.5f) * wave * fadein;

            if (unspawnTime >= 0)
            {
                float fadeOut = Mathf.Clamp01((timeNow - unspawnTime) / 0.5f);
                height *= (1 - fadeOut);
            }
            return height;
        }

    }
    Dictionary<int, Emitter> centers = new Dictionary<int, Emitter>();

    #endregion

    private System.Random random = new System.Random();
    [SerializeField]
    private float desiredWidth = 200;
    public float DesiredWidth { get { return desiredWidth; } }

    public bool IsEnded { get { return endTime >= 0f; } }

    private bool restart = false;

    public void Awake()
    {
        heights = new float[length, length];
        directions = new Vector2[length, length];

        for (int x = 0; x < length; x++)
        {
            for (int y = 0; y < length; y++)
            {
                heights[y, x] = 0;
                directions[y, x] = Vector2.zero;
            }
        }

        BuildMesh();
        SetMesh();
    }

    public void End()
    {
        if (endTime >= 0) { return; }

        endTime = lifeTime;
        restart = false;
    }

    public void Restart()
    {
        if (restart) { return; }

        endTime = lifeTime;
        restart = true;
    }

    internal Vector2 GetForceAt(Vector2 position, out float height)
    {
        // Converts a world position to grid cells: divide by DesiredWidth, scale to 70 cells and
        // shift by 35. So (0, 0) maps to cell 35, 35, and x = 100 maps to 70 before clamping.
        var local = position / DesiredWidth * length + Vector2.one * length / 2;

        int x = (int)local.x;
        int y = (int)local.y;

        int xx;
        int yy;
        // Cells outside the circle, or beyond the grid, read from the nearest cell on its rim.
        ClampOnCircle(x, y, out xx, out yy);

        var dir = directions[xx, yy];
        height = heights[xx, yy];

        return dir * height;
    }

    private void BuildMesh()
    {
        var cSize = DesiredWidth / length;

        // Create Vector3 vertices
        waveMesh = new Mesh();
        verticeList = new Vector3[length * length];
        List<Vector2> uvList = new List<Vector2>();

        List<int> triangleList = new List<int>();
        for (int y = 0; y < length; y++)
        {
            for (int x = 0; x < length; x++)
            {
                int newX, newY;
                // Pulls corner vertices onto the rim, so the flat square grid renders as a disc;
                // several vertices can share one position.
                ClampOnCircle(x, y, out newX, out newY);

                verticeList[x + y * length] = new Vector3(newX * cSize - (DesiredWidth / 2), 0, newY * cSize - (DesiredWidth / 2));
                uvList.Add(new Vector2(x, y));

                // The first row and column only add vertices; each later cell adds a quad made of
                // two triangles.
                if (x == 0 || y == 0) { continue; }

                triangleList.Add((length * (x - 1)) + y - 1); //start=> #l0, l1, l2#, #l2, l3, l0#, 
                triangleList.Add((length * x) + y - 1);
                triangleList.Add((length * x) + y);
                triangleList.Add((length * x) + y);
                triangleList.Add((length * (x - 1)) + y);
                triangleList.Add((length * (x - 1)) + y - 1); //end<=
            }
        }

        waveMesh.vertices = verticeList;
        waveMesh.uv = uvList.ToArray();
        waveMesh.triangles = triangleList.ToArray();

        MeshFilter mf = this.gameObject.GetComponent<MeshFilter>();
        mf.sharedMesh = waveMesh;

        MeshRenderer mr = this.gameObject.GetComponent<MeshRenderer>();
        mr.sharedMaterial = SurfaceMaterial;
    }

    public void Update()
    {
        float delta = Time.deltaTime;
        deltaTime += delta;
        lifeTime += delta;

        // lifeTime counts on every frame, so frames that skip the recomputation do not slow the
        // waves.
        if (deltaTime < updateDelta) { return; }

        deltaTime -= delta;

        // While ended, every emitter still alive is given a fade-out at the current time,
        // including ones added during the end.
        if (endTime >= 0f)
        {
            foreach (var emitter in centers)
            {
                if (!emitter.Value.IsDying(lifeTime))
                {
                    emitter.Value.Decease(lifeTime);
                }
            }
        }

        // Dead keys are gathered first because a Dictionary cannot be changed while it is being
        // enumerated.
        var toRemove = new List<int>();
        foreach (var emitter in centers)
        {
            if (emitter.Value.IsDead(lifeTime))
            {
                toRemove.Add(emitter.Key);
            }
        }
        foreach (var key in toRemove)
        {
            centers.Remove(key);
        }

        // After End, raise climbs from 0 to 3 over two seconds, for example 1.5 one second in.
        // After Restart the factor is inverted, so raise starts at 3 and drops below 1 about 1.33
        // seconds later.
        float factor = Mathf.Clamp01((lifeTime - endTime) / 2f);
        if (restart) { factor = 1 - factor; }
        float raise = endTime >= 0f ? factor * 3 : 0;

        // The restart ends once raise falls below 1, skipping the last frames of the lowering.
        if (endTime >= 0f && raise < 1 && restart)
        {
            endTime = -1f;
            restart = false;
            return;
        }

        for (int x = 0; x < length; x++)
        {
            for (int y = 0; y < length; y++)
            {
                Vector2 dir;
                // SetMesh multiplies heights by 5, so a full raise of 3 lifts the surface 15
                // units.
                heights[y, x] = ComputeHeightAt(y, x, lifeTime, out dir) + raise;
                directions[y, x] = dir;
            }
        }

        SetMesh();
    }

    private void SetMesh()
    {
        for (int y = 0; y < heights.GetLength(0); y++)
        {
            for (int x = 0; x < heights.GetLength(1); x++)
            {
                var h = heights[x, y] * 5;
                var old = verticeList[y * length + x];
                verticeList[y * length + x] = new Vector3(old.x, h, old.z);
            }
        }
        waveMesh.vertices = verticeList;
        waveMesh.RecalculateNormals();
    }
    public void KillById(int id)
    {
        Emitter emitter;
        if (centers.TryGetValue(id, out emitter))
        {
            // The emitter fades out over 0.5 seconds and Update removes it after that. An unknown
            // or already removed id is ignored.
            emitter.Decease(lifeTime);
        }
    }

    public void Reset()
    {
        centers.Clear();
    }

    private void ClampOnCircle(int xset, int yset, out int newX, out int newY)
    {
        var input = new Vector2(xset - length / 2, yset - length / 2);
        // Example: cell (0, 0) becomes offset (-35, -35), about 49.5 long. Clamping to length 35
        // gives about (-24.7, -24.7), which maps back to cell 10, 10.
        Vector2 result = Vector2.ClampMagnitude(input, length / 2);

        newX = (int)Mathf.Clamp(result.x + length / 2, 0, length-1);
        newY = (int)Mathf.Clamp(result.y + length / 2, 0, length - 1);
    }

    private float ComputeHeightAt(int x, int y, float lifeTime, out Vector2 direction)
    {
        float height = 0;
        direction = Vector2.zero;
        foreach (var kvp in centers)
        {
            Vector2 checkPoint = new Vector2(x, y);
            var spawnHeight = kvp.Value.ComputeHeightAt(checkPoint, lifeTime);
            height += spawnHeight;
            // Direction sums unit vectors pointing away from each centre, weighted only by
            // positive heights, so troughs add height but no push.
            direction += kvp.Value.ComputeDirectionAt(checkPoint, lifeTime) * Mathf.Max(0, spawnHeight);
        }
        return height;
    }

    /// <summary>
    /// creates a new water wave
    /// </summary>
    /// <param name="center">the center location in the range of DesiredWidth (assumes we always have a square plane)</param>
    /// <param name="killTime">the time until the wave stops. Set to negative to create the wave forever</param>
    /// <param name="radius">size scaling factor</param>
    public int Add(Vector2 center, float killTime = -1, float radius = 1)
    {
        int tag;
        // Draws random ids until one is unused, so a new id never matches a live emitter.
        do
        {
            tag = random.Next();
        }
        while (centers.ContainsKey(tag));

        var local = center / DesiredWidth * length + Vector2.one * length / 2;
        // killTime becomes an absolute fade-out time on the lifeTime clock: FoamHead's 3 becomes
        // now + 3. A negative value stores -1, so the emitter lives until KillById or End.
        centers.Add(tag, new Emitter(local, lifeTime, killTime < 0 ? -1 : lifeTime + killTime, radius));
        return tag;
    }

    public void OnDrawGizmosSelected()
    {
        var cSize = DesiredWidth / length;
        if (heights == null) { return; }
        for (int y = 0; y < heights.GetLength(0); y++)
        {
            for (int x = 0; x < heights.GetLength(1); x++)
            {
                var dir = directions[x, y] * 4;
                if (dir == Vector2.zero) { continue; }
                var a = new Vector3((x + transform.localPosition.x) * cSize - (DesiredWidth / 2), 5, (y + transform.localPosition.z) * cSize - (DesiredWidth / 2));
                var d = new Vector3(dir.x, 0, dir.y);
                Gizmos.color = Color.red;
                Gizmos.DrawRay(a, d);
                Gizmos.color = Color.green;
                Gizmos.DrawCube(a + d, Vector3.one * 0.2f);
            }
        }
    }

    public void OnDestroy()
    {
        // The mesh was created in code, so it is destroyed together with this component.
        Destroy(waveMesh);
    }
}
