/*
 * Builds the motorcycle on one GameObject: a two-wheel controller, a 200 kg Rigidbody, the
 * manoeuvre controller, and the lean component with 35° on the front wheel and 5° on the rear,
 * plus a Kickstand on the Vehicle. Nine steps each set an input, speed or rotation, clear the
 * recorded forces and torques, step 0.02 s, and print the controller, lean and body values
 * followed by every force and torque applied in that frame.
 */
using System;
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics;

namespace Example.Scenes
{
    /// <summary>
    /// A motorcycle started by its Vehicle: kickstand down and up, the low-speed manoeuvre push, then
    /// riding and leaning at speed. The scene plays the physics' part (speed and bank); the project's
    /// components write the forces, torques, constraints and steering limits it prints.
    /// </summary>
    public static class MotorcycleScene
    {
        public static int Run(string[] args)
        {
            EngineLoop.Reset();
            var go = new GameObject("motorcycle");
            var bike = go.AddComponent<VPTwoWheelController>();
            var rb = go.AddComponent<Rigidbody>();
            rb.mass = 200f;
            var maneuver = go.AddComponent<ManeuverController>();
            var lean = go.AddComponent<MotorcycleLeanWorkarround>();
            lean.frontWheel = new MotorcycleLeanWorkarround.WheelTurn { maxAngle = 35f, bias = 0.5f };
            lean.rearWheel = new MotorcycleLeanWorkarround.WheelTurn { maxAngle = 5f, bias = 0.5f };
            var vehicle = go.AddComponent<Vehicle>();
            vehicle.AddInteriorComponent(new Kickstand());
            EngineLoop.Step(0.02f);
            var kickstand = vehicle.GetInteriorComponent<IKickstand>();
            // Speed norm, bank angle and lean input are read and set through the interface.
            IMotorcycleLean leanControl = lean;

            // 5 / 3.6 turns 5 km/h into about 1.39 m/s. Step 6 banks the body 10° about z, and
            // step 9 sets it upright again.
            Action[] steps =
            {
                () => kickstand.Mount(true),
                () => maneuver.SetInput(1f),
                () => kickstand.Mount(false),
                () => bike.speed = 0.5f,
                () => bike.speed = 5f / 3.6f,
                () => { maneuver.SetInput(0f); bike.speed = 8f; go.transform.rotation = Quaternion.Euler(0f, 0f, 10f); },
                () => leanControl.LeanInput = 0.5f,
                () => bike.speed = 20f,
                () => { leanControl.LeanInput = 0f; go.transform.rotation = Quaternion.identity; },
            };
            string[] names =
            {
                "kickstand down", "manoeuvre input 1", "kickstand up", "0.5 m/s", "5 km/h (manoeuvre max speed)",
                "manoeuvre off, 8 m/s, banked 10 deg", "lean input 0.5", "20 m/s", "lean input 0, upright"
            };
            for (int i = 0; i < steps.Length; ++i)
            {
                steps[i]();
                // Clearing after the action and before the step leaves only what the components
                // applied during this step in the printed lists.
                rb.forces.Clear();
                rb.torques.Clear();
                EngineLoop.Step(0.02f);
                Console.WriteLine($"{i + 1,2}. {names[i]}");
                Console.WriteLine($"    kickstand {kickstand.IsMounted}; manoeuvre input {maneuver.Input} raw {maneuver.RawForce:0.00} result {maneuver.ResultForce}");
                Console.WriteLine($"    built-in balance: keep vertical {bike.forceKeepVertical} auto {bike.autoEquilibrium} factor {bike.equilibriumFactor}; speed {bike.speed:0.00} norm {leanControl.SpeedNorm:0.00}");
                // Index 1 of wheelState is printed as the rear wheel's steer angle.
                Console.WriteLine($"    bank {leanControl.BankAngle:0.0} lean {leanControl.LeanInput}; max steer {bike.maxSteerAngle:0.0} rear steer {bike.wheelState[1].steerAngle:0.00}; constraints {rb.constraints}; yaw rate {rb.angularVelocity.y:0.000}");
                foreach (Rigidbody.Applied f in rb.forces)
                {
                    Console.WriteLine($"    force {f.value} {f.mode}{(f.relative ? " relative" : "")}");
                }
                foreach (Rigidbody.Applied t in rb.torques)
                {
                    Console.WriteLine($"    torque {t.value} {t.mode}{(t.relative ? " relative" : "")}");
                }
            }
            return 0;
        }
    }
}
