using System;
using Obi;
using TellaDor.Services.DeformableTerrains;
using UnityEngine;

namespace Example.Scenes
{
    /// <summary>
    /// A deformable terrain (8 x 8 m, 33 x 33 samples, ground 1 m high with a 3 m bank past x = 6.5 m)
    /// with a blade that cuts a trench along z, a roller that presses the bank's edge and a particle
    /// detector over part of the trench. Each frame steps the engine loop, then the particle solver,
    /// then hands the terrain the roller's contacts. It prints the heights of a trench sample inside and
    /// outside the detector and of the bank's edge and foot at z = 2 m, the particle count and the mass
    /// the detector collected; the lines with one number are DebugUtils' total volume print (m3).
    /// </summary>
    public static class TerrainScene
    {
        public static int Run(string[] args)
        {
            const float dt = 0.02f;
            EngineLoop.Reset();

            var data = new TerrainData { heightmapResolution = 33, size = new Vector3(8, 4, 8) };
            var heights = new float[33, 33];
            for (int z = 0; z < 33; z++)
                for (int x = 0; x < 33; x++)
                    heights[z, x] = x >= 26 ? 0.75f : 0.25f;
            data.SetHeights(0, 0, heights);

            var ground = new GameObject("Ground");
            var terrain = ground.AddComponent<DeformableTerrain>();
            ground.GetComponent<Terrain>().terrainData = data;
            ground.GetComponent<TerrainCollider>().terrainData = data;
            terrain.erosionWaitTime = 0.5f;
            terrain.interpolationSpeed = 0.5f;
            var debugUtils = ground.AddComponent<DebugUtils>();
            debugUtils.PrintTerrainTotalVolume = true;

            var managerObject = new GameObject("Deformable Terrains");
            managerObject.AddComponent<Manager>();
            var solver = managerObject.GetComponent<ObiSolver>();
            var emitter = managerObject.GetComponent<ObiEmitter>();
            solver.maxParticles = 2000;
            emitter.EmitterMaterial = ScriptableObject.CreateInstance<ObiEmitterMaterial>();

            var blade = Tool("Blade", new Vector3(2f, 0.75f, 0.5f), new Vector3(1f, 0.5f, 0.1f), TerrainModifier.Type.BLADE);
            blade.isTrigger = true;
            var bladeBody = blade.GetComponent<Rigidbody>();
            bladeBody.velocity = new Vector3(0, 0, 1f);

            var roller = Tool("Roller", new Vector3(6.75f, 3.2f, 1f), new Vector3(0.5f, 0.4f, 1f), TerrainModifier.Type.COMPACTOR);
            var rollerBody = roller.GetComponent<Rigidbody>();
            rollerBody.mass = 1f;
            rollerBody.velocity = new Vector3(0, -0.5f, 0.5f);

            var detectorObject = new GameObject("Detector");
            detectorObject.transform.position = new Vector3(2f, 1f, 3f);
            var detector = detectorObject.AddComponent<ParticleDetector>();
            var detectorBox = detectorObject.GetComponent<BoxCollider>();
            detectorBox.size = new Vector3(1.2f, 1.5f, 1f);
            detectorBox.isTrigger = true;
            detector.gatherVolume = true;
            detector.destroyParticlesOnContact = true;
            detector.resetVolumeEveryFixedUpdate = false;
            float detectorMass = 0f;
            detector.OnMassVariation += mass => detectorMass = mass;

            new GameObject("Service").AddComponent<FakeService>();

            Console.WriteLine("time   trench in detector / outside   bank edge / foot   particles   detector mass");
            for (int frame = 1; frame <= 400; frame++)
            {
                if (blade.transform.position.z < 6f)
                    blade.transform.position += bladeBody.velocity * dt;
                else
                    bladeBody.velocity = Vector3.zero;

                EngineLoop.Step(dt);
                solver.Step(dt);
                Press(ground, roller);

                if (frame % 25 == 0)
                {
                    Console.WriteLine($"{Time.time,4:F2}   {terrain.GetHeight(8, 12, false),8:F3} m / {terrain.GetHeight(8, 20, false):F3} m   {terrain.GetHeight(26, 8, false),10:F3} / {terrain.GetHeight(25, 8, false):F3} m   {emitter.ActiveParticles,6}   {detectorMass,10:F4} kg");
                }
            }
            return 0;
        }

        private static BoxCollider Tool(string name, Vector3 position, Vector3 size, TerrainModifier.Type type)
        {
            var tool = new GameObject(name);
            tool.transform.position = position;
            var box = tool.AddComponent<BoxCollider>();
            box.size = size;
            tool.AddComponent<Rigidbody>().isKinematic = true;
            var modifier = tool.AddComponent<TerrainModifier>();
            modifier.ModifierType = type;
            modifier.cutAxis = TerrainModifier.Axis.Z;
            return box;
        }

        /// <summary>
        /// Plays the engine's contact report: the roller's bottom corners that reach the ground touch it.
        /// </summary>
        private static void Press(GameObject ground, BoxCollider roller)
        {
            Bounds b = roller.bounds;
            var contacts = new System.Collections.Generic.List<ContactPoint>();
            foreach (var corner in new[] { new Vector3(b.min.x, 0, b.min.z), new Vector3(b.max.x, 0, b.min.z), new Vector3(b.min.x, 0, b.max.z), new Vector3(b.max.x, 0, b.max.z) })
            {
                var ray = new Ray(new Vector3(corner.x, b.min.y + 0.05f, corner.z), Vector3.down);
                if (ground.GetComponent<TerrainCollider>().Raycast(ray, out RaycastHit hit, 0.1f))
                    contacts.Add(new ContactPoint { point = hit.point, normal = Vector3.down, otherCollider = roller });
            }
            var body = roller.GetComponent<Rigidbody>();
            if (contacts.Count == 0)
            {
                roller.transform.position += body.velocity * Time.fixedDeltaTime;
                return;
            }
            ground.SendMessage("OnCollisionStay", new Collision { collider = roller, contacts = contacts.ToArray() });
            // The roller rides along z on the ground it presses, until z = 6.
            Vector3 p = roller.transform.position;
            float z = p.z < 6f ? p.z + body.velocity.z * Time.fixedDeltaTime : p.z;
            roller.transform.position = new Vector3(p.x, contacts[0].point.y + roller.size.y * 0.5f - 0.01f, z);
        }
    }
}
