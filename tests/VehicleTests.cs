/*
 * Exercises the hauler's interior components (ignition, gearbox, preselector, auto speed, brakes,
 * dumper, speed limiter, retarder and grill drying) on a diesel-electric controller. Each test
 * first calls Start, which builds a fresh GameObject carrying the controller, an engine, a
 * retarder, dumper and grill components and a Vehicle, registers the components under test and
 * steps the loop once. Tests then drive the components through their interfaces. They feed in
 * vehicle state by writing the controller's data bus with SetBus and advance time with EngineLoop.
 * Finally they check what the components wrote back to the bus or to controller fields.
 */
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics.Specialized;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Holds one vehicle per test in fields that Start reassigns, so every test calls Start before
    /// touching them.
    /// </summary>
    public class VehicleTests
    {
        private GameObject go;
        private VPDieselElectricController truck;
        /// <summary>
        /// Created on every Start even when not attached, so Run and the fuelBlocked checks always
        /// have an object; only withEngine registers it with the controller.
        /// </summary>
        private VehiclePhysics.Engine engine;
        private Vehicle vehicle;

        /// <summary>An EH5000-like hauler started by its Vehicle with the given interior components.</summary>
        private void Start(bool withEngine, params object[] components)
        {
            // The reset comes first so loop state from an earlier test does not carry into this
            // test's steps.
            EngineLoop.Reset();
            Debug.Console = false;
            go = new GameObject("truck");
            truck = go.AddComponent<VPDieselElectricController>();
            // The speed limiter test later expects exactly this 7 km/h to come back when reverse
            // is released.
            truck.reverseSpeedLimitKph = 7f;
            engine = new VehiclePhysics.Engine();
            // Without the engine, GetInteriorComponent<IEngine> returns null, which the
            // IgnitionWithoutEngine test asserts.
            if (withEngine)
            {
                truck.AddInternalObject(engine);
            }
            truck.AddInternalObject(new VehiclePhysics.Retarder());
            var dumperControl = go.AddComponent<DumperControl>();
            // These are the base rates the dumper test scales; at 700 rpm they come back
            // unchanged.
            dumperControl.extendRate = 0.2f;
            dumperControl.contractRate = 0.1f;
            go.AddComponent<GrillDryControl>();
            // Vehicle is added only after the controller has its internal objects and the other
            // components; the interior components are then registered on it.
            vehicle = go.AddComponent<Vehicle>();
            foreach (object c in components)
            {
                vehicle.AddInteriorComponent(c);
            }
            // One step lets registered components make their first update; the limiter test shows
            // its limits change only after a step.
            EngineLoop.Step(0.02f);
        }

        /// <summary>
        /// Channel 0 holds values components write (key, gear requests, brake levels) and pedal
        /// values the tests inject; channel 1 holds what tests write as the vehicle's reported
        /// state, such as current gear (id 12), automatic mode (id 13) and shifting (id 14).
        /// </summary>
        private int Bus(int channel, int id) => truck.data.Get(channel, id);

        private void SetBus(int channel, int id, int value) => truck.data.Set(channel, id, value);

        /// <summary>
        /// Sets the engine fields directly; components see the new working flag and rpm on their
        /// next call, with no step needed.
        /// </summary>
        private void Run(bool working, float rpm)
        {
            engine.working = working;
            engine.rpm = rpm;
        }

        [Fact]
        public void Ignition_KeyGoesToBus_BlockHoldsIgniteAtDriveAndCutsFuel()
        {
            Start(true, new IgnitionController());
            var ignition = vehicle.GetInteriorComponent<IIgnitionController>();
            Assert.Equal((int)IgnitionState.Off, Bus(0, 9));

            // Drive reaches the bus at once because no blocker is set yet.
            ignition.SetKeyStatus(IgnitionState.Drive);
            Assert.Equal((int)IgnitionState.Drive, Bus(0, 9));
            ignition.SetBlocked(this, true);
            // While blocked, Ignite is held back: fuel is cut and both status and bus stay at
            // Drive.
            ignition.SetKeyStatus(IgnitionState.Ignite);
            Assert.True(engine.fuelBlocked);
            Assert.Equal(IgnitionState.Drive, ignition.Status);
            Assert.Equal((int)IgnitionState.Drive, Bus(0, 9));

            // Removing the only blocker releases fuel and applies the held Ignite to the bus
            // without another key call.
            ignition.SetBlocked(this, false);
            Assert.False(engine.fuelBlocked);
            Assert.Equal((int)IgnitionState.Ignite, Bus(0, 9));
        }

        [Theory]
        [InlineData("IgnitionController", false, IgnitionState.Off)]
        [InlineData("MultiBlockableIgnitionController", false, IgnitionState.Drive)]
        [InlineData("ElectricEnginelIgnitionController", true, IgnitionState.Off)]
        public void Ignition_BlockWhileRunningAndTurning(string type, bool appliedWhileWorking, IgnitionState igniteWhileTurning)
        {
            // Builds the controller by name from the Vehicle assembly's VehicleDynamics namespace,
            // so one body covers all three types.
            object controller = System.Activator.CreateInstance(typeof(Vehicle).Assembly.GetType("VehicleDynamics." + type));
            Start(true, controller);
            var ignition = (IIgnitionController)controller;
            var keys = new System.Collections.Generic.List<IgnitionState>();
            // The three recorded keys match the three SetKeyStatus calls, so releasing the block
            // later adds no event of its own.
            ignition.OnKeyStatusChange += keys.Add;
            ignition.SetKeyStatus(IgnitionState.Drive);
            Run(true, 1000f);
            // With the engine working at 1000 rpm, only the electric-engine controller reports the
            // block at once; the other two defer it.
            ignition.SetBlocked("a", true);
            Assert.Equal(appliedWhileWorking, ignition.IsBlocked);

            // Stopped engine: the next key change applies the block; every blocker counts until
            // the last one goes.
            Run(false, 0f);
            ignition.SetKeyStatus(IgnitionState.Off);
            Assert.True(ignition.IsBlocked);
            Assert.True(engine.fuelBlocked);
            // Blocker "b" is added before "a" is removed, which keeps the block in force.
            ignition.SetBlocked("b", true);
            ignition.SetBlocked("a", false);
            Assert.True(ignition.IsBlocked);

            // Still turning above half the minimum rpm.
            Run(false, 300f);
            // At 300 rpm with the engine not working, Ignite resolves to Off for two types and to
            // Drive for the multi-blockable one, as the InlineData rows give.
            ignition.SetKeyStatus(IgnitionState.Ignite);
            Assert.Equal(igniteWhileTurning, ignition.Status);
            // Once the last blocker goes, every type ends on Ignite.
            ignition.SetBlocked("b", false);
            Assert.False(ignition.IsBlocked);
            Assert.Equal(IgnitionState.Ignite, ignition.Status);
            Assert.Equal(new[] { IgnitionState.Drive, IgnitionState.Off, IgnitionState.Ignite }, keys);
        }

        [Fact]
        public void IgnitionWithoutEngine_RunsKeyStateMachineAndWritesShiftedValue()
        {
            Start(false, new IgnitionWithoutEngine());
            Assert.Null(vehicle.GetInteriorComponent<IEngine>());
            var ignition = vehicle.GetInteriorComponent<IIgnitionController>();
            // The bus holds a shifted value here: -1 at start with the key Off, 1 for Ignite and 0
            // for Drive, whereas IgnitionController's bus value equals the enum value.
            Assert.Equal(-1, Bus(0, 9));
            ignition.SetKeyStatus(IgnitionState.Ignite);
            Assert.Equal(IgnitionState.Ignite, ignition.Status);
            Assert.Equal(1, Bus(0, 9));

            // While blocked, the key change is ignored outright: status and bus keep Ignite.
            ignition.SetBlocked(this, true);
            ignition.SetKeyStatus(IgnitionState.Off);
            Assert.Equal(IgnitionState.Ignite, ignition.Status);
            Assert.Equal(1, Bus(0, 9));

            // After unblocking, a new request goes through normally.
            ignition.SetBlocked(this, false);
            ignition.SetKeyStatus(IgnitionState.Drive);
            Assert.Equal(IgnitionState.Drive, ignition.Status);
            Assert.Equal(0, Bus(0, 9));
        }

        [Fact]
        public void Gearbox_SetsAndShiftsManualGears_StepsAutomaticModes_IgnoresWritesWhileBlocked()
        {
            Start(true, new GearboxController());
            var gearbox = vehicle.GetInteriorComponent<IGearbox>();
            // Five forward gears and automatic mode come from the default setup.
            Assert.Equal(5, gearbox.ForwardGearCount);
            Assert.True(gearbox.IsAutomatic());

            // Accepted manual gear requests land on channel 0 id 5.
            Assert.True(gearbox.SetManualGear(3));
            Assert.Equal(3, Bus(0, 5));
            // With gear 2 reported, asking for 2 again is refused; once id 14 reports a shift, the
            // same request is accepted.
            SetBus(1, 12, 2);
            Assert.False(gearbox.SetManualGear(2));
            SetBus(1, 14, 1);
            Assert.True(gearbox.IsShifting());
            Assert.True(gearbox.SetManualGear(2));
            Assert.Equal(2, Bus(0, 5));
            // Relative shifts write only the sign to id 7: +3 gives 1 and -2 gives -1.
            gearbox.ShiftManualGear(3);
            Assert.Equal(1, Bus(0, 7));
            gearbox.ShiftManualGear(-2);
            Assert.Equal(-1, Bus(0, 7));

            // Automatic steps start from the mode reported on id 13 and write to id 6: P plus 1
            // gives R, N plus 5 stops at D, and M minus 1 gives D.
            SetBus(1, 13, (int)VehiclePhysics.Gearbox.AutomaticGear.P);
            gearbox.ShiftAutomaticMode(1);
            Assert.Equal((int)VehiclePhysics.Gearbox.AutomaticGear.R, Bus(0, 6));
            SetBus(1, 13, (int)VehiclePhysics.Gearbox.AutomaticGear.N);
            Assert.Equal(GearboxAutomaticGear.N, gearbox.GetAutomaticMode());
            gearbox.ShiftAutomaticMode(5);
            Assert.Equal((int)VehiclePhysics.Gearbox.AutomaticGear.D, Bus(0, 6));
            SetBus(1, 13, (int)VehiclePhysics.Gearbox.AutomaticGear.M);
            gearbox.ShiftAutomaticMode(-1);
            Assert.Equal((int)VehiclePhysics.Gearbox.AutomaticGear.D, Bus(0, 6));

            // While blocked, every set or shift call is ignored, so ids 6, 5 and 7 keep their
            // earlier D, 2 and -1.
            gearbox.SetBlocked(true);
            SetBus(1, 13, (int)VehiclePhysics.Gearbox.AutomaticGear.D);
            gearbox.ShiftAutomaticMode(-1);
            Assert.False(gearbox.SetManualGear(4));
            gearbox.ShiftManualGear(1);
            Assert.Equal((int)VehiclePhysics.Gearbox.AutomaticGear.D, Bus(0, 6));
            Assert.Equal(2, Bus(0, 5));
            Assert.Equal(-1, Bus(0, 7));
        }

        [Fact]
        public void GearboxStateMachine_MovesThroughTheHPattern()
        {
            Start(true, new GearboxController());
            var machine = new GearboxStateMachine(vehicle.GetInteriorComponent<IGearbox>());
            var moves = new[]
            {
                (GearboxStateMachine.Event.FullDown, 1), (GearboxStateMachine.Event.FullUp, 2),
                (GearboxStateMachine.Event.FullUp, 3), (GearboxStateMachine.Event.MiddleDown, 3),
                (GearboxStateMachine.Event.FullDown, 2), (GearboxStateMachine.Event.MiddleDown, 0),
                (GearboxStateMachine.Event.FullUp, 2), (GearboxStateMachine.Event.FullDown, 1),
                (GearboxStateMachine.Event.MiddleUp, 0)
            };
            // Copying the requested gear (id 5) into the reported gear (id 12) after each event
            // lets the next event start from an engaged gear; for example, from 3 MiddleDown stays
            // at 3 and the following FullDown reaches 2.
            foreach (var (e, gear) in moves)
            {
                machine.NextGear(e);
                Assert.Equal(gear, machine.GetCurrentGear());
                SetBus(1, 12, Bus(0, 5));
            }
            // The closing MiddleUp leaves neutral requested on the bus.
            Assert.Equal(0, Bus(0, 5));
        }

        [Fact]
        public void GearPreselector_CommitsOnClutch_CancelsOnTimeOut_WaitsWhileBlocked()
        {
            Start(true, new GearPreselector());
            var preselector = vehicle.GetInteriorComponent<IGearPreselector>();
            // With gear 2 engaged, each -1 preselects one gear higher: first 3, then 4.
            SetBus(1, 12, 2);
            preselector.PreselectGear(-1);
            Assert.Equal(3, preselector.PreselectedGear);
            preselector.PreselectGear(-1);
            Assert.Equal(4, preselector.PreselectedGear);
            // With 9500 on channel 0 id 4, the next step commits the preselection: gear 4 is
            // requested and the preselection clears.
            SetBus(0, 4, 9500);
            EngineLoop.Step(0.02f);
            Assert.Equal(4, Bus(0, 5));
            Assert.False(preselector.HasPreselectedGear);

            SetBus(0, 4, 0);
            preselector.PreselectGear(1);
            // Blocked, with the same 9500 present, the preselection survives 9 s of half-second
            // steps but is gone by 10.5 s, and the requested gear stays 4, so the timeout cancels
            // rather than commits.
            preselector.SetBlocked(true);
            SetBus(0, 4, 9500);
            EngineLoop.Run(9f, 0.5f);
            Assert.True(preselector.HasPreselectedGear);
            EngineLoop.Run(1.5f, 0.5f);
            Assert.False(preselector.HasPreselectedGear);
            Assert.Equal(4, Bus(0, 5));
        }

        [Fact]
        public void GearPreselector_LimitsReverseNeutralAndDistance()
        {
            Start(true, new GearPreselector());
            var preselector = vehicle.GetInteriorComponent<IGearPreselector>();
            // At most maximumDifference (4) gears away and no more than the forward gears (5).
            SetBus(1, 12, 1);
            // From gear 1, -6 would reach 7 but stops at 5, which fits both limits.
            preselector.PreselectGear(-6);
            Assert.Equal(5, preselector.PreselectedGear);
            // Landing back on the current gear cancels.
            preselector.PreselectGear(4);
            // From 5, +4 lands on gear 1, the engaged gear, so nothing stays preselected.
            Assert.False(preselector.HasPreselectedGear);
            // Reverse from first; first from reverse.
            preselector.PreselectGear(1);
            // From first, +1 goes to reverse; from reverse, -2 lands on 1, passing over neutral.
            Assert.Equal(-1, preselector.PreselectedGear);
            SetBus(1, 12, -1);
            preselector.PreselectGear(-2);
            Assert.Equal(1, preselector.PreselectedGear);
            preselector.ResetPreseletedGear();

            // From neutral, reverse and neutral need the vehicle stopped with a brake set.
            SetBus(1, 12, 0);
            // In neutral with no brake set, neither reverse nor neutral is preselected.
            preselector.PreselectGear(1);
            preselector.PreselectNeutral();
            Assert.False(preselector.HasPreselectedGear);
            // 5000 on channel 0 id 3 is not enough while channel 1 id 0 reads 3; only after it
            // drops to 0 can neutral be preselected.
            SetBus(0, 3, 5000);
            SetBus(1, 0, 3);
            preselector.PreselectNeutral();
            Assert.False(preselector.HasPreselectedGear);
            SetBus(1, 0, 0);
            preselector.PreselectNeutral();
            Assert.True(preselector.HasPreselectedGear);
            Assert.Equal(0, preselector.PreselectedGear);
            // From a preselected neutral, +1 moves to reverse.
            preselector.PreselectGear(1);
            Assert.Equal(-1, preselector.PreselectedGear);

            // Nothing is preselected during a shift.
            preselector.ResetPreseletedGear();
            // A shift reported on id 14 refuses the request that would otherwise give 3 from gear
            // 2.
            SetBus(1, 14, 1);
            SetBus(1, 12, 2);
            preselector.PreselectGear(-1);
            Assert.False(preselector.HasPreselectedGear);
        }

        [Fact]
        public void AutoSpeed_SetsAdjustsAndResumes_PedalsDropTheHold()
        {
            Start(true, new AutoSpeedMode());
            var auto = vehicle.GetInteriorComponent<IAutoSpeedMode>();
            // Channel 1 id 3 set to 1 lets auto speed engage; the DisablingRules test sets it to 0
            // to stop the engine.
            SetBus(1, 3, 1);
            truck.speed = 10f;
            auto.SetMode(VPDieselElectricController.AutoSpeedMode.Cruise);
            // The target comes from truck.speed: 10 × 3.6 = 36 km/h.
            auto.SetCurrentSpeed();
            Assert.Equal(36f, auto.TargetSpeed, 3);
            Assert.Equal(VPDieselElectricController.AutoSpeedMode.Cruise, truck.autoSpeedMode);
            // 36 - 50 would be negative, so the cruise speed floors at 0; +20 then gives 20.
            auto.ModifySpeed(-50f);
            Assert.Equal(0f, truck.cruiseControlSpeedKph);
            auto.ModifySpeed(20f);
            EngineLoop.Step(0.02f);
            Assert.True(auto.IsSpeedSetActive);

            // 1000 on channel 0 id 2 drops the hold and turns the controller's mode Off on the
            // next step.
            SetBus(0, 2, 1000);
            EngineLoop.Step(0.02f);
            Assert.False(auto.IsSpeedSetActive);
            Assert.Equal(VPDieselElectricController.AutoSpeedMode.Off, truck.autoSpeedMode);
            SetBus(0, 2, 0);
            // Resuming reuses the last target of 20; a value on id 4 then drops the hold again.
            auto.SetLastSpeed();
            Assert.True(auto.IsSpeedSetActive);
            Assert.Equal(20f, auto.TargetSpeed);
            SetBus(0, 4, 1000);
            EngineLoop.Step(0.02f);
            Assert.False(auto.IsSpeedSetActive);
        }

        [Fact]
        public void AutoSpeed_DisablingRules()
        {
            Start(true, new AutoSpeedMode());
            var auto = vehicle.GetInteriorComponent<IAutoSpeedMode>();
            SetBus(1, 3, 1);
            truck.speed = 5f;
            auto.SetMode(VPDieselElectricController.AutoSpeedMode.Retarder);
            truck.autoRetarderSpeedKph = 0f;
            // With the stored retarder speed at 0, resuming does nothing.
            auto.SetLastSpeed();
            Assert.False(auto.IsSpeedSetActive);
            // 5 × 3.6 = 18 km/h.
            auto.SetCurrentSpeed();
            Assert.Equal(18f, truck.autoRetarderSpeedKph, 3);

            // The retarder hold ends on the accelerator or near standstill.
            SetBus(0, 1, 1000);
            EngineLoop.Step(0.02f);
            Assert.False(auto.IsSpeedSetActive);
            SetBus(0, 1, 0);
            auto.SetLastSpeed();
            // A speed of 0.1 counts as near standstill and ends the hold on the next step.
            truck.speed = 0.1f;
            EngineLoop.Step(0.02f);
            Assert.False(auto.IsSpeedSetActive);
            truck.speed = 5f;

            auto.SetLastSpeed();
            // Disabling drops the hold but keeps the stored 18.
            auto.AutoSpeedDisabled = true;
            EngineLoop.Step(0.02f);
            Assert.False(auto.IsSpeedSetActive);
            Assert.Equal(18f, truck.autoRetarderSpeedKph, 3);
            auto.AutoSpeedDisabled = false;

            // The engine stopping drops the hold and resets both targets to 10 km/h.
            auto.SetLastSpeed();
            SetBus(1, 3, 0);
            EngineLoop.Step(0.02f);
            Assert.False(auto.IsSpeedSetActive);
            Assert.Equal(10f, truck.autoRetarderSpeedKph);
            Assert.Equal(10f, truck.cruiseControlSpeedKph);
        }

        [Fact]
        public void HaulerBrakes_ParkingBlocksIgnition_LoadDumpBrakeAuto_LockGearbox_PedalsToBus()
        {
            // All three components share one vehicle, so the brakes can act on the ignition and
            // the gearbox.
            Start(true, new IgnitionController(), new GearboxController(), new RigidFrameHaulerBrakes());
            var ignition = vehicle.GetInteriorComponent<IIgnitionController>();
            var gearbox = vehicle.GetInteriorComponent<IGearbox>();
            var brakes = vehicle.GetInteriorComponent<IRigidFrameHaulerBrakes>();
            // With the parking brake off, ignition starts blocked.
            Assert.True(ignition.IsBlocked);

            // Parking brake on releases the ignition, blocks the gearbox and writes the full 10000
            // to id 3; turning it off reverses all three.
            brakes.SetParkingBrake(true);
            Assert.False(ignition.IsBlocked);
            Assert.True(truck.parkingBrakeSwitch);
            Assert.True(gearbox.IsBlocked);
            Assert.Equal(10000, Bus(0, 3));
            brakes.SetParkingBrake(false);
            Assert.True(ignition.IsBlocked);
            Assert.False(gearbox.IsBlocked);
            Assert.Equal(0, Bus(0, 3));

            // In D at speed 0.2, this call turns the load-dump switch on and blocks the gearbox;
            // with N reported, the next call turns it off and releases the gearbox.
            SetBus(1, 13, (int)VehiclePhysics.Gearbox.AutomaticGear.D);
            truck.speed = 0.2f;
            brakes.SetLoadDumpBrake(false);
            Assert.True(truck.loadDumpBrakeSwitch);
            Assert.True(gearbox.IsBlocked);
            SetBus(1, 13, (int)VehiclePhysics.Gearbox.AutomaticGear.N);
            brakes.SetLoadDumpBrake(false);
            Assert.False(truck.loadDumpBrakeSwitch);
            Assert.False(gearbox.IsBlocked);

            // Not while moving.
            truck.speed = 3f;
            // At speed 3 the request is refused and BlockedBrakes reports it.
            brakes.SetLoadDumpBrake(true);
            Assert.True(brakes.BlockedBrakes);
            Assert.False(truck.loadDumpBrakeSwitch);

            // Pedal fractions are scaled by 10000: 0.25 gives 2500 on Brake and 0.5 gives 5000 on
            // id 4.
            brakes.SetServiceBrake(0.25f);
            brakes.SetRetarderBrake(0.5f);
            Assert.Equal(2500, Bus(0, (int)InputData.Brake));
            Assert.Equal(5000, Bus(0, 4));
        }

        [Fact]
        public void SafetySpeedLimiter_ForwardLimit_FloatingDumpRestoresReverse()
        {
            Start(true);
            var dumper = vehicle.GetInteriorComponent<IDumper>();
            // The limiter gets the dumper so that floating dump can release its limits.
            var limiter = new SafetySpeedLimiter(dumper);
            vehicle.AddInteriorComponent(limiter);
            // Before a step the forward limit still holds 5; the step applies 10 km/h forward and
            // zero reverse.
            Assert.Equal(5f, truck.forwardSpeedLimitKph);
            EngineLoop.Step(0.02f);
            Assert.Equal(10f, truck.forwardSpeedLimitKph);
            Assert.True(truck.forwardSpeedLimit);
            Assert.Equal(0f, truck.reverseSpeedLimitKph);

            // With speed control on and floating dump set, the step restores forward 5, turns the
            // forward limit off and puts reverse back to the 7 set in Start.
            limiter.IsSpeedControlEnabled = true;
            dumper.FloatingDump = true;
            EngineLoop.Step(0.02f);
            Assert.Equal(5f, truck.forwardSpeedLimitKph);
            Assert.False(truck.forwardSpeedLimit);
            Assert.Equal(7f, truck.reverseSpeedLimitKph);
        }

        [Fact]
        public void Dumper_RatesScaleWithRpm_NoMovementWithEngineOff()
        {
            Start(true);
            var dumper = vehicle.GetInteriorComponent<IDumper>();
            var control = go.GetComponent<DumperControl>();
            // At 700 rpm the base rates from Start hold.
            Run(true, 700f);
            dumper.SetDumpInput(0.5f);
            Assert.Equal(0.5f, control.input);
            Assert.Equal(0.2f, control.extendRate, 5);
            // Rates rise with rpm, consistent with linear scaling: 2000 gives 1.4× (0.28 and
            // 0.14), and 1350, halfway from 700, gives 1.2× (0.24).
            Run(true, 2000f);
            dumper.SetDumpInput(1f);
            dumper.SetDumpInput(1f);
            Assert.Equal(0.28f, control.extendRate, 5);
            Assert.Equal(0.14f, control.contractRate, 5);
            Run(true, 1350f);
            dumper.SetDumpInput(1f);
            Assert.Equal(0.24f, control.extendRate, 5);

            // With the engine not working, the dump input is forced to 0.
            Run(false, 0f);
            dumper.SetDumpInput(1f);
            Assert.Equal(0f, control.input);
        }

        [Fact]
        public void Retarder_TorqueSettingsReadAndWritten_GrillDryingFlag()
        {
            Start(true, new VehicleDynamics.Retarder());
            var retarder = vehicle.GetInteriorComponent<IRetarder>();
            // These are the settings of the retarder internal object added in Start; the interior
            // component reads and writes these same values.
            var settings = ((VehiclePhysics.Retarder)truck.GetInternalObject(typeof(VehiclePhysics.Retarder))).settings;
            Assert.True(retarder.HasSettings);
            // The link works both ways: a field set here shows through PeakTorque, and a MaxTorque
            // write lands in settings.
            settings.peakTorque = 50f;
            retarder.MaxTorque = 80f;
            Assert.Equal(80f, settings.maxTorque);
            Assert.Equal(50f, retarder.PeakTorque);

            var grill = vehicle.GetInteriorComponent<IGrillDryControl>();
            // The interior grill control is the GrillDryControl instance added in Start.
            Assert.Same(go.GetComponent<GrillDryControl>(), grill);
            grill.SetDryer(true);
            Assert.True(grill.GrillsAreDrying());
        }
    }
}
