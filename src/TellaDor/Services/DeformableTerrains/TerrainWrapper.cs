using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// The terrain's heights for DeformableTerrain: reads and writes the engine terrain's heightmap
    /// by sample (normalized 0..1 heights), keeps the heights it started with for Reset, and
    /// refreshes the collider and the terrain's LOD.
    /// </summary>
    [RequireComponent(typeof(Terrain))]
    [RequireComponent(typeof(TerrainCollider))]
    public class TerrainWrapper : MonoBehaviour
    {
        private Terrain _terrain;
        private TerrainCollider _collider;
        private float[,] _initialHeights;
        private float _colliderExtentsY;

        private TerrainData Data
        {
            get { return _terrain.terrainData; }
        }

        private void Awake()
        {
            _terrain = GetComponent<Terrain>();
            _collider = GetComponent<TerrainCollider>();
            int resolution = Data.heightmapResolution;
            _initialHeights = Data.GetHeights(0, 0, resolution, resolution);
        }

        public int GetWidthResolution()
        {
            return Data.heightmapResolution;
        }

        public int GetHeightResolution()
        {
            return Data.heightmapResolution;
        }

        public float GetSampleSizeX()
        {
            return Data.size.x / (Data.heightmapResolution - 1);
        }

        public float GetSampleSizeZ()
        {
            return Data.size.z / (Data.heightmapResolution - 1);
        }

        public float GetMaxHeight()
        {
            return Data.size.y;
        }

        public float GetHeight(int x, int z)
        {
            // The engine keeps heights as [z, x].
            return Data.GetHeights(x, z, 1, 1)[0, 0];
        }

        public void SetHeight(int x, int z, float height)
        {
            Data.SetHeights(x, z, new float[,] { { height } });
        }

        /// <summary>
        /// A copy of the heights indexed [x, z].
        /// </summary>
        public float[,] GetHeightsCopy()
        {
            int resolution = Data.heightmapResolution;
            float[,] heights = Data.GetHeights(0, 0, resolution, resolution);
            float[,] result = new float[resolution, resolution];
            for (int x = 0; x < resolution; x++)
            {
                for (int z = 0; z < resolution; z++)
                {
                    result[x, z] = heights[z, x];
                }
            }
            return result;
        }

        /// <summary>
        /// World box of the ground as it stands, up to its highest sample and the collider's extra height.
        /// </summary>
        public Bounds GetBounds()
        {
            Bounds bounds = _collider.bounds;
            bounds.max += new Vector3(0, _colliderExtentsY, 0);
            return bounds;
        }

        /// <summary>
        /// World box the ground can ever fill: up to the maximum height.
        /// </summary>
        public Bounds GetMaximumBounds()
        {
            Bounds bounds = new Bounds();
            bounds.SetMinMax(transform.position, transform.position + Data.size + new Vector3(0, _colliderExtentsY, 0));
            return bounds;
        }

        /// <summary>
        /// Hands the current heights to the collider, standing extentsY taller than the ground.
        /// </summary>
        public void UpdateCollider(float extentsY)
        {
            _colliderExtentsY = extentsY;
            _collider.terrainData = Data;
        }

        /// <summary>
        /// Puts back the heights the terrain had when it started.
        /// </summary>
        public void Reset()
        {
            Data.SetHeights(0, 0, _initialHeights);
        }

        public void UpdateLODandVegetation()
        {
            _terrain.Flush();
        }
    }
}
