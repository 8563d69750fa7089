/*
 * Builds the backhoe loader on one GameObject: the controller holding an engine as an internal
 * object, three control components, an integration whose four miscellaneous slots all point at the
 * root transform, and a front and a back anchor with the cargo parented to the front one. The
 * backhoe goes into the Vehicle before the first step, and the seat, loader and stabilizer
 * interfaces are fetched from the Vehicle only after that step. Ten scripted steps then each run
 * one action, step the loop by 0.02 s and print the seat, engine, cargo parent and position, and
 * the loader, backhoe and stabilizer values.
 */
using System;
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics.Specialized;

namespace Example.Scenes
{
    /// <summary>
    /// A backhoe loader started by its Vehicle: front loader arm, stabilizers, the seat turned to the
    /// backhoe and back, with the cargo moving between the front and back anchors. The scene plays the
    /// physics' part (engine running, stabilizer travel); the project's components do the rest.
    /// </summary>
    public static class BackhoeScene
    {
        public static int Run(string[] args)
        {
            EngineLoop.Reset();
            var go = new GameObject("BackhoeLoader");
            var machine = go.AddComponent<VehiclePhysics.VPVehicleController>();
            var engine = new VehiclePhysics.Engine();
            // The scene later sets `working` on this same engine instance, so it must be the
            // object the controller holds.
            machine.AddInternalObject(engine);
            var loaderControl = go.AddComponent<WheelLoaderControl>();
            var backhoeControl = go.AddComponent<ExcavatorLoaderControl>();
            var stabilizersControl = go.AddComponent<StabilizersControl>();
            go.AddComponent<VPPIntegration>().miscellaneousTransforms = new[] { go.transform, go.transform, go.transform, go.transform };
            // Both anchors sit 1 m up; the front one is at local z 3 and the back one at z -4, so
            // a move of the cargo between them shows in its printed position.
            var front = Part<CargoAnchorSwitcher>("front anchor", go.transform, 3f);
            var back = Part<CargoAnchorSwitcher>("back anchor", go.transform, -4f);
            var cargo = Part<CargoManager>("cargo", front.transform, 0f);
            // Part placed the cargo at (0, 1, 0) under the front anchor; zeroing it puts the cargo
            // exactly on the anchor, so its world position starts at the anchor's (0, 1, 3).
            cargo.transform.localPosition = Vector3.zero;
            // This is a fresh default settings asset; no power or priority modes are switched on,
            // unlike the excavator scene.
            var backhoe = new ExcavatorBackhoe(ScriptableObject.CreateInstance<ExcavatorBackhoeSettings>());
            var vehicle = go.AddComponent<Vehicle>();
            vehicle.AddInteriorComponent(backhoe);
            EngineLoop.Step(0.02f);

            // These three interfaces are read from the Vehicle after the first step, not before.
            var seat = vehicle.GetInteriorComponent<IBackhoeLoader>();
            var loader = vehicle.GetInteriorComponent<IWheelLoader>();
            var stabilizers = vehicle.GetInteriorComponent<IStabilizers>();

            // Step 1 sends inputs while the engine is off. Step 5 writes the stabilizer positions
            // directly in place of their travel. Steps 6 and 8 request the back seat twice, to
            // show what a repeated request does.
            Action[] steps =
            {
                () => { loader.SetBoomInput(1f); stabilizers.SetLeftInput(1f); },
                () => engine.working = true,
                () => { loader.SetBoomInput(1f); loader.SetBucketInput(-0.5f); backhoe.SetBoomInput(1f); },
                () => { stabilizers.SetLeftInput(1f); stabilizers.SetRightInput(1f); },
                () => { stabilizersControl.leftPosition = 1f; stabilizersControl.rightPosition = 1f; },
                () => seat.SetSeatPosition(BackhoeLoader.SeatPositionType.back),
                () => { loader.SetBoomInput(1f); backhoe.SetSwingInput(0.5f); backhoe.SetBoomInput(-0.6f); backhoe.SetArmInput(0.8f); },
                () => seat.SetSeatPosition(BackhoeLoader.SeatPositionType.back),
                () => seat.SetSeatPosition(BackhoeLoader.SeatPositionType.front),
                () => { loader.SetBoomInput(-1f); backhoe.SetBoomInput(1f); stabilizers.SetLeftInput(-1f); stabilizers.SetRightInput(-1f); },
            };
            // The names are read with the same index as the steps, so both arrays must keep the
            // same length and order.
            string[] names =
            {
                "loader boom and left stabilizer, engine off", "engine running", "loader boom up, bucket out, backhoe boom",
                "both stabilizers down", "stabilizers reach the ground", "seat to back", "loader boom, backhoe swing, boom and arm",
                "seat to back again", "seat to front", "loader boom down, backhoe boom, stabilizers up"
            };
            for (int i = 0; i < steps.Length; ++i)
            {
                steps[i]();
                EngineLoop.Step(0.02f);
                Console.WriteLine($"{i + 1,2}. {names[i]}");
                // A cargo with no parent prints "nothing" here instead of a parent name.
                Console.WriteLine($"    seat {seat.SeatPosition}; engine working {engine.working}; cargo on {cargo.transform.parent?.name ?? "nothing"} at {cargo.transform.position}");
                Console.WriteLine($"    loader: arm enabled {loader.ArmEnabled} bucket enabled {loader.BucketEnabled}; boom input {loaderControl.boomInput} bucket input {loaderControl.bucketInput}");
                Console.WriteLine($"    backhoe: enabled {backhoe.Enabled}; swing {backhoeControl.swingInput} boom {backhoeControl.boomInput} arm {backhoeControl.armInput}");
                Console.WriteLine($"    stabilizers: input {stabilizersControl.leftInput}/{stabilizersControl.rightInput} position {stabilizers.LeftPositionRatio}/{stabilizers.RightPositionRatio} moving {stabilizers.IsMoving()}");
            }
            return 0;
        }

        /// <summary>
        /// Creates a named child under the parent at local (0, 1, z) and returns the component of
        /// type T added to it.
        /// </summary>
        private static T Part<T>(string name, Transform parent, float z) where T : Component
        {
            var part = new GameObject(name);
            // Passing false keeps the local coordinates rather than the world pose, so the
            // localPosition set next is relative to the parent.
            part.transform.SetParent(parent, false);
            part.transform.localPosition = new Vector3(0f, 1f, z);
            return part.AddComponent<T>();
        }
    }
}
