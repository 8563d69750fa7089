/*
 * Builds a simulation station and an instructor station side by side and checks what the
 * instructor receives from the simulation. Stations rebuilds both into the shared _sim and
 * _instructor fields for each test, after resetting EngineLoop. Play advances the engine loop and
 * both solvers in fixed steps while pushing the simulation's dozer along z. Join activates the
 * instructor and plays a single frame. The tests cover registration and unregistration, terrain
 * cuts (history first, then each change), particle messages and their compression, restoring
 * terrains, and the limits of the height packing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DeformableTerrainSystem;
using Obi;
using TellaDor;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Network;
using TellaDor.Services.Network.Messages;
using UnityEngine;
using VehicleDynamics;
using Xunit;
using Zenject;

namespace Tests
{
    /// <summary>
    /// Two stations in one process, each with its terrains, its mode from its settings file, its
    /// services bound by its installer and started by its orchestrator. The instructor station is made
    /// first, inactive, and joins when activated.
    /// </summary>
    public class StationsTests
    {
        /// <summary>
        /// Fixed 20 ms frame, so Play(1f) is 50 frames.
        /// </summary>
        private const float Dt = 0.02f;

        /// <summary>
        /// Holds the parts a test reaches into after Build. Dozer, Cab, Ripper and Blade are set
        /// only on the Simulation station.
        /// </summary>
        private class Station
        {
            public GameObject Root;
            public DeformableTerrainService Service;
            public INetworkMessageService Net;
            public Orchestrator Orchestrator;
            public Manager Manager;
            public ObiSolver Solver;
            public ParticleDataRenderer Renderer;
            public SceneryCargoManager Cargo;
            public List<DeformableTerrain> Terrains = new List<DeformableTerrain>();
            public Transform Dozer;
            public Collider Cab, Ripper;
            public TerrainModifier Blade;
        }

        private Station _sim, _instructor;

        /// <summary>
        /// EngineLoop is reset first so time restarts for each test. The instructor is built and
        /// deactivated before the simulation station exists. The defaults give one terrain of 33 ×
        /// 33 samples.
        /// </summary>
        private void Stations(int terrains = 1, int resolution = 33)
        {
            EngineLoop.Reset();
            Debug.Console = false;
            _instructor = Build("Instructor", new Vector3(100, 0, 0), terrains, resolution);
            _instructor.Root.SetActive(false);
            _sim = Build("Simulation", Vector3.zero, terrains, resolution);
        }

        /// <summary>
        /// Writes a temporary settings file holding only the mode line and hangs every component
        /// under Root. Only then does it add ServicesInstaller pointing at the file and run
        /// SceneContext. The file is deleted as soon as Run returns.
        /// </summary>
        private static Station Build(string mode, Vector3 origin, int terrains, int resolution)
        {
            string settings = Path.GetTempFileName();
            File.WriteAllText(settings, "SimulatorMode=" + mode + "\n");
            var s = new Station { Root = new GameObject(mode) };
            GameObject services = Child(s.Root, "Services", origin);
            s.Net = services.AddComponent<NetworkMessageService>();
            s.Service = services.AddComponent<DeformableTerrainService>();
            s.Cargo = services.AddComponent<SceneryCargoManager>();
            var vehicles = services.AddComponent<VehicleService>();
            s.Orchestrator = services.AddComponent<Orchestrator>();

            GameObject manager = Child(s.Root, "Manager", origin);
            s.Manager = manager.AddComponent<Manager>();
            // The solver and emitter are read back with GetComponent after Manager is added, not
            // added here.
            s.Solver = manager.GetComponent<ObiSolver>();
            s.Solver.maxParticles = 2000;
            manager.GetComponent<ObiEmitter>().EmitterMaterial = ScriptableObject.CreateInstance<ObiEmitterMaterial>();
            s.Renderer = Child(s.Root, "Renderer", origin).AddComponent<ParticleDataRenderer>();

            for (int i = 0; i < terrains; i++)
            {
                // Each terrain is 8 × 4 × 8 m with every height at 0.25 of 4 m, which is 1 m of
                // ground. With 33 samples the spacing is 8 / 32 = 0.25 m.
                var data = new TerrainData { heightmapResolution = resolution, size = new Vector3(8, 4, 8) };
                var heights = new float[resolution, resolution];
                for (int z = 0; z < resolution; z++)
                    for (int x = 0; x < resolution; x++)
                        heights[z, x] = 0.25f;
                data.SetHeights(0, 0, heights);
                // Terrains sit 10 m apart on x, so 8 m wide terrains never overlap.
                GameObject ground = Child(s.Root, "Ground" + i, origin + new Vector3(10 * i, 0, 0));
                s.Terrains.Add(ground.AddComponent<DeformableTerrain>());
                ground.GetComponent<Terrain>().terrainData = data;
                ground.GetComponent<TerrainCollider>().terrainData = data;
                // The simulation side changes only where the tests change it.
                s.Terrains[i].enableErosion = s.Terrains[i].enableMerge = mode != "Simulation";
                ground.AddComponent<DeformableTerrainWrapper>();
            }

            if (mode == "Simulation")
            {
                // The dozer starts at z 0.5 and the blade starts at the dozer's position with a
                // 0.5 m tall box centred at 0.75 m, so it reaches below the 1 m ground. After
                // Play(1f, 1f) the dozer is at z 1.5, past sample (8, 4) at x 2 m, z 1 m, which
                // the cut test reads.
                GameObject dozer = Child(s.Root, "Dozer", new Vector3(2f, 0.75f, 0.5f));
                s.Dozer = dozer.transform;
                dozer.AddComponent<VehiclePhysics.VehicleBase>();
                vehicles.mainVehicle = dozer.AddComponent<Vehicle>();
                // Cab and Ripper are given world positions. Ripper is disabled, and the first test
                // expects only the enabled Cab to gain an ObiCollider.
                s.Cab = Child(dozer, "Cab", new Vector3(2f, 3f, 0f)).AddComponent<BoxCollider>();
                s.Ripper = Child(dozer, "Ripper", new Vector3(2f, 3f, -2f)).AddComponent<BoxCollider>();
                s.Ripper.enabled = false;
                dozer.AddComponent<VPPIntegration>().layerChanger = new LayerChanger
                {
                    otherLayers = new[] { new ColliderLayer { colliders = new[] { s.Cab, s.Ripper } } }
                };
                GameObject blade = Child(dozer, "Blade", dozer.transform.position);
                var box = blade.AddComponent<BoxCollider>();
                box.size = new Vector3(1f, 0.5f, 0.1f);
                box.isTrigger = true;
                // Kinematic, because Play writes this body's velocity every frame and moves the
                // dozer itself.
                blade.AddComponent<Rigidbody>().isKinematic = true;
                s.Blade = blade.AddComponent<TerrainModifier>();
                s.Blade.ModifierType = TerrainModifier.Type.BLADE;
                s.Blade.cutAxis = TerrainModifier.Axis.Z;
                blade.AddComponent<TerrainModifierWrapper>();
            }

            s.Root.AddComponent<ServicesInstaller>().settingsFile = settings;
            s.Root.AddComponent<SceneContext>().Run();
            File.Delete(settings);
            return s;
        }

        /// <summary>
        /// The position is set after parenting, so the given values are world coordinates.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, Vector3 position)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            child.transform.position = position;
            return child;
        }

        /// <summary>Plays frames; the dozer drives along z at the given speed while it is short of z = 6 m.</summary>
        private void Play(float seconds, float speed = 0f)
        {
            Rigidbody blade = _sim.Blade.GetComponent<Rigidbody>();
            // The half-step margin absorbs float drift in t: Play(1f) runs exactly 50 frames and
            // Play(Dt) runs exactly one.
            for (float t = 0f; t < seconds - Dt * 0.5f; t += Dt)
            {
                // Once the dozer reaches z 6 the velocity drops to zero and the dozer stops.
                blade.velocity = new Vector3(0, 0, _sim.Dozer.position.z < 6f ? speed : 0f);
                _sim.Dozer.position += blade.velocity * Dt;
                // Each frame steps the engine loop, then the simulation solver, then the
                // instructor solver.
                EngineLoop.Step(Dt);
                _sim.Solver.Step(Dt);
                _instructor.Solver.Step(Dt);
            }
        }

        /// <summary>
        /// The instructor was built inactive, so it takes part in nothing until this point. One
        /// frame after activation lets its components start and join.
        /// </summary>
        private void Join()
        {
            _instructor.Root.SetActive(true);
            Play(Dt);
        }

        [Fact]
        public void SceneStart_RegistersTerrainsModifiersAndVehicleColliders_AndSceneEndUnregisters()
        {
            Stations();
            Play(Dt);
            Assert.Same(_sim.Terrains[0], _sim.Manager.GetTerrain(0));
            Assert.True(_sim.Blade.IsInitialized);
            Assert.NotNull(_sim.Cab.GetComponent<ObiCollider>());
            Assert.Null(_sim.Ripper.GetComponent<ObiCollider>());
            Assert.True(_sim.Cargo.IsServer);
            // Compared with == rather than Assert.Null, so a destroyed Unity component counts as
            // null.
            Assert.True(_sim.Renderer == null, "the server removes its own particle renderer");

            Join();
            Assert.Same(_instructor.Terrains[0], _instructor.Manager.GetTerrain(0));
            Assert.False(_instructor.Cargo.IsServer);
            Assert.NotNull(_instructor.Renderer.Compressor);

            // Destroying the orchestrators ends the scene; afterwards neither manager returns
            // terrain 0.
            Object.Destroy(_sim.Orchestrator);
            Object.Destroy(_instructor.Orchestrator);
            Assert.Null(_sim.Manager.GetTerrain(0));
            Assert.Null(_instructor.Manager.GetTerrain(0));
        }

        [Fact]
        public void Cut_ReachesTheInstructor_HistoryFirstThenEachChange_WithErosionOffThere()
        {
            // The cut happens before the instructor joins, so the heights it matches after Join
            // can only have come as history. Erosion is still on at the instructor until then.
            Stations();
            Play(1f, 1f);
            Assert.True(Height(_sim, 0, 8, 4) < 0.24f, "the blade cut the simulation terrain");
            Assert.True(_instructor.Terrains[0].enableErosion);

            Join();
            AssertSameHeights(0);
            Assert.False(_instructor.Terrains[0].enableErosion);

            // Once the history has gone, tile-modified subscribers still get each change's vertices.
            Play(0.6f, 1f);
            // The handler is attached only after a further 0.6 s. The dozer then runs from z 1.5 +
            // 0.6 = 2.1 to 4.1, since Join plays at speed 0, so it passes sample z 12 at 3 m.
            int tileVertices = 0;
            _sim.Service.TileModifiedTerrain += (o, e) => tileVertices += e.VertexesCompressed.Length;
            Play(2f, 1f);
            Assert.True(tileVertices > 0);
            Assert.True(Height(_instructor, 0, 8, 12) < 0.24f, "the later cut reached the instructor");
            AssertSameHeights(0);
        }

        [Fact]
        public void Particles_GoEveryTenthOfASecond_AndUnpackWithinTheCompressorsPrecision()
        {
            Stations();
            Play(1f, 1f);
            Join();
            var times = new List<float>();
            float worst = 0f;
            bool allReceived = true;
            // Each message records its arrival time. It checks that every active particle of the
            // simulation arrived and keeps the worst distance between a decoded position and the
            // simulation particle with the same Id.
            _instructor.Net.RegisterClientMessageHandler<ParticlesDataNetMessage>(NetMessageType.PARTICLES_DATA_RESPONSE, m =>
            {
                times.Add(Time.time);
                TransformDataCompressor c = _instructor.Renderer.Compressor;
                allReceived &= c.ProcessedCount > 0 && c.ProcessedCount == _sim.Manager.GetNActiveParticles();
                for (int i = 0; i < c.ProcessedCount; i++)
                    worst = Mathf.Max(worst, (c.ProcessedData[i].position - _sim.Manager.GetParticlePosition(c.ProcessedData[i].Id)).magnitude);
            });
            Play(1f, 1f);

            Assert.Equal(10, times.Count);
            // Zip pairs each time with the one before it, giving 9 gaps of 0.1 s checked to 3
            // decimals.
            Assert.All(times.Skip(1).Zip(times, (b, a) => b - a), d => Assert.Equal(0.1f, d, 3));
            Assert.True(allReceived, "each message carries every active particle");
            // 30 / short.MaxValue is about 0.00092 m, the same bound the compressor test uses with
            // 30 as its first constructor argument.
            Assert.True(worst < 30f / short.MaxValue, "position error " + worst);
        }

        [Fact]
        public void Restore_PutsEveryTerrainBackToItsStartingHeights()
        {
            // Two terrains. Terrain 0 is cut by the blade and terrain 1 has sample (3, 3) raised
            // to 0.6, so both must come back to 0.25 on every one of the 33 × 33 samples.
            Stations(2);
            Play(1f, 1f);
            _sim.Terrains[1].SetHeight(3, 3, 0.6f);
            Play(Dt);
            Assert.True(Height(_sim, 0, 8, 4) < 0.24f && Height(_sim, 1, 3, 3) > 0.59f);

            _sim.Service.RestoreTerrainInitialStatus();
            for (int t = 0; t < 2; t++)
                for (int z = 0; z < 33; z++)
                    for (int x = 0; x < 33; x++)
                        Assert.Equal(0.25f, Height(_sim, t, x, z), 5);
        }

        [Fact]
        public void Packing_CarriesVertexTerrainAndHeightInThousandths_AndLeavesOutTerrainIdsOfTenAndOver()
        {
            // Eleven terrains of 9 samples, so ids run from 0 to 10. Play(0.6f) after Join lets
            // the joining traffic pass before the heights are changed.
            Stations(11, 9);
            Play(Dt);
            Join();
            Play(0.6f);

            _sim.Terrains[3].SetHeight(5, 7, 0.4567f);
            _sim.Terrains[10].SetHeight(5, 7, 0.4567f);
            Play(Dt);
            // 0.4567 arrives as 0.456, a thousandth below. The neighbouring sample and terrain 2
            // stay at 0.25, so both the vertex and the terrain id are carried.
            Assert.Equal(0.456f, Height(_instructor, 3, 5, 7), 5);
            Assert.Equal(0.25f, Height(_instructor, 3, 4, 7), 5);
            Assert.Equal(0.25f, Height(_instructor, 2, 5, 7), 5);
            // Terrain 10 is left unchanged at the instructor, and an error containing "bigger than
            // 10" is logged instead.
            Assert.Equal(0.25f, Height(_instructor, 10, 5, 7), 5);
            Assert.Contains(Debug.Messages, m => m.type == LogType.Error && m.message.Contains("bigger than 10"));

            // Terrain 9, the highest id below ten, still goes through.
            _sim.Terrains[9].SetHeight(1, 2, 0.9f);
            Play(Dt);
            Assert.Equal(0.9f, Height(_instructor, 9, 1, 2), 5);
        }

        [Fact]
        public void Compressor_KeepsRotationAndSize_StartsACorrectorForFarParticles_AndDropsOlderFrames()
        {
            EngineLoop.Reset();
            // Sender and receiver are built with the same arguments, as decoding here expects.
            var sender = new TransformDataCompressor(30f, 8, 10f, 0.2f);
            var receiver = new TransformDataCompressor(30f, 8, 10f, 0.2f);
            var raw = new[]
            {
                new TransformDataCompressor.RawTransformData { Id = 3, position = new Vector3(100.123f, -5.5f, 42.01f), rotation = Quaternion.Euler(10f, 250f, -35f), scale = 0.13f },
                new TransformDataCompressor.RawTransformData { Id = 7, position = new Vector3(129.9f, 20f, 12.5f), rotation = Quaternion.Euler(-80f, 5f, 170f), scale = 0.2f },
                new TransformDataCompressor.RawTransformData { Id = 9, position = new Vector3(-300f, 0f, 0f), rotation = Quaternion.identity, scale = 0.05f },
            };
            // Advances the clock to about 1.23 s. The test expects the frame stamped 1.2.
            EngineLoop.Run(1.23f, 0.01f);
            sender.GetCompressedData(raw, out var packed, out var correctors, out float time);
            receiver.ProcessTransformsData(packed, correctors, time);

            // Two correctors are expected for these three particles.
            Assert.Equal(2, correctors.Length);
            Assert.Equal(1.2f, time, 3);
            for (int i = 0; i < raw.Length; i++)
            {
                Assert.Equal(raw[i].Id, receiver.ProcessedData[i].Id);
                Assert.True((receiver.ProcessedData[i].position - raw[i].position).magnitude < 30f / short.MaxValue);
                Assert.True(Quaternion.Angle(receiver.ProcessedData[i].rotation, raw[i].rotation) < 0.5f);
                Assert.Equal(raw[i].scale, receiver.ProcessedData[i].scale, 3);
            }

            // An empty frame stamped 0.1 s before the one already processed is dropped, so the
            // three decoded particles stay.
            sender.GetCompressedData(new TransformDataCompressor.RawTransformData[0], out packed, out correctors, out _);
            receiver.ProcessTransformsData(packed, correctors, time - 0.1f);
            Assert.Equal(3, receiver.ProcessedCount);
        }

        /// <summary>
        /// The instructor may be up to a thousandth below the simulation, in line with heights
        /// carried in thousandths (0.4567 arrives as 0.456), but not above it beyond 1e-5. The
        /// 33-sample bounds assume the default resolution.
        /// </summary>
        private void AssertSameHeights(int terrain)
        {
            for (int z = 0; z < 33; z++)
                for (int x = 0; x < 33; x++)
                    Assert.InRange(Height(_sim, terrain, x, z) - Height(_instructor, terrain, x, z), -1e-5f, 0.001f);
        }

        /// <summary>
        /// Compared against 0.25, the starting value, so this reads heights in the heightmap's 0 to
        /// 1 scale.
        /// </summary>
        private static float Height(Station s, int terrain, int x, int z) => s.Terrains[terrain].GetHeight(x, z, true, false);
    }
}
