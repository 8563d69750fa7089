// Stand-in for the engine's (Unity's) terrain: TerrainData keeps a square heightmap of normalized
// heights (0..1 of size.y) indexed [z, x]; Terrain holds it; TerrainCollider answers rays and bounds
// from those heights.
namespace UnityEngine
{
    public partial class TerrainData : Object
    {
        private float[,] _heights = new float[1, 1];

        /// <summary>World size of the terrain: x and z span the grid, y is the height of a normalized 1.</summary>
        public Vector3 size = Vector3.one;

        /// <summary>Number of samples on each side; setting it clears the heights.</summary>
        public int heightmapResolution
        {
            get => _heights.GetLength(0);
            set => _heights = new float[value, value];
        }

        public float[,] GetHeights(int xBase, int yBase, int width, int height)
        {
            var result = new float[height, width];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    result[y, x] = _heights[yBase + y, xBase + x];
            return result;
        }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); y++)
                for (int x = 0; x < heights.GetLength(1); x++)
                    _heights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
        }

        /// <summary>Bilinear height (in world units above the terrain's base) at normalized coordinates x, y in 0..1.</summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            int last = _heights.GetLength(0) - 1;
            float fx = Mathf.Clamp01(x) * last, fy = Mathf.Clamp01(y) * last;
            int x0 = Mathf.Clamp((int)fx, 0, Mathf.Max(last - 1, 0)), y0 = Mathf.Clamp((int)fy, 0, Mathf.Max(last - 1, 0));
            int x1 = Mathf.Min(x0 + 1, last), y1 = Mathf.Min(y0 + 1, last);
            float u = fx - x0, v = fy - y0;
            float h = Mathf.LerpUnclamped(Mathf.LerpUnclamped(_heights[y0, x0], _heights[y0, x1], u),
                                          Mathf.LerpUnclamped(_heights[y1, x0], _heights[y1, x1], u), v);
            return h * size.y;
        }

        internal float MaxHeight()
        {
            float max = 0f;
            foreach (float h in _heights) max = Mathf.Max(max, h);
            return max * size.y;
        }
    }

    public partial class Terrain : Behaviour
    {
        public TerrainData terrainData;

        /// <summary>Applies pending changes to the drawn terrain; there is no drawing here.</summary>
        public void Flush() { }
    }

    public partial class TerrainCollider : Collider
    {
        public TerrainData terrainData;

        public override Bounds bounds
        {
            get
            {
                var b = new Bounds();
                b.SetMinMax(transform.position, transform.position + new Vector3(terrainData.size.x, terrainData.MaxHeight(), terrainData.size.z));
                return b;
            }
        }

        /// <summary>World height of the surface at x, z; false outside the terrain.</summary>
        internal bool SurfaceHeight(float x, float z, out float height)
        {
            Vector3 p = transform.position, s = terrainData.size;
            height = 0f;
            if (x < p.x || z < p.z || x > p.x + s.x || z > p.z + s.z) return false;
            height = p.y + terrainData.GetInterpolatedHeight((x - p.x) / s.x, (z - p.z) / s.z);
            return true;
        }

        /// <summary>Marches along the ray and returns the first place where it goes below the surface.</summary>
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            int res = Mathf.Max(terrainData.heightmapResolution - 1, 1);
            float step = Mathf.Min(terrainData.size.x, terrainData.size.z) / res * 0.25f;
            float previous = float.NaN, t0 = 0f;
            for (float t = 0f; t <= maxDistance + step; t += step)
            {
                float tc = Mathf.Min(t, maxDistance);
                Vector3 p = ray.GetPoint(tc);
                if (!SurfaceHeight(p.x, p.z, out float h)) { previous = float.NaN; t0 = tc; continue; }
                float above = p.y - h;
                if (above < 0f && previous >= 0f)
                {
                    float lo = t0, hi = tc;
                    for (int i = 0; i < 24; i++)
                    {
                        float mid = (lo + hi) * 0.5f;
                        Vector3 m = ray.GetPoint(mid);
                        SurfaceHeight(m.x, m.z, out float hm);
                        if (m.y - hm >= 0f) lo = mid; else hi = mid;
                    }
                    hitInfo = new RaycastHit { distance = lo, point = ray.GetPoint(lo) };
                    return true;
                }
                previous = above;
                t0 = tc;
                if (tc >= maxDistance) break;
            }
            return false;
        }
    }
}
