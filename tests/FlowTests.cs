using System;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using TellaDor;
using TellaDor.HUD;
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
        private class Exercise : IExerciseConfiguration { }

        private DiContainer _container;
        private IContextService Context => _container.Resolve<IContextService>();
        private TrainingManagerGlobalService Training => (TrainingManagerGlobalService)_container.Resolve<ITrainingManagerGlobalService>();

        /// <summary>The station's services from its installer, on the shipped settings file or on the given settings text.</summary>
        private void Host(string settings = null)
        {
            EngineLoop.Reset();
            Debug.Console = false;
            string path = Path.GetTempFileName();
            File.WriteAllText(path, settings);
            var root = new GameObject("Station");
            var services = new GameObject("Services");
            services.transform.SetParent(root.transform);
            services.AddComponent<CoroutineService>();
            root.AddComponent<ServicesInstaller>().settingsFile = settings == null ? null : path;
            var sceneContext = root.AddComponent<SceneContext>();
            sceneContext.Run();
            File.Delete(path);
            _container = sceneContext.Container;
            Context.Variables["ExerciseID"] = 12;
            Context.Variables["SessionID"] = 3401;
            Context.Variables["Trainee"] = "T1";
            Context.CurrentExerciseConfiguration = new Exercise();
            Context.OriginalExerciseParameteres = new ExerciseParameters { { "Weather", "rain" } };
            Context.CurrentExerciseStatistics = new ExerciseStatistics { { "Cycles", "7" } };
            Training.State["Step"] = 4;
        }

        /// <summary>A state machine whose one state holds the actions, injected and entered.</summary>
        private Fsm Enter(params FsmStateAction[] actions)
        {
            var fsm = new Fsm(new FsmState("State", actions));
            foreach (FsmStateAction action in actions) _container.Inject(action);
            fsm.Start();
            return fsm;
        }

        [Fact]
        public void ContextClear_EmptiesTheWholeContext()
        {
            Host();
            ExerciseStatistics stats = Context.CurrentExerciseStatistics;

            Fsm fsm = Enter(new ContextClear());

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
            Host();
            ExerciseStatistics stats = Context.CurrentExerciseStatistics;

            Fsm fsm = Enter(new ContextExerciseClear());

            Assert.True(fsm.ActiveState.Finished);
            Assert.Empty(Training.State);
            Assert.Empty(stats);
            Assert.Null(Context.CurrentExerciseStatistics);
            Assert.Equal(new[] { "Trainee" }, Context.Variables.Keys);
            Assert.NotNull(Context.CurrentExerciseConfiguration);
            Assert.NotNull(Context.OriginalExerciseParameteres);
        }

        [Fact]
        public void ContextExerciseParamClear_DropsStatisticsAndSession_KeepsExerciseAndTraining()
        {
            Host();
            ExerciseStatistics stats = Context.CurrentExerciseStatistics;

            Fsm fsm = Enter(new ContextExerciseParamClear());

            Assert.True(fsm.ActiveState.Finished);
            Assert.Empty(stats);
            Assert.Null(Context.CurrentExerciseStatistics);
            Assert.Equal(new[] { "ExerciseID", "Trainee" }, Context.Variables.Keys);
            Assert.Equal(4, Training.State["Step"]);
            Assert.NotNull(Context.OriginalExerciseParameteres);
        }

        [Fact]
        public void ScreenDataActions_PutNewScreenDataOnTheContextsObjects()
        {
            Host();
            var confirm = new FsmObject();
            var statistics = new FsmObject();
            var toConfirm = new ContextExercisesParamsToScreenData { ScreenDataContainer = confirm };
            var toStatistics = new ContextExercisesStatisticsToScreenData { ScreenDataContainer = statistics };

            Fsm fsm = Enter(toConfirm, toStatistics);

            Assert.True(fsm.ActiveState.Finished);
            var confirmData = Assert.IsType<HUDExerciseConfirmScreenData>(confirm.Value);
            Assert.Same(Context.CurrentExerciseConfiguration, confirmData.ExerciseConfiguration);
            Assert.Same(Context.OriginalExerciseParameteres, confirmData.Params);
            var statisticsData = Assert.IsType<HUDExcerciseStatisticsScreenData>(statistics.Value);
            Assert.Same(Context.CurrentExerciseStatistics, statisticsData.Stats);

            // Entered again, the state makes new screen data; clearing the context empties the statistics shown.
            fsm.SetState("State");
            Assert.NotSame(confirmData, confirm.Value);
            Enter(new ContextClear());
            Assert.Empty(statisticsData.Stats);
            Assert.Equal("rain", confirmData.Params["Weather"]);
        }

        [Fact]
        public void GetConfigurationValueAction_CopiesTheShippedSettingIntoTheFsmString()
        {
            Host();
            var value = new FsmString();

            Fsm fsm = Enter(new GetConfigurationValueAction { configurationKey = "SimulatorMode", storeConfigurationValueIn = value });

            Assert.True(fsm.ActiveState.Finished);
            Assert.Equal("Simulation", value.Value);
        }

        [Fact]
        public void Configuration_SplitsAtTheFirstEqualsAndTrims_MissingKeyHasNoValue()
        {
            Host("[station]\n Server = host=local;port=5\n");
            var server = new FsmString();
            var missing = new FsmString { Value = "old" };

            Enter(new GetConfigurationValueAction { configurationKey = "Server", storeConfigurationValueIn = server },
                new GetConfigurationValueAction { configurationKey = "[station]", storeConfigurationValueIn = missing });

            Assert.Equal("host=local;port=5", server.Value);
            Assert.Null(missing.Value);
        }

        [Theory]
        [InlineData("Instructor", "PI,NOT REPLAY")]
        [InlineData("Simulation", "NOT PI,NOT REPLAY")]
        [InlineData("Replay", "REPLAY")]
        public void ModeActions_SendTheEventsOfTheConfiguredMode(string mode, string events)
        {
            Host("SimulatorMode=" + mode + "\n");

            Fsm fsm = Enter(
                new IsPIAction { IsPIEvent = new FsmEvent("PI"), IsNotPiEvent = new FsmEvent("NOT PI") },
                new IsReplayAction { IsReplayEvent = new FsmEvent("REPLAY"), IsNotReplayEvent = new FsmEvent("NOT REPLAY") });

            Assert.True(fsm.ActiveState.Finished);
            Assert.Equal(events, string.Join(",", fsm.SentEvents));
        }

        [Fact]
        public void LaunchUpdateAction_Quits()
        {
            Host();

            Fsm fsm = Enter(new LaunchUpdateAction());

            Assert.True(fsm.ActiveState.Finished);
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void RestartSimAction_FinishesThenTheCoroutineServiceStartsTheProgramAndQuits()
        {
            Host();

            Fsm fsm = Enter(new RestartSimAction());

            Assert.True(fsm.ActiveState.Finished);
            Assert.False(Application.QuitRequested);
            EngineLoop.Step(0.02f);
            Assert.Equal(new[] { Environment.ProcessPath }, Application.OpenedURLs);
            Assert.True(Application.QuitRequested);
        }

        [Fact]
        public void TestPMAction_LogsEachCallback_AndStaysActive()
        {
            Host();
            Debug.Messages.Clear();
            var host = new GameObject("Flow").AddComponent<PlayMakerFSM>();
            host.Fsm = new Fsm(new FsmState("State", new TestPMAction()));

            EngineLoop.Run(0.04f, 0.02f);

            Assert.Equal(new[] { "Awake", "OnEnter", "OnUpdate", "OnUpdate" }, Debug.Messages.Select(m => m.message));
            Assert.False(host.Fsm.ActiveState.Finished);
        }
    }
}
