/*
 * Builds an EH5000 haul truck from a diesel-electric controller with an engine and a retarder,
 * adds the dump and grill-dryer components and the cab's interior components, then takes it
 * through twelve operator actions. After each action the scene runs PlayPhysics, then one engine
 * loop step, and prints the controller's bus slots and each component's state. The controller's
 * data bus is the shared state: the interior components read and write it, and PlayPhysics answers
 * them in the engine-working and gear slots. The dumper is looked up only after the first engine
 * step, and the speed limiter is built from it.
 */
using System;
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics.Specialized;

namespace Example.Scenes
{
    /// <summary>
    /// An EH5000 haul truck: key on and start, parking brake off, shift to D, set cruise at the
    /// current speed, raise the dump. The scene plays the vehicle physics' part (engine start, the
    /// selected mode, speed); the project's components do the rest.
    /// </summary>
    public static class TruckScene
    {
        public static int Run(string[] args)
        {
            EngineLoop.Reset();
            var go = new GameObject("EH5000");
            var truck = go.AddComponent<VPDieselElectricController>();
            truck.reverseSpeedLimitKph = 8f;
            var engine = new VehiclePhysics.Engine();
            truck.AddInternalObject(engine);
            truck.AddInternalObject(new VehiclePhysics.Retarder());
            var dumperControl = go.AddComponent<DumperControl>();
            go.AddComponent<GrillDryControl>();
            var vehicle = go.AddComponent<Vehicle>();
            vehicle.AddInteriorComponent(new IgnitionController());
            vehicle.AddInteriorComponent(new GearboxController());
            vehicle.AddInteriorComponent(new RigidFrameHaulerBrakes());
            vehicle.AddInteriorComponent(new AutoSpeedMode());
            vehicle.AddInteriorComponent(new VehicleDynamics.Retarder());
            // Vehicle slot 13 is the gear slot: it starts at Park, PlayPhysics copies requested
            // modes into it and the printout shows it as the gear.
            truck.data.Set(Channel.Vehicle, 13, (int)VehiclePhysics.Gearbox.AutomaticGear.P);
            // One engine step runs with the truck in Park before any interior component is looked
            // up or any action is taken.
            EngineLoop.Step(0.02f);

            var dumper = vehicle.GetInteriorComponent<IDumper>();
            // SafetySpeedLimiter is given the dumper found on the line above, so it can only be
            // added once that lookup has run.
            vehicle.AddInteriorComponent(new SafetySpeedLimiter(dumper));
            var ignition = vehicle.GetInteriorComponent<IIgnitionController>();
            var gearbox = vehicle.GetInteriorComponent<IGearbox>();
            var brakes = vehicle.GetInteriorComponent<IRigidFrameHaulerBrakes>();
            var autoSpeed = vehicle.GetInteriorComponent<IAutoSpeedMode>();
            var retarder = vehicle.GetInteriorComponent<IRetarder>();
            var grill = go.GetComponent<GrillDryControl>();

            // The key goes to Drive, then to Ignite so the engine can start, then back to Drive.
            // Mode 3 is the one labelled D, and cruise takes the current speed, which the action
            // sets to 8 just before.
            Action[] steps =
            {
                () => brakes.SetParkingBrake(true),
                () => ignition.SetKeyStatus(IgnitionState.Drive),
                () => ignition.SetKeyStatus(IgnitionState.Ignite),
                () => ignition.SetKeyStatus(IgnitionState.Drive),
                () => brakes.SetParkingBrake(false),
                () => gearbox.ShiftAutomaticMode(3),
                () => { truck.speed = 8f; autoSpeed.SetMode(VPDieselElectricController.AutoSpeedMode.Cruise); autoSpeed.SetCurrentSpeed(); },
                () => autoSpeed.ModifySpeed(2f),
                () => { retarder.MaxTorque = 90000f; retarder.PeakTorque = 120000f; grill.SetDryer(true); },
                () => dumper.SetDumpInput(1f),
                () => { dumper.FloatingDump = true; },
                () => brakes.SetServiceBrake(0.3f),
            };
            // Labels for the actions, matched by index; the loop runs over steps, so names needs
            // at least as many entries or the print throws.
            string[] names =
            {
                "parking brake on", "key Drive", "key Ignite", "key Drive", "parking brake off", "shift to D",
                "8 m/s, cruise at current speed", "cruise +2 km/h", "retarder torque, grill dryer on",
                "raise dump", "floating dump", "service brake 30%"
            };
            // Per action: apply it, write the physics' reply to the bus, then step the components,
            // so the printout shows the state after one full exchange.
            for (int i = 0; i < steps.Length; ++i)
            {
                steps[i]();
                PlayPhysics(truck, engine, ignition);
                EngineLoop.Step(0.02f);
                Console.WriteLine($"{i + 1,2}. {names[i]}");
                // Input channel (0) slots, in the printout's own labels: 9 key, 2 brake, 3
                // parking, 4 retarder, 6 requested mode.
                Console.WriteLine($"    bus in : key {truck.data.Get(0, 9)} brake {truck.data.Get(0, 2)} parking {truck.data.Get(0, 3)} retarder {truck.data.Get(0, 4)} mode {truck.data.Get(0, 6)}");
                // Vehicle channel (1) slots: 3 is the engine-working flag PlayPhysics writes, 13
                // the gear, shown as an AutomaticGear.
                Console.WriteLine($"    bus veh: working {truck.data.Get(1, 3)} mode {(VehiclePhysics.Gearbox.AutomaticGear)truck.data.Get(1, 13)}");
                Console.WriteLine($"    ignition {ignition.Status} (key {ignition.KeyStatus}, blocked {ignition.IsBlocked}, fuel blocked {engine.fuelBlocked}), engine working {engine.working} rpm {engine.rpm}");
                Console.WriteLine($"    gearbox {gearbox.GetAutomaticMode()} blocked {gearbox.IsBlocked}; parking switch {truck.parkingBrakeSwitch} load dump switch {truck.loadDumpBrakeSwitch}");
                Console.WriteLine($"    auto speed {truck.autoSpeedMode} active {autoSpeed.IsSpeedSetActive} target {autoSpeed.TargetSpeed:0.0} km/h; limits fwd {truck.forwardSpeedLimit} {truck.forwardSpeedLimitKph} rev {truck.reverseSpeedLimitKph}");
                Console.WriteLine($"    dump input {dumperControl.input} extend {dumperControl.extendRate:0.000} contract {dumperControl.contractRate:0.000} floating {dumper.FloatingDump}; retarder {retarder.MaxTorque}/{retarder.PeakTorque}; grill drying {grill.GrillsAreDrying()}");
            }
            return 0;
        }

        /// <summary>
        /// What the vehicle physics would compute: the engine starts on Ignite with fuel and runs at
        /// idle; the gearbox takes the requested mode.
        /// </summary>
        private static void PlayPhysics(VPDieselElectricController truck, VehiclePhysics.Engine engine, IIgnitionController ignition)
        {
            // The engine starts only while ignition reports Ignite and fuel is not blocked, and
            // keeps running until ignition reports Off. Example: action 3 (key Ignite) sets rpm to
            // 1300, and action 4 (key Drive) leaves it at 1300.
            if (ignition.Status == IgnitionState.Ignite && !engine.fuelBlocked)
            {
                engine.working = true;
                engine.rpm = 1300f;
            }
            // Off stops the engine; any status other than Ignite or Off leaves it as it is.
            if (ignition.Status == IgnitionState.Off)
            {
                engine.working = false;
                engine.rpm = 0f;
            }
            // Written on every pass as 1 or 0, so the bus follows the engine even when neither
            // branch above ran.
            truck.data.Set(Channel.Vehicle, 3, engine.working ? 1 : 0);
            // Zero in input slot 6 counts as no request, and the gear slot keeps its previous
            // value, at first Park.
            if (truck.data.Get(Channel.Input, 6) != 0)
            {
                truck.data.Set(Channel.Vehicle, 13, truck.data.Get(Channel.Input, 6));
            }
        }
    }
}
