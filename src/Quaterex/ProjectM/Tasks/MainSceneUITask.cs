/*
 * The main screen: it loads its layer, binds the controller once and shows gold and level from the
 * player context. The activity button pauses this task and starts GameActivityUITask directly. The
 * PVE event button first requests the event windows, and it pauses and opens PVEEventUITask with
 * the ack only on success. On failure it shows a tip and stays running.
 */
using System;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// The start screen; the activity and PVE event screens open from it and return to it.
    /// </summary>
    public class MainSceneUITask : UITaskBase
    {
        public MainSceneUITask()
            : base(typeof(MainSceneUITask).Name)
        {
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            _uiLayer = SceneManager.instance.FindOrCreateLayer("MainSceneUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("MainSceneUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            if (_mainSceneCtrl == null)
            {
                MainSceneUIController[] controllers = _uiLayer.GetComponentsInChildren<MainSceneUIController>(true);
                // The throw names the missing controller, where indexing an empty array would not.
                if (controllers.Length == 0)
                    throw new Exception("MainSceneUIController can not find");
                _mainSceneCtrl = controllers[0];
                _mainSceneCtrl.EventOnActivityButtonClick += OnActivityButtonClick;
                _mainSceneCtrl.EventOnPVEEventButtonClick += OnPVEEventButtonClick;
            }
            SceneManager.instance.PushStack(_uiLayer);
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            PlayerContext ctx = GameClient.instance.playerContext;
            // goldMoney and bjLevel are read fresh from the player context on each view update.
            _mainSceneCtrl.SetPlayerInfo(ctx.goldMoney, ctx.bjLevel);
        }

        private void OnActivityButtonClick()
        {
            if (_blockUIInput || state != TaskState.Running)
                return;
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Once paused, the state check at the top of each handler makes this screen ignore
            // clicks until it runs again.
            Pause();
            UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name);
        }

        private void OnPVEEventButtonClick()
        {
            if (_blockUIInput || state != TaskState.Running)
                return;
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // Blocking input while the request is pending stops a second request; onStop unblocks
            // it on every outcome.
            BlockUIInput();
            JuxianzhuangActiveInfoReqNetTask netTask = new JuxianzhuangActiveInfoReqNetTask();
            netTask.onStop += (Task task) =>
            {
                UnblockUIInput();
                if (netTask.isSuccess)
                {
                    // The pause happens only after the request succeeds, so a failed request
                    // leaves this screen running and usable.
                    Pause();
                    UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name, (PVEEventUITask pveTask) => pveTask.SetupForStart(netTask.Msg));
                }
                else
                {
                    // The tip text comes from the string table entry for relogin or general
                    // failure.
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo(netTask.isRelogin ? "NetTaskFailRelogin" : "NetTaskFail").Value);
                }
            };
            netTask.Start();
        }

        private MainSceneUIController _mainSceneCtrl
        {
            get { return _uiCtrl as MainSceneUIController; }
            set { _uiCtrl = value; }
        }
    }
}
