/*
 * Boots the client as a single scene object. It sets the static instance, builds the shared
 * services that other code reaches through static fields, connects, logs in, and drives the
 * per-frame work. Update ticks scenes first, then the network, then tasks.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.NetWork.Net;
using Quaterex.ProjectM.Tasks;
using UnityEngine;

namespace Quaterex.ProjectM.Core
{
    /// <summary>
    /// The start object. Awake loads config and makes the player context; Start connects to the server it
    /// was handed and logs in, then opens the main scene; Update ticks the network and the tasks.
    /// </summary>
    public class GameClient : MonoBehaviour
    {
        public static GameClient instance;

        public PlayerContext playerContext;
        public ConfigDataLoader configLoader;
        public IServerLink server;
        public string account = "player";
        public AudioSource audioSource;
        private NetConnection _net;

        private void Awake()
        {
            instance = this;
            // Empties the static running-task list, so tasks left by an earlier client object stop
            // receiving updates.
            Task.ClearAll();
            configLoader = new ConfigDataLoader();
            configLoader.LoadAll();
            // Published here, before anything that reads config through LogicDataHelper, such as
            // ClientCardInfo or PlaySoundWithID.
            LogicDataHelper.ConfigDataLoader = configLoader;
            playerContext = new PlayerContext();
            _net = new NetConnection();
            playerContext.net = _net;
            audioSource = gameObject.AddComponent<AudioSource>();
            SceneManager.instance = new SceneManager();
            UITaskManager.Instance = new UITaskManager();
        }

        private void Start()
        {
            // Without a server link the client stays idle: there is no login and no main scene.
            if (server == null)
            {
                Debug.LogError("GameClient has no server to connect to");
                return;
            }
            _net.Connect(server, playerContext.OnMessage);
            LoginReqNetTask loginTask = new LoginReqNetTask(account);
            // Subscribed before Start so the result is still seen if the task stops inside Start.
            loginTask.onStop += (Task task) =>
            {
                if (loginTask.isSuccess)
                    UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                else
                    Debug.LogError("Login failed");
            };
            loginTask.Start();
        }

        private void Update()
        {
            SceneManager.instance.Tick();
            _net.Tick();
            Task.UpdateAll();
        }
    }
}
