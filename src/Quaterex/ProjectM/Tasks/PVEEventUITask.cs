/*
 * Drives a screen that lists several event entries and sends the player into the chosen entry's
 * own UI task. Each entry is locked when the player's bjLevel is below the level configured for
 * it. A JuxianzhuangActiveInfoAck must be handed in through SetupForStart before the view is
 * filled, because it decides which Juxianzhuang items appear and what remaining-time text they
 * show. Item and Enter clicks go through EnterSelectedEvent, which pauses this task, sometimes
 * only after a network reply, and starts the next screen. Return callbacks call ReturnBack, which
 * fetches a fresh message and restarts this task with it, while ActiveInstanceReqNetTask is the
 * one-shot request used for the ActiveInstance entry.
 */
using System;
using System.Collections.Generic;
using Quaterex;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.NetWork;
using Quaterex.ProjectM.NetWork.Net;
using Quaterex.ProjectM.LogicManage;
using Quaterex.ProjectM.CommonUtility;

namespace Quaterex.ProjectM.Tasks
{
    class PVEEventUITask : UITaskBase
    {
        /// <summary>
        /// One-shot cleanup that pauses the user-guide task. OnUserGuideEnd invokes it and then
        /// clears it, and OnStart and OnPause also clear it, so a handler queued in one run never
        /// fires in a later one.
        /// </summary>
        private event Action eventOnUserGuideEnd;

        /// <summary>
        /// Supplied by SetupForStart and dereferenced without a check by
        /// UpdateDynamicDataToViewImpl and EnterSelectedEvent, so it has to be set before the view
        /// is filled.
        /// </summary>
        private JuxianzhuangActiveInfoAck _juXianZhuangMsg;

        public PVEEventUITask()
            : base(typeof(PVEEventUITask).Name)
        {

        }

        protected override void OnPause()
        {
            eventOnUserGuideEnd = null;
            base.OnPause();
        }

        protected override bool OnStart()
        {
            eventOnUserGuideEnd = null;
            return base.OnStart();
        }

        /// <summary>
        /// Only stores the message; nothing reads it until the view is filled. ReturnBack calls
        /// this from inside its StartUITask callback.
        /// </summary>
        public void SetupForStart(JuxianzhuangActiveInfoAck msg)
        {
            _juXianZhuangMsg = msg;
        }

        /// <summary>
        /// Loading finishes asynchronously: the base class's completion delegate is attached to the
        /// layer's events, so OnLoadResComplete follows when the layer reports completion, not when
        /// this method returns.
        /// </summary>
        protected override void StartLoadLayerRes(Quaterex.ProjectM.Controller.ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneMgr = SceneManager.instance;
            _uiLayer = sceneMgr.FindOrCreateLayer("PVEEventUIPrefab", ScreenLayerType.UI, new string[] { ResourcePathHelper.GetResPath("PVEEventUIPrefab") });
            _uiLayer.events += OnLayerLoadFinished;
        }


        protected override void OnLoadResComplete()
        {
            Debug.Log("PVEEventUITask::OnLoadResComplete");

            SceneManager sceneMgr = SceneManager.instance;
            // The layer is pushed onto the scene stack on every load completion, while the
            // controller binding below happens only the first time.
            sceneMgr.PushStack(_uiLayer);

            // The controller and its button subscriptions persist across reloads, so binding is
            // done once per task instance; subscribing again on each load would run every button
            // handler twice per click.
            if (_baseController == null)
            {
                // Passing true includes inactive children, so the controller is found even when
                // its object is disabled; if there are several, the first one wins.
                PVEEventUIController[] controllers = _uiLayer.GetComponentsInChildren<PVEEventUIController>(true);
                if (controllers.Length == 0)
                {
                    throw new Exception("PVEEventUIController can not find");
                }
                _baseController = controllers[0];
                _baseController.eventOnEnterButtonClick += OnEnterButtonClick;
                _baseController.eventOnMainUIButtonClick += OnUIMainUIButtonClick;
            }

            UpdateDynamicDataToView();

            // Input is released only after the list is built, so clicks cannot reach a half-filled
            // view.
            UnblockUIInput();
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        { }

        /// <summary>
        /// Adds items in a fixed order: SFExpress, the special and normal Juxianzhuang items,
        /// JieBiao, Adventure and ChuangWang. It then wires item clicks and picks the first
        /// selection. An item is locked when bjLevel is below its configured NeedLevel; with
        /// NeedLevel 20, a level-19 player sees it locked and a level-20 player sees it open.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            _baseController.EnableAllScrollView();

            _baseController.ReloadItems();

            var sfExpressNeedMenuLevel = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.SFExpress);
            bool sfExpressLocked = GameClient.instance.playerContext.bjLevel < sfExpressNeedMenuLevel.NeedLevel;
            _baseController.AddSFExpressageItem(sfExpressLocked);

            // The dynamic entry is added only while the server time lies inside its window, with
            // both ends included; outside that window no item is added for it.
            if (_juXianZhuangMsg.DynamicActive != null)
            {
                // The ack's times are read as DateTime ticks, counted in 100-nanosecond units from
                // the start of year 1.
                DateTime endDateTime = new DateTime(_juXianZhuangMsg.DynamicActive.ActiveEndTime);
                DateTime startDateTime = new DateTime(_juXianZhuangMsg.DynamicActive.ActiveStartTime);
                if (GameClient.instance.playerContext.CurrentServerTime >= startDateTime && GameClient.instance.playerContext.CurrentServerTime <= endDateTime)
                {
                    var timeSpan = endDateTime - GameClient.instance.playerContext.CurrentServerTime;
                    int days = timeSpan.Days;
                    int hours = timeSpan.Hours;
                    int minutes = timeSpan.Minutes;

                    // Only the nonzero parts appear, each followed by its localized unit. Hours
                    // and Minutes are the parts left within the day and within the hour, not
                    // totals, and seconds are dropped. So 1 day, 0 hours and 30 minutes gives "1"
                    // + Day text + "30" + Minute text, and less than a minute left gives an empty
                    // string.
                    string timeStr =
                        (days == 0 ? string.Empty : days + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Day").Value) +
                        (hours == 0 ? string.Empty : hours + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Hour").Value) +
                        (minutes == 0 ? string.Empty : minutes + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Minute").Value);

                    var jXZNeedMenuLevel = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.JuxianzhuangTask);
                    bool jxzDesLocked = GameClient.instance.playerContext.bjLevel < jXZNeedMenuLevel.NeedLevel;
                    _baseController.AddJuXianZhuangSpecialItem(jxzDesLocked, timeStr);
                }
            }

            // When DefaultActive is present but the server time is outside its window, no item is
            // added. When it is null, the item is still added, forced to locked and shown without
            // a time label.
            if (_juXianZhuangMsg.DefaultActive != null)
            {
                DateTime endDateTime = new DateTime(_juXianZhuangMsg.DefaultActive.ActiveEndTime);
                DateTime startDateTime = new DateTime(_juXianZhuangMsg.DefaultActive.ActiveStartTime);
                if (GameClient.instance.playerContext.CurrentServerTime >= startDateTime && GameClient.instance.playerContext.CurrentServerTime <= endDateTime)
                {
                    var timeSpan = endDateTime - GameClient.instance.playerContext.CurrentServerTime;
                    int days = timeSpan.Days;
                    int hours = timeSpan.Hours;
                    int minutes = timeSpan.Minutes;

                    string timeStr =
                        (days == 0 ? string.Empty : days + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Day").Value) +
                        (hours == 0 ? string.Empty : hours + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Hour").Value) +
                        (minutes == 0 ? string.Empty : minutes + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Minute").Value);

                    var jXZNeedMenuLevel = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.JuxianzhuangTask);
                    bool jxzLocked = GameClient.instance.playerContext.bjLevel < jXZNeedMenuLevel.NeedLevel;
                    _baseController.AddJuXianZhuangItem(jxzLocked, timeStr);
                }
            }
            else
            {
                bool jxzLocked = true;
                _baseController.AddJuXianZhuangItem(jxzLocked);
            }

            // The last three items are added on every fill, and only the level check locks them.
            var jieBiaoNeedMenuLevel =
                LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.KongfuRob);
            bool jieBiaoLocked = GameClient.instance.playerContext.bjLevel < jieBiaoNeedMenuLevel.NeedLevel;
            _baseController.AddJieBiaoItem(jieBiaoLocked);

            var adventureNeedMenuLevel = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.Adventure);
            bool adventureLocked = GameClient.instance.playerContext.bjLevel < adventureNeedMenuLevel.NeedLevel;
            _baseController.AddAdventureItem(adventureLocked);

            var chuangWangNeedMenuLevel =
                LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.ActiveInstance);
            bool chuangWangLocked = GameClient.instance.playerContext.bjLevel < chuangWangNeedMenuLevel.NeedLevel;
            _baseController.AddChuanWangBaoZangItem(chuangWangLocked);

            _baseController.FinishAddAction();

            foreach (var controller in _baseController.subControllerList)
            {
                //去掉再加 防止重复
                controller.eventOnPVEEventItemClick -= OnPVEEventItemClick;
                controller.eventOnPVEEventItemClick += OnPVEEventItemClick;
            }

            // The guide is looked up by this task's name. If there is none, or it is not triggered
            // by UI loading, the first unlocked item in list order is selected and its
            // LowerLevelInfo is shown. If every item is locked, nothing is selected here.
            var userGuide = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(PVEEventUITask).Name));
            if (userGuide == null || !userGuide.IsActivateByUILoading)
            {
                foreach (var controller in _baseController.subControllerList)
                {
                    if (!controller.IsLocked)
                    {
                        _baseController.SetCurrentSelectedItem(controller);
                        _baseController.SetDescribeInfo(
                            LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(controller.PVEEventType).
                                LowerLevelInfo);
                        break;
                    }
                }
            }
            else
            {
                var guideParam = userGuide.Param;
                // Each known parameter preselects one controller, shows its description and sets
                // the scroll bar to 0, or to 1 for ChuangWang and Adventure. An unknown parameter
                // leaves the selection as it was, but the guide is still launched below.
                switch (guideParam)
                {
                    case "SelectJuXianZhuang":
                        
                        _baseController.SetCurrentSelectedItem(_baseController.normalJuXianZhuangController);
                        _baseController.SetDescribeInfo(
                            LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(
                                _baseController.normalJuXianZhuangController.PVEEventType).
                                LowerLevelInfo);
                        _baseController.eventListScrollBar.value = 0;

                        break;

                    case "SelectKongFuRob":
                        
                        _baseController.SetCurrentSelectedItem(_baseController.jieBiaoController);
                        _baseController.SetDescribeInfo(
                            LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(
                                _baseController.jieBiaoController.PVEEventType).
                                LowerLevelInfo);
                        _baseController.eventListScrollBar.value = 0;

                        break;

                    case "SelectChuangWang":
                        _baseController.SetCurrentSelectedItem(_baseController.chuangWangBaoZangController);
                        _baseController.SetDescribeInfo(
                            LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(
                                _baseController.chuangWangBaoZangController.PVEEventType).
                                LowerLevelInfo);
                        _baseController.eventListScrollBar.value = 1;
                        break;

                    case "SelectSFExpress":
                        _baseController.SetCurrentSelectedItem(_baseController.SFExpressageController);
                        _baseController.SetDescribeInfo(
                            LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(
                                _baseController.SFExpressageController.PVEEventType).
                                LowerLevelInfo);
                        _baseController.eventListScrollBar.value = 0;
                        break;
                    case "SelectAdventure":
                        _baseController.SetCurrentSelectedItem(_baseController.adventureController);
                        _baseController.SetDescribeInfo(
                            LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(
                                _baseController.adventureController.PVEEventType).
                                LowerLevelInfo);
                        _baseController.eventListScrollBar.value = 1;
                        break;

                    default:
                        break;
                }
                // The three callbacks disable scrolling, block input and unblock input.
                // LaunchUserGuide decides when each of them runs.
                UserGuideUITask.LaunchUserGuide(userGuide
                    , () => _baseController.DisableAllScrollView()
                    , () => BlockUIInput()
                    , () =>
                    {
                        UnblockUIInput();
                    });
                // Queues the guide-task pause for the next OnUserGuideEnd, which the player's next
                // item click or Enter click triggers.
                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name);
                };
            }
        }

        /// <summary>
        /// Returns true unconditionally, as the next override does, so the base class is told on
        /// every call that dynamic resources must be reloaded and the data cache refreshed.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return true;
        }

        /// <summary>
        /// Ignored while input is blocked. Otherwise the pending guide step is closed before
        /// entering, so the guide task is paused before this task pauses itself.
        /// </summary>
        private void OnEnterButtonClick()
        {
            if (_blockUIInput) { return; }

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            EnterSelectedEvent();
        }

        /// <summary>
        /// Ignored while input is blocked, and every accepted click first closes the pending guide
        /// step. A click on the item that is already selected enters it only when it is unlocked.
        /// Clicking a different item moves the selection if it is unlocked, or shows its
        /// LowerLevelInfo as a tip if it is locked, and the selection then stays unchanged.
        /// </summary>
        private void OnPVEEventItemClick(PVEEventItemController sender)
        {
            if (_blockUIInput) { return; }

            OnUserGuideEnd();

            

            PMCommonUtility.PlaySoundWithID("CommonButton");

            //再次选中一个已经选中的 并且没有锁定
            if (_baseController.currentSelectedItem == sender)
            {
                if (!sender.IsLocked)
                {
                    // Blocking before the controller's click action means a second click arriving
                    // meanwhile is dropped by the _blockUIInput check above, so EnterSelectedEvent
                    // is not started twice.
                    BlockUIInput();

                    _baseController.DoEventOnEventItemClick(sender, () =>
                    {
                        EnterSelectedEvent();
                    });
                }
                return;
            }
            //首次选中或者选中一个新的 并且没有锁定
            if (!sender.IsLocked)
            {
                _baseController.SetCurrentSelectedItem(sender);
                _baseController.SetDescribeInfo(LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(sender.PVEEventType).LowerLevelInfo);
            }
            else //选中一个已经锁定的
            {
                TipsBoxTask.Show(
                    LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(sender.PVEEventType).
                        LowerLevelInfo);
            }
        }

        /// <summary>
        /// The queued handler runs once and is cleared before the follow-up guide is checked. A
        /// handler queued below therefore waits for the next call instead of firing at once.
        /// </summary>
        protected override void OnUserGuideEnd()
        {
            if (eventOnUserGuideEnd != null)
            {
                eventOnUserGuideEnd();
                eventOnUserGuideEnd = null;
            }

            //新手指引要求当按钮点击的时候出新的新手指引提示
            var userGuide = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(PVEEventUITask).Name));
            // Only guides that are triggered by UI clicks are relaunched here; load-triggered
            // guides are launched in UpdateDynamicDataToViewImpl.
            if (userGuide != null && userGuide.IsActivateByUIClicked)
            {
                UserGuideUITask.LaunchUserGuide(userGuide, null
                    , () => BlockUIInput()
                    , () => UnblockUIInput());
                eventOnUserGuideEnd += () =>
                {
                    UITaskManager.Instance.PauseUITask(typeof(UserGuideUITask).Name);
                };
            }

        }

        /// <summary>
        /// Branches on the selected item's PVEEventType. ActiveInstance, Adventure and SFExpress
        /// first send a request with input blocked; they pause this task and open the next screen
        /// only on success, and show a localized failure tip otherwise. JuxianzhuangTask and
        /// KongfuRob pause and open their screens at once, while MoJiaoRuQinTask and unlisted types
        /// do nothing.
        /// </summary>
        private void EnterSelectedEvent()
        {
            // With nothing selected, as when every item is locked, Enter does nothing.
            var selectedItem = _baseController.currentSelectedItem;
            if (selectedItem == null)
                return;

            switch (selectedItem.PVEEventType)
            {
                case UIFunctionType.ActiveInstance:
                    BlockUIInput();
                    var nextReqTask = new ActiveInstanceReqNetTask();
                    nextReqTask.onStop += (Task task) =>
                                              {
                                                  // Input is released on every stop, successful or
                                                  // not, before the result is read.
                                                  UnblockUIInput();
                                                  ActiveInstanceReqNetTask returnTask = task as ActiveInstanceReqNetTask;
                                                  if (returnTask.isSuccess)
                                                  {
                                                      Pause();
                                                      UITaskManager.Instance.StartUITask<ChuangWangBaoZangUITask>(typeof(ChuangWangBaoZangUITask).Name, (uiTask) =>
                                                     {
                                                         // The next screen receives the acknowledgement
                                                         // stored in the request's Msg, plus a return
                                                         // callback that rebuilds this screen through
                                                         // ReturnBack.
                                                         uiTask.SetupForStart(returnTask.Msg, () =>
                                                         {
                                                             this.ReturnBack(UnblockUIInput);
                                                         });
                                                     });
                                                  }
                                                  else
                                                  {
                                                      TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                                                  }
                                              };
                    nextReqTask.Start();
                    break;

                case UIFunctionType.JuxianzhuangTask:
                    Pause();
                    UITaskManager.Instance.StartUITask<JuXianZhuangWeiRenUITask>(typeof(JuXianZhuangWeiRenUITask).Name, task =>
                    {
                        // Prefers DefaultActive and falls back to DynamicActive; the flag tells
                        // the next task which of the two it received.
                        var details = _juXianZhuangMsg.DefaultActive == null
                                          ? _juXianZhuangMsg.DynamicActive
                                          : _juXianZhuangMsg.DefaultActive;

                        bool isDefaultActive = _juXianZhuangMsg.DefaultActive != null;
                        task.SetupForStart(details, isDefaultActive, null);
                    });

                    break;

                case UIFunctionType.KongfuRob:
                    Pause();
                    UITaskManager.Instance.StartUITask<KongfuRobUITask>(typeof(KongfuRobUITask).Name, (newTask) =>
                    {
                        // The return action starts this task type, and its start callback calls
                        // ReturnBack, which requests fresh active info and starts the task again
                        // with the new message.
                        newTask.SetupForStartWithNewReturnAction(GameClient.instance.playerContext.clientKongfuFragmentList,
                                                                  GameClient.instance.playerContext.avoidBattleEndTime,
                                                                  () => UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name, (returnTask) =>
                                                                      {
                                                                          ReturnBack(UnblockUIInput);
                                                                      }));
                    });

                    break;

                case UIFunctionType.MoJiaoRuQinTask:
                    break;

                case UIFunctionType.Adventure:
                    BlockUIInput();
                    var adventureNetTask = new AdventrueInfoReqNetTask();
                    adventureNetTask.onStop += (task) =>
                        {
                            var actualTask = task as AdventrueInfoReqNetTask;
                            UnblockUIInput();
                            // Success pauses this task and starts AdventureUITask with no setup
                            // and no return callback, unlike the other entries.
                            if (actualTask.isSuccess)
                            {
                                Pause();
                                UITaskManager.Instance.StartUITask<AdventureUITask>(typeof (AdventureUITask).Name);
                            }
                            else
                            {
                                // isRelogin chooses the relogin-specific localized text over the
                                // generic failure text.
                                if (actualTask.isRelogin)
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                                }
                            }
                        };
                    adventureNetTask.Start();
                    break;
                case UIFunctionType.SFExpress:
                    BlockUIInput();
                    var expressInfoNetTask = new SFExpressInfoNetTask();
                    expressInfoNetTask.onStop += (task) =>
                        {
                            var actualTask = task as SFExpressInfoNetTask;
                            UnblockUIInput();
                            if (actualTask.isSuccess)
                            {
                                Pause();
                                // On success the express screen gets a start string and a return
                                // callback that goes through ReturnBack.
                                UITaskManager.Instance.StartUITask<SFExpressageUITask>(typeof(SFExpressageUITask).Name, returnUIStartTask => returnUIStartTask.SetupForStart("ExpressageStart", () => { ReturnBack(UnblockUIInput); }));
                            }
                            else
                            {
                                if (actualTask.isRelogin)
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                                }
                            }
                        };
                    expressInfoNetTask.Start();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Requests the active-info message again. On success it runs successAction and then starts
        /// this task with the new message, so the list is rebuilt from fresh data. On failure only
        /// a tip is shown and the screen is not reopened. Callers in this class pass UnblockUIInput
        /// as successAction.
        /// </summary>
        private void ReturnBack(Action successAction)
        {
            JuxianzhuangActiveInfoReqNetTask returnNetTask = new JuxianzhuangActiveInfoReqNetTask();
            returnNetTask.onStop += (returnNetTaskStop) =>
            {
                JuxianzhuangActiveInfoReqNetTask subActualTask = returnNetTaskStop as JuxianzhuangActiveInfoReqNetTask;
                if (subActualTask.isSuccess)
                {
                    if (successAction != null)
                    {
                        successAction();
                    }
                    UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name, returnUIStartTask =>
                    {
                        returnUIStartTask.SetupForStart(subActualTask.Msg);
                    });
                }
                else if (returnNetTask.isRelogin)
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin").Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail").Value);
                }
            };
            returnNetTask.Start();
        }


        /// <summary>
        /// Typed view of the base class's _uiCtrl. The getter's as-cast yields null when the stored
        /// controller is missing or of another type, and OnLoadResComplete checks for that null
        /// before binding.
        /// </summary>
        private PVEEventUIController _baseController
        {
            get { return _uiCtrl as PVEEventUIController; }
            set { _uiCtrl = value; }
        }
    }

    /// <summary>
    /// One-shot request: starting it sends the request, and the first matching acknowledgement
    /// fills Msg, sets isSuccess and stops the transaction.
    /// </summary>
    internal class ActiveInstanceReqNetTask : NetworkTransactionTask
    {
        #region 请求
        public ActiveInstanceReqNetTask()
            : base(typeof(ActiveInstanceReqNetTask).Name)
        { }

        /// <summary>
        /// Subscribes to the player context's acknowledgement event. UnregisterNetworkEvent removes
        /// the same handler, so the task stops hearing acknowledgements once that runs.
        /// </summary>
        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnActiveInstanceInfoAck += OnActiveInstanceInfoAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnActiveInstanceInfoAck -= OnActiveInstanceInfoAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The reply comes back through OnActiveInstanceInfoAck, not as a return value.
            GameClient.instance.playerContext.OnActiveInstanceReq();
        }

        /// <summary>
        /// Msg and isSuccess are set before Stop, so onStop handlers such as the one in
        /// EnterSelectedEvent can read them.
        /// </summary>
        void OnActiveInstanceInfoAck(ActiveInstanceInfoAck ack)
        {
            Msg = ack;
            isSuccess = true;
            Stop();
        }

        #endregion

        #region 属性
        /// <summary>
        /// Assigned only in OnActiveInstanceInfoAck, so it stays null unless an acknowledgement
        /// arrived; the caller reads it only after checking isSuccess.
        /// </summary>
        public ActiveInstanceInfoAck Msg
        {
            get;
            set;
        }

        #endregion
    }
}
