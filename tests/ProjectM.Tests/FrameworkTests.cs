/*
 * Checks the UI framework under the game: login to the main scene, AutoBind field lookup on an
 * instantiated prefab, the pause, resume and restart cycle of UI tasks, and the timeout and
 * relogin paths of network tasks.
 */
using System.Collections.Generic;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.NetWork;
using Quaterex.ProjectM.NetWork.Net;
using Quaterex.ProjectM.Tasks;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    /// <summary>
    /// Each field exercises one AutoBind form. No path binds by field name, and a path resolves
    /// below the object. Deep/Value, which starts below the first level, still reaches
    /// Body/Deep/Value. A project path loads an asset, and a path that matches nothing leaves the
    /// field null and is logged.
    /// </summary>
    public class BindTestController : UIControllerBase
    {
        [AutoBind]
        public UILabel Title;
        [AutoBind("Body/Deep/Value")]
        public UILabel value;
        [AutoBind("Deep/Value")]
        public GameObject byFirstName;
        [AutoBind("Assets/ArtistAssets/Atlas/CommonAtlas.prefab", BindRange.InProject)]
        public GameObject atlasPrefab;
        [AutoBind("Body/Nothing")]
        public UILabel missing;
    }

    public class FrameworkTests
    {
        [Fact]
        public void StartLogsInAndShowsTheMainSceneWithGoldAndLevel()
        {
            Game game = new Game(s => { s.Player.Gold = 4321; s.Player.Level = 7; });
            Assert.Equal("4321", game.Label("GoldLabel"));
            Assert.Equal("7", game.Label("LevelLabel"));
        }

        /// <summary>
        /// A Game is created first so that its output collects the binding log. The assertions read
        /// the fields right after Instantiate, so binding has happened by then.
        /// </summary>
        [Fact]
        public void AutoBindFindsRelativePathsFirstNamesAndProjectPrefabsAndLogsWhatIsMissing()
        {
            Game game = new Game();
            GameObject asset = PrefabLoader.Load("tests/ProjectM.Tests/Data/BindTest.prefab");
            BindTestController copy = ((GameObject)Object.Instantiate(asset)).GetComponent<BindTestController>();
            Assert.Equal("Title", copy.Title.name);
            Assert.Same(copy.transform.Find("Body/Deep/Value").gameObject, copy.value.gameObject);
            Assert.Same(copy.value.gameObject, copy.byFirstName);
            Assert.NotNull(copy.atlasPrefab.GetComponent<UIAtlas>());
            Assert.Null(copy.missing);
            Assert.Contains("BindTestController.missing finds nothing at \"Body/Nothing\"", game.TakeOutput());
        }

        /// <summary>
        /// Pausing hides the main scene, and starting the paused task resumes the same instance
        /// within half a second. After Stop, a start rebuilds the scene. A further start on the
        /// running task rewrites the gold label at once, with no wait, replacing the stale text.
        /// </summary>
        [Fact]
        public void UITaskManagerPausesResumesAndFindsTheControllerAgainAfterStop()
        {
            Game game = new Game();
            MainSceneUITask task = (MainSceneUITask)UITaskManager.Instance.FindUITask("MainSceneUITask");
            UITaskManager.Instance.PauseUITask("MainSceneUITask");
            Assert.Equal(TaskState.Paused, task.state);
            Assert.False(game.Shown("GoldLabel"));

            UITaskManager.Instance.StartUITask<MainSceneUITask>("MainSceneUITask");
            game.Wait(0.5f);
            Assert.Equal(TaskState.Running, task.state);
            Assert.True(game.Shown("GoldLabel"));

            task.Stop();
            Assert.False(game.Shown("GoldLabel"));
            UITaskManager.Instance.StartUITask<MainSceneUITask>("MainSceneUITask");
            game.Wait(0.5f);
            game.Find("GoldLabel").GetComponent<UILabel>().text = "stale";
            UITaskManager.Instance.StartUITask<MainSceneUITask>("MainSceneUITask");
            Assert.Equal("3000", game.Label("GoldLabel"));
        }

        /// <summary>
        /// Sends an adventure info request and completes nothing itself, so its outcome rests on
        /// the base task's timeout and relogin handling.
        /// </summary>
        private class ProbeNetTask : NetworkTransactionTask
        {
            public ProbeNetTask() : base("ProbeNetTask") { }

            protected override void StartNetWorking()
            {
                GameClient.instance.playerContext.OnAdventureInfoReq();
            }
        }

        /// <summary>
        /// One second before TimeOut the task is still running, and half a second after it the task
        /// has stopped without success or relogin. With the server stopping, a new task stops
        /// within 0.2 seconds and flags relogin.
        /// </summary>
        [Fact]
        public void NetTaskTimesOutWithoutAckAndStopsForReloginWhenTheServerStops()
        {
            Game game = new Game();
            ProbeNetTask waiting = new ProbeNetTask();
            waiting.Start();
            game.Wait(NetworkTransactionTask.TimeOut - 1f);
            Assert.Equal(TaskState.Running, waiting.state);
            game.Wait(1.5f);
            Assert.Equal(TaskState.Stopped, waiting.state);
            Assert.False(waiting.isSuccess);
            Assert.False(waiting.isRelogin);

            game.Server.Stopping = true;
            ProbeNetTask relogin = new ProbeNetTask();
            relogin.Start();
            game.Wait(0.2f);
            Assert.Equal(TaskState.Stopped, relogin.state);
            Assert.True(relogin.isRelogin);
        }
    }
}
