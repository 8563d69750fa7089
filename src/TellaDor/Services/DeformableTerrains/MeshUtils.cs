using System;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Geometry of the terrain surface, taken as straight from each sample to its neighbours, in the
    /// vertical plane (x along the ground, y up).
    /// </summary>
    public static class MeshUtils
    {
        /// <summary>
        /// The lowest height of a particle's bottom above the sample where a particle of that radius,
        /// centred over the sample, touches neither the sample's surface nor the surface rising to a
        /// neighbouring sample (0 when no neighbour is higher).
        /// </summary>
        public static float FindMinParticleHeightWithNoCollision(DeformableTerrain terrain, float radius, int sampleX, int sampleZ, int numSamplesX, int numSamplesZ)
        {
            return FindMinParticleHeightWithNoCollision((x, z) => terrain.GetHeight(x, z, false), terrain.SampleSizeX, terrain.SampleSizeZ,
                radius, sampleX, sampleZ, numSamplesX, numSamplesZ);
        }

        private static float FindMinParticleHeightWithNoCollision(Func<int, int, float> height, float sampleSizeX, float sampleSizeZ,
            float radius, int sampleX, int sampleZ, int numSamplesX, int numSamplesZ)
        {
            float sampleHeight = height(sampleX, sampleZ);
            float result = 0;
            for (int x = sampleX - 1; x <= sampleX + 1; x++)
            {
                for (int z = sampleZ - 1; z <= sampleZ + 1; z++)
                {
                    if ((x == sampleX && z == sampleZ) || x < 0 || z < 0 || x >= numSamplesX || z >= numSamplesZ)
                    {
                        continue;
                    }
                    float run = Mathf.Sqrt(Mathf.Pow((x - sampleX) * sampleSizeX, 2) + Mathf.Pow((z - sampleZ) * sampleSizeZ, 2));
                    Vector2 surface = new Vector2(run, height(x, z) - sampleHeight);
                    // Level or downhill neighbours leave the sample's own surface as the limit.
                    if (surface.y <= 0)
                    {
                        continue;
                    }
                    // The surface line moved out by the radius holds every centre that just touches it.
                    Vector2 touchingCentre = GetPerpendicularVector(surface) * radius;
                    float centreHeight = GetHeightOnVector(touchingCentre, surface, 0);
                    result = Mathf.Max(result, centreHeight - radius);
                }
            }
            return result;
        }

        /// <summary>
        /// The unit vector at a right angle to the given one, on its upper side.
        /// </summary>
        public static Vector2 GetPerpendicularVector(Vector2 vector)
        {
            Vector2 result = new Vector2(-vector.y, vector.x);
            if (result.y < 0)
            {
                result = -result;
            }
            return result.normalized;
        }

        /// <summary>
        /// Height at horizontal position x of the line through origin along direction.
        /// </summary>
        public static float GetHeightOnVector(Vector2 origin, Vector2 direction, float x)
        {
            return origin.y + (x - origin.x) * direction.y / direction.x;
        }

        public static void Test_GetPerpendicularVector()
        {
            Vector2 result = GetPerpendicularVector(new Vector2(2, 0));
            if (Vector2.Distance(result, new Vector2(0, 1)) > 1e-4f)
            {
                Debug.LogError("Test_GetPerpendicularVector failed: (2, 0) gave " + result);
            }
            result = GetPerpendicularVector(new Vector2(1, 1));
            if (Vector2.Distance(result, new Vector2(-0.70710677f, 0.70710677f)) > 1e-4f)
            {
                Debug.LogError("Test_GetPerpendicularVector failed: (1, 1) gave " + result);
            }
        }

        public static void Test_GetHeightOnVector()
        {
            float result = GetHeightOnVector(new Vector2(1, 1), new Vector2(2, 1), 5);
            if (Mathf.Abs(result - 3) > 1e-4f)
            {
                Debug.LogError("Test_GetHeightOnVector failed: expected 3, got " + result);
            }
        }

        public static void Test_FindMinParticleHeightWithNoCollision()
        {
            // 3 x 3 samples of size 1 and a particle of radius 0.5 over the centre.
            float[,] heights = new float[3, 3];
            float result = FindMinParticleHeightWithNoCollision((x, z) => heights[x, z], 1, 1, 0.5f, 1, 1, 3, 3);
            if (Mathf.Abs(result) > 1e-4f)
            {
                Debug.LogError("Test_FindMinParticleHeightWithNoCollision failed: flat ground gave " + result);
            }
            // A neighbour one unit higher is a 45 degree wall: the centre stands 0.5 * sqrt(2) over the sample.
            heights[2, 1] = 1;
            result = FindMinParticleHeightWithNoCollision((x, z) => heights[x, z], 1, 1, 0.5f, 1, 1, 3, 3);
            if (Mathf.Abs(result - 0.5f * (Mathf.Sqrt(2) - 1)) > 1e-4f)
            {
                Debug.LogError("Test_FindMinParticleHeightWithNoCollision failed: a 45 degree wall gave " + result);
            }
        }
    }
}
