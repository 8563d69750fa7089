/*
 * Puts four handler objects on an HScreen, each holding a descriptor whose public fields are
 * filled by reflection with new graphic children, all recorded in Parts. After the first step the
 * scene writes values to the screen's data bus, runs the loop for set times and prints the
 * recorded graphics at full alpha, with Text parts showing their text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TellaDor.HUD;
using UnityEngine;
using UnityEngine.UI;
using VehicleDynamics;
using VehicleDynamics.Breakdown;
using VehiclePhysics.Specialized;

namespace Example.Scenes
{
    /// <summary>
    /// An EH5000 panel on a screen: the four handlers with their descriptors. The vehicle's values are
    /// written on the screen's data bus, the loop is stepped and the lit lights are printed.
    /// </summary>
    public static class PanelScene
    {
        /// <summary>
        /// Holds every graphic made by NewPart in creation order, which is the order lit parts are
        /// printed.
        /// </summary>
        private static readonly List<(string name, Graphic graphic)> Parts = new List<(string, Graphic)>();

        public static int Run(string[] args)
        {
            EngineLoop.Reset();
            var screen = new GameObject("EH5000 panel").AddComponent<HScreen>();
            AddPart<EH5000AutoSpeedModeHandler, HDES_EH5000_AutoSpeedMode>(screen);
            AddPart<EH5000DumpHandler, HDES_EH5000_Dump>(screen);
            AddPart<EH5000FailuresHandler, HDES_EH5000_Failures>(screen);
            AddPart<EH5000GrillDryHandler, HDES_EH5000_GrillDry>(screen);
            EngineLoop.Step(0.02f);
            DataBus bus = screen.DataBus;
            Print("screen started, key off");

            // Per the printed labels, 0 is key on and -1 is key off.
            bus.Write(DataBusKey.IgnitionKey, 0);
            Print("key on (lamp test)");
            bus.Write(DataBusKey.AutoSpeedMode, VPDieselElectricController.AutoSpeedMode.Retarder);
            bus.Write(DataBusKey.AutomaticGear, GearboxAutomaticGear.D);
            bus.Write(DataBusKey.FloatingMode, false);
            bus.Write(DataBusKey.GrillsDrying, true);
            EngineLoop.Run(2f, 0.02f);
            Print("2 s later: retarder mode, gear D, floating off, grills drying");

            bus.Write(DataBusKey.IsSpeedSetActive, true);
            bus.Write(DataBusKey.TargetSpeedInKmH, 24.9f);
            Print("speed set at 24.9 km/h");

            bus.Write(DataBusKey.Breakdown, new Breakdown { Id = Id.NoFuel, IsBrokenDown = true });
            Print("no fuel");
            // Three runs of 0.3 s print the lights at 0.3, 0.6 and 0.9 s after the breakdown, so
            // changes over time show.
            for (int i = 0; i < 3; i++)
            {
                EngineLoop.Run(0.3f, 0.02f);
                Print("+0.3 s");
            }
            bus.Write(DataBusKey.Breakdown, new Breakdown { Id = Id.NoFuel, IsBrokenDown = false });
            EngineLoop.Run(0.6f, 0.02f);
            Print("no fuel cleared, 0.6 s later");

            bus.Write(DataBusKey.FloatingMode, true);
            Print("floating mode on");

            bus.Write(DataBusKey.IgnitionKey, -1);
            Print("key off");
            return 0;
        }

        private static void AddPart<THandler, TDescriptor>(HScreen screen)
            where THandler : TruckPanelHandler where TDescriptor : MonoBehaviour
        {
            var go = new GameObject(typeof(THandler).Name);
            go.transform.SetParent(screen.transform);
            var descriptor = go.AddComponent<TDescriptor>();
            go.AddComponent<THandler>();
            // DeclaredOnly skips inherited fields. Image[] fields get two Images named [0] and
            // [1]; any other field gets one graphic of its own type, so every such field must be a
            // Graphic type or the cast in NewPart throws.
            foreach (FieldInfo field in typeof(TDescriptor).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                if (field.FieldType == typeof(Image[]))
                {
                    field.SetValue(descriptor, new[] { NewPart<Image>(go, field.Name + "[0]"), NewPart<Image>(go, field.Name + "[1]") });
                }
                else
                {
                    field.SetValue(descriptor, NewPart(go, field.Name, field.FieldType));
                }
            }
        }

        /// <summary>
        /// Typed wrapper over the Type-based overload below.
        /// </summary>
        private static T NewPart<T>(GameObject parent, string name) where T : Graphic => (T)NewPart(parent, name, typeof(T));

        private static Graphic NewPart(GameObject parent, string name, Type type)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            var graphic = (Graphic)go.AddComponent(type);
            Parts.Add((name, graphic));
            return graphic;
        }

        private static void Print(string what)
        {
            // A part counts as lit only when its alpha is exactly 1; any partial alpha counts as
            // off.
            var lit = Parts.Where(p => p.graphic.color.a == 1f)
                .Select(p => p.graphic is Text t ? $"{p.name}=\"{t.text}\"" : p.name);
            Console.WriteLine($"t={Time.time:F2}s {what}: lit [{string.Join(", ", lit)}]");
        }
    }
}
