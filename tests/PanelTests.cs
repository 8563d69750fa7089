/*
 * Checks that the EH5000 panel handlers turn DataBus values into lit or unlit graphics. A graphic
 * counts as lit only at alpha 1. The constructor, run fresh for each test, places four parts on a
 * screen, each made by Part from a display component and a handler, and steps the loop once to
 * start them. Tests write to the screen's bus and read the lights back. Ignition key -1 switches
 * everything off. A change to 0 starts a lamp test that lasts between 1.9 s and 2.1 s; values
 * written before or during the test are shown once it ends. Key 1 does not start a new lamp test.
 */
using System.Linq;
using System.Reflection;
using TellaDor.HUD;
using UnityEngine;
using UnityEngine.UI;
using VehicleDynamics;
using VehicleDynamics.Breakdown;
using VehiclePhysics.Specialized;
using Xunit;
using Mode = VehiclePhysics.Specialized.VPDieselElectricController.AutoSpeedMode;

public class PanelTests
{
    private readonly DataBus _bus;
    private readonly HDES_EH5000_AutoSpeedMode _speed;
    private readonly HDES_EH5000_Dump _dump;
    private readonly HDES_EH5000_Failures _fail;
    private readonly HDES_EH5000_GrillDry _grill;

    /// <summary>An EH5000 panel on a screen, started by one frame of the loop.</summary>
    public PanelTests()
    {
        EngineLoop.Reset();
        Debug.Console = false;
        var screen = new GameObject("panel").AddComponent<HScreen>();
        _speed = Part<EH5000AutoSpeedModeHandler, HDES_EH5000_AutoSpeedMode>(screen);
        _dump = Part<EH5000DumpHandler, HDES_EH5000_Dump>(screen);
        _fail = Part<EH5000FailuresHandler, HDES_EH5000_Failures>(screen);
        _grill = Part<EH5000GrillDryHandler, HDES_EH5000_GrillDry>(screen);
        _bus = screen.DataBus;
        EngineLoop.Step(0.02f);
    }

    /// <summary>
    /// The display component is added before the handler. Each public field it declares is filled
    /// by reflection: Image[] fields get two new Images, and any other field gets a new component
    /// of its own type on the same object.
    /// </summary>
    private static TD Part<TH, TD>(HScreen screen) where TH : TruckPanelHandler where TD : MonoBehaviour
    {
        var go = new GameObject(typeof(TH).Name);
        go.transform.SetParent(screen.transform);
        var d = go.AddComponent<TD>();
        go.AddComponent<TH>();
        foreach (FieldInfo f in typeof(TD).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            f.SetValue(d, f.FieldType == typeof(Image[])
                ? new[] { go.AddComponent<Image>(), go.AddComponent<Image>() }
                : (object)go.AddComponent(f.FieldType));
        }
        return d;
    }

    /// <summary>
    /// Only exactly full alpha counts as lit; any dimmer alpha counts as off.
    /// </summary>
    private static bool Lit(Graphic g) => g.color.a == 1f;

    /// <summary>
    /// Turns the key on and runs 2 s, past the lamp test, which is still running at 1.9 s.
    /// </summary>
    private void KeyOnAndLampTest()
    {
        _bus.Write(DataBusKey.IgnitionKey, 0);
        EngineLoop.Run(2f, 0.02f);
    }

    private bool[] Modes() => new[] { Lit(_speed.AutoCruise), Lit(_speed.Off), Lit(_speed.AutoRetard) };

    private static Breakdown Failure(Id id, bool on) => new Breakdown { Id = id, IsBrokenDown = on };

    [Fact]
    public void AutoSpeedModeShowsModeTargetSpeedAndRetarderIcon()
    {
        // The mode is written before the key. During the lamp test the Off light shows, and Cruise
        // appears only after the test ends, between 1.9 s and 2.1 s.
        _bus.Write(DataBusKey.AutoSpeedMode, Mode.Cruise);
        _bus.Write(DataBusKey.IgnitionKey, 0);
        EngineLoop.Run(1.9f, 0.02f);
        Assert.Equal(new[] { false, true, false }, Modes());
        EngineLoop.Run(0.2f, 0.02f);
        Assert.Equal(new[] { true, false, false }, Modes());
        Assert.True(_speed.KmPerHourIconsInPanel.All(Lit));

        // While the speed set is inactive the target speed shows "00" and is unlit. Once active,
        // 30.7 displays as "30", which truncates rather than rounds.
        _bus.Write(DataBusKey.TargetSpeedInKmH, 24.9f);
        Assert.Equal("00", _speed.TargetSpeed.text);
        Assert.False(Lit(_speed.TargetSpeed));
        _bus.Write(DataBusKey.IsSpeedSetActive, true);
        _bus.Write(DataBusKey.TargetSpeedInKmH, 30.7f);
        Assert.Equal("30", _speed.TargetSpeed.text);
        Assert.True(Lit(_speed.TargetSpeed));
        Assert.False(Lit(_speed.RetarderIcon));

        _bus.Write(DataBusKey.AutoSpeedMode, Mode.Retarder);
        Assert.Equal(new[] { false, false, true }, Modes());
        // The retarder icon needs both the Retarder mode and an active speed set; clearing the
        // speed set turns it off.
        Assert.True(Lit(_speed.RetarderIcon));
        _bus.Write(DataBusKey.IsSpeedSetActive, false);
        Assert.False(Lit(_speed.RetarderIcon));
        _bus.Write(DataBusKey.AutoSpeedMode, Mode.Off);
        Assert.Equal(new[] { false, true, false }, Modes());

        // Key -1 blanks the modes, the km/h icons, the target speed and the retarder icon.
        _bus.Write(DataBusKey.IgnitionKey, -1);
        Assert.Equal(new[] { false, false, false }, Modes());
        Assert.False(_speed.KmPerHourIconsInPanel.Any(Lit) || Lit(_speed.TargetSpeed) || Lit(_speed.RetarderIcon));
    }

    [Fact]
    public void DumpLightsFollowFloatingModeAndGearWrittenDuringLampTest()
    {
        _bus.Write(DataBusKey.IgnitionKey, 0);
        _bus.Write(DataBusKey.AutomaticGear, GearboxAutomaticGear.N);
        _bus.Write(DataBusKey.FloatingMode, false);
        // At key-on the lamp test lights both lights. Afterwards, the gear N and non-floating
        // values written during the test leave only DumpUp lit.
        Assert.True(Lit(_dump.HoistLightDumpNotFloating) && Lit(_dump.DumpUp));
        EngineLoop.Run(2f, 0.02f);
        Assert.False(Lit(_dump.HoistLightDumpNotFloating));
        Assert.True(Lit(_dump.DumpUp));

        // Gear D lights the hoist-not-floating light, and floating mode then turns off both it and
        // DumpUp.
        _bus.Write(DataBusKey.AutomaticGear, GearboxAutomaticGear.D);
        Assert.True(Lit(_dump.HoistLightDumpNotFloating));
        _bus.Write(DataBusKey.FloatingMode, true);
        Assert.False(Lit(_dump.HoistLightDumpNotFloating) || Lit(_dump.DumpUp));
    }

    [Fact]
    public void FailuresSetTheirLightsAndFlashCautionUntilAllClear()
    {
        KeyOnAndLampTest();
        Assert.False(Lit(_fail.caution));
        _bus.Write(DataBusKey.Breakdown, Failure(Id.HighCoolingLiquidTemperature, true));
        // A single high-temperature failure is enough to turn off the cooling liquid's white
        // light.
        Assert.False(Lit(_fail.coolingLiquidOverheatingWhite));
        _bus.Write(DataBusKey.Breakdown, Failure(Id.MissingCoolingLiquidTemperatureFeedback, true));
        _bus.Write(DataBusKey.Breakdown, Failure(Id.LowMotorOilPreassure, true));
        Assert.True(Lit(_fail.coolingLiquidOverheatingRed) && Lit(_fail.coolingLiquidOverheatingAmbar) && Lit(_fail.oilPressureRed));
        Assert.False(Lit(_fail.coolingLiquidOverheatingWhite) || Lit(_fail.oilPressureWhite));

        // Samples taken 0.3 s apart alternate on, off, on, off, so the caution light flashes while
        // failures are active.
        var caution = new bool[4];
        for (int i = 0; i < 4; i++)
        {
            caution[i] = Lit(_fail.caution);
            EngineLoop.Run(0.3f, 0.02f);
        }
        Assert.Equal(new[] { true, false, true, false }, caution);

        _bus.Write(DataBusKey.Breakdown, Failure(Id.HighCoolingLiquidTemperature, false));
        _bus.Write(DataBusKey.Breakdown, Failure(Id.MissingCoolingLiquidTemperatureFeedback, false));
        _bus.Write(DataBusKey.Breakdown, Failure(Id.LowMotorOilPreassure, false));
        Assert.True(Lit(_fail.coolingLiquidOverheatingWhite) && Lit(_fail.oilPressureWhite));
        Assert.False(Lit(_fail.coolingLiquidOverheatingRed) || Lit(_fail.coolingLiquidOverheatingAmbar) || Lit(_fail.oilPressureRed));
        // Once all three failures clear, the white lights return, the red and amber lights go off,
        // and caution stays off in both later samples.
        EngineLoop.Run(0.32f, 0.02f);
        Assert.False(Lit(_fail.caution));
        EngineLoop.Run(0.6f, 0.02f);
        Assert.False(Lit(_fail.caution));
    }

    [Fact]
    public void GrillDryFollowsBusWhenEngineRunsOrKeyOnWithEngineStopped()
    {
        KeyOnAndLampTest();
        _bus.Write(DataBusKey.GrillsDrying, true);
        Assert.True(Lit(_grill.GrillDry));
        // With key 1 and the engine stopped, the light holds its state and does not follow the
        // written false.
        _bus.Write(DataBusKey.IgnitionKey, 1);
        _bus.Write(DataBusKey.GrillsDrying, false);
        Assert.True(Lit(_grill.GrillDry));
        _bus.Write(DataBusKey.EngineRunning, true);
        // Writing true first makes the later false a new value, so a change is seen while the
        // engine runs.
        _bus.Write(DataBusKey.GrillsDrying, true);
        _bus.Write(DataBusKey.GrillsDrying, false);
        Assert.False(Lit(_grill.GrillDry));
    }

    [Fact]
    public void KeyEdges_OnlyOffToOnStartsTheLampTestAndOffCancelsIt()
    {
        _bus.Write(DataBusKey.AutoSpeedMode, Mode.Retarder);
        KeyOnAndLampTest();
        // Key 1 after the lamp test keeps the Retarder mode lit and starts no new test. Fuel red
        // stays off because no NoFuel failure is set.
        _bus.Write(DataBusKey.IgnitionKey, 1);
        Assert.Equal(new[] { false, false, true }, Modes());
        Assert.False(Lit(_fail.fuelLevelRed));

        _bus.Write(DataBusKey.IgnitionKey, -1);
        _bus.Write(DataBusKey.IgnitionKey, 0);
        EngineLoop.Run(1f, 0.02f);
        // Going back to -1 after 1 s cancels the lamp test. Running a further 1.5 s then lights
        // nothing, so no lights come back when the test would have ended.
        _bus.Write(DataBusKey.IgnitionKey, -1);
        EngineLoop.Run(1.5f, 0.02f);
        Assert.Equal(new[] { false, false, false }, Modes());
        Assert.False(Lit(_dump.DumpUp) || Lit(_grill.GrillDry) || Lit(_fail.fuelLevelWhite) || Lit(_speed.RetarderIcon));
    }

    [Fact]
    public void LampTest_LightsOnlyRedFailuresThenShowsThoseWrittenBeforeAndDuringIt()
    {
        _bus.Write(DataBusKey.Breakdown, Failure(Id.NoFuel, true));
        // With the key off, the failure is stored but not shown. At key-on the lamp test lights
        // the red failure lights and caution, but not the white or amber ones.
        Assert.False(Lit(_fail.fuelLevelRed));
        _bus.Write(DataBusKey.IgnitionKey, 0);
        Assert.True(Lit(_fail.fuelLevelRed) && Lit(_fail.oilTemperatureRed) && Lit(_fail.coolingLiquidOverheatingRed) && Lit(_fail.caution));
        Assert.False(Lit(_fail.fuelLevelWhite) || Lit(_fail.oilTemperatureWhite) || Lit(_fail.coolingLiquidOverheatingAmbar) || Lit(_fail.coolingLiquidOverheatingWhite));

        EngineLoop.Run(1f, 0.02f);
        _bus.Write(DataBusKey.Breakdown, Failure(Id.HighMotorOilTemperature, true));
        EngineLoop.Run(1f, 0.02f);
        // Worked example: NoFuel, written before the test, and HighMotorOilTemperature, written
        // during it, both show after it ends. Cooling red goes off because no cooling failure is
        // set, and cooling white is lit again.
        Assert.True(Lit(_fail.fuelLevelRed) && Lit(_fail.oilTemperatureRed) && Lit(_fail.engineOverHeat));
        Assert.False(Lit(_fail.coolingLiquidOverheatingRed) || Lit(_fail.fuelLevelWhite));
        Assert.True(Lit(_fail.coolingLiquidOverheatingWhite));

        // The caution light keeps flashing after the test while the failures hold.
        bool seenOn = false, seenOff = false;
        // 60 steps of 0.02 s cover 1.2 s, enough to see caution both on and off.
        for (int i = 0; i < 60; i++)
        {
            EngineLoop.Step(0.02f);
            seenOn |= Lit(_fail.caution);
            seenOff |= !Lit(_fail.caution);
        }
        Assert.True(seenOn && seenOff);
    }

    [Fact]
    public void DisabledHandlerStopsReadingTheBusUntilEnabled()
    {
        KeyOnAndLampTest();
        var handler = _dump.GetComponent<EH5000DumpHandler>();
        handler.enabled = false;
        _bus.Write(DataBusKey.FloatingMode, true);
        // While disabled the handler ignores the write, so DumpUp stays lit.
        Assert.True(Lit(_dump.DumpUp));
        handler.enabled = true;
        // The bus already holds true, so false is written first to make the following true a new
        // value the re-enabled handler reacts to.
        _bus.Write(DataBusKey.FloatingMode, false);
        _bus.Write(DataBusKey.FloatingMode, true);
        Assert.False(Lit(_dump.DumpUp));
    }

    [Fact]
    public void DataBus_ChangeSubscribersOnlyOnNewValuesWriteSubscribersOnEveryWrite()
    {
        int changes = 0, writes = 0;
        _bus.SubscribeOnChangeValue(DataBusKey.DumpPosition, o => changes++);
        _bus.SubscribeOnWriteValue(DataBusKey.DumpPosition, o => writes++);
        _bus.Write(DataBusKey.DumpPosition, 0.5f);
        _bus.Write(DataBusKey.DumpPosition, 0.5f);
        _bus.Write(DataBusKey.DumpPosition, 0.7f);
        // Worked example: writes of 0.5, 0.5 and 0.7 count three writes but only two changes,
        // because the repeated 0.5 is not new. The first write counts as a change since the key
        // had no value yet.
        Assert.Equal((2, 3), (changes, writes));
        // TryRead returns the latest value, 0.7, as a boxed float.
        Assert.True(_bus.TryRead(DataBusKey.DumpPosition, out DataBusObject obj) && (float)obj.Value == 0.7f);
    }
}
