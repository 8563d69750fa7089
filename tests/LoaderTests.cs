/*
 * Checks the interior components that Vehicle builds from the physics controller and the control
 * components on the same GameObject: wheel loader, backhoe seat, stabilizers, transfer and
 * inclinometer, kickstand, and the motorcycle maneuver and lean helpers. Start assembles the
 * object in a fixed order: physics, rigidbody, an engine registered as an internal object, the
 * parts a test adds, then Vehicle with extra interior components. One loop step then starts it.
 * Tests fetch interfaces with GetInteriorComponent and check that inputs reach the control
 * components' fields only under the right engine, enable and limit conditions. The motorcycle
 * tests use StepForce, which clears the rigidbody's recorded forces and torques before each step
 * so index 0 is that step's first entry.
 */
using System;
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics;
using VehiclePhysics.Specialized;
using Xunit;

namespace Tests
{
    public class LoaderTests
    {
        /// <summary>
        /// Start sets these fields. xUnit creates a new test-class instance per test, so they never
        /// carry over between tests.
        /// </summary>
        private GameObject go;
        private VehicleBase physics;
        private VehiclePhysics.Engine engine;
        private Vehicle vehicle;

        /// <summary>A vehicle whose physics is T, with an engine, the parts the scene adds (build) and the interior components, started by its Vehicle.</summary>
        private void Start<T>(Action<GameObject> build, params object[] components) where T : VehicleBase
        {
            EngineLoop.Reset();
            Debug.Console = false;
            go = new GameObject("vehicle");
            physics = go.AddComponent<T>();
            go.AddComponent<Rigidbody>();
            engine = new VehiclePhysics.Engine();
            // The tests toggle engine.working to gate every input. The engine starts not working,
            // so inputs are dropped until a test turns it on.
            physics.AddInternalObject(engine);
            // The test's parts are added before Vehicle, so its controls and anchors already exist
            // when Vehicle is added and stepped.
            build(go);
            vehicle = go.AddComponent<Vehicle>();
            foreach (object c in components)
            {
                vehicle.AddInteriorComponent(c);
            }
            // A single step starts Vehicle, after which the interior interfaces can be fetched.
            EngineLoop.Step(0.02f);
        }

        [Fact]
        public void WheelLoader_InputsReachControlOnlyWithEngineOnAndArmEnabled()
        {
            Start<VPVehicleController>(g => g.AddComponent<WheelLoaderControl>());
            var control = go.GetComponent<WheelLoaderControl>();
            var loader = vehicle.GetInteriorComponent<IWheelLoader>();

            loader.SetBoomInput(1f);
            loader.SetBucketInput(-1f);
            // The engine is not working yet, so both inputs are ignored and stay at 0.
            Assert.Equal(0f, control.boomInput);
            Assert.Equal(0f, control.bucketInput);

            engine.working = true;
            loader.SetBoomInput(1f);
            loader.SetBucketInput(-1f);
            Assert.Equal(1f, control.boomInput);
            Assert.Equal(-1f, control.bucketInput);

            // The bucket alone, then the whole arm (which also stops the bucket).
            loader.BucketEnabled = false;
            loader.SetBoomInput(0.5f);
            loader.SetBucketInput(0.5f);
            Assert.Equal(0.5f, control.boomInput);
            // With the bucket disabled, the boom input still passes but the bucket input is
            // zeroed.
            Assert.Equal(0f, control.bucketInput);
            loader.BucketEnabled = true;
            loader.ArmEnabled = false;
            loader.SetBoomInput(0.5f);
            loader.SetBucketInput(0.5f);
            Assert.Equal(0f, control.boomInput);
            Assert.Equal(0f, control.bucketInput);
        }

        /// <summary>
        /// Adds a child at local (0, 1, z), with worldPositionStays false so the offset is relative
        /// to the parent. Under the vehicle at the origin, the back anchor lands at world z = -4
        /// and y = 1.
        /// </summary>
        private static T Child<T>(Transform parent, float z) where T : Component
        {
            var child = new GameObject(typeof(T).Name);
            child.transform.SetParent(parent, false);
            child.transform.localPosition = new Vector3(0f, 1f, z);
            return child.AddComponent<T>();
        }

        [Fact]
        public void BackhoeLoader_SeatSwitchesArmsAndMovesCargoBetweenAnchors_SameSeatTwiceDoesNothing()
        {
            CargoAnchorSwitcher back = null, front = null;
            CargoManager cargo = null;
            // The backhoe is built here and handed to Start as an extra interior component, so the
            // test can drive it directly.
            var backhoe = new ExcavatorBackhoe(ScriptableObject.CreateInstance<ExcavatorBackhoeSettings>());
            Start<VPVehicleController>(g =>
            {
                g.AddComponent<WheelLoaderControl>();
                g.AddComponent<ExcavatorLoaderControl>();
                g.AddComponent<VPPIntegration>().miscellaneousTransforms = new[] { g.transform, g.transform, g.transform, g.transform };
                // The back anchor comes first in the hierarchy: the loader orders them along the vehicle.
                back = Child<CargoAnchorSwitcher>(g.transform, -4f);
                front = Child<CargoAnchorSwitcher>(g.transform, 3f);
                // The cargo starts under the front anchor, at world z = 3 + 0.5 = 3.5.
                cargo = Child<CargoManager>(front.transform, 0.5f);
            }, backhoe);
            engine.working = true;
            var seat = vehicle.GetInteriorComponent<IBackhoeLoader>();
            var loader = vehicle.GetInteriorComponent<IWheelLoader>();
            var loaderControl = go.GetComponent<WheelLoaderControl>();
            var backhoeControl = go.GetComponent<ExcavatorLoaderControl>();
            // The seat starts at the front, so the backhoe is disabled and its boom input is
            // dropped.
            Assert.Equal(BackhoeLoader.SeatPositionType.front, seat.SeatPosition);
            Assert.False(backhoe.Enabled);
            backhoe.SetBoomInput(1f);
            Assert.Equal(0f, backhoeControl.boomInput);

            // Moving to the back seat enables the backhoe, disables the wheel-loader arm, and
            // re-parents the cargo to the back anchor.
            seat.SetSeatPosition(BackhoeLoader.SeatPositionType.back);
            Assert.True(backhoe.Enabled);
            Assert.False(loader.ArmEnabled);
            backhoe.SetBoomInput(1f);
            loader.SetBoomInput(1f);
            Assert.Equal(1f, backhoeControl.boomInput);
            Assert.Equal(0f, loaderControl.boomInput);
            Assert.Same(back.transform, cargo.transform.parent);
            // The cargo's world z becomes -4, the back anchor's own z, rather than keeping its
            // 3.5. Raising the anchor by 1 then carries the cargo from y = 1 to y = 2, which shows
            // it follows as a child.
            Assert.Equal(-4f, cargo.transform.position.z, 3);
            back.transform.position += Vector3.up;
            Assert.Equal(2f, cargo.transform.position.y, 3);

            // The same seat again neither re-disables the front arm nor re-anchors the cargo.
            loader.ArmEnabled = true;
            // Detaches the cargo while keeping its world position, so any re-anchoring by the
            // repeated seat call would show up as a non-null parent.
            cargo.transform.SetParent(null, true);
            seat.SetSeatPosition(BackhoeLoader.SeatPositionType.back);
            Assert.True(loader.ArmEnabled);
            Assert.Null(cargo.transform.parent);

            // Puts the cargo back under the back anchor by hand. Switching to the front seat must
            // then move it to the front anchor.
            cargo.transform.SetParent(back.transform, true);
            seat.SetSeatPosition(BackhoeLoader.SeatPositionType.front);
            Assert.False(backhoe.Enabled);
            Assert.True(loader.ArmEnabled);
            Assert.Same(front.transform, cargo.transform.parent);
        }

        [Fact]
        public void Stabilizers_InputsReachControlWithEngineOn_MovingOnlyTowardALimitNotReached()
        {
            Start<VPVehicleController>(g => g.AddComponent<StabilizersControl>());
            var control = go.GetComponent<StabilizersControl>();
            var stabilizers = vehicle.GetInteriorComponent<IStabilizers>();

            stabilizers.SetLeftInput(1f);
            Assert.Equal(0f, control.leftInput);
            // The engine is off, so the input is dropped and nothing moves.
            Assert.False(stabilizers.IsMoving());

            engine.working = true;
            stabilizers.SetLeftInput(1f);
            stabilizers.SetRightInput(-0.5f);
            Assert.Equal(1f, control.leftInput);
            Assert.Equal(-0.5f, control.rightInput);
            // Left goes down from 0, right is already up.
            Assert.True(stabilizers.IsMoving());

            // Positions run from 0 to 1. Left at 1 with input +1 has reached its limit, and right
            // at 0 with a negative input is already at its other limit, so nothing moves.
            control.leftPosition = 1f;
            Assert.False(stabilizers.IsMoving());
            // Right at 0.4 with input -0.5 can still move toward 0.
            control.rightPosition = 0.4f;
            Assert.True(stabilizers.IsMoving());
            stabilizers.SetRightInput(0f);
            control.leftPosition = 0.5f;
            stabilizers.SetLeftInput(-1f);
            Assert.True(stabilizers.IsMoving());
            control.leftPosition = 0f;
            // Left at 0 with input -1 has reached its limit, so movement stops.
            Assert.False(stabilizers.IsMoving());
        }

        [Fact]
        public void Pickup_TransferAndDifferentialRaiseEvents_InclinometerSignedAndMax()
        {
            // Chains is what makes the transfer and the inclinometer available.
            Start<VPVehicleController>(g => g.AddComponent<Chains>());
            var transfer = vehicle.GetInteriorComponent<ITransfer>();
            var inclinometer = vehicle.GetInteriorComponent<IInclinometer>();
            int transfers = 0, differentials = 0;
            transfer.OnTransfer += () => transfers++;
            transfer.OnDifferential += () => differentials++;

            transfer.SetTransferInput(TransferState.FourL);
            transfer.SetDifferentialBlock(true);
            // Each setter raised its own event exactly once.
            Assert.Equal((1, 1), (transfers, differentials));
            Assert.Equal(TransferState.FourL, transfer.TransferPosition);
            Assert.True(transfer.DifferentialBlock);

            go.transform.rotation = Quaternion.Euler(0f, 0f, -20f);
            // Rolling has the opposite sign to the z rotation: -20° reads 20 and 10° reads -10.
            // Pitching is likewise opposite to the x rotation.
            Assert.Equal(20f, inclinometer.Rolling, 3);
            go.transform.rotation = Quaternion.Euler(0f, 0f, 10f);
            Assert.Equal(-10f, inclinometer.Rolling, 3);
            go.transform.rotation = Quaternion.Euler(15f, 0f, 0f);
            Assert.Equal(-15f, inclinometer.Pitching, 3);
            go.transform.rotation = Quaternion.Euler(-5f, 0f, 0f);
            Assert.Equal(5f, inclinometer.Pitching, 3);
            // The maxima keep the largest magnitude seen. Rolling readings of 20 and -10 give 20,
            // and pitching readings of -15 and 5 give 15.
            Assert.Equal(20f, inclinometer.MaxRolling, 3);
            Assert.Equal(15f, inclinometer.MaxPitching, 3);
        }

        [Fact]
        public void Factories_CreateNothingWithoutTheirControlOrChains()
        {
            // With no controls and no Chains, only the engine interface exists.
            Start<VPVehicleController>(g => { });
            Assert.NotNull(vehicle.GetInteriorComponent<IEngine>());
            Assert.Null(vehicle.GetInteriorComponent<IWheelLoader>());
            Assert.Null(vehicle.GetInteriorComponent<IStabilizers>());
            Assert.Null(vehicle.GetInteriorComponent<ITransfer>());
            Assert.Null(vehicle.GetInteriorComponent<IInclinometer>());
        }

        private VPTwoWheelController bike;
        private Rigidbody rb;
        private ManeuverController maneuver;
        private MotorcycleLeanWorkarround lean;

        /// <summary>
        /// Builds a two-wheeler with front and rear steering limits of 30° and 4°, plus a kickstand
        /// as an interior component.
        /// </summary>
        private void StartMotorcycle()
        {
            Start<VPTwoWheelController>(g =>
            {
                maneuver = g.AddComponent<ManeuverController>();
                lean = g.AddComponent<MotorcycleLeanWorkarround>();
                lean.frontWheel = new MotorcycleLeanWorkarround.WheelTurn { maxAngle = 30f };
                lean.rearWheel = new MotorcycleLeanWorkarround.WheelTurn { maxAngle = 4f };
            }, new Kickstand());
            bike = (VPTwoWheelController)physics;
            rb = go.GetComponent<Rigidbody>();
        }

        /// <summary>
        /// Clearing first means index 0 is the first force of this step; the index throws if
        /// nothing was applied.
        /// </summary>
        private Vector3 StepForce(float speed)
        {
            bike.speed = speed;
            rb.forces.Clear();
            rb.torques.Clear();
            EngineLoop.Step(0.02f);
            return rb.forces[0].value;
        }

        [Fact]
        public void Maneuver_KickstandStopsForce_ForceFallsWithSpeedToZeroAtMaxSpeed()
        {
            StartMotorcycle();
            var kickstand = vehicle.GetInteriorComponent<IKickstand>();
            kickstand.Mount(true);
            maneuver.SetInput(1f);
            bike.speed = 0f;
            rb.forces.Clear();
            EngineLoop.Step(0.02f);
            // With the kickstand mounted, no acceleration-mode force is applied and the result
            // force is zero.
            Assert.Empty(rb.forces.FindAll(f => f.mode == ForceMode.Acceleration));
            Assert.Equal(Vector3.zero, maneuver.ResultForce);

            kickstand.Mount(false);
            float atRest = StepForce(0f).z;
            float moving = StepForce(0.7f).z;
            // Worked example: the force at rest is 5 × 5/3.6 ≈ 6.944, and it reaches zero at 5/3.6
            // ≈ 1.389 m/s. At 0.7 m/s it must lie strictly between those values.
            Assert.Equal(5f * 5f / 3.6f, atRest, 3);
            Assert.Equal(ForceMode.Acceleration, rb.forces[0].mode);
            Assert.True(rb.forces[0].relative);
            Assert.InRange(moving, 0.01f, atRest - 0.01f);
            Assert.Equal(0f, StepForce(5f / 3.6f).z, 3);

            // Reverse input pushes back; past the maximum speed the force brakes.
            maneuver.SetInput(-1f);
            Assert.Equal(-atRest, StepForce(0f).z, 3);
            maneuver.SetInput(1f);
            // At 3 m/s, above 1.389 m/s, the forward input yields a negative, braking force.
            Assert.True(StepForce(3f).z < 0f);
        }

        [Fact]
        public void MotorcycleLean_BalanceOff_KeepsUpright_LimitsSteering_YawAndSideForceAbove2ms()
        {
            StartMotorcycle();
            // After start the bike's own balancing is off (no keep-vertical, no auto-equilibrium,
            // zero equilibrium factor), and the lean helper is enabled.
            Assert.False(bike.forceKeepVertical);
            Assert.False(bike.autoEquilibrium);
            Assert.Equal(0f, bike.equilibriumFactor);
            Assert.True(lean.enabled);

            go.transform.rotation = Quaternion.Euler(0f, 0f, 10f);
            StepForce(0f);
            Assert.Equal(10f, lean.BankAngle, 3);
            // A 10° bank gives a relative torque of -10 about z that pushes the bike back upright.
            // At speed 0 the steering limit is the front wheel's full 30°.
            Assert.Equal(-10f, rb.torques[0].value.z, 3);
            Assert.True(rb.torques[0].relative);
            Assert.Equal(30f, bike.maxSteerAngle, 3);

            // Leaning below 2 m/s: roll held and rear wheel steered, but no yaw or side force.
            go.transform.rotation = Quaternion.identity;
            lean.LeanInput = 0.5f;
            StepForce(1.9f);
            Assert.Equal(RigidbodyConstraints.FreezeRotationZ, rb.constraints);
            Assert.True(bike.wheelState[1].steerAngle < 0f);
            Assert.Equal(0f, rb.angularVelocity.y);
            // Only the maneuver force is recorded, so no side force is applied below 2 m/s.
            Assert.Single(rb.forces);

            StepForce(10f);
            // Worked example: yaw rate = g·tan(lean)/v. At the 15° lean expected from input 0.5
            // and 10 m/s, that is 9.81 × 0.268 / 10 ≈ 0.263 rad/s. The side force is mass × v ×
            // yaw, the centripetal force of that turn.
            float yaw = 9.81f * Mathf.Tan(15f * Mathf.Deg2Rad) / 10f;
            Assert.Equal(yaw, rb.angularVelocity.y, 3);
            Assert.Equal(rb.mass * 10f * yaw, rb.forces[1].value.x, 3);
            // At 10 m/s the steering limit is reduced but not yet zero.
            Assert.True(bike.maxSteerAngle < 30f && bike.maxSteerAngle > 0f);

            // At and above the maximum speed the steering is fully limited.
            StepForce(lean.maxSpeed * 2f);
            Assert.Equal(0f, bike.maxSteerAngle, 3);
            Assert.Equal(0f, bike.wheelState[1].steerAngle, 3);

            lean.LeanInput = 0.05f;
            StepForce(10f);
            // A lean input of 0.05 is too small to hold the roll, so the constraints return to
            // None; an input of 0.5 was enough to freeze rotation about z.
            Assert.Equal(RigidbodyConstraints.None, rb.constraints);
        }
    }
}
