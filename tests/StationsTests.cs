using DeformableTerrainSystem;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StationsTests
    {
        [Fact]
        public void Compressor_RoundTripsWithinItsPrecision_AndStartsACorrectorForFarParticles()
        {
            EngineLoop.Reset();
            var sender = new TransformDataCompressor(30f, 8, 10f, 0.2f);
            var receiver = new TransformDataCompressor(30f, 8, 10f, 0.2f);
            var raw = new[]
            {
                new TransformDataCompressor.RawTransformData { Id = 3, position = new Vector3(100.123f, -5.5f, 42.01f), rotation = Quaternion.Euler(10f, 250f, -35f), scale = 0.13f },
                new TransformDataCompressor.RawTransformData { Id = 7, position = new Vector3(129.9f, 20f, 12.5f), rotation = Quaternion.Euler(-80f, 5f, 170f), scale = 0.2f },
                new TransformDataCompressor.RawTransformData { Id = 9, position = new Vector3(-300f, 0f, 0f), rotation = Quaternion.identity, scale = 0.05f },
            };
            EngineLoop.Run(1.23f, 0.01f);

            sender.GetCompressedData(raw, out var packed, out var correctors, out float time);
            receiver.ProcessTransformsData(packed, correctors, time);

            Assert.Equal(2, correctors.Length);
            Assert.Equal(1.2f, time, 3);
            Assert.Equal(3, receiver.ProcessedCount);
            for (int i = 0; i < raw.Length; i++)
            {
                var got = receiver.ProcessedData[i];
                Assert.Equal(raw[i].Id, got.Id);
                Assert.True((got.position - raw[i].position).magnitude < 30f / short.MaxValue, $"position {i}");
                Assert.True(Quaternion.Angle(got.rotation, raw[i].rotation) < 0.5f, $"rotation {i}");
                Assert.Equal(raw[i].scale, got.scale, 3);
            }

            // A frame older than the last one processed is dropped.
            sender.GetCompressedData(new TransformDataCompressor.RawTransformData[0], out packed, out correctors, out _);
            receiver.ProcessTransformsData(packed, correctors, time - 0.1f);
            Assert.Equal(3, receiver.ProcessedCount);
        }
    }
}
