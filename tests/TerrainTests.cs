/*
 * Exercises one DeformableTerrain together with the Manager, its solver and its emitter. Build
 * creates fresh objects and resets EngineLoop and the debug log. Tests then add any tools or debug
 * components, and Start adds FakeService and runs one frame so everything is registered. Frames
 * steps the engine loop, then the solver. The cases cover cutting, merging particles back,
 * interpolation, erosion, compaction, the particle detector, debug tools, and the helper rules the
 * jobs rest on: sample flags, offsets, modified-sample packing, sorting and bilinear lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Obi;
using TellaDor.Services.DeformableTerrains;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A 4 x 4 m terrain of 17 x 17 samples (0.25 m, so particles of radius 0.125), 4 m tall, ground at
    /// 1 m; the Manager with its solver and emitter; FakeService registering them at the first frame.
    /// </summary>
    public class TerrainTests
    {
        private const float Dt = 0.02f;
        /// <summary>
        /// The area of one sample cell, 0.25 × 0.25 m. Heights times this give volumes.
        /// </summary>
        private const float Area = 0.0625f;

        private DeformableTerrain _terrain;
        private Manager _manager;
        private ObiSolver _solver;
        private ObiEmitter _emitter;

        private void Build()
        {
            EngineLoop.Reset();
            Debug.Console = false;
            // Cleared so that later asserts on the log see only this test's messages.
            Debug.Messages.Clear();
            var data = new TerrainData { heightmapResolution = 17, size = new Vector3(4, 4, 4) };
            var heights = new float[17, 17];
            for (int z = 0; z < 17; z++)
                for (int x = 0; x < 17; x++)
                    heights[z, x] = 0.25f;
            data.SetHeights(0, 0, heights);
            var ground = new GameObject("Ground");
            _terrain = ground.AddComponent<DeformableTerrain>();
            ground.GetComponent<Terrain>().terrainData = data;
            ground.GetComponent<TerrainCollider>().terrainData = data;
            var managerObject = new GameObject("Manager");
            _manager = managerObject.AddComponent<Manager>();
            _solver = managerObject.GetComponent<ObiSolver>();
            _emitter = managerObject.GetComponent<ObiEmitter>();
            // Caps the solver at 200 particles.
            _solver.maxParticles = 200;
            _emitter.EmitterMaterial = ScriptableObject.CreateInstance<ObiEmitterMaterial>();
        }

        /// <summary>
        /// Tests create tools and debug components before calling this, so they exist at the
        /// registration frame.
        /// </summary>
        private void Start()
        {
            new GameObject("Service").AddComponent<FakeService>();
            Frames(1);
        }

        private void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                EngineLoop.Step(Dt);
                _solver.Step(Dt);
            }
        }

        private static TerrainModifier Tool(Vector3 position, Vector3 size, TerrainModifier.Type type, Vector3 velocity)
        {
            var tool = new GameObject(type.ToString());
            tool.transform.position = position;
            var box = tool.AddComponent<BoxCollider>();
            box.size = size;
            // Only blades are triggers. A compactor is a solid box, so it can take part in
            // collisions.
            box.isTrigger = type == TerrainModifier.Type.BLADE;
            tool.AddComponent<Rigidbody>().velocity = velocity;
            var modifier = tool.AddComponent<TerrainModifier>();
            modifier.ModifierType = type;
            modifier.cutAxis = TerrainModifier.Axis.Z;
            return modifier;
        }

        /// <summary>
        /// With false the height comes back in metres, so the ground reads 1.
        /// </summary>
        private float Height(int x, int z) => _terrain.GetHeight(x, z, false);

        private float TargetSum()
        {
            float sum = 0;
            foreach (float h in _terrain.GetTargetHeights()) sum += h;
            // Target heights are in the 0 to 1 scale, so they are scaled by MaxSizeY before
            // multiplying by the cell area. At the start, 289 samples × 0.25 × 4 m × 0.0625 m²
            // gives 18.0625 m³.
            return sum * _terrain.MaxSizeY * Area;
        }

        [Fact]
        public void Registration_GivesTheTerrainAnIdAndItsGrid_AndTheModifierTheManager()
        {
            Build();
            // The blade is placed at 3 m, well clear of the ground, yet it is still expected to be
            // initialised.
            var blade = Tool(new Vector3(2, 3, 2), new Vector3(1, 0.5f, 0.1f), TerrainModifier.Type.BLADE, Vector3.zero);
            Start();

            Assert.True(_terrain.IsInitialized);
            Assert.Same(_terrain, _manager.GetTerrain(0));
            // 17 samples over 4 m gives a spacing of 4 / 16 = 0.25 m.
            Assert.Equal((17, 17, 0.25f, 4f), (_terrain.NumSamplesX, _terrain.NumSamplesZ, _terrain.SampleSizeX, _terrain.MaxSizeY));
            Assert.True(blade.IsInitialized);
        }

        [Theory]
        [InlineData(1f, 2f, 8, true)]
        [InlineData(-1f, 2f, 8, false)]
        [InlineData(1f, 3.75f, 16, true)] // over the terrain's last row of samples
        public void Cut_BladeMovingAlongItsCutDirectionLowersTheSamplesAndEmitsTheirColumns(float speed, float bladeX, int sampleX, bool cuts)
        {
            Build();
            // Merge off, so cut material stays as particles to be counted.
            _terrain.enableMerge = false;
            // The blade box spans 0.5 to 1 m in height, so a cut leaves samples at 0.5 m. Fifty
            // steps of 0.02 m move it from z 1 to 2, across row 6 at 1.5 m. At x 2 it covers
            // sample 8; at x 3.75 its 1 m width reaches the edge sample 16 at 4 m.
            var blade = Tool(new Vector3(bladeX, 0.75f, 1), new Vector3(1, 0.5f, 0.1f), TerrainModifier.Type.BLADE, new Vector3(0, 0, speed));
            Start();
            for (int i = 0; i < 50; i++)
            {
                blade.transform.position += new Vector3(0, 0, 0.02f);
                Frames(1);
            }

            int cutSamples = 0;
            for (int x = 0; x < 17; x++)
                for (int z = 0; z < 17; z++)
                    if (Height(x, z) < 0.99f) cutSamples++;
            Assert.Equal(cuts, cutSamples > 0);
            Assert.Equal(cuts ? 0.5f : 1f, Height(sampleX, 6), 3);
            // 0.5 m columns of 0.25 m particles: two each, emitted by the solver steps.
            Assert.Equal(2 * cutSamples, _emitter.ActiveParticles);
        }

        [Fact]
        public void Merge_RestingParticleGivesItsVolumeBackAsABumpAndShrinksAway()
        {
            Build();
            Start();
            float before = TargetSum();
            // A 0.25 m column at sample (8, 8) is one particle, emitted on the next frame.
            _terrain.CreateParticleColumn(_manager._pendingParticlesData, 8, 8, 0.25f, false);
            Frames(1);
            Assert.Equal(1, _emitter.ActiveParticles);

            Frames(2);
            // Two frames later the particle's volume, 0.0625 × 0.25 = 0.015625 m³, is back in the
            // target heights as a bump that peaks at the sample and lifts its neighbour above 1 m.
            Assert.Equal(Area * 0.25f, TargetSum() - before, 3);
            Assert.True(_terrain.GetTargetHeight(8, 8, false) > _terrain.GetTargetHeight(9, 8, false));
            Assert.True(_terrain.GetTargetHeight(9, 8, false) > 1f);

            // After 100 more frames the particle is gone and the sample's height has caught up
            // with its target.
            Frames(100);
            Assert.Equal(0, _emitter.ActiveParticles);
            Assert.Equal(_terrain.GetTargetHeight(8, 8, false), Height(8, 8), 4);
        }

        [Fact]
        public void Merge_SampleUnderAModifierTakesNothing()
        {
            Build();
            // The box spans 1.5 to 2 m in height over sample (8, 8) at (2, 2). The particle stays
            // active and the target volume does not change.
            Tool(new Vector3(2, 1.75f, 2), new Vector3(1, 0.5f, 1), TerrainModifier.Type.BLADE, Vector3.zero);
            Start();
            float before = TargetSum();
            _terrain.CreateParticleColumn(_manager._pendingParticlesData, 8, 8, 0.25f, false);
            Frames(20);

            Assert.Equal(before, TargetSum(), 4);
            Assert.Equal(1, _emitter.ActiveParticles);
        }

        [Fact]
        public void Merge_UnregisteredTerrainTakesNothing()
        {
            Build();
            Start();
            // Unregistered after Start, so the particle is still emitted but its volume is never
            // merged.
            _manager.UnregisterTerrain(_terrain);
            float before = TargetSum();
            _terrain.CreateParticleColumn(_manager._pendingParticlesData, 8, 8, 0.25f, false);
            Frames(3);

            Assert.Equal(before, TargetSum(), 4);
            Assert.Equal(1, _emitter.ActiveParticles);
        }

        [Fact]
        public void Interpolation_MovesHeightTowardTheTargetAtInterpolationSpeed()
        {
            Build();
            Start();
            // Erosion off, so only interpolation moves the sample. After one frame the height is
            // 0.25 + interpolationSpeed × 0.02, and within 100 frames it reaches 0.5 and the
            // Interpolating flag clears.
            _terrain.enableErosion = false;
            _terrain.SetTargetHeight(8, 8, 0.5f);
            Frames(1);
            Assert.Equal(0.25f + _terrain.interpolationSpeed * Dt, _terrain.GetHeight(8, 8), 5);

            Frames(100);
            Assert.Equal(0.5f, _terrain.GetHeight(8, 8), 5);
            Assert.False(_terrain.GetSampleStatus(8, 8, DeformableTerrain.SampleStatus.Interpolating));
        }

        [Theory]
        [InlineData(2f, true)]    // 1 m over 0.25 m: 76 degrees
        [InlineData(1.2f, false)] // 0.2 m over 0.25 m: 39 degrees
        public void Erosion_SteepSampleGivesMaterialToItsDownhillNeighbours(float height, bool erodes)
        {
            Build();
            Start();
            // The wait is shortened so that 10 frames, 0.2 s, are enough.
            _terrain.erosionWaitTime = 0.1f;
            _terrain.SetHeight(8, 8, height, false);
            // Resets the target to the height just set.
            _terrain.ResetTargetHeight(8, 8);
            float before = TargetSum();
            Frames(10);

            Assert.Equal(erodes, _terrain.GetTargetHeight(8, 8, false) < height - 0.01f);
            // Material moves downhill, including to the diagonal (9, 9). The total volume is
            // unchanged to 4 decimals.
            Assert.Equal(erodes, _terrain.GetTargetHeight(9, 9, false) > 1.001f);
            Assert.Equal(before, TargetSum(), 4);
        }

        [Fact]
        public void Compaction_CompactorPressingDownLowersTheSamplesAndTheirVoidRatio()
        {
            Build();
            // The box bottom sits at 1 m, on the ground, and the body moves down at 0.5 m/s.
            var roller = Tool(new Vector3(2, 1.2f, 2), new Vector3(1, 0.4f, 1), TerrainModifier.Type.COMPACTOR, new Vector3(0, -0.5f, 0));
            Start();
            var contact = new ContactPoint { point = new Vector3(2, 1, 2), normal = Vector3.down };
            var collision = new Collision { collider = roller.GetComponent<Collider>(), contacts = new[] { contact } };
            // The collision is delivered directly, with one contact at (2, 1, 2), which is sample
            // (8, 8).
            _terrain.SendMessage("OnCollisionStay", collision);

            // The compactor is a private field, read through reflection to check void ratios.
            // Sample (10, 8) was not touched and keeps initialVoidRatio.
            var compactor = (Compactor)typeof(DeformableTerrain).GetField("_compactor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_terrain);
            Assert.True(Height(8, 8) < 0.999f);
            Assert.True(compactor.GetCompactionRatio(8, 8) < _terrain.initialVoidRatio);
            Assert.Equal(_terrain.initialVoidRatio, compactor.GetCompactionRatio(10, 8));

            // Pressing on squeezes out at most the voids: half of the 1 m column.
            for (int i = 0; i < 300; i++) _terrain.SendMessage("OnCollisionStay", collision);
            Assert.InRange(Height(8, 8), 0.5f, 0.9f);

            // A roller touching 121 samples in one call presses every one of them.
            collision.contacts = Enumerable.Range(0, 121).Select(i => new ContactPoint { point = new Vector3(0.5f + i % 11 * 0.25f, 1, 0.5f + i / 11 * 0.25f), normal = Vector3.down }).ToArray();
            _terrain.SendMessage("OnCollisionStay", collision);
            Assert.True(Height(2, 2) < 0.999f && Height(12, 12) < 0.999f);
        }

        [Fact]
        public void ParticleDetector_ReportsTheMassOfParticlesInsideAndDestroysThem()
        {
            Build();
            var detectorObject = new GameObject("Detector");
            // The detector sits over sample (8, 8), 0.5 m above the ground.
            detectorObject.transform.position = new Vector3(2, 1.5f, 2);
            var detector = detectorObject.AddComponent<ParticleDetector>();
            detectorObject.GetComponent<BoxCollider>().isTrigger = true;
            detector.gatherVolume = true;
            detector.destroyParticlesOnContact = true;
            float mass = 0;
            // Keeps the last value reported.
            detector.OnMassVariation += m => mass = m;
            Start();
            // A 0.5 m column is two particles of radius 0.125.
            _terrain.CreateParticleColumn(_manager._pendingParticlesData, 8, 8, 0.5f, false, 0.2f);
            Frames(2);

            // The expected mass is the volume of two such spheres, 2 × 4/3 π × 0.125³ ≈ 0.01636.
            Assert.Equal(2 * 4f / 3f * Mathf.PI * Mathf.Pow(0.125f, 3), mass, 5);
            Assert.Equal(0, _emitter.ActiveParticles);
        }

        /// <summary>
        /// Selects an action, runs it, then plays one frame.
        /// </summary>
        private void Act(DebugUtils debug, DebugUtils.ActionType action)
        {
            debug.actionToPerform = action;
            debug.ExecuteSelectedAction();
            Frames(1);
        }

        [Fact]
        public void DebugUtils_ActionsChangeTheTerrainAndEmitParticles_AndItPrintsTheVolume()
        {
            Build();
            var debug = _terrain.gameObject.AddComponent<DebugUtils>();
            debug.PrintTerrainTotalVolume = true;
            // With 0.02 s frames the volume is printed about every third frame. The three frames
            // at the end make sure a print follows the last change.
            debug.PrintUpdateTime = 0.05f;
            Start();
            debug.CurrentSampleX = 8;
            debug.CurrentSampleZ = 8;
            debug.Height = 2f;

            // SET_HEIGHT sets the sample to 2 m, SET_HEIGHT_OFFSET adds another 2 m to reach 4 m,
            // and SET_TARGET_HEIGHT sets only the target to 2 m.
            Act(debug, DebugUtils.ActionType.SET_HEIGHT);
            Assert.Equal(2f, Height(8, 8), 4);
            Act(debug, DebugUtils.ActionType.SET_HEIGHT_OFFSET);
            Assert.Equal(4f, Height(8, 8), 4);
            Act(debug, DebugUtils.ActionType.SET_TARGET_HEIGHT);
            Assert.Equal(2f, _terrain.GetTargetHeight(8, 8, false), 4);

            _terrain.enableMerge = false;
            // Merge is turned off before the cut so the material stays as particles. The sample
            // drops to 0, and a frame later at least 12 particles are active.
            Act(debug, DebugUtils.ActionType.CUT);
            Assert.Equal(0f, Height(8, 8), 4);
            Frames(1);
            Assert.True(_emitter.ActiveParticles >= 12);

            Act(debug, DebugUtils.ActionType.RUN_UNIT_TESTS);
            Assert.Contains(Debug.Messages, m => m.message.Contains("RUNNING UNIT TESTS"));
            Assert.DoesNotContain(Debug.Messages, m => m.type == LogType.Error);

            Frames(3);
            float volume = 0;
            for (int x = 0; x < 17; x++)
                for (int z = 0; z < 17; z++)
                    volume += Height(x, z) * Area;
            // The last plain log line must be the volume printed as a string: every sample's
            // height in metres times the cell area.
            Assert.Equal(volume.ToString(), Debug.Messages.Last(m => m.type == LogType.Log).message);
        }

        [Fact]
        public void ObiColliderDebugger_DrawsTheSolidBoxOfTheLastContacts()
        {
            Build();
            var debugger = _manager.gameObject.AddComponent<ObiColliderDebugger>();
            var box = new GameObject("Box");
            box.transform.position = new Vector3(2, 1.1f, 2);
            // The box centre is at 1.1 m with a 0.2 m height, so it rests on the 1 m ground over
            // sample (8, 8), where one particle is emitted.
            box.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.2f, 0.5f);
            box.AddComponent<ObiCollider>();
            Start();
            _terrain.enableMerge = false;
            _terrain.CreateParticleColumn(_manager._pendingParticlesData, 8, 8, 0.25f, false);
            Frames(1);

            // Cleared so that the single cube drawn can only come from this call.
            Gizmos.Cubes.Clear();
            debugger.SendMessage("OnDrawGizmos");
            Assert.Equal(new Vector3(2, 1.1f, 2), Gizmos.Cubes.Single().center);
        }

        // --- rules the jobs rest on ---

        [Fact]
        public void SampleFlags_ClearingAnUnsetFlagLeavesItClear_AndATargetAtTheCurrentHeightDoesNotInterpolate()
        {
            Build();
            Start();
            _terrain.enableErosion = false;
            // Clearing a flag that was never set must leave it clear.
            _terrain.SetSampleStatus(3, 3, DeformableTerrain.SampleStatus.Interpolating, false);
            Assert.False(_terrain.GetSampleStatus(3, 3, DeformableTerrain.SampleStatus.Interpolating));

            // A target equal to the current height must not start interpolating. A different
            // target is still reached within 150 frames.
            _terrain.SetTargetHeight(4, 4, _terrain.GetHeight(4, 4));
            Assert.False(_terrain.GetSampleStatus(4, 4, DeformableTerrain.SampleStatus.Interpolating));
            _terrain.SetTargetHeight(4, 4, 0.5f);
            Frames(150);
            Assert.Equal(0.5f, _terrain.GetHeight(4, 4), 5);
        }

        [Fact]
        public void Offsets_ReturnTheOffsetApplied_EvenWhileInterpolatingOrAtTheTop()
        {
            Build();
            Start();
            // Sets the sample to the top of the range, 1, so an offset there applies nothing and
            // returns 0.
            _terrain.SetHeight(9, 9, 1f);
            Assert.Equal(0f, _terrain.SetHeightOffset(9, 9, 0.1f));
            // The second call happens while the first is still interpolating and still returns
            // 0.1. The third asks for 0.45 + 0.9 = 1.35, which is held at 1, so only 0.55 is
            // applied.
            Assert.Equal(0.1f, _terrain.SetTargetHeightOffset(8, 8, 0.1f), 5);
            Assert.Equal(0.1f, _terrain.SetTargetHeightOffset(8, 8, 0.1f), 5);
            Assert.Equal(0.55f, _terrain.SetTargetHeightOffset(8, 8, 0.9f), 5);
        }

        [Fact]
        public void ModifiedSamples_ArePackedRowByRowWithoutDuplicates()
        {
            Build();
            Start();
            var notified = new List<int>();
            // Collects every flattened index reported by the modification event.
            _terrain.OnTerrainModified += d => notified.AddRange(d.modifiedSamples);
            _terrain.SetHeight(3, 2, 0.3f);
            _terrain.SetHeight(3, 2, 0.4f);
            _terrain.SetHeight(0, 5, 0.4f);
            Frames(1);

            // The index is z × 17 + x, so (3, 2) is 37, reported once although it was set twice,
            // and (0, 5) is 85. Indices come in ascending order.
            Assert.Equal(new[] { 2 * 17 + 3, 5 * 17 }, notified);
            _terrain.FromOneToTwoDimensionIndex(notified[0], out int x, out int z);
            Assert.Equal((3, 2), (x, z));
        }

        [Theory]
        [InlineData(new[] { 3, 1, 1, 2, 3 }, new[] { 1, 2, 3 })]
        [InlineData(new[] { 5, 5, 5 }, new[] { 5 })]
        [InlineData(new[] { 2, 2, 1, 1 }, new[] { 1, 2 })]
        public void RemoveDuplicatesAndSortList_LeavesOneOfEachInOrder(int[] input, int[] expected)
        {
            // Sorts and removes duplicates in place.
            var list = input.ToList();
            MathUtils.RemoveDuplicatesAndSortList(list);
            Assert.Equal(expected, list);
        }

        [Theory]
        [InlineData(2.1f, 1.95f, 8, 7, 0.4f, 0.8f)]
        [InlineData(-1f, 0.3f, 0, 1, 0f, 0.2f)]
        public void BilinearInfo_GivesTheLowerCornerOfTheCellAndTheWeights(float px, float pz, int sx, int sz, float u, float v)
        {
            Build();
            Start();
            // Coordinates are divided by the 0.25 m spacing. x 2.1 gives 8.4, so cell 8 with
            // weight 0.4, and z 1.95 gives 7.8, so cell 7 with weight 0.8. The second case expects
            // x −1 to give cell 0 with weight 0, and z 0.3 to give cell 1 with weight 0.2.
            MathUtils.GetBilinealInterpolationInfo(_terrain, px, pz, out int x, out int z, out float ku, out float kv);
            Assert.Equal((sx, sz), (x, z));
            Assert.Equal(u, ku, 4);
            Assert.Equal(v, kv, 4);
        }

        [Fact]
        public void CutColumns_CarryTheRemainderBelowOneParticleToTheNextCut()
        {
            Build();
            Start();
            var pending = _manager._pendingParticlesData;
            // Cutting down to 0.7 m removes 0.3 m. That is one 0.25 m particle, with 0.05 m left
            // over.
            _terrain.Cut(pending, 8, 8, 0.7f, false);
            Assert.Single(pending);
            // The column stands in the 0.3 m pit it left: its first particle just clear of the pit's walls
            // (slope 0.3 / 0.25), centred over the sample.
            Vector3 first = _manager.GetComponent<ObiEmitterShape>().distribution.Single().position;
            Assert.Equal((2f, 2f), (first.x, first.z));
            Assert.Equal(0.7f + 0.125f * Mathf.Sqrt(1 + 1.2f * 1.2f), first.y, 4);
            // The 0.05 m left over is 0.05 / 0.25 = 0.2 of a particle.
            Assert.Equal(0.2f, _terrain.GetAccumulatedCutPercentage(8, 8), 3);
            // The particle holds its own 0.25 m; the 0.05 m carried on is not in it.
            Assert.Equal(Area * 0.25f, pending[0].volume, 5);

            // Cutting down to 0.5 m removes 0.2 m more. With the 0.05 m carried over that makes
            // 0.25 m, exactly one particle, so the remainder returns to 0.
            _terrain.Cut(pending, 8, 8, 0.5f, false);
            Assert.Equal(2, pending.Count);
            Assert.Equal(Area * 0.25f, pending[1].volume, 5);
            Assert.Equal(0f, _terrain.GetAccumulatedCutPercentage(8, 8), 3);
        }
    }
}
