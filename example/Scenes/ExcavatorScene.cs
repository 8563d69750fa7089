/*
 * Builds the excavator on one GameObject: a tracked hydraulic controller holding an engine and an
 * energy provider, the loader control with a chain of four joints, prelubrication and
 * rabbit/turtle components, and six interior components on the Vehicle. The backhoe and the RPM
 * control share one settings asset. After a first step the interfaces are fetched, and sixteen
 * steps each run an action, step the loop by 0.02 s, apply PlayPhysics, update idling and RPM
 * feedback, then print. Last, 31 frames of 0.1 s update only idling before a final print.
 */
using System;
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics.Specialized;

namespace Example.Scenes
{
    /// <summary>
    /// A hydraulic excavator: key to Ignite with hydraulics prelubrication, switch power modes, move
    /// the tracks and the arm, touch an obstacle with the bucket. The scene plays the vehicle
    /// physics' part (engine start, delivered hydraulic energy, contacts); the project's components
    /// do the rest.
    /// </summary>
    public static class ExcavatorScene
    {
        public static int Run(string[] args)
        {
            EngineLoop.Reset();
            var go = new GameObject("Excavator");
            var machine = go.AddComponent<VPHydraulicTrackedVehicleController>();
            var engine = new VehiclePhysics.Engine();
            machine.AddInternalObject(engine);
            var energy = new VehiclePhysics.EnergyProvider();
            machine.AddInternalObject(energy);
            var control = go.AddComponent<ExcavatorLoaderControl>();
            var joints = new Transform[4];
            Vector3[] positions = { new Vector3(0, 1, 0), new Vector3(0, 0.5f, 1), new Vector3(0, 2, 4), new Vector3(0, -2, 2) };
            string[] jointNames = { "swing", "boom", "arm", "bucket" };
            Transform parent = go.transform;
            // Each joint becomes the parent of the next, so the chain runs swing, boom, arm,
            // bucket. Positions are local: the bucket lies at (0,1,0)+(0,0.5,1)+(0,2,4)+(0,-2,2) =
            // (0, 1.5, 7) in the world.
            for (int i = 0; i < joints.Length; ++i)
            {
                joints[i] = new GameObject(jointNames[i]).transform;
                joints[i].SetParent(parent, false);
                joints[i].localPosition = positions[i];
                // Every joint gets a CollisionChecker, so the collision messages later sent to the
                // bucket joint have a receiver.
                joints[i].gameObject.AddComponent<CollisionChecker>();
                parent = joints[i];
            }
            control.swingJoint = joints[0];
            control.boomJoint = joints[1];
            control.armJoint = joints[2];
            control.frontBucketJoint = joints[3];
            // The integration receives the same four joints in the same swing-to-bucket order.
            go.AddComponent<VPPIntegration>().miscellaneousTransforms = joints;
            var prelubrication = go.AddComponent<HydraulicsPrelubrication>();
            var rabbitTurtle = go.AddComponent<TrackVehicleRabbitTurtleControl>();

            // Both flags are set on the one instance passed to the backhoe and to the RPM control,
            // so both see power and priority modes enabled.
            var settings = ScriptableObject.CreateInstance<ExcavatorBackhoeSettings>();
            settings.hasPowerModes = true;
            settings.hasPriorityModes = true;
            var arm = new ExcavatorBackhoe(settings);
            var vehicle = go.AddComponent<Vehicle>();
            vehicle.AddInteriorComponent(new IgnitionController());
            vehicle.AddInteriorComponent(new HydraulicTracks());
            vehicle.AddInteriorComponent(arm);
            vehicle.AddInteriorComponent(new HydraulicRPMControl(settings));
            vehicle.AddInteriorComponent(new ExcavatorPriorityModes());
            vehicle.AddInteriorComponent(new HeavyLoadMode());
            EngineLoop.Step(0.02f);

            var ignition = vehicle.GetInteriorComponent<IIgnitionController>();
            var tracks = vehicle.GetInteriorComponent<ITracks>();
            var rpm = vehicle.GetInteriorComponent<IHydraulicRPMControl>();
            var priority = vehicle.GetInteriorComponent<IExcavatorPriorityModes>();
            var heavyLoad = vehicle.GetInteriorComponent<IHeavyLoadMode>();
            var ground = new GameObject("Ground").AddComponent<BoxCollider>();
            // This collision is built by hand; its single contact lies 1 m below the bucket's (0,
            // 1.5, 7), with an upward normal, against the ground's box collider.
            var bucketContact = new Collision { contacts = new[] { new ContactPoint { point = new Vector3(0, 0.5f, 7), normal = Vector3.up } }, collider = ground };

            // Step 1 turns the key to Drive before any Ignite. Steps 3 and 4 each advance the loop
            // 3 s within the action. Step 9 switches modes twice in one frame. Step 14 takes an
            // extra 0.02 s step before its inputs, so two frames pass. Delivered energy is set to
            // 200 in step 11 and back to 0 in step 16.
            Action[] steps =
            {
                () => ignition.SetKeyStatus(IgnitionState.Drive),
                () => ignition.SetKeyStatus(IgnitionState.Ignite),
                () => EngineLoop.Run(3f, 0.5f),
                () => EngineLoop.Run(3f, 0.5f),
                () => ignition.SetKeyStatus(IgnitionState.Drive),
                () => rpm.SetMode(HydraulicRPMControl.Mode.ECO),
                () => rpm.SetMode(HydraulicRPMControl.Mode.HIGH_POWER),
                () => { rabbitTurtle.SetMode(RabbitTurtleControl.Mode.Rabbit); tracks.SetLeftTrackInput(0.8f); tracks.SetRightTrackInput(0.8f); },
                () => { rpm.SetMode(HydraulicRPMControl.Mode.ECO); rpm.SetMode(HydraulicRPMControl.Mode.HIGH_POWER); },
                () => { tracks.SetLeftTrackInput(0f); tracks.SetRightTrackInput(0f); rpm.SetMode(HydraulicRPMControl.Mode.HIGH_POWER); },
                () => { arm.SetSwingInput(0.5f); arm.SetBoomInput(-0.6f); arm.SetArmInput(0.8f); arm.SetBucketInput(0.4f); priority.SetPriorityMode(ExcavatorPriorityModes.Mode.N1, 0.5f, -0.6f, 0.8f); energy.sensorDeliveredEnergy = 200f; },
                () => heavyLoad.SetActive(true),
                () => { joints[3].gameObject.SendMessage("OnCollisionEnter", bucketContact); arm.SetBoomInput(-1f); arm.SetArmInput(-1f); arm.SetSwingInput(0.5f); },
                () => { EngineLoop.Step(0.02f); arm.SetBoomInput(-1f); arm.SetArmInput(1f); },
                () => { joints[3].gameObject.SendMessage("OnCollisionExit", new Collision { collider = ground }); arm.SetBoomInput(-1f); },
                () => { arm.SetSwingInput(0f); arm.SetBoomInput(0f); arm.SetArmInput(0f); arm.SetBucketInput(0f); energy.sensorDeliveredEnergy = 0f; },
            };
            string[] names =
            {
                "key Drive", "key Ignite: prelubrication", "3 s later", "6 s later: ignition released", "key Drive",
                "power mode ECO", "power mode HIGH_POWER", "rabbit, tracks 0.8 forward",
                "ECO then HIGH_POWER while the tracks move", "tracks stop, HIGH_POWER",
                "swing, boom down, arm, bucket; priority N1", "heavy load mode",
                "bucket touches the ground: boom and arm down", "pushing on: boom creeps, arm up",
                "contact ends: boom down", "hydraulics released",
            };
            for (int i = 0; i < steps.Length; ++i)
            {
                // PlayPhysics runs after the step, so an engine change it makes is printed at once
                // but is seen by the components only on the next step.
                steps[i]();
                EngineLoop.Step(0.02f);
                PlayPhysics(machine, engine, ignition);
                rpm.UpdateIdlingMode(true);
                rpm.UpdateHydraulicsRpmFeedback();
                Print(i + 1, names[i], control, machine, rpm, ignition, prelubrication, engine);
            }
            // 31 frames of 0.1 s make 3.1 s, just past the 3 s named in the print. PlayPhysics is
            // not called here, so the engine keeps its last state.
            for (int frame = 0; frame < 31; ++frame)
            {
                EngineLoop.Step(0.1f);
                rpm.UpdateIdlingMode(true);
            }
            Print(steps.Length + 1, "3 s without hydraulics: idling", control, machine, rpm, ignition, prelubrication, engine);
            return 0;
        }

        /// <summary>
        /// Prints a numbered five-line report: the ignition and engine, the power mode, idling and
        /// track values, the four control inputs, and the joint rates with boom gravity.
        /// </summary>
        private static void Print(int step, string name, ExcavatorLoaderControl control, VPHydraulicTrackedVehicleController machine, IHydraulicRPMControl rpm,
            IIgnitionController ignition, HydraulicsPrelubrication prelubrication, VehiclePhysics.Engine engine)
        {
            Console.WriteLine($"{step,2}. {name}");
            Console.WriteLine($"    ignition {ignition.Status} (key {ignition.KeyStatus}, blocked {ignition.IsBlocked}, prelubricating {prelubrication.IsPrelubricating}), engine working {engine.working}");
            Console.WriteLine($"    power {rpm.PowerMode} idling {rpm.IsIdling} fast idle {machine.fastIdleRpm} rpm; tracks {machine.leftTrackInput:0.00}/{machine.rightTrackInput:0.00} max {machine.maxTrackRpm} rpm");
            Console.WriteLine($"    inputs swing {control.swingInput:0.0000} boom {control.boomInput:0.0000} arm {control.armInput:0.0000} bucket {control.frontBucketInput:0.0000}");
            Console.WriteLine($"    rates swing {control.swingRate:0.000} boom {control.boomExtendRate:0.000}/{control.boomContractRate:0.000} arm {control.armExtendRate:0.000}/{control.armContractRate:0.000}; boom gravity {control.boomInputGravity}");
        }

        /// <summary>
        /// What the vehicle physics would compute: the engine starts on Ignite with fuel and keeps
        /// running until the key goes Off.
        /// </summary>
        private static void PlayPhysics(VPHydraulicTrackedVehicleController machine, VehiclePhysics.Engine engine, IIgnitionController ignition)
        {
            // Only Ignite with fuel not blocked starts the engine at 1800 rpm. Drive changes
            // nothing, so an engine started on Ignite keeps running when the key returns to Drive.
            if (ignition.Status == IgnitionState.Ignite && !engine.fuelBlocked)
            {
                engine.working = true;
                engine.rpm = 1800f;
            }
            if (ignition.Status == IgnitionState.Off)
            {
                engine.working = false;
                engine.rpm = 0f;
            }
            // Writes 1 or 0 for the engine's working state into index 3 of the vehicle channel on
            // every call.
            machine.data.Set(Channel.Vehicle, 3, engine.working ? 1 : 0);
        }
    }
}
