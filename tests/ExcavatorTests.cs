/*
 * Exercises the excavator components (backhoe and loader arms, tracks, priority and heavy-load
 * modes, hydraulic rpm control, ignition failure, rabbit/turtle, prelubrication, collision
 * checking) by building one machine per test and asserting on what they write to the arm control
 * and the physics controller. Start<T> resets the engine loop, builds the machine with its engine,
 * energy provider, four chained arm joints and a ground collider, hands the given components to
 * the Vehicle and advances one 0.02 s step. Run toggles whether the engine counts as running, and
 * inputs tested before Run(true) stay at zero. Touch and Release send collision messages straight
 * to a joint's CollisionChecker, so contacts sit at chosen world points without any physics.
 */
using UnityEngine;
using VehicleDynamics;
using VehiclePhysics;
using VehiclePhysics.Specialized;
using Xunit;

namespace Tests
{
    public class ExcavatorTests
    {
        private GameObject go;
        private VehicleBase machine;
        private VehiclePhysics.Engine engine;
        private EnergyProvider energy;
        private ExcavatorLoaderControl control;
        /// <summary>
        /// Index 0 swing, 1 boom, 2 arm, 3 bucket; these are the indices that Touch and Release
        /// take.
        /// </summary>
        private Transform[] joints;
        private Vehicle vehicle;
        /// <summary>
        /// The collider that Touch and Release report when no other collider is given.
        /// </summary>
        private Collider ground;

        /// <summary>
        /// A tracked machine of physics type T, its arm joints (swing, boom, arm, bucket) each with a
        /// CollisionChecker, started by its Vehicle with the given components (a Type is added to the
        /// game object as a MonoBehaviour).
        /// </summary>
        private void Start<T>(params object[] components) where T : VehicleBase
        {
            // The loop and its object registry are static and shared by every test, so each
            // machine starts from an empty loop.
            EngineLoop.Reset();
            Debug.Console = false;
            go = new GameObject("excavator");
            machine = go.AddComponent<T>();
            engine = new VehiclePhysics.Engine();
            // The test keeps its own references to engine and energy so it can set working and
            // sensorDeliveredEnergy and read fuelBlocked directly.
            machine.AddInternalObject(engine);
            energy = new EnergyProvider();
            machine.AddInternalObject(energy);
            control = go.AddComponent<ExcavatorLoaderControl>();
            joints = new Transform[4];
            // These are local offsets along the chain, so the world positions are swing (0,1,0),
            // boom (0,1.5,1), arm (0,3.5,5) and bucket (0,1.5,7); the contact points in the
            // collision tests are picked relative to these.
            Vector3[] positions = { new Vector3(0, 1, 0), new Vector3(0, 0.5f, 1), new Vector3(0, 2, 4), new Vector3(0, -2, 2) };
            Transform parent = go.transform;
            for (int i = 0; i < joints.Length; ++i)
            {
                joints[i] = new GameObject("joint" + i).transform;
                joints[i].SetParent(parent, false);
                joints[i].localPosition = positions[i];
                joints[i].gameObject.AddComponent<CollisionChecker>();
                // Each joint becomes the parent of the next, which is what turns the local offsets
                // into the summed world positions above.
                parent = joints[i];
            }
            control.swingJoint = joints[0];
            control.boomJoint = joints[1];
            control.armJoint = joints[2];
            // Both bucket joints are the same transform, so backhoe and loader bucket contacts are
            // both checked at joint 3.
            control.rearBucketJoint = control.frontBucketJoint = joints[3];
            go.AddComponent<VPPIntegration>().miscellaneousTransforms = joints;
            ground = new GameObject("ground").AddComponent<BoxCollider>();
            // The Vehicle is added once the machine, the control and the joints exist, and the
            // components are handed to it afterwards.
            vehicle = go.AddComponent<Vehicle>();
            foreach (object c in components)
            {
                // A Type is added to the game object as a component; any other object becomes an
                // interior component, in argument order.
                if (c is System.Type type)
                {
                    go.AddComponent(type);
                }
                else
                {
                    vehicle.AddInteriorComponent(c);
                }
            }
            // One 0.02 s step runs the loop once before the test drives the components.
            EngineLoop.Step(0.02f);
        }

        /// <summary>
        /// The default machine is hydraulic tracked; the Hydraulic cast below is only valid for
        /// machines built this way.
        /// </summary>
        private void Start(params object[] components) => Start<VPHydraulicTrackedVehicleController>(components);

        private VPHydraulicTrackedVehicleController Hydraulic => (VPHydraulicTrackedVehicleController)machine;

        /// <summary>
        /// The engine flag and the bus value are set together so that the engine and the data bus
        /// agree on whether the engine is running.
        /// </summary>
        private void Run(bool working)
        {
            engine.working = working;
            machine.data.Set(Channel.Vehicle, 3, working ? 1 : 0);
        }

        /// <summary>The joint starts touching the collider, the ground unless another is given.</summary>
        private void Touch(int joint, Vector3 point, Vector3 normal, Collider other = null)
        {
            var contact = new ContactPoint { point = point, normal = normal };
            // The Collision carries a single contact; SendMessage reaches the CollisionChecker on
            // that joint only.
            joints[joint].gameObject.SendMessage("OnCollisionEnter", new Collision { contacts = new[] { contact }, collider = other ?? ground });
        }

        /// <summary>
        /// The exit carries only the collider, and contacts are dropped per collider, as the rock
        /// test shows.
        /// </summary>
        private void Release(int joint, Collider other = null) =>
            joints[joint].gameObject.SendMessage("OnCollisionExit", new Collision { collider = other ?? ground });

        private static T Settings<T>(System.Action<T> set = null) where T : ExcavatorSettings
        {
            // The optional setter runs before the settings are handed to a component, so each test
            // changes only the fields it needs.
            var settings = ScriptableObject.CreateInstance<T>();
            set?.Invoke(settings);
            return settings;
        }

        [Fact]
        public void Backhoe_InputsNeedEngineEnabledUnblocked_ContactStopsJoint_BoomCreepsOrStops()
        {
            var backhoe = new ExcavatorBackhoe(Settings<ExcavatorBackhoeSettings>());
            Start(backhoe);
            // Before Run(true) the swing input does not reach the control and the swing is not
            // working.
            backhoe.SetSwingInput(1f);
            Assert.Equal(0f, control.swingInput);
            Assert.False(backhoe.IsSwingWorking());

            Run(true);
            backhoe.SetSwingInput(0.5f);
            backhoe.SetBoomInput(-0.4f);
            backhoe.SetArmInput(0.3f);
            backhoe.SetBucketInput(0.6f);
            // The front bucket takes the bucket input with its sign flipped: 0.6 becomes -0.6.
            Assert.Equal((0.5f, -0.4f, 0.3f, -0.6f), (control.swingInput, control.boomInput, control.armInput, control.frontBucketInput));
            Assert.True(backhoe.IsBucketWorking());
            // With the backhoe disabled, or blocked under this test object as key, new inputs
            // write zero.
            backhoe.Enabled = false;
            backhoe.SetArmInput(1f);
            Assert.Equal(0f, control.armInput);
            backhoe.Enabled = true;
            backhoe.SetBlocked(this, true);
            backhoe.SetBoomInput(1f);
            Assert.Equal(0f, control.boomInput);
            Assert.False(backhoe.IsBoomWorking());
            backhoe.SetBlocked(this, false);

            // The bucket rests on the ground below it: boom and arm do not go down, they go up;
            // collision friction holds every joint.
            Touch(3, new Vector3(0, 0.5f, 7), Vector3.up);
            // While the bucket touches the ground, boomInputGravity is 100 instead of the 3 seen
            // after release.
            Assert.Equal(100f, control.boomInputGravity);
            backhoe.SetArmInput(-1f);
            Assert.Equal(0f, control.armInput);
            backhoe.SetArmInput(1f);
            Assert.Equal(1f, control.armInput);
            backhoe.SetBoomInput(-1f);
            // A repeated boom-down input while resting creeps instead of moving: -0.0004 the first
            // time, -0.0016 the second.
            Assert.Equal(-0.0004f, control.boomInput, 6);
            backhoe.SetBoomInput(-1f);
            Assert.Equal(-0.0016f, control.boomInput, 6);
            // Aguilon mode removes the creep altogether, yet the boom still reports working.
            backhoe.SetAguilonMode(true);
            backhoe.SetBoomInput(-1f);
            Assert.Equal(0f, control.boomInput);
            Assert.True(backhoe.IsBoomWorking());

            // After release the gravity returns to 3 and the full boom-down input passes.
            Release(3);
            Assert.Equal(3f, control.boomInputGravity);
            backhoe.SetBoomInput(-1f);
            Assert.Equal(-1f, control.boomInput);
        }

        [Fact]
        public void Loader_FrontBucketPedals_TracksHoldBucketShut_LevelCylinderAutoLevels()
        {
            // Tracks blocking the bucket opening and the level cylinder are both on; the level
            // cylinder shows as autoLeveling on the control.
            var loader = new ExcavatorLoader(Settings<ExcavatorLoaderSettings>(s => { s.areTracksBlockingBucketOpening = true; s.usesLevelCylinder = true; }));
            Start(new HydraulicTracks(), loader);
            var tracks = vehicle.GetInteriorComponent<ITracks>();
            Assert.True(control.autoLeveling);
            Run(true);
            loader.SetBucketInput(0.5f);
            // The bucket input goes to the rear bucket as is.
            Assert.Equal(0.5f, control.rearBucketInput);
            loader.SetFrontBucketInput(0.7f);
            // The front bucket input splits into pedals: positive 0.7 is the open pedal, negative
            // -0.4 becomes 0.4 on the close pedal.
            Assert.Equal((0.7f, 0f), (loader.GetOpenBucketPedal(), loader.GetCloseBucketPedal()));
            loader.SetFrontBucketInput(-0.4f);
            Assert.Equal((0f, 0.4f), (loader.GetOpenBucketPedal(), loader.GetCloseBucketPedal()));
            Assert.True(loader.IsBucketOpeningWorking());

            // A track moving at 0.8 stops the front bucket from opening.
            tracks.SetLeftTrackInput(0.8f);
            loader.SetFrontBucketInput(0.7f);
            Assert.Equal(0f, control.frontBucketInput);
            Assert.False(loader.IsBucketOpeningWorking());

            // With the bucket resting on the ground, the rear bucket does not go down and the boom
            // creeps at -0.0004, as on the backhoe.
            Touch(3, new Vector3(0, 0.5f, 7), Vector3.up);
            loader.SetBucketInput(-0.5f);
            Assert.Equal(0f, control.rearBucketInput);
            loader.SetBoomInput(-1f);
            Assert.Equal(-0.0004f, control.boomInput, 6);
        }

        [Fact]
        public void SpeedRates_PriorityModesScaleSwing_HeavyLoad_OverallIsTheProduct()
        {
            var backhoe = new ExcavatorBackhoe(Settings<ExcavatorBackhoeSettings>());
            var modes = new ExcavatorPriorityModes();
            var heavy = new HeavyLoadMode();
            // The rpm control gets its own settings object with power modes on.
            Start(new HydraulicTracks(), backhoe, modes, heavy, new HydraulicRPMControl(Settings<ExcavatorBackhoeSettings>(s => s.hasPowerModes = true)));
            Run(true);
            // N1 scales the swing rate: base 0.3 × 0.8 = 0.24.
            modes.SetPriorityMode(ExcavatorPriorityModes.Mode.N1, 0f, 1f, 0f);
            Assert.Equal(0.24f, control.swingRate, 5);
            heavy.SetActive(true);
            vehicle.GetInteriorComponent<IHydraulicRPMControl>().SetMode(HydraulicRPMControl.Mode.ECO);
            // Heavy load (0.85) and ECO (0.7) multiply onto the rates: swing 0.3 × 0.8 × 0.85 ×
            // 0.7 ≈ 0.143, boom extend 0.2 × 0.85 × 0.7 = 0.119, while the rear bucket extend rate
            // stays 0.4.
            Assert.Equal(0.3f * 0.8f * 0.85f * 0.7f, control.swingRate, 5);
            Assert.Equal(0.2f * 0.85f * 0.7f, control.boomExtendRate, 5);
            Assert.Equal(0.4f, control.rearBucketExtendRate, 5);

            heavy.SetActive(false);
            // N3 raises the swing to 0.3 × 1.1 × 0.7 = 0.231; arm contract is 0.25 × 0.7 = 0.175.
            modes.SetPriorityMode(ExcavatorPriorityModes.Mode.N3, 0f, 1f, 0.5f);
            Assert.Equal(0.3f * 1.1f * 0.7f, control.swingRate, 5);
            Assert.Equal(0.25f * 0.7f, control.armContractRate, 5);
            // N2 with all three values at 1 leaves only ECO: 0.3 × 0.7 = 0.21.
            modes.SetPriorityMode(ExcavatorPriorityModes.Mode.N2, 1f, 1f, 1f);
            Assert.Equal(0.3f * 0.7f, control.swingRate, 5);
        }

        [Fact]
        public void PowerModes_SetRpmAndRates_HighPowerFallsBack_IdleAfter3s_Breakdown_AcceleratorCap()
        {
            Start(new HydraulicTracks(), new ExcavatorBackhoe(Settings<ExcavatorBackhoeSettings>()),
                new HydraulicRPMControl(Settings<ExcavatorBackhoeSettings>(s => s.hasPowerModes = true)));
            var rpm = vehicle.GetInteriorComponent<IHydraulicRPMControl>();
            var tracks = vehicle.GetInteriorComponent<ITracks>();
            // Before the engine runs, the mode request is ignored and the mode stays POWER.
            rpm.SetMode(HydraulicRPMControl.Mode.ECO);
            Assert.Equal(HydraulicRPMControl.Mode.POWER, rpm.PowerMode);

            Run(true);
            rpm.SetMode(HydraulicRPMControl.Mode.ECO);
            // ECO sets fast idle to 1600, the swing rate to 0.3 × 0.7 = 0.21 and scales a full
            // left track input to 0.7.
            Assert.Equal(1600f, Hydraulic.fastIdleRpm);
            Assert.Equal(0.21f, control.swingRate, 5);
            tracks.SetLeftTrackInput(1f);
            Assert.Equal(0.7f, Hydraulic.leftTrackInput, 5);
            // HIGH_POWER requested while a track moves falls back to POWER: 1800 rpm and a swing
            // rate of 0.27.
            rpm.SetMode(HydraulicRPMControl.Mode.HIGH_POWER);
            Assert.Equal(HydraulicRPMControl.Mode.POWER, rpm.PowerMode);
            Assert.Equal(1800f, Hydraulic.fastIdleRpm);
            Assert.Equal(0.27f, control.swingRate, 5);
            // With the tracks stopped, HIGH_POWER takes effect: 1950 rpm and the full 0.3 swing
            // rate.
            tracks.SetLeftTrackInput(0f);
            rpm.SetMode(HydraulicRPMControl.Mode.HIGH_POWER);
            Assert.Equal(1950f, Hydraulic.fastIdleRpm);
            Assert.Equal(0.3f, control.swingRate, 5);

            // Under HIGH_POWER the rpm follows the hydraulics' load.
            energy.sensorDeliveredEnergy = 100f;
            // A delivered energy of 100 brings the HIGH_POWER rpm down from 1950 to 1800.
            rpm.UpdateHydraulicsRpmFeedback();
            Assert.Equal(1800f, Hydraulic.fastIdleRpm);
            energy.sensorDeliveredEnergy = 0f;
            // 160 steps of 0.02 s are 3.2 s with no delivered energy, so the control idles at 1400
            // and the load feedback does not lift it.
            for (int i = 0; i < 160; ++i)
            {
                EngineLoop.Step(0.02f);
                rpm.UpdateIdlingMode(true);
            }
            Assert.True(rpm.IsIdling);
            Assert.Equal(1400f, Hydraulic.fastIdleRpm);
            rpm.UpdateHydraulicsRpmFeedback();
            Assert.Equal(1400f, Hydraulic.fastIdleRpm);

            // Energy delivered during an idling update ends idling and restores 1950; breakdown
            // then brings the feedback down to 1600.
            energy.sensorDeliveredEnergy = 100f;
            rpm.UpdateIdlingMode(true);
            Assert.False(rpm.IsIdling);
            Assert.Equal(1950f, Hydraulic.fastIdleRpm);
            rpm.SetBreakdownBehaviour(true);
            rpm.UpdateHydraulicsRpmFeedback();
            Assert.Equal(1600f, Hydraulic.fastIdleRpm);

            // The cap applies to any later accelerator value: 0.8 is stored as 0.5, which the bus
            // holds as the int 5000.
            rpm.CapAcceleratorToValue(0.5f);
            rpm.SetAccelerator(0.8f);
            Assert.Equal(5000, machine.data.Get(Channel.Input, (int)VP.Accelerator));
            Assert.Equal(0.5f, rpm.GetAccelerator());
        }

        [Theory]
        [InlineData(ExcavatorSettings.IgnitionLockType.LockHydraulics)]
        [InlineData(ExcavatorSettings.IgnitionLockType.NoIgnition)]
        public void IgnitionFailure_UnlockedHydraulicsByLockType_AcceleratorCaps_OnlyClearedWhileRunning(ExcavatorSettings.IgnitionLockType lockType)
        {
            // The backhoe, the rpm control and the failure all share this one settings object, so
            // the lock type reaches each of them.
            var settings = Settings<ExcavatorBackhoeSettings>(s => s.ignitionLockType = lockType);
            var backhoe = new ExcavatorBackhoe(settings);
            var failure = new ExcavatorIgnitionFailure(backhoe, settings);
            Start(new IgnitionController(), new HydraulicTracks(), backhoe, new HydraulicRPMControl(settings), failure);
            var ignition = vehicle.GetInteriorComponent<IIgnitionController>();
            var tracks = vehicle.GetInteriorComponent<ITracks>();
            var rpm = vehicle.GetInteriorComponent<IHydraulicRPMControl>();
            bool locksHydraulics = lockType == ExcavatorSettings.IgnitionLockType.LockHydraulics;

            // Unlocked hydraulics blocks ignition only for NoIgnition; with LockHydraulics the
            // ignition stays free.
            failure.SetIgnitionFailure(ExcavatorIgnitionFailure.Cause.UnlockedHydraulics, true);
            Assert.Equal(!locksHydraulics, ignition.IsBlocked);
            // The accelerator failure caps at 0.6, and auto idle before the engine runs holds the
            // accelerator at 0.
            failure.SetIgnitionFailure(ExcavatorIgnitionFailure.Cause.EnabledAccelerator, true, 0.6f);
            failure.SetIgnitionFailure(ExcavatorIgnitionFailure.Cause.EnabledAutoIdle, true);
            rpm.SetAccelerator(1f);
            Assert.Equal(0f, rpm.GetAccelerator());
            failure.SetIgnitionFailure(ExcavatorIgnitionFailure.Cause.EnabledAutoIdle, false);
            rpm.SetAccelerator(1f);
            Assert.Equal(0.6f, rpm.GetAccelerator());

            Run(true);
            // While running, auto idle no longer zeroes the accelerator, the 0.6 cap still holds,
            // and LockHydraulics keeps the track input at 0.
            failure.SetIgnitionFailure(ExcavatorIgnitionFailure.Cause.EnabledAutoIdle, true);
            rpm.SetAccelerator(1f);
            Assert.Equal(0.6f, rpm.GetAccelerator());
            tracks.SetLeftTrackInput(1f);
            Assert.Equal(locksHydraulics ? 0f : 1f, Hydraulic.leftTrackInput);
            // Clearing both causes restores the full accelerator, tracks and arm.
            failure.SetIgnitionFailure(ExcavatorIgnitionFailure.Cause.UnlockedHydraulics, false);
            failure.SetIgnitionFailure(ExcavatorIgnitionFailure.Cause.EnabledAccelerator, false);
            rpm.SetAccelerator(1f);
            Assert.Equal(1f, rpm.GetAccelerator());
            tracks.SetLeftTrackInput(1f);
            backhoe.SetArmInput(1f);
            Assert.Equal((1f, 1f), (Hydraulic.leftTrackInput, control.armInput));
        }

        [Fact]
        public void Tracks_ScaledByEveryRate_ZeroWhenBlockedOrOff_MovingAboveHalf()
        {
            // Both track kinds go through the same assertions; each Start resets the loop and
            // builds a new machine.
            foreach (bool hydraulic in new[] { true, false })
            {
                object tracksComponent = hydraulic ? new HydraulicTracks() : new Tracks();
                if (hydraulic)
                {
                    Start(tracksComponent);
                }
                else
                {
                    Start<VPTrackedVehicleController>(tracksComponent);
                }
                var tracks = (ITracks)tracksComponent;
                float Left() => hydraulic ? Hydraulic.leftTrackInput : ((VPTrackedVehicleController)machine).leftTrackInput;
                float Right() => hydraulic ? Hydraulic.rightTrackInput : ((VPTrackedVehicleController)machine).rightTrackInput;
                tracks.SetLeftTrackInput(1f);
                Assert.Equal(0f, Left());

                Run(true);
                // Named rates multiply: -1 × 0.7 × 0.85 = -0.595 has a magnitude above 0.5 and
                // counts as moving, while 0.7 × 0.7 = 0.49 does not.
                tracks.SetSpeedRate("mode", 0.7f);
                tracks.SetSpeedRate("load", 0.85f);
                tracks.SetRightTrackInput(-1f);
                Assert.Equal(-0.595f, Right(), 5);
                Assert.True(tracks.AreTracksMoving());
                tracks.SetSpeedRate("load", 1f);
                tracks.SetRightTrackInput(0.7f);
                Assert.Equal(0.49f, Right(), 5);
                Assert.False(tracks.AreTracksMoving());

                // Blockers are kept per key: the duplicate "a" is cleared by a single false, and
                // "b" blocks until it is cleared; after that the remaining "mode" rate gives 1 ×
                // 0.7 = 0.7.
                tracks.SetBlocked("a", true);
                tracks.SetBlocked("a", true);
                tracks.SetBlocked("b", true);
                tracks.SetBlocked("a", false);
                tracks.SetLeftTrackInput(1f);
                Assert.Equal(0f, Left());
                tracks.SetBlocked("b", false);
                tracks.SetLeftTrackInput(1f);
                Assert.Equal(0.7f, Left(), 5);
            }
        }

        [Fact]
        public void RabbitTurtle_TrackRpmAndSpeedLimiter()
        {
            // A Type argument becomes a MonoBehaviour, fetched back with GetComponent; rabbit sets
            // maxTrackRpm to 14 and turtle to 7, here without Run(true).
            Start(typeof(TrackVehicleRabbitTurtleControl));
            var tracked = go.GetComponent<TrackVehicleRabbitTurtleControl>();
            tracked.SetMode(RabbitTurtleControl.Mode.Rabbit);
            Assert.Equal(14f, Hydraulic.maxTrackRpm);
            tracked.SetMode(RabbitTurtleControl.Mode.Turtle);
            Assert.Equal(7f, Hydraulic.maxTrackRpm);

            // A second Start builds a new wheeled machine; turtle before the engine runs is
            // ignored, and afterwards it turns on the speed limiter at 25 kph, which is 25 / 3.6 ≈
            // 6.94 m/s, the unit of VehicleBase speed.
            Start<VPVehicleController>(typeof(RabbitTurtleControl));
            IRabbitTurtleControl wheeled = go.GetComponent<RabbitTurtleControl>();
            var controller = (VPVehicleController)machine;
            wheeled.SetMode(RabbitTurtleControl.Mode.Turtle);
            Assert.Equal(RabbitTurtleControl.Mode.Rabbit, wheeled.CurrentMode);
            Run(true);
            wheeled.SetMode(RabbitTurtleControl.Mode.Turtle);
            Assert.True(controller.speedControl.speedLimiter);
            Assert.Equal(25f / 3.6f, controller.speedControl.speedLimit, 4);
            wheeled.SetMode(RabbitTurtleControl.Mode.Rabbit);
            Assert.False(controller.speedControl.speedLimiter);
        }

        [Fact]
        public void Prelubrication_HoldsIgnitionForItsTime_ThenReleases_RestartsOnNewAttempt()
        {
            Start(new IgnitionController(), typeof(HydraulicsPrelubrication));
            var ignition = vehicle.GetInteriorComponent<IIgnitionController>();
            var prelubrication = vehicle.GetInteriorComponent<IHydraulicsPrelubrication>();
            // Half a second after Ignite, the key status shows Drive, prelubrication runs and fuel
            // is blocked.
            ignition.SetKeyStatus(IgnitionState.Ignite);
            EngineLoop.Step(0.5f);
            Assert.True(prelubrication.IsPrelubricating);
            Assert.Equal(IgnitionState.Drive, ignition.Status);
            Assert.True(engine.fuelBlocked);
            // Ignition is still blocked after 5 more seconds and released within one second after
            // that, with the status back to Ignite.
            EngineLoop.Run(5f, 0.5f);
            Assert.True(ignition.IsBlocked);
            EngineLoop.Run(1f, 0.5f);
            Assert.False(prelubrication.IsPrelubricating);
            Assert.Equal(IgnitionState.Ignite, ignition.Status);

            // Turning the key back and igniting again starts a new prelubrication, so ignition is
            // blocked again.
            ignition.SetKeyStatus(IgnitionState.Drive);
            EngineLoop.Step(0.5f);
            ignition.SetKeyStatus(IgnitionState.Ignite);
            EngineLoop.Step(0.5f);
            Assert.True(ignition.IsBlocked);
        }

        [Fact]
        public void Collision_JointStoppedByContactsOnItselfAndFurtherOut_InTheContactsDirection()
        {
            var backhoe = new ExcavatorBackhoe(Settings<ExcavatorBackhoeSettings>(s => s.isAguilonModeAlwaysActive = true));
            Start(backhoe);
            Run(true);
            // A wall at the right of the boom stops the swing to the right only; the arm and bucket,
            // further out, do not look at the boom's contact.
            Touch(1, new Vector3(1, 1.5f, 1), Vector3.left);
            // The contact at (1,1.5,1) lies to the right of the boom joint at (0,1.5,1) with a
            // leftward normal, so swinging right gives 0 while swinging left passes.
            backhoe.SetSwingInput(1f);
            Assert.Equal(0f, control.swingInput);
            backhoe.SetSwingInput(-1f);
            Assert.Equal(-1f, control.swingInput);
            backhoe.SetArmInput(1f);
            backhoe.SetBucketInput(1f);
            // The arm and bucket pass in full; bucket input 1 maps to front bucket -1.
            Assert.Equal((1f, -1f), (control.armInput, control.frontBucketInput));
            Release(1);

            // Something above the arm stops raising boom and arm, not the bucket.
            Touch(2, new Vector3(0, 4.5f, 5), Vector3.down);
            // The contact at (0,4.5,5) is one unit above the arm joint at (0,3.5,5).
            backhoe.SetBoomInput(1f);
            backhoe.SetArmInput(1f);
            backhoe.SetBucketInput(-1f);
            Assert.Equal((0f, 0f, 1f), (control.boomInput, control.armInput, control.frontBucketInput));
            // The swing is not stopped by a contact above the arm.
            backhoe.SetSwingInput(1f);
            Assert.Equal(1f, control.swingInput);
        }

        [Fact]
        public void Collision_ContactsKeptPerCollider_ARockLeavingLeavesTheGroundsContact()
        {
            var backhoe = new ExcavatorBackhoe(Settings<ExcavatorBackhoeSettings>());
            Start(backhoe);
            Run(true);
            // Contacts from two colliders are combined: (0,0.5,7) and (1,0.5,7) give (0.5,0.5,7).
            var bucket = joints[3].GetComponent<CollisionChecker>();
            var rock = new GameObject("rock").AddComponent<BoxCollider>();
            Touch(3, new Vector3(0, 0.5f, 7), Vector3.up);
            Touch(3, new Vector3(1, 0.5f, 7), Vector3.up, rock);
            Assert.Equal(new Vector3(0.5f, 0.5f, 7), bucket.CollisionPoint);

            // Releasing the rock leaves the ground's contact, so the gravity stays at 100 and the
            // arm still does not go down.
            Release(3, rock);
            Assert.Equal(new Vector3(0, 0.5f, 7), bucket.CollisionPoint);
            Assert.Equal(100f, control.boomInputGravity);
            backhoe.SetArmInput(-1f);
            Assert.Equal(0f, control.armInput);

            // Once the last contact is gone, CollisionPoint is zero and the gravity returns to 3.
            Release(3);
            Assert.Equal(Vector3.zero, bucket.CollisionPoint);
            Assert.Equal(3f, control.boomInputGravity);
            backhoe.SetArmInput(-1f);
            Assert.Equal(-1f, control.armInput);
        }

        [Fact]
        public void PowerModes_WithoutPowerModesOrWhileIdling_RpmWinsOverRates_IdleTimerResetsOnUse()
        {
            var backhoe = new ExcavatorBackhoe(Settings<ExcavatorBackhoeSettings>());
            // Without power modes, ECO sets 1900 rpm and leaves the swing rate at 0.3; the load
            // feedback still lowers the rpm to 1800.
            Start(new HydraulicTracks(), backhoe, new HydraulicRPMControl(Settings<ExcavatorBackhoeSettings>()));
            var rpm = vehicle.GetInteriorComponent<IHydraulicRPMControl>();
            Run(true);
            rpm.SetMode(HydraulicRPMControl.Mode.ECO);
            Assert.Equal(1900f, Hydraulic.fastIdleRpm);
            Assert.Equal(0.3f, control.swingRate, 5);
            energy.sensorDeliveredEnergy = 100f;
            rpm.UpdateHydraulicsRpmFeedback();
            Assert.Equal(1800f, Hydraulic.fastIdleRpm);

            // 2 s unused, one frame of use, then the timer starts again; idling wins over breakdown.
            rpm.SetBreakdownBehaviour(true);
            // Breakdown lowers the fast idle to 1600 while not idling.
            Assert.Equal(1600f, Hydraulic.fastIdleRpm);
            // One use at i = 100 restarts the timer; idling first shows at i = 251, 151 steps or
            // about 3.02 s after that use, and not at i = 250, 150 steps after it.
            for (int i = 0; i < 260; ++i)
            {
                energy.sensorDeliveredEnergy = i == 100 ? 100f : 0f;
                EngineLoop.Step(0.02f);
                rpm.UpdateIdlingMode(true);
                Assert.Equal(i > 250, rpm.IsIdling);
            }
            // Idling at 1400 wins over breakdown's 1600; UpdateIdlingMode(false) then leaves idle
            // and the rpm goes back to 1600.
            Assert.Equal(1400f, Hydraulic.fastIdleRpm);
            rpm.UpdateIdlingMode(false);
            Assert.Equal(1600f, Hydraulic.fastIdleRpm);
        }

        [Fact]
        public void Excavator_BlockersCountedPerObject()
        {
            var backhoe = new ExcavatorBackhoe(Settings<ExcavatorBackhoeSettings>());
            Start(backhoe);
            Run(true);
            // Same per-key rule as the tracks: the duplicate "a" is cleared by one false, "b"
            // still blocks, and the swing passes only after both are cleared.
            backhoe.SetBlocked("a", true);
            backhoe.SetBlocked("a", true);
            backhoe.SetBlocked("b", true);
            backhoe.SetBlocked("a", false);
            backhoe.SetSwingInput(1f);
            Assert.Equal(0f, control.swingInput);
            backhoe.SetBlocked("b", false);
            backhoe.SetSwingInput(1f);
            Assert.Equal(1f, control.swingInput);
        }
    }
}
