using System;
using System.IO;
using DeformableTerrainSystem;
using Obi;
using TellaDor;
using TellaDor.Configuration;
using TellaDor.Services.DeformableTerrains;
using TellaDor.Services.Network;
using UnityEngine;
using VehicleDynamics;
using Zenject;

namespace Example.Scenes
{
    /// <summary>
    /// The simulation and the instructor stations in one process, each from its own settings file, with
    /// its own terrain (8 x 8 m, 33 x 33 samples, ground 1 m high), services bound by its installer and
    /// started by its orchestrator. The simulation station's dozer cuts a trench along z; the instructor
    /// joins after 1 s. It prints the lowest ground on both sides, the samples whose heights differ by
    /// more than the thousandth the network carries, the particles on the simulation side and those the
    /// instructor received. The one engine runs both stations, so the instructor's manager start
    /// reports a second manager in the scene.
    /// </summary>
    public static class StationsScene
    {
        public class Station
        {
            public GameObject Root;
            public DeformableTerrain Terrain;
            public Manager Manager;
            public ObiSolver Solver;
            public ParticleDataRenderer Renderer;
            public BoxCollider Blade;
        }

        public static int Run(string[] args)
        {
            const float dt = 0.02f;
            EngineLoop.Reset();
            string folder = Path.Combine(AppContext.BaseDirectory, "Scenes");
            // The instructor station is made first and joins later: while inactive it is not seen.
            Station instructor = Build(Path.Combine(folder, "stations-instructor.ini"), new Vector3(100, 0, 0));
            instructor.Root.SetActive(false);
            Station simulation = Build(Path.Combine(folder, "stations-simulation.ini"), Vector3.zero);

            Console.WriteLine("time   lowest ground simulation / instructor   samples apart   particles simulation / received");
            for (int frame = 1; frame <= 300; frame++)
            {
                if (frame == 50)
                {
                    Console.WriteLine("-- instructor station joins");
                    instructor.Root.SetActive(true);
                }
                Rigidbody blade = simulation.Blade.GetComponent<Rigidbody>();
                blade.velocity = new Vector3(0, 0, simulation.Blade.transform.position.z < 6f ? 1f : 0f);
                simulation.Blade.transform.parent.position += blade.velocity * dt;

                EngineLoop.Step(dt);
                simulation.Solver.Step(dt);
                instructor.Solver.Step(dt);

                if (frame % 25 == 0)
                {
                    bool joined = frame >= 50;
                    string instructorLowest = joined ? $"{Lowest(instructor.Terrain):F3} m" : "   -   ";
                    string apart = joined ? Apart(simulation.Terrain, instructor.Terrain).ToString() : "-";
                    Console.WriteLine($"{Time.time,4:F2}   {Lowest(simulation.Terrain),14:F3} m / {instructorLowest}   {apart,13}   {simulation.Manager.GetNActiveParticles(),10} / {(joined ? instructor.Renderer.Compressor.ProcessedCount : 0)}");
                }
            }
            Console.WriteLine("instructor erosion: " + instructor.Terrain.enableErosion);
            return 0;
        }

        private static float Lowest(DeformableTerrain terrain)
        {
            float lowest = float.MaxValue;
            for (int z = 0; z < 33; z++)
                for (int x = 0; x < 33; x++)
                    lowest = Mathf.Min(lowest, terrain.GetHeight(x, z, false));
            return lowest;
        }

        /// <summary>Samples whose heights differ by more than the thousandth the network carries.</summary>
        private static int Apart(DeformableTerrain a, DeformableTerrain b)
        {
            int apart = 0;
            for (int z = 0; z < 33; z++)
                for (int x = 0; x < 33; x++)
                    apart += Mathf.Abs(a.GetHeight(x, z) - b.GetHeight(x, z)) > 0.001f ? 1 : 0;
            return apart;
        }

        /// <summary>
        /// Builds a station as its scene holds it: services, terrain manager, particle renderer,
        /// the terrain with its wrapper and, on the simulation station, the dozer; then the host's
        /// scene context runs the project's services installer and fills every object's injections.
        /// </summary>
        public static Station Build(string settings, Vector3 origin)
        {
            bool simulation = new FileConfiguration(settings).GetStrValue("SimulatorMode") == "Simulation";

            var station = new Station { Root = new GameObject(simulation ? "Simulation station" : "Instructor station") };
            GameObject services = Child(station.Root, "Services", origin);
            services.AddComponent<NetworkMessageService>();
            services.AddComponent<DeformableTerrainService>();
            services.AddComponent<SceneryCargoManager>();
            var vehicles = services.AddComponent<VehicleService>();
            services.AddComponent<Orchestrator>();

            GameObject managerObject = Child(station.Root, "Deformable Terrains", origin);
            station.Manager = managerObject.AddComponent<Manager>();
            station.Solver = managerObject.GetComponent<ObiSolver>();
            station.Solver.maxParticles = 2000;
            managerObject.GetComponent<ObiEmitter>().EmitterMaterial = ScriptableObject.CreateInstance<ObiEmitterMaterial>();
            station.Renderer = Child(station.Root, "Received particles", origin).AddComponent<ParticleDataRenderer>();

            var data = new TerrainData { heightmapResolution = 33, size = new Vector3(8, 4, 8) };
            var heights = new float[33, 33];
            for (int z = 0; z < 33; z++)
                for (int x = 0; x < 33; x++)
                    heights[z, x] = 0.25f;
            data.SetHeights(0, 0, heights);
            GameObject ground = Child(station.Root, "Ground", origin);
            station.Terrain = ground.AddComponent<DeformableTerrain>();
            ground.GetComponent<Terrain>().terrainData = data;
            ground.GetComponent<TerrainCollider>().terrainData = data;
            ground.AddComponent<DeformableTerrainWrapper>();

            if (simulation)
            {
                GameObject dozer = Child(station.Root, "Dozer", origin + new Vector3(2f, 0.75f, 0.5f));
                dozer.AddComponent<VehiclePhysics.VehicleBase>();
                vehicles.mainVehicle = dozer.AddComponent<Vehicle>();
                var cab = Child(dozer, "Cab", origin + new Vector3(2f, 3f, 0f)).AddComponent<BoxCollider>();
                var ripper = Child(dozer, "Ripper", origin + new Vector3(2f, 3f, -1.5f)).AddComponent<BoxCollider>();
                ripper.enabled = false;
                dozer.AddComponent<VPPIntegration>().layerChanger = new LayerChanger
                {
                    otherLayers = new[] { new ColliderLayer { colliders = new Collider[] { cab, ripper } } }
                };

                GameObject blade = Child(dozer, "Blade", dozer.transform.position);
                station.Blade = blade.AddComponent<BoxCollider>();
                station.Blade.size = new Vector3(1f, 0.5f, 0.1f);
                station.Blade.isTrigger = true;
                blade.AddComponent<Rigidbody>().isKinematic = true;
                var modifier = blade.AddComponent<TerrainModifier>();
                modifier.ModifierType = TerrainModifier.Type.BLADE;
                modifier.cutAxis = TerrainModifier.Axis.Z;
                blade.AddComponent<TerrainModifierWrapper>();
            }

            station.Root.AddComponent<ServicesInstaller>().settingsFile = settings;
            station.Root.AddComponent<SceneContext>().Run();
            return station;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 position)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            child.transform.position = position;
            return child;
        }
    }
}
