/*
 * Runs PlayMaker actions that clear the station's context, build HUD screen data, read
 * configuration values, test the simulator mode, quit or restart the application, and log their
 * callbacks. Each test first calls Host. Host builds the station's GameObject tree, runs a
 * SceneContext to fill a Zenject container, seeds the context and training state with known
 * values, and returns a state machine whose single state holds the actions under test. One
 * EngineLoop step then enters that state so the actions run. The test reads the results back
 * through Context and Training, which resolve from the container that Host stored.
 */
using System;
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
using Xunit;
using Zenject;

namespace Tests
{
    public class FlowTests
    {
        /// <summary>
        /// An empty configuration type, so tests can set a configuration object and compare it by
        /// reference.
        /// </summary>
        private class Exercise : IExerciseConfiguration { }

        /// <summary>
        /// Host sets this field. Context and Training dereference it, so they only work after Host
        /// has run in the same test.
        /// </summary>
        private DiContainer _container;
        private IContextService Context => _container.Resolve<IContextService>();
        /// <summary>
        /// Casts to the concrete TrainingManagerGlobalService. Host and the tests read and write
        /// its State through this property.
        /// </summary>
        private TrainingManagerGlobalService Training => (TrainingManagerGlobalService)_container.Resolve<ITrainingManagerGlobalService>();

        /// <summary>
        /// The station's services from its installer, on the shipped settings file or on the given settings text, and
        /// beside the project's action injector a state machine whose one state holds the actions; the first step enters it.
        /// </summary>
        private Fsm Host(string settings, params FsmStateAction[] actions)
        {
            EngineLoop.Reset();
            Debug.Console = false;
            // The installer takes a file path, so the settings text goes to a temporary file. When
            // settings is null the empty file is still created, but the installer gets null and
            // falls back to the shipped settings.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, settings);
            var root = new GameObject("Station");
            var services = new GameObject("Services");
            services.transform.SetParent(root.transform);
            services.AddComponent<CoroutineService>();
            root.AddComponent<ServicesInstaller>().settingsFile = settings == null ? null : path;
            var flow = new GameObject("Flow");
            flow.transform.SetParent(root.transform);
            flow.AddComponent<FsmActionsInjector>();
            // Chained assignment: the same Fsm becomes both the component's Fsm and the returned
            // value. Its one state is named "State", and a test re-enters it by that name.
            var fsm = flow.AddComponent<PlayMakerFSM>().Fsm = new Fsm(new FsmState("State", actions));
            var sceneContext = root.AddComponent<SceneContext>();
            sceneContext.Run();
            // The configuration tests still read their values after this delete, so the settings
            // must already be taken in during Run.
            File.Delete(path);
            _container = sceneContext.Container;
            // Seeds three variables, a configuration, parameters, statistics and a training step
            // of 4. Each clear test then checks which of these survive.
            Context.Variables["ExerciseID"] = 12;
            Context.Variables["SessionID"] = 3401;
            Context.Variables["Trainee"] = "T1";
            Context.CurrentExerciseConfiguration = new Exercise();
            Context.OriginalExerciseParameteres = new ExerciseParameters { { "Weather", "rain" } };
            Context.CurrentExerciseStatistics = new ExerciseStatistics { { "Cycles", "7" } };
            Training.State["Step"] = 4;
            return fsm;
        }

        [Fact]
        public void ContextClear_EmptiesTheWholeContext()
        {
            Fsm fsm = Host(null, new ContextClear());
            // Keeps the statistics object so the final assertion can show that the action emptied
            // it in place, beyond dropping the context's reference.
            ExerciseStatistics stats = Context.CurrentExerciseStatistics;

            // One step enters State and runs the action. Finished then shows that the action
            // completed within that step.
            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            Assert.Empty(Context.Variables);
            Assert.Null(Context.CurrentExerciseConfiguration);
            Assert.Null(Context.OriginalExerciseParameteres);
            Assert.Null(Context.CurrentExerciseStatistics);
            Assert.Empty(stats);
        }

        [Fact]
        public void ContextExerciseClear_ResetsTrainingDropsStatisticsAndIds_KeepsTheRest()
        {
            Fsm fsm = Host(null, new ContextExerciseClear());
            ExerciseStatistics stats = Context.CurrentExerciseStatistics;

            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            Assert.Empty(Training.State);
            Assert.Empty(stats);
            Assert.Null(Context.CurrentExerciseStatistics);
            // Of the three seeded variables, only Trainee is left; ExerciseID and SessionID are
            // both removed.
            Assert.Equal(new[] { "Trainee" }, Context.Variables.Keys);
            Assert.NotNull(Context.CurrentExerciseConfiguration);
            Assert.NotNull(Context.OriginalExerciseParameteres);
        }

        [Fact]
        public void ContextExerciseParamClear_DropsStatisticsAndSession_KeepsExerciseAndTraining()
        {
            Fsm fsm = Host(null, new ContextExerciseParamClear());
            ExerciseStatistics stats = Context.CurrentExerciseStatistics;

            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            Assert.Empty(stats);
            Assert.Null(Context.CurrentExerciseStatistics);
            // Assert.Equal compares the keys in order. SessionID is gone, and ExerciseID and
            // Trainee remain in their seeded order.
            Assert.Equal(new[] { "ExerciseID", "Trainee" }, Context.Variables.Keys);
            Assert.Equal(4, Training.State["Step"]);
            Assert.NotNull(Context.OriginalExerciseParameteres);
        }

        [Fact]
        public void ScreenDataActions_PutNewScreenDataOnTheContextsObjects()
        {
            var confirm = new FsmObject();
            var statistics = new FsmObject();
            var toConfirm = new ContextExercisesParamsToScreenData { ScreenDataContainer = confirm };
            var toStatistics = new ContextExercisesStatisticsToScreenData { ScreenDataContainer = statistics };

            // Both actions sit in the same state, so a single step runs both.
            Fsm fsm = Host(null, toConfirm, toStatistics);
            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            var confirmData = Assert.IsType<HUDExerciseConfirmScreenData>(confirm.Value);
            // Assert.Same requires the screen data to reference the context's own objects, with no
            // copies.
            Assert.Same(Context.CurrentExerciseConfiguration, confirmData.ExerciseConfiguration);
            Assert.Same(Context.OriginalExerciseParameteres, confirmData.Params);
            var statisticsData = Assert.IsType<HUDExcerciseStatisticsScreenData>(statistics.Value);
            Assert.Same(Context.CurrentExerciseStatistics, statisticsData.Stats);

            // Entered again, the state makes new screen data.
            fsm.SetState("State");
            Assert.NotSame(confirmData, confirm.Value);
        }

        [Fact]
        public void GetConfigurationValueAction_CopiesTheShippedSettingIntoTheFsmString()
        {
            var value = new FsmString();

            Fsm fsm = Host(null, new GetConfigurationValueAction { configurationKey = "SimulatorMode", storeConfigurationValueIn = value });
            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            // "Simulation" is the value the shipped settings file gives for SimulatorMode.
            Assert.Equal("Simulation", value.Value);
        }

        [Fact]
        public void Configuration_SplitsAtTheFirstEqualsAndTrims_MissingKeyHasNoValue()
        {
            var server = new FsmString();
            var missing = new FsmString { Value = "old" };

            // Worked example: " Server = host=local;port=5" splits at its first '=' into " Server
            // " and " host=local;port=5", and trimming both gives the key and value asserted
            // below. The "[station]" line has no '=', so it defines no key, and the lookup
            // overwrites "old" with null.
            Host("[station]\n Server = host=local;port=5\n",
                new GetConfigurationValueAction { configurationKey = "Server", storeConfigurationValueIn = server },
                new GetConfigurationValueAction { configurationKey = "[station]", storeConfigurationValueIn = missing });
            EngineLoop.Step(0.02f);

            Assert.Equal("host=local;port=5", server.Value);
            Assert.Null(missing.Value);
        }

        [Theory]
        [InlineData("Instructor", "PI,NOT REPLAY")]
        [InlineData("Simulation", "NOT PI,NOT REPLAY")]
        [InlineData("Replay", "REPLAY")]
        public void ModeActions_SendTheEventsOfTheConfiguredMode(string mode, string events)
        {
            // IsPIAction runs first, then IsReplayAction. Instructor sends PI then NOT REPLAY,
            // Simulation sends NOT PI then NOT REPLAY, and Replay sends only REPLAY, with nothing
            // from the PI action.
            Fsm fsm = Host("SimulatorMode=" + mode + "\n",
                new IsPIAction { IsPIEvent = new FsmEvent("PI"), IsNotPiEvent = new FsmEvent("NOT PI") },
                new IsReplayAction { IsReplayEvent = new FsmEvent("REPLAY"), IsNotReplayEvent = new FsmEvent("NOT REPLAY") });
            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            Assert.Equal(events, string.Join(",", fsm.SentEvents));
        }

        [Fact]
        public void LaunchUpdateAction_Quits()
        {
            Fsm fsm = Host(null, new LaunchUpdateAction());
            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void RestartSimAction_FinishesAndTheCoroutineServiceStartsTheProgramAndQuitsAtTheFrameEnd()
        {
            Fsm fsm = Host(null, new RestartSimAction());
            EngineLoop.Step(0.02f);

            Assert.True(fsm.ActiveState.Finished);
            // The restart opens the running program's own path, through the CoroutineService that
            // Host placed under Services, and then requests a quit.
            Assert.Equal(new[] { Environment.ProcessPath }, Application.OpenedURLs);
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void TestPMAction_LogsEachCallback_AndStaysActive()
        {
            Fsm fsm = Host(null, new TestPMAction());
            // Clears anything logged while Host built the scene. Awake still appears afterwards
            // because it is logged on the first loop step.
            Debug.Messages.Clear();

            // Runs 0.04 s in steps of 0.02 s, which is two steps. The first step logs Awake,
            // OnEnter and OnUpdate, and the second logs only OnUpdate.
            EngineLoop.Run(0.04f, 0.02f);

            Assert.Equal(new[] { "Awake", "OnEnter", "OnUpdate", "OnUpdate" }, Debug.Messages.Select(m => m.message));
            // The action never finishes, so the state stays unfinished after both updates.
            Assert.False(fsm.ActiveState.Finished);
        }
    }
}
