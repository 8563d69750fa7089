/*
 * Echoes the settings file on one line, then builds the station: a Services child with the
 * coroutine service, the services installer on the root, and a Flow child holding the injector and
 * a PlayMakerFSM with eleven states. Running the SceneContext builds the container from which the
 * context and training services are resolved and filled as if an exercise were loaded. Each state
 * is then entered once in order and the loop stepped, and only the events sent since the previous
 * state are printed with the FSM values, context, training state, quit flag and opened URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using TellaDor;
using TellaDor.HUD;
using TellaDor.PlayMaker;
using TellaDor.PlayMaker.Actions;
using TellaDor.Services;
using TellaDor.Services.ContextServiceSpace;
using TellaDor.Services.TrainingManager;
using UnityEngine;
using Zenject;

namespace Example.Scenes
{
    /// <summary>
    /// The exercise-flow actions in a state machine whose host runs the station's services installer (on the
    /// example's settings file, an instructor station), whose actions the project's injector beside it fills:
    /// each state holds one action and is entered in turn; after each the sent events, the FSM values, the
    /// context and whether the state asked to quit are printed.
    /// </summary>
    public static class FlowScene
    {
        /// <summary>
        /// A minimal exercise configuration whose ToString supplies the readable name seen in the
        /// printed context and confirm screen.
        /// </summary>
        private class HaulExercise : IExerciseConfiguration
        {
            public override string ToString() => "haul-road exercise";
        }

        public static int Run(string[] args)
        {
            EngineLoop.Reset();
            string settings = Path.Combine(AppContext.BaseDirectory, "Scenes", "flow-settings.ini");
            Console.WriteLine("settings: " + File.ReadAllText(settings).Trim().Replace("\n", "; "));
            var root = new GameObject("Station");
            var services = new GameObject("Services");
            services.transform.SetParent(root.transform);
            services.AddComponent<CoroutineService>();
            root.AddComponent<ServicesInstaller>().settingsFile = settings;
            // These FSM variables are shared with the actions that write them and read back after
            // each state.
            var station = new FsmString();
            var confirm = new FsmObject();
            var statistics = new FsmObject();
            var fsm = new Fsm(
                new FsmState("Test", new TestPMAction()),
                new FsmState("IsPI", new IsPIAction { IsPIEvent = new FsmEvent("INSTRUCTOR"), IsNotPiEvent = new FsmEvent("SIMULATION") }),
                new FsmState("IsReplay", new IsReplayAction { IsReplayEvent = new FsmEvent("REPLAY"), IsNotReplayEvent = new FsmEvent("NOT REPLAY") }),
                new FsmState("GetConfigurationValue", new GetConfigurationValueAction { configurationKey = "StationName", storeConfigurationValueIn = station }),
                new FsmState("ParamsToScreenData", new ContextExercisesParamsToScreenData { ScreenDataContainer = confirm }),
                new FsmState("StatisticsToScreenData", new ContextExercisesStatisticsToScreenData { ScreenDataContainer = statistics }),
                new FsmState("ExerciseParamClear", new ContextExerciseParamClear()),
                new FsmState("ExerciseClear", new ContextExerciseClear()),
                new FsmState("Clear", new ContextClear()),
                new FsmState("LaunchUpdate", new LaunchUpdateAction()),
                new FsmState("RestartSim", new RestartSimAction()));
            var flow = new GameObject("Flow");
            flow.transform.SetParent(root.transform);
            flow.AddComponent<FsmActionsInjector>();
            flow.AddComponent<PlayMakerFSM>().Fsm = fsm;
            var sceneContext = root.AddComponent<SceneContext>();
            sceneContext.Run();
            DiContainer container = sceneContext.Container;
            var context = container.Resolve<IContextService>();
            // The resolved service is cast to the concrete class for its State dictionary, which
            // is printed after each state.
            var training = (TrainingManagerGlobalService)container.Resolve<ITrainingManagerGlobalService>();

            // The host has loaded an exercise and started a session.
            context.Variables["ExerciseID"] = 12;
            context.Variables["SessionID"] = 3401;
            context.Variables["Trainee"] = "J. Ruiz";
            context.CurrentExerciseConfiguration = new HaulExercise();
            context.OriginalExerciseParameteres = new ExerciseParameters { { "Weather", "rain" }, { "Load", "220 t" } };
            context.CurrentExerciseStatistics = new ExerciseStatistics { { "Cycles", "7" }, { "Spilled", "1.5 t" } };
            training.State["Step"] = 4;

            // Counts the events already printed, so Skip shows only those sent while entering the
            // current state.
            int events = 0;
            foreach (FsmState state in fsm.States)
            {
                if (state.Name.EndsWith("Clear")) // the trainee ran the exercise again
                {
                    // Three states end in "Clear", so SessionID becomes 3402, 3403 and 3404 if it
                    // survives; if an action removed it, GetValueOrDefault restarts it from 3401,
                    // giving 3402.
                    context.Variables["SessionID"] = (int)context.Variables.GetValueOrDefault("SessionID", 3401) + 1;
                    // Statistics are refilled with a single Cycles entry only when an earlier
                    // clear set them to null.
                    context.CurrentExerciseStatistics ??= new ExerciseStatistics { { "Cycles", "2" } };
                    Console.WriteLine($"  (host: session {context.Variables["SessionID"]}, statistics {Show(context.CurrentExerciseStatistics)})");
                }
                // The stand-in keeps a quit request until the loop is reset; it is cleared so that each state shows its own.
                typeof(Application).GetProperty(nameof(Application.QuitRequested)).SetValue(null, false);
                // The first state is left to the host's start; every later state is set by name
                // before its step.
                if (state != fsm.States[0])
                    fsm.SetState(state.Name);
                EngineLoop.Step(0.02f); // the first step starts the host, which enters the first state
                Console.WriteLine($"[{state.Name}] finished: {state.Finished}; events: "
                    + string.Join(", ", fsm.SentEvents.Skip(events)));
                events = fsm.SentEvents.Count;
                // The `as` casts yield null while a container holds nothing of that type, and Show
                // then prints "null".
                var confirmData = confirm.Value as HUDExerciseConfirmScreenData;
                var statisticsData = statistics.Value as HUDExcerciseStatisticsScreenData;
                Console.WriteLine($"  fsm: station '{station.Value}'; confirm screen: {confirmData?.ExerciseConfiguration} {Show(confirmData?.Params)}; statistics screen: {Show(statisticsData?.Stats)}");
                Console.WriteLine($"  context: {Show(context.Variables)}; configuration {context.CurrentExerciseConfiguration?.ToString() ?? "null"}; params {Show(context.OriginalExerciseParameteres)}; statistics {Show(context.CurrentExerciseStatistics)}; training {Show(training.State)}");
                Console.WriteLine($"  quit requested: {Application.QuitRequested}; started: {string.Join(", ", Application.OpenedURLs)}");
            }
            return 0;
        }

        /// <summary>
        /// Formats a dictionary as {key=value, ...} in its enumeration order, or "null" for a null
        /// dictionary.
        /// </summary>
        private static string Show<T>(IDictionary<string, T> values) =>
            values == null ? "null" : "{" + string.Join(", ", values.Select(v => v.Key + "=" + v.Value)) + "}";
    }
}
