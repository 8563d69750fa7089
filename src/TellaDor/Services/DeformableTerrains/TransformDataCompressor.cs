using UnityEngine;

namespace DeformableTerrainSystem
{
    /// <summary>
    /// Packs particle transforms for the network and unpacks them on the other station. Positions are
    /// kept as offsets of at most maxDistance from a corrector (a shared origin), in steps of
    /// maxDistance / 32767; rotations as their three smallest quaternion components in 10 bits each;
    /// sizes in steps of maxSize / 255. Timestamps go in steps of 1 / stepsPerSecond seconds.
    /// </summary>
    public class TransformDataCompressor
    {
        public struct RawTransformData
        {
            public short Id;
            public Vector3 position;
            public Quaternion rotation;
            public float scale;
        }

        public struct CompressedTransformsData
        {
            public short id;
            public byte corrector;
            public short x, y, z;
            public int rotation;
            public byte scale;
        }

        public struct PositionTransformDataCorrector
        {
            public Vector3 origin;
        }

        private const int RotationBits = 10;
        private const int RotationSteps = (1 << (RotationBits - 1)) - 1;
        private const float MaxSmallComponent = 0.70710678f;

        private readonly float _maxDistance;
        private readonly float _stepsPerSecond;
        private readonly float _maxSize;
        private readonly RawTransformData[] _processed;
        private float _processedTimestamp = float.MinValue;

        /// <summary>Transforms unpacked by the last ProcessTransformsData, in the order received.</summary>
        public RawTransformData[] ProcessedData => _processed;
        public int ProcessedCount { get; private set; }

        public TransformDataCompressor(float maxDistance, int maxParticles, float stepsPerSecond, float maxSize)
        {
            _maxDistance = maxDistance;
            _stepsPerSecond = stepsPerSecond;
            _maxSize = maxSize;
            _processed = new RawTransformData[maxParticles];
        }

        /// <summary>
        /// A particle takes the first corrector within maxDistance on every axis; when none is, its
        /// own position starts a new one.
        /// </summary>
        public void GetCompressedData(RawTransformData[] data, out CompressedTransformsData[] compressed,
            out PositionTransformDataCorrector[] corrector, out float timestamp)
        {
            var correctors = new System.Collections.Generic.List<PositionTransformDataCorrector>();
            compressed = new CompressedTransformsData[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                int c = correctors.FindIndex(k => IsInRange(data[i].position - k.origin));
                if (c < 0 && correctors.Count <= byte.MaxValue)
                {
                    correctors.Add(new PositionTransformDataCorrector { origin = data[i].position });
                    c = correctors.Count - 1;
                }
                else if (c < 0)
                {
                    c = 0;
                }

                Vector3 offset = data[i].position - correctors[c].origin;
                compressed[i] = new CompressedTransformsData
                {
                    id = data[i].Id,
                    corrector = (byte)c,
                    x = PackDistance(offset.x),
                    y = PackDistance(offset.y),
                    z = PackDistance(offset.z),
                    rotation = PackRotation(data[i].rotation),
                    scale = (byte)Mathf.RoundToInt(Mathf.Clamp01(data[i].scale / _maxSize) * byte.MaxValue)
                };
            }

            corrector = correctors.ToArray();
            timestamp = Mathf.Round(Time.time * _stepsPerSecond) / _stepsPerSecond;
        }

        /// <summary>
        /// Unpacks a frame into ProcessedData. A frame older than the last one processed is dropped.
        /// </summary>
        public void ProcessTransformsData(CompressedTransformsData[] compressed, PositionTransformDataCorrector[] corrector, float timestamp)
        {
            if (timestamp < _processedTimestamp)
            {
                return;
            }

            _processedTimestamp = timestamp;
            ProcessedCount = Mathf.Min(compressed.Length, _processed.Length);
            for (int i = 0; i < ProcessedCount; i++)
            {
                CompressedTransformsData d = compressed[i];
                _processed[i] = new RawTransformData
                {
                    Id = d.id,
                    position = corrector[d.corrector].origin + new Vector3(UnpackDistance(d.x), UnpackDistance(d.y), UnpackDistance(d.z)),
                    rotation = UnpackRotation(d.rotation),
                    scale = d.scale * _maxSize / byte.MaxValue
                };
            }
        }

        private bool IsInRange(Vector3 offset)
        {
            return Mathf.Abs(offset.x) <= _maxDistance && Mathf.Abs(offset.y) <= _maxDistance && Mathf.Abs(offset.z) <= _maxDistance;
        }

        private short PackDistance(float value)
        {
            return (short)Mathf.RoundToInt(Mathf.Clamp(value / _maxDistance, -1f, 1f) * short.MaxValue);
        }

        private float UnpackDistance(short value)
        {
            return value * _maxDistance / short.MaxValue;
        }

        /// <summary>
        /// Two bits name the largest component, which is left out and rebuilt from the other three;
        /// the quaternion is flipped so that it is positive.
        /// </summary>
        private static int PackRotation(Quaternion q)
        {
            float[] c = { q.x, q.y, q.z, q.w };
            int largest = 0;
            for (int i = 1; i < 4; i++)
            {
                if (Mathf.Abs(c[i]) > Mathf.Abs(c[largest]))
                {
                    largest = i;
                }
            }

            float sign = c[largest] < 0 ? -1f : 1f;
            int packed = largest;
            for (int i = 0; i < 4; i++)
            {
                if (i == largest)
                {
                    continue;
                }
                int step = Mathf.RoundToInt(Mathf.Clamp(sign * c[i] / MaxSmallComponent, -1f, 1f) * RotationSteps) + RotationSteps;
                packed = (packed << RotationBits) | step;
            }
            return packed;
        }

        private static Quaternion UnpackRotation(int packed)
        {
            float[] c = new float[4];
            int largest = (packed >> (3 * RotationBits)) & 3;
            float sum = 0f;
            for (int i = 3, shift = 0; i >= 0; i--)
            {
                if (i == largest)
                {
                    continue;
                }
                int step = (packed >> shift) & ((1 << RotationBits) - 1);
                c[i] = (step - RotationSteps) * MaxSmallComponent / RotationSteps;
                sum += c[i] * c[i];
                shift += RotationBits;
            }
            c[largest] = Mathf.Sqrt(Mathf.Max(0f, 1f - sum));
            return new Quaternion(c[0], c[1], c[2], c[3]);
        }
    }
}
