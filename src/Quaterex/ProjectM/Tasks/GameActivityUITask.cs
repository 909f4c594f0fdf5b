/*
 * Runs the activities screen. It loads the screen's layer and controller, attaches handlers to the
 * controller's events, and redraws one activity panel at a time according to _mode. On each
 * redraw, UpdateActivityModeAndButtons first enables or hides tabs from player state and falls
 * back to Messhall when the selected tab is unavailable; then the matching Update method on the
 * controller runs, using the sprites gathered by CollectAllSpriteForLoadDynamicRes. Most click
 * handlers follow one pattern: ignore the click while input is blocked or the task is not running,
 * block input, send a request task, then unblock and refresh or show a tip in its onStop callback.
 * The timed gacha adds a second asynchronous stage that loads card atlases before showing the
 * result, and it keeps the drawn cards in fields between the two stages. Hooks queued in
 * eventOnUserGuideEnd are fired and cleared by OnUserGuideEnd, and dropped on stop or pause.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Quaterex.ProjectM;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Controller;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// UI task whose resources are loaded before OnLoadResComplete runs. Its state lives in _mode
    /// and in the gacha result fields, which are shared between the button handlers and the
    /// asset-load callbacks.
    /// </summary>
    public class GameActivityUITask : UITaskBaseWithLoading
    {
        /// <summary>
        /// Selected activity tab. It is set by SetupForStartByCustomTabType, by tab clicks and by
        /// the gacha confirm button. UpdateActivityModeAndButtons overwrites it with Messhall
        /// whenever the selected tab is not available.
        /// </summary>
        private GameActivityUIController.ActivityType _mode = GameActivityUIController.ActivityType.Messhall;
        /// <summary>
        /// Set in OnStart and cleared by the first redraw, so the Messhall sound in
        /// UpdateDynamicDataToViewImpl plays only on the first view after a start and not on later
        /// refreshes.
        /// </summary>
        private bool _updateViewForStart = false;

		/// <summary>
		/// Single-draw result kept between the gacha request callback and OnGetOneFinished. The
		/// card info and the normal and cut-in sprite infos are stored here, and their atlas fields
		/// are filled only after the atlas load completes.
		/// </summary>
		private SpriteInfo getOneNormalSpriteInfo;
		private SpriteInfo getOneCutInSpriteInfo;
		private ClientCardInfo getOneCardInfo;
		/// <summary>
		/// Set by the draw-again button before OnGachaClick. OnGetOneFinished reads it to choose
		/// the quick result display and resets it; OnResume also resets it.
		/// </summary>
		private bool isAgain = false;
		/// <summary>
		/// Cards from the latest multi draw, in the order of the reply's id list, with duplicates
		/// kept. The list is cleared at the start of each successful gacha reply.
		/// </summary>
		private List<ClientCardInfo> tenGetCardInfoList = new List<ClientCardInfo>();
		/// <summary>
		/// Sprites from the latest multi draw, keyed by atlas path. Only the first sprite seen for
		/// each atlas is stored, so cards whose pictures share an atlas share one entry.
		/// </summary>
		private Dictionary<string, SpriteInfo> _TLGCardListSpriteInfoDict = new Dictionary<string, SpriteInfo>();

        /// <summary>
        /// Registers the task under its class name. Other handlers in this class use the same
        /// string when they restart this screen with StartUITask.
        /// </summary>
        public GameActivityUITask():
        base(typeof(GameActivityUITask).Name)
        {
        }

        /// <summary>
        /// Only stores the tab. The value is applied on the next redraw, and it is still checked
        /// there against tab availability, so an unavailable tab falls back to Messhall.
        /// </summary>
        public void SetupForStartByCustomTabType(GameActivityUIController.ActivityType mode)
        {
            _mode = mode;
        }

        protected override bool OnStart()
        {
            Debug.Log("GameActivityUITask::OnStart");
            // Consumed by UpdateDynamicDataToViewImpl on the first redraw after this start.
            _updateViewForStart = true;
            return base.OnStart();
        }

        protected override void OnStop()
        {
            Debug.Log("GameActivityUITask::OnStop");
            // Drops any pending guide-end hook so it cannot fire once this screen has stopped.
            eventOnUserGuideEnd = null;
            base.OnStop();
        }

        protected override bool OnResume()
        {
			Debug.Log("GameActivityUITask::OnResume");
			// Clears a draw-again flag left from before the pause, so the next single draw shows
			// the full result animation.
			isAgain = false;
			return base.OnResume();
        }

        protected override void OnPause()
        {
            Debug.Log("GameActivityUITask::OnPause");
            // Same reason as in OnStop: queued guide hooks must not fire while the screen is
            // paused.
            eventOnUserGuideEnd = null;
            base.OnPause();
        }

        protected override void OnLoadResComplete()
        {
            Debug.Log("GameActivityUITask::OnLoadResComplete");
            // The controller lookup and the event subscriptions run only while no
            // GameActivityUIController is stored. Later loads that keep the same controller
            // therefore do not attach the handlers a second time.
            if (_gameActivityUiCtrl == null)
            {
				// Passing true also searches inactive children. The first match is used, and a
				// layer with no such controller is treated as fatal.
				GameActivityUIController[] gameActivityUiCtrls = _uiLayer.GetComponentsInChildren<GameActivityUIController>(true);
                if (gameActivityUiCtrls.Length == 0)
                {
                    throw new Exception("GameActivityUIController can not find");
                }
                _gameActivityUiCtrl = gameActivityUiCtrls[0];
                _gameActivityUiCtrl.EventOnButtonMainSceneClick += this.OnUIMainUIButtonClick;
                _gameActivityUiCtrl.EventOnActivityTabItemClick += this.OnActivityTabItemClick;
                _gameActivityUiCtrl.EventOnButtonHaveLunchClick += this.OnHaveLunchButtonClick;
                _gameActivityUiCtrl.EventOnButtonHaveSupperClick += this.OnHaveSupperButtonClick;
                _gameActivityUiCtrl.EventOnButtonGoToRechargeClick += this.OnGoToRechargeButtonClick;
                _gameActivityUiCtrl.EventOnFirstRechargeBonusItemClick += this.OnFirstRechargeBonusItemClick;
				_gameActivityUiCtrl.EventOnSuperRareGachaOneGetButtonClick += EventOnSuperRareGachaOneGetButtonClick;
				_gameActivityUiCtrl.EventOnSuperRareGachaTenGetButtonClick += EventOnSuperRareGachaTenGetButtonClick;
				_gameActivityUiCtrl.EventOnOneGetAgainButtonClick += EventOnSuperRareGachaGetAgainButtonClick;
				_gameActivityUiCtrl.EventOnGachaGetConfirmClick += this.EventOnTimeLimitedGachaGetConfirmButtonClick;
				_gameActivityUiCtrl.EventOnMonthVIPGetBonus += this.EventOnMonthVIPGetBonus;
                _gameActivityUiCtrl.EventOnBiaoJuProfitGetItemAction += this.OnProfitGetItemButtonClick;
				_gameActivityUiCtrl.EventOnSuperCardSpriteClick += this.OnSuperCardSpriteClick;
				// These two controller methods take callbacks as arguments instead of exposing
				// events; the recharge box registration takes one callback for preview and one for
				// claim.
				_gameActivityUiCtrl.RegScoreBonusBoxItemClickEvent(this.OnTLGScoreRewardBoxItemClick);
				_gameActivityUiCtrl.RegRechargeBonusBoxClickEvent(this.OnPreviewRechargeBonusClick, this.OnGetRechargeBonusButtonClick);

                // The treasure hunt panel is a sub-controller on the main controller, and its
                // events are attached directly.
                _gameActivityUiCtrl.TreasureHuntRoot.eventOnBeginButtonClick += this.OnBeginTreasureHuntButtonClick;
                _gameActivityUiCtrl.TreasureHuntRoot.eventOnRewardItemClick += this.OnTreasureHuntRewardItemClick;

                _gameActivityUiCtrl.EventOnFightPowerGiftButtonClick += this.OnFightPowerGiftButtonClick;
				_gameActivityUiCtrl.EventOnFightPowerGiftItemSpriteClick += this.OnFightPowerGiftItemSpriteClick;
			}

            // Pushes the layer only when it is not already in the scene stack (depth -1), so
            // repeated loads never stack it twice.
            if (SceneManager.instance.GetDepthInStack(_uiLayer) == -1)
            {
                SceneManager.instance.PushStack(_uiLayer);
            }

            // Input is unblocked only after the first full data and view update has been done.
            UpdateDynamicDataToView(string.Empty);

            UnblockUIInput();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            SceneManager sceneManager = SceneManager.instance;
            // Reuses an existing GameActivityUI layer or creates one from the resolved resource
            // path. The base class's load-finished delegate is attached to the layer's events.
            _uiLayer = sceneManager.FindOrCreateLayer("GameActivityUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("GameActivityUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLayerLoadFinished(string layerName, string eventName, string param)
        {
            Debug.Log("GameActivityUITask::OnLayerLoadFinished");
            base.OnLayerLoadFinished(layerName, eventName, param);
        }


        /// <summary>
        /// Dynamic resources are requested for reload. The data cache step below is switched off,
        /// so UpdateDynamicDataCacheImpl is left empty.
        /// </summary>
        protected override bool IsNeedReloadDynamicRes()
        {
            return true;
        }

        protected override bool IsNeedUpdateDynamicDataCache()
        {
            return false;
        }

        protected override void UpdateDynamicDataCacheImpl()
        {
        }

        /// <summary>
        /// Fills spriteDict with the icons the panels may need. First-recharge gift icons are
        /// collected only while TotalRechargeNum is 0, and timed gacha card pictures only while
        /// that activity is open. Month VIP daily bonus icons and the treasure hunt reward icon are
        /// collected in every case, and fight power gift contents only while that gift is open.
        /// Keys are resource paths and each path is added once. Null or empty icon paths are
        /// skipped, except for card pictures, which are keyed by NormalPicRes without that check.
        /// </summary>
        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            PlayerContext playerCtx = GameClient.instance.playerContext;

            if (playerCtx.RechargeActivityCtx.TotalRechargeNum == 0)
            {
                IEnumerable<KeyValuePair<int, ConfFirstRechargeGiftBox>> firstRechargeBonusMap = LogicDataHelper.ConfigDataLoader.GetFirstRechargeGfitBoxMap();
                foreach (KeyValuePair<int, ConfFirstRechargeGiftBox> kvp in firstRechargeBonusMap)
                {
                    string iconPath = null;
                    string quality = null;
                    bool isAutoAdaptForPixel8888 = false;
                    // Resolves an icon path from the item type and id. The quality and
                    // pixel-format values it also returns are not used here.
                    PlayerContext.GetDetailFromItemIdAndType(kvp.Value.ItemType, kvp.Value.ItemId, out iconPath, out quality, ref isAutoAdaptForPixel8888);
                    if (!string.IsNullOrEmpty(iconPath) && !spriteDict.ContainsKey(iconPath))
                    {
                        spriteDict.Add(iconPath, new SpriteInfo(iconPath));
                    }
                }
            }

			if (playerCtx.IsTimeLimitedGachaOpen) 
			{
				List<int> cardIdList = playerCtx.TimeLimitedGachaCardList;
				foreach (var cardId in cardIdList)
				{
					ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(cardId);
					ConfCardPictureInfo picInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId);
					// A SpriteInfo is built on every pass, but only the first one for each picture
					// path is stored.
					SpriteInfo spriteInfo = new SpriteInfo(picInfo.NormalPicRes);

					if (!spriteDict.ContainsKey(picInfo.NormalPicRes))
					{
						spriteDict.Add(picInfo.NormalPicRes, spriteInfo);
					}
				}
			}

            List<ProDropItemInfo> bonusList = playerCtx.MonthVIPDailyBonus;
            foreach (ProDropItemInfo item in bonusList)
            {
                string iconPath = null;
                string quality = null;
                bool isAutoAdaptForPixel8888 = false;
                // Drop items are resolved through their own helper, which reads type and id from
                // the ProDropItemInfo itself.
                PlayerContext.GetDetailFromDropItemInfo(item, out iconPath, out quality, ref isAutoAdaptForPixel8888);
                if (!string.IsNullOrEmpty(iconPath) && !spriteDict.ContainsKey(iconPath))
                {
                    spriteDict.Add(iconPath, new SpriteInfo(iconPath));
                }
            }

            // The reward icon is added whenever its path is set, whether or not the hunt tab ends
            // up enabled.
            if (!string.IsNullOrEmpty(playerCtx.treasureHuntContext.RewardItemIconPath) && !spriteDict.ContainsKey(playerCtx.treasureHuntContext.RewardItemIconPath))
            {
                spriteDict.Add(playerCtx.treasureHuntContext.RewardItemIconPath, new SpriteInfo(playerCtx.treasureHuntContext.RewardItemIconPath));
            }

			if (playerCtx.IsOpenFightPowerGift)
			{
				foreach (PlayerContext.FightPowerGiftInfo info in playerCtx.FightPowerGiftInfoList)
				{
					// Each gift box lists its content items. Items that repeat across different
					// gifts resolve to the same path and share one entry.
					foreach (var item in info.ConfStaticBox.Content)
					{
						string iconPath = null;
						string quality = null;
						bool isAutoAdaptForPixel8888 = false;
						PlayerContext.GetDetailFromItemIdAndType(item.Type, item.Id, out iconPath, out quality, ref isAutoAdaptForPixel8888);
						if (!string.IsNullOrEmpty(iconPath) && !spriteDict.ContainsKey(iconPath))
						{
							spriteDict.Add(iconPath, new SpriteInfo(iconPath));
						}
					}
				}
			}
        }

        /// <summary>
        /// Order matters here. Tab availability is settled first, which may reset _mode. The
        /// controller then switches panels only if its current mode differs, the panel for _mode is
        /// refreshed, and new-event tags are updated last. Example: with _mode TreasureHunt and the
        /// hunt inactive, _mode becomes Messhall, the controller switches to Messhall, and
        /// UpdateMesshallInfo runs.
        /// </summary>
        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            UpdateActivityModeAndButtons();
            if (_gameActivityUiCtrl.CurrMode != this._mode)
                _gameActivityUiCtrl.SwitchMode(this._mode);
            switch(this._mode)
            {
                case GameActivityUIController.ActivityType.Messhall:
                    _gameActivityUiCtrl.UpdateMesshallInfo();
                    break;
                case GameActivityUIController.ActivityType.AccumulatedRecharge:
                    _gameActivityUiCtrl.UpdateRechargeInfo();
                    break;
                case GameActivityUIController.ActivityType.FirstRecharge:
                    _gameActivityUiCtrl.UpdateFirstRechargeInfo(_spriteDict);
                    break;
                case GameActivityUIController.ActivityType.TimeLimitedGacha:
                    _gameActivityUiCtrl.UpdateTimeLimitedGachaState(_spriteDict);
                    break;
                case GameActivityUIController.ActivityType.MonthVIP:
                    _gameActivityUiCtrl.UpdateMonthVIPInfo(_spriteDict);
                    break;
                case GameActivityUIController.ActivityType.BiaoJuProfit:
                    _gameActivityUiCtrl.UpdateBiaoJuProfitInfo(10);
                    break;
                case GameActivityUIController.ActivityType.TreasureHunt:
                    this._gameActivityUiCtrl.UpdateTreasureHuntInfo(_spriteDict);
                    break;
			    case GameActivityUIController.ActivityType.FightPowerGift:
				    this._gameActivityUiCtrl.UpdateFightPowerGiftInfo(_spriteDict);
				    break;

                // Activity types not listed above get the panel switch but no refresh call here.
                default:
                    break;
            }
            _gameActivityUiCtrl.UpdateNewEventTag();

            // The take-food sound plays only on the first redraw after OnStart, only on the
            // Messhall tab, and only when Messhall has a new tag.
            if (this._updateViewForStart)
            {
                this._updateViewForStart = false;
                if (this._mode == GameActivityUIController.ActivityType.Messhall &&
                    GameClient.instance.playerContext.HasNewTag_Messhall())
                {
                    PMCommonUtility.PlaySoundWithID("TakeFood");
                }
            }

			// Looks up the guide for this screen's location. A guide marked to activate on UI
			// loading is launched with callbacks that block and unblock input on this screen. A
			// hook that pauses UserGuideUITask is also added with +=, and the next OnUserGuideEnd
			// fires every queued hook together.
			ConfUserGuideData userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(GameActivityUITask).Name));
			if (userGuideData != null && userGuideData.IsActivateByUILoading)
			{
				UserGuideUITask.LaunchUserGuide(userGuideData, null, () => { BlockUIInput(); }, () => { UnblockUIInput(); });
				this.eventOnUserGuideEnd += () =>
				{
					UITaskManager.Instance.PauseUITask("UserGuideUITask");
				};
			}
        }

        /// <summary>
        /// Multicast hooks that run once at the next OnUserGuideEnd. They are also cleared on stop
        /// and on pause without running.
        /// </summary>
        private event System.Action eventOnUserGuideEnd;

        /// <summary>
        /// For each optional tab, this enables the tab from player state and, if the tab is
        /// disabled while selected, falls back to Messhall. Messhall, MonthVIP and BiaoJuProfit are
        /// always enabled. Accumulated recharge needs a non-zero CurrentActivityId, and the gacha,
        /// treasure hunt and fight power tabs follow their open flags. The tab grid is repositioned
        /// only after every tab has been set.
        /// </summary>
        private void UpdateActivityModeAndButtons()
        {
            PlayerContext playerCtx = GameClient.instance.playerContext;
            this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.Messhall, true);
            // Example: with MallRechargeNumTotal 0 the first-recharge tab is shown. After any
            // recharge the total becomes non-zero, the tab is hidden, and a selected FirstRecharge
            // falls back to Messhall.
            this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.FirstRecharge, playerCtx.MallRechargeNumTotal == 0);

            if (playerCtx.MallRechargeNumTotal != 0 
                && this._mode == GameActivityUIController.ActivityType.FirstRecharge)
            {
                this._mode = GameActivityUIController.ActivityType.Messhall;
            }
            this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.AccumulatedRecharge, playerCtx.RechargeActivityCtx.CurrentActivityId != 0);

            if (playerCtx.RechargeActivityCtx.CurrentActivityId == 0
                && this._mode == GameActivityUIController.ActivityType.AccumulatedRecharge)
            {
                this._mode = GameActivityUIController.ActivityType.Messhall;
            }
			this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.TimeLimitedGacha, playerCtx.IsTimeLimitedGachaOpen);
			if (!playerCtx.IsTimeLimitedGachaOpen && this._mode == GameActivityUIController.ActivityType.TimeLimitedGacha)
			{
				this._mode = GameActivityUIController.ActivityType.Messhall;
			}
            this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.MonthVIP, true);
            this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.BiaoJuProfit, true);
            this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.TreasureHunt, playerCtx.IsTreasureHuntActive());
            if(!playerCtx.IsTreasureHuntActive() && this._mode == GameActivityUIController.ActivityType.TreasureHunt)
            {
                this._mode = GameActivityUIController.ActivityType.Messhall;
            }

			this._gameActivityUiCtrl.EnableTabButton(GameActivityUIController.ActivityType.FightPowerGift, playerCtx.IsOpenFightPowerGift);
			if (!playerCtx.IsOpenFightPowerGift && this._mode == GameActivityUIController.ActivityType.FightPowerGift)
			{
				this._mode = GameActivityUIController.ActivityType.Messhall;
			}

			this._gameActivityUiCtrl.RepositionTabItemsGrid();
		}

        /// <summary>
        /// Shared guard used by the input handlers: clicks are ignored while input is blocked, for
        /// example by a pending request, or while the task is not running. After the guard this
        /// handler fires pending guide hooks, pauses this task and opens the main scene.
        /// </summary>
        protected override void OnUIMainUIButtonClick()
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();
            Pause();
            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }

        /// <summary>
        /// Treasure hunt and fight power gift tabs require a player level read from config. Below
        /// that level a tip is shown and the tab stays as it was. Example: NeedLevel 20 with
        /// bjLevel 15 shows LowerLevelInfo and returns. Clicking the tab that is already selected
        /// does nothing. Otherwise _mode changes and a full data and view update runs, which can
        /// still fall back to Messhall if the tab is unavailable.
        /// </summary>
        private void OnActivityTabItemClick(GameActivityUIController.ActivityType type)
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();
            switch (type)
            {
                case GameActivityUIController.ActivityType.TreasureHunt:
                {
                    ConfMainSceneUIFunctionLevelRequirement cfgLevelLimit = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.Treasure);
                    if (GameClient.instance.playerContext.bjLevel < cfgLevelLimit.NeedLevel)
                    {
                        TipsBoxTask.Show(cfgLevelLimit.LowerLevelInfo);
                        return;
                    }
                    break;
                }
				case GameActivityUIController.ActivityType.FightPowerGift:
				{
					ConfMainSceneUIFunctionLevelRequirement cfgLevelLimit = LogicDataHelper.ConfigDataLoader.GetMainSceneUIFunctionLevelRequirement(UIFunctionType.FightPowerGift);
					if (GameClient.instance.playerContext.bjLevel < cfgLevelLimit.NeedLevel)
					{
						TipsBoxTask.Show(cfgLevelLimit.LowerLevelInfo);
						return;
					}
					break;
				}
                default:
                    break;
            }

            if (this._mode == type)
                return;

            this._mode = type;
            UpdateDynamicDataAndView();
        }

        /// <summary>
        /// First fires and clears the hooks queued by an earlier guide launch. Then it launches a
        /// guide marked to activate on UI clicks and queues a new pause hook. Many click handlers
        /// call this before doing their own work, so one click can end the current guide step and
        /// start the next one.
        /// </summary>
        protected override void OnUserGuideEnd()
        {
            if (this.eventOnUserGuideEnd != null)
            {
                this.eventOnUserGuideEnd();
                // The clear happens right after firing and before the launch below, so the hook
                // added below survives until the next call.
                this.eventOnUserGuideEnd = null;
            }

			ConfUserGuideData userGuideData = UserGuideUITask.QueryUserGuide(UserGuideUITask.GetLocationByUITaskName(typeof(GameActivityUITask).Name));
			if (userGuideData != null && userGuideData.IsActivateByUIClicked)
			{
				UserGuideUITask.LaunchUserGuide(userGuideData, null, () => { BlockUIInput(); }, () => { UnblockUIInput(); });
				this.eventOnUserGuideEnd += () =>
				{
					UITaskManager.Instance.PauseUITask("UserGuideUITask");
				};
			}
		}

        /// <summary>
        /// Typed view of the base class's _uiCtrl. It yields null when nothing or a different
        /// controller type is stored, which OnLoadResComplete relies on to detect the first load.
        /// </summary>
        protected GameActivityUIController _gameActivityUiCtrl
        {
            get
            {
                return _uiCtrl as GameActivityUIController;
            }
            set
            {
                _uiCtrl = value;
            }
        }

        /// <summary>
        /// Level and claimed state are checked locally first, so these cases show a tip without
        /// sending a request. When the reply arrives, success marks the item claimed, refreshes the
        /// BiaoJuProfit tab tag and opens GetItemUITask with one gold-money drop of GoldMoneyNum.
        /// Failures map to tips: relogin, a missing message for a communication failure, Result -1
        /// for already claimed, Result -2 for a level too low, and the generic failure text for
        /// anything else.
        /// </summary>
        protected void OnProfitGetItemButtonClick(GameActivityBiaoJuProfitItemController sender)
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            // Example: NeedLevel 30 with bjLevel 25 shows the level tip and sends no request.
            if (sender.ProfitData.NeedLevel > GameClient.instance.playerContext.bjLevel)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BiaoJuProfitGetLevelNotEnough", string.Empty).Value);
                return;
            }

            if (sender.isGotReward)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BiaoJuProfitGetFinished", string.Empty).Value);
                return;
            }

            // Input stays blocked until onStop runs, so a second click cannot send a duplicate
            // request while the first one is pending.
            BlockUIInput();
            PlayerLevelProfitGetReqNetTask netTask = new PlayerLevelProfitGetReqNetTask(sender.ProfitData.Index);
            netTask.onStop += (Task task) =>
            {
                UnblockUIInput();
                PlayerLevelProfitGetReqNetTask returnTask = task as PlayerLevelProfitGetReqNetTask;
                if (returnTask.isSuccess)
                {
                    // Only this item's state is updated, plus the tab tag below; the panel is not
                    // redrawn.
                    sender.SetRewardGetState(1);
                    _gameActivityUiCtrl.BiaoJuProfitTabItem.ShowNewEventTag(GameClient.instance.playerContext.HasNewTag_BiaoJuProfit());
					ProDropItemInfo itemInfo = new ProDropItemInfo();
					// The reward popup is built locally from config data: one drop whose type is
					// gold money and whose count is the item's GoldMoneyNum.
					itemInfo.Type = (int)ItemType.GoldMoney;
					itemInfo.Num = sender.ProfitData.GoldMoneyNum;
					UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (GetItemUITask getItemTask) =>{
						getItemTask.SetupForStart(new List<ProDropItemInfo>{itemInfo}, null);
					});
				}
                else if (returnTask.isRelogin)
                {
                    // 错误类型3：服务器将要stop，通知玩家重新登陆
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
                    return;
                }
                else if (returnTask.Msg == null)
                {
                    // 错误类型1：与服务器通讯出问题
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
                }
                else if (returnTask.Msg.Result == -1)
                {
                    // 错误类型2：已经领取过
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BiaoJuProfitGetFinished", string.Empty).Value);
                }
                else if (returnTask.Msg.Result == -2)
                {
                    // 错误类型3：玩家等级不足
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BiaoJuProfitGetLevelNotEnough", string.Empty).Value);
                }
                else
                {
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
                }
                return;
            };
            netTask.Start();
        }

		/// <summary>
		/// Sends a claim for the gift at the given index. On success the reply's ItemGet list opens
		/// in GetItemUITask, then the whole view is updated so claimed gifts and tags refresh.
		/// Result -1 and -2 have their own tips and are checked only when Msg is present; every
		/// other failure shows a retry tip.
		/// </summary>
		private void OnFightPowerGiftButtonClick(int index)
		{
			Debug.Log("GameActivityUITask::OnFightPowerGiftButtonClick");
			if (_blockUIInput || state != TaskState.Running)
				return;

			// Input is blocked before OnUserGuideEnd runs, so a guide launched there starts with
			// this screen's input already blocked.
			BlockUIInput();

			OnUserGuideEnd();

			FighPowerGiftReqNetTask netTask = new FighPowerGiftReqNetTask(index);
			netTask.onStop += (Task task) =>
			{
				UnblockUIInput();
				FighPowerGiftReqNetTask onStopNetTask = task as FighPowerGiftReqNetTask;
				if (onStopNetTask.isSuccess)
				{
					UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (GetItemUITask getItemTask) => 
					{
						getItemTask.SetupForStart(onStopNetTask.Msg.ItemGet, null);
					});

					this.UpdateDynamicDataAndView();
				}
				else
				{
					if (onStopNetTask.Msg != null && onStopNetTask.Msg.Result == -1)
					{
						TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("FightPowerGiftIsGeted", "FightPowerGiftIsGeted").Value);
					}
					else if (onStopNetTask.Msg != null && onStopNetTask.Msg.Result == -2)
					{
						TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("FightPowerGiftPowerIsLack", "FightPowerGiftPowerIsLack").Value);
					}
                    else
                    {
						TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRetry", "NetTaskFailRetry").Value);
                    }
				}
			};
			netTask.Start();
		}

		/// <summary>
		/// Opens the detail view for the clicked drop item. The callback passed in restarts this
		/// task with the FightPowerGift tab preselected through SetupForStartByCustomTabType.
		/// </summary>
		private void OnFightPowerGiftItemSpriteClick(CommonDropItemUIController ctr)
		{
			Debug.Log("GameActivityUITask::OnFightPowerGiftItemSpriteClick");
			if (_blockUIInput || state != TaskState.Running)
				return;

			PMCommonUtility.PlaySoundWithID("CommonButton");

            UITaskManager.ShowProDropItem(ctr.DropItemInfo, () =>
            {
				UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name, (GameActivityUITask returnTask) =>
				{
					returnTask.SetupForStartByCustomTabType(GameActivityUIController.ActivityType.FightPowerGift);
				});
            });
		}

		/// <summary>
		/// Stops this task instead of pausing it, then opens the recharge task on its Recharge
		/// page.
		/// </summary>
		protected void OnGoToRechargeButtonClick()
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();
            Stop();
            UITaskManager.Instance.StartUITask<RechargeUITask>(typeof(RechargeUITask).Name, (RechargeUITask uiTask) =>
            {
                uiTask.SetupForStart("Recharge");
            });
        }

        /// <summary>
        /// Maps a slot index to a config box by walking the gift-box map in enumeration order.
        /// Example: index 2 skips two entries and picks the third. Equipment types open the
        /// equipment detail, Kongfu types open the kongfu detail, and plain items open item info.
        /// Other item types open nothing.
        /// </summary>
        protected void OnFirstRechargeBonusItemClick(int _idx)
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            IEnumerable<KeyValuePair<int, ConfFirstRechargeGiftBox>> bonusMap = LogicDataHelper.ConfigDataLoader.GetFirstRechargeGfitBoxMap();
            int i = 0;
            ConfFirstRechargeGiftBox bonusBox = null;
            foreach (KeyValuePair<int, ConfFirstRechargeGiftBox> kvp in bonusMap)
            {
                if (i == _idx)
                {
                    bonusBox = kvp.Value;
                    break;
                }
                ++i;
            }

            switch (bonusBox.ItemType)
            {
                case ItemType.Equip:
                case ItemType.EquipFragment:
                    UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) =>
                    {
                        task.SetupForStart(LogicDataHelper.ConfigDataLoader.GetEquipInfo(bonusBox.ItemId));
                    });
                    break;
                case ItemType.Kongfu:
                case ItemType.KongfuFragment:
                    UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) =>
                    {
                        task.SetupForStart(LogicDataHelper.ConfigDataLoader.GetKongfuInfo(bonusBox.ItemId));
                    });
                    break;
                case ItemType.Item:
                    // The item config is read here, before the task starts. The equipment and
                    // kongfu branches read theirs inside the setup lambda instead.
                    ConfItem itemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo(bonusBox.ItemId);
                    UITaskManager.Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, (ItemInfoUITask task) =>
                    {
                        task.SetupForStart(itemInfo);
                    });
                    break;
            }
        }

        /// <summary>
        /// Only the Arrive and Packed states send a meal request, with IsLunch true; NonArrival and
        /// Eated show a tip. On success the lunch state is redrawn, and the tip text depends on
        /// whether the reply says the meal was packed. A relogin failure gets its own tip, and any
        /// other failure gets the generic one.
        /// </summary>
        protected void OnHaveLunchButtonClick()
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();
            switch(this._gameActivityUiCtrl.LunchState)
            {
                case GameActivityUIController.MealState.Arrive:
                case GameActivityUIController.MealState.Packed:
                    {
                        BlockUIInput();
                        MesshallMealReqNetTask netTask = new MesshallMealReqNetTask();
                        netTask.onStop += (Task task) =>
                        {
                            UnblockUIInput();
                            MesshallMealReqNetTask returnTask = task as MesshallMealReqNetTask;
                            if (netTask.isSuccess)
                            {
                                this._gameActivityUiCtrl.UpdateLunchState();
                                if (returnTask.Msg.IsPacked)
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_PackedStrengthAdd", string.Empty).Value);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NormalStrengthAdd", string.Empty).Value);
                                }
                            }
                            else
                            {
                                if (returnTask.isRelogin)
                                {
                                    // 错误类型3：服务器将要stop，通知玩家重新登陆
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
                                    return;
                                }

                                // 错误类型1：与服务器通讯出问题
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
                                return;
                            }
                            return;
                        };
                        // Set after the stop handler is attached and before Start.
                        netTask.IsLunch = true;
                        netTask.Start();
                        break;
                    }
                case GameActivityUIController.MealState.NonArrival:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NonArrival", string.Empty).Value);
                    break;
                case GameActivityUIController.MealState.Eated:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Eated", string.Empty).Value);
                    break;
            }
        }

        /// <summary>
        /// Same flow as lunch, with IsLunch false and UpdateSupperState on success. No
        /// OnUserGuideEnd call is made in this handler.
        /// </summary>
        protected void OnHaveSupperButtonClick()
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            switch (this._gameActivityUiCtrl.SupperState)
            {
                case GameActivityUIController.MealState.Arrive:
                case GameActivityUIController.MealState.Packed:
                    {
                        BlockUIInput();
                        MesshallMealReqNetTask netTask = new MesshallMealReqNetTask();
                        netTask.onStop += (Task task) =>
                        {
                            UnblockUIInput();
                            MesshallMealReqNetTask returnTask = task as MesshallMealReqNetTask;
                            if (netTask.isSuccess)
                            {
                                this._gameActivityUiCtrl.UpdateSupperState();
                                if (returnTask.Msg.IsPacked)
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_PackedStrengthAdd", string.Empty).Value);
                                }
                                else
                                {
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NormalStrengthAdd", string.Empty).Value);
                                }
                            }
                            else
                            {
                                if (returnTask.isRelogin)
                                {
                                    // 错误类型3：服务器将要stop，通知玩家重新登陆
                                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
                                    return;
                                }

                                // 错误类型1：与服务器通讯出问题
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
                                return;
                            }
                            return;
                        };
                        netTask.IsLunch = false;
                        netTask.Start();
                        break;
                    }
                case GameActivityUIController.MealState.NonArrival:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NonArrival", string.Empty).Value);
                    break;
                case GameActivityUIController.MealState.Eated:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Eated", string.Empty).Value);
                    break;
            }
		}

        /// <summary>
        /// Local checks come first. MonthVIPExpireDayNum 0 means no active card, so the player is
        /// asked to buy one, and a bonus already taken today shows a tip. On success the reply's
        /// Bonus list opens in GetItemUITask and the month VIP panel redraws with _spriteDict.
        /// </summary>
        public void EventOnMonthVIPGetBonus()
        {
            if (state != TaskState.Running || _blockUIInput)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");
            OnUserGuideEnd();

            PlayerContext playerCtx = GameClient.instance.playerContext;
            if (playerCtx.MonthVIPExpireDayNum == 0)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_PurchaseMonthCard", string.Empty).Value);
                return;
            }

            if (playerCtx.IsTodayMonthVIPBonusTaken)
            {
                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AlreadyGotToday", string.Empty).Value);
                return;
            }

            BlockUIInput();
            MonthVIPDailyBonusReqNetTask bonusTask = new MonthVIPDailyBonusReqNetTask();
            bonusTask.onStop += (Task task) =>
            {
                UnblockUIInput();
                MonthVIPDailyBonusReqNetTask returnTask = task as MonthVIPDailyBonusReqNetTask;
                if (returnTask.isSuccess)
                {
					UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (GetItemUITask getitemTask) => 
					{
						getitemTask.SetupForStart(returnTask.Msg.Bonus, null);
					});
					_gameActivityUiCtrl.UpdateMonthVIPInfo(_spriteDict);
                }
				else
				{
					if (returnTask.isRelogin)
					{
						// 错误类型3：服务器将要stop，通知玩家重新登陆
						TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
						return;
					}

					// 错误类型1：与服务器通讯出问题
					TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
					return;
				}

                return;
            };
            bonusTask.Start();
        }

        /// <summary>
        /// Previews the box at the controller's BoxIndex in ActiveGiftBoxInfoList. The index is
        /// read inside the setup callback, when the preview task starts, and not at click time.
        /// </summary>
        protected void OnPreviewRechargeBonusClick(RechargeBonusItemController _ctrl)
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();
            UITaskManager.Instance.StartUITask<GiftPreviewUITask>(typeof(GiftPreviewUITask).Name, (GiftPreviewUITask task) =>
            {
                task.SetupForStart(GameClient.instance.playerContext.RechargeActivityCtx.ActiveGiftBoxInfoList[_ctrl.BoxIndex].BoxContent);
            });
        }

        /// <summary>
        /// Input is blocked before the state check, so the NotReady and Opened branches unblock it
        /// themselves; only Ready sends a request. The request carries the AchieveNum of the box at
        /// BoxIndex. Example: a box with AchieveNum 500 sends 500. On success the recharge panel
        /// refreshes before the reward popup opens.
        /// </summary>
        protected void OnGetRechargeBonusButtonClick(RechargeBonusItemController _ctrl)
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            BlockUIInput();

            switch (_ctrl.BoxState)
            {
                case RechargeBonusItemController.BonusBoxState.NotReady:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NotEnoughRecharge", string.Empty).Value);
                    UnblockUIInput();
                    break;
                case RechargeBonusItemController.BonusBoxState.Opened:
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AlreadyGotBonus", string.Empty).Value);
                    UnblockUIInput();
                    break;
                case RechargeBonusItemController.BonusBoxState.Ready:
                    RechargeBonusOpenReqNetTask netTask = new RechargeBonusOpenReqNetTask();
                    netTask.onStop += (Task task) =>
                    {
                        UnblockUIInput();

                        RechargeBonusOpenReqNetTask returnTask = task as RechargeBonusOpenReqNetTask;
                        if (returnTask.isSuccess)
                        {
                            _gameActivityUiCtrl.UpdateRechargeInfo();
                            UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (GetItemUITask getitemTask) =>
                            {
                                getitemTask.SetupForStart(returnTask.Msg.BoxContent, null);
                            });
                        }
                        else
                        {
                            if (returnTask.isRelogin)
                            {
                                // 错误类型3：服务器将要stop，通知玩家重新登陆
                                TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
                                return;
                            }

                            // 错误类型1：与服务器通讯出问题
                            TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
                            return;
                        }

                        return;
                    };
                    netTask.AchieveNum = GameClient.instance.playerContext.RechargeActivityCtx.ActiveGiftBoxInfoList[_ctrl.BoxIndex].AchieveNum;
                    netTask.Start();
                    break;
            }
        }

		/// <summary>
		/// Opens the card details. CardInfoUITask gets two callbacks: one restarts this task, and
		/// the other pauses the task named by this task's name.
		/// </summary>
		protected void OnSuperCardSpriteClick(ConfCardInfo cardInfo)
		{
			if (_blockUIInput || state != TaskState.Running)
				return;

			PMCommonUtility.PlaySoundWithID("CommonButton");

			OnUserGuideEnd();
			UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (CardInfoUITask task) =>
			{
				task.SetupOnStart(cardInfo, string.Empty, () =>
				{
					UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name);
				}, 
				() =>
				{
					UITaskManager.Instance.PauseUITask(name);
				});
			});
		}

		#region 限时单抽
		/// <summary>
		/// The one-draw, ten-draw and draw-again buttons all go through OnGachaClick; only the
		/// ten-draw button sets continuous mode.
		/// </summary>
		private void EventOnSuperRareGachaOneGetButtonClick()
		{
			OnGachaClick();
		}
		private void EventOnSuperRareGachaTenGetButtonClick()
		{
			OnGachaClick(true);
		}
		private void EventOnSuperRareGachaGetAgainButtonClick()
		{
			//	再来一次
			this.isAgain = true;
			OnGachaClick();
		}
		/// <summary>
		/// Returns from the result view to the gacha tab and runs a full data and view update.
		/// </summary>
		private void EventOnTimeLimitedGachaGetConfirmButtonClick()
		{
			this._mode = GameActivityUIController.ActivityType.TimeLimitedGacha;
			UpdateDynamicDataAndView();
		}
		/// <summary>
		/// First stage of a draw. It rejects the draw once server time has passed the end time,
		/// checks gold, then sends the request. On success the reply's card instance ids are
		/// resolved through the player context, and a LoadAssetsTask loads the needed atlases; its
		/// completion hands off to OnGetOneFinished or OnGetTenFinished. Input is blocked across
		/// both the request and the atlas load.
		/// </summary>
		private void OnGachaClick(bool isContinuousGacha = false)
		{
			Debug.Log("GameActivity::OnGachaClick");

			if (_blockUIInput || state != TaskState.Running)
				return;

			PMCommonUtility.PlaySoundWithID("CommonButton");

			PlayerContext ctx = GameClient.instance.playerContext;


			// TimeLimitedGachaEndTime is used as a tick count for DateTime. The comparison is
			// strict, so a draw at exactly the end tick is still allowed.
			if (ctx.CurrentServerTime > new DateTime(ctx.TimeLimitedGachaEndTime))
			{
				TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AcitivityIsOver", string.Empty).Value);
				return;
			}

			// CheckGachaGold opens the lack-money box itself when gold is short, so a false result
			// only needs to return here.
			if (!CheckGachaGold(isContinuousGacha))
			{
				return;
			}

			BlockUIInput();

			TimeLimitedSRGachaReqNetTask netTask = new TimeLimitedSRGachaReqNetTask();
			netTask.IsContinuousGacha = isContinuousGacha;
			netTask.onStop += (Task task) =>
			{
				UnblockUIInput();
				TimeLimitedSRGachaReqNetTask returnTask = task as TimeLimitedSRGachaReqNetTask;
				if (returnTask.isSuccess)
				{
					Dictionary<string, UnityEngine.Object> loadedAssets = new Dictionary<string, UnityEngine.Object>();
					HashSet<string> spriteAtlasSet = new HashSet<string>();

					// Both multi-draw caches are reset before they are filled, so cards from an
					// earlier draw never mix into this result.
					_TLGCardListSpriteInfoDict.Clear();
					tenGetCardInfoList.Clear();

					// Ten or more ids take the multi-draw path. Fewer take the single path, which
					// reads only the first id. Example: a 10-id reply fills tenGetCardInfoList
					// with 10 cards, while a 1-id reply sets getOneCardInfo.
					if (returnTask.Msg.CardInsIdList.Count >= 10)
					{
						//十连抽
						foreach (var id in returnTask.Msg.CardInsIdList)
						{
							// Ids arrive as strings and are parsed as ulong before the player
							// context lookup.
							ClientCardInfo cardInfo = ctx.GetClientCardInfoById(ulong.Parse(id));
							//	缓存十连抽获得卡牌数据
							tenGetCardInfoList.Add(cardInfo);


							SpriteInfo normalSprite = new SpriteInfo(cardInfo.confCardPictureInfo.NormalPicRes);
							SpriteInfo cutInSprite = new SpriteInfo(cardInfo.confCardPictureInfo.BattleCutInRes);
							// Keyed by atlas path, so pictures of many cards collapse to one entry
							// per atlas and each atlas is requested only once.
							if (!this._TLGCardListSpriteInfoDict.ContainsKey(normalSprite.atlasPath))
							{
								
								this._TLGCardListSpriteInfoDict.Add(normalSprite.atlasPath, normalSprite);
								spriteAtlasSet.Add(normalSprite.atlasPath);
							}
							if (!this._TLGCardListSpriteInfoDict.ContainsKey(cutInSprite.atlasPath)) 
							{
								
								this._TLGCardListSpriteInfoDict.Add(cutInSprite.atlasPath, cutInSprite);
								spriteAtlasSet.Add(cutInSprite.atlasPath);
							}
						}
						// loadedAssets is filled with the loaded objects, keyed by the paths in
						// spriteAtlasSet. The finish handler reads them back through the task's
						// loadedAssets.
						LoadAssetsTask loadTask = new LoadAssetsTask(null, spriteAtlasSet, loadedAssets);
						loadTask.onStop += OnGetTenFinished;
						loadTask.Start();
					}
					else
					{
						//单抽
						string cardStrId = returnTask.Msg.CardInsIdList[0];
						ulong cardInstId = ulong.Parse(cardStrId);
						ClientCardInfo cardInfo = ctx.GetClientCardInfoById(cardInstId);
						getOneCardInfo = cardInfo;

						getOneNormalSpriteInfo = new SpriteInfo(cardInfo.confCardPictureInfo.NormalPicRes);
						// Added to a HashSet, so a normal and a cut-in picture that share an atlas
						// are loaded once.
						spriteAtlasSet.Add(getOneNormalSpriteInfo.atlasPath);
						getOneCutInSpriteInfo = new SpriteInfo(cardInfo.confCardPictureInfo.BattleCutInRes);
						spriteAtlasSet.Add(getOneCutInSpriteInfo.atlasPath);
						LoadAssetsTask loadTask = new LoadAssetsTask(null, spriteAtlasSet, loadedAssets);
						loadTask.onStop += OnGetOneFinished;
						loadTask.Start();
					}
					// Blocks again after the unblock at the top of this callback, so input stays
					// off until the load handler unblocks it.
					BlockUIInput();
				}
				else
				{
					if (returnTask.isRelogin)
					{
						// 错误类型3：服务器将要stop，通知玩家重新登陆
						TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRelogin", string.Empty).Value);
						return;
					}

					// 错误类型1：与服务器通讯出问题
					TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFail", string.Empty).Value);
					return;
				}

				return;
			};
			netTask.Start();


		}
		/// <summary>
		/// Second stage of a single draw. It unblocks input and redraws, then takes each loaded
		/// atlas object by path, gets its UIAtlas component and stores it on the saved sprite
		/// infos; each failed step is logged. The result is then shown quickly after a draw-again
		/// press, or with the full display otherwise. The result panel's mode and single-draw gold
		/// cost are set last.
		/// </summary>
		private void OnGetOneFinished(Task task)
		{
			UnblockUIInput();
			UpdateDynamicDataToView(string.Empty);


			LoadAssetsTask loadTask = task as LoadAssetsTask;
			if (loadTask == null)
			{
				Debug.LogError("Unexpected task.");
				return;
			}

			UnityEngine.Object obj = null;
			// Both atlases are looked up by path in the same loadedAssets dictionary, which may
			// hold only one entry when they share an atlas.
			bool success = loadTask.loadedAssets.TryGetValue(getOneNormalSpriteInfo.atlasPath, out obj);
			if (!success) { Debug.LogError("loadedAssets.TryGetValue fail", getOneNormalSpriteInfo.atlasPath); }
			var goNormal = obj as GameObject;
			if (goNormal == null) { Debug.LogError("Can't get gameobject from asset ", getOneNormalSpriteInfo.atlasPath); }
			UIAtlas normalAtlas = goNormal.GetComponent<UIAtlas>();
			if (normalAtlas == null) { Debug.LogError("Can't get UIAtlas from gameobject ", getOneNormalSpriteInfo.atlasPath); }
			getOneNormalSpriteInfo.atlas = normalAtlas;

			success = loadTask.loadedAssets.TryGetValue(getOneCutInSpriteInfo.atlasPath, out obj);
			if (!success) { Debug.LogError("loadedAssets.TryGetValue fail", getOneCutInSpriteInfo.atlasPath); }
			var goCutIn = obj as GameObject;
			if (goCutIn == null) { Debug.LogError("Can't get gameobject from asset ", getOneCutInSpriteInfo.atlasPath); }
			UIAtlas cutInAtlas = goCutIn.GetComponent<UIAtlas>();
			if (cutInAtlas == null)
			{
				Debug.LogError("Can't get UIAtlas from gameobject ", getOneCutInSpriteInfo.atlasPath);
			}
			getOneCutInSpriteInfo.atlas = cutInAtlas;
			// Cleared here so only the next draw-again press uses the quick display.
			if (isAgain)
			{
				isAgain = false;
				_gameActivityUiCtrl.ShowOneGetQuick(getOneCardInfo, getOneNormalSpriteInfo, getOneCutInSpriteInfo);
			}
			else
			{
				_gameActivityUiCtrl.ShowOneGet(getOneCardInfo, getOneNormalSpriteInfo, getOneCutInSpriteInfo);
			}
			//	切换抽卡模式
			_gameActivityUiCtrl.CutSceneCtrl.OneGachaGetCtrl.SwitchMode(CheckOneGetMode());
			//	设置抽卡需要金钱
			_gameActivityUiCtrl.CutSceneCtrl.OneGachaGetCtrl.SetNeedGold(GameClient.instance.configLoader.GetGachaInfo(3).NeedGold);

		}
		/// <summary>
		/// Second stage of a multi draw. It unblocks input and redraws, then attaches each loaded
		/// UIAtlas to its shared SpriteInfo, logging and skipping any entry that fails. Finally it
		/// shows all cards, with the atlas-keyed dictionary passed alongside the card list.
		/// </summary>
		private void OnGetTenFinished(Task task)
		{
			UnblockUIInput();
			UpdateDynamicDataToView(string.Empty);


			LoadAssetsTask loadTask = task as LoadAssetsTask;
			if (loadTask == null)
			{
				Debug.LogError("Unexpected task.");
				return;
			}


			foreach (var spriteInfo in _TLGCardListSpriteInfoDict)
			{
				UnityEngine.Object obj = null;
				bool success = loadTask.loadedAssets.TryGetValue(spriteInfo.Value.atlasPath, out obj);
				if (!success) { Debug.LogError("loadedAssets.TryGetValue fail", spriteInfo.Key); continue; }
				var goSprite = obj as GameObject;
				if (goSprite == null) { Debug.LogError("Can't get gameobject from asset ", spriteInfo.Key); continue; }
				UIAtlas normalAtlas = goSprite.GetComponent<UIAtlas>();
				if (normalAtlas == null) { Debug.LogError("Can't get UIAtlas from gameobject ", spriteInfo.Key); continue; }
				spriteInfo.Value.atlas = normalAtlas;
			}
			//	设置卡片精灵图位置
			
			_gameActivityUiCtrl.ShowTenGet(tenGetCardInfoList, _TLGCardListSpriteInfoDict); 

		}
        /// <summary>
        /// 检查金币
        /// </summary>
        private bool CheckGachaGold(bool isContinuousGacha)
        {
            // A ten draw always costs the configured ten-draw constant. A single draw is free
            // while TimeLimitedGachaCountLeft is above 0, and otherwise costs NeedGold from the
            // gacha config. Example: with 0 free draws left, NeedGold 300 and goldMoney 200,
            // CheckGold fails and the lack-money box opens.
            ConfGachaInfo gachaConfig = GameClient.instance.configLoader.GetGachaInfo(3);
            //	是否扣除单抽金钱
            int needGoldNumber = isContinuousGacha == true ? LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.SRGachaTenDrawGoldCost).Value : gachaConfig.NeedGold;

            if (isContinuousGacha)
            {
                return CheckGold(needGoldNumber);
            }
            else if (GameClient.instance.playerContext.TimeLimitedGachaCountLeft <= 0)
            {
                return CheckGold(needGoldNumber);     
            }
            else
            {
                return true;
            }
        }
		/// <param name="needGold">需要金钱数量</param>
		private bool CheckGold(int needGold)
		{
			//	如果不是免费抽卡并且钻石不足自动跳转到充值页面
			if (GameClient.instance.playerContext.goldMoney < needGold)
			{
				// Not enough gold opens LackMoneyMsgBoxUITask with two callbacks: one restarts
				// this task and the other pauses it. The caller then gets false and sends nothing.
				// Gold exactly equal to the cost passes.
				UITaskManager.Instance.StartUITask<LackMoneyMsgBoxUITask>(typeof(LackMoneyMsgBoxUITask).Name, (LackMoneyMsgBoxUITask task) =>
				{
					task.SetupForStart(() =>
					{
						UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name);
					}, () =>
					{
						this.Pause();
					});
				});
				return false;
			}
			return true;
		}

		/// <summary>
		/// 抽卡模式
		/// </summary>
		public string CheckOneGetMode()
		{
			//	如果是免费抽卡
			if (GameClient.instance.playerContext.TimeLimitedGachaCountLeft > 0)
			{
				// "Free" while free single draws remain (count above 0), otherwise "Gold".
				// OnGetOneFinished passes this string to the result panel's SwitchMode.
				return "Free";
			}
			else
			{
				return "Gold";
			}
		}

		/// <summary>
		/// Opens score reward details for the clicked box. It passes the box index, the box state
		/// cast to a byte, and the box controller itself.
		/// </summary>
		private void OnTLGScoreRewardBoxItemClick(PveInstanceLevelsBoxItemController sender)
		{
			if (this.state != TaskState.Running || _blockUIInput)
				return;

			PMCommonUtility.PlaySoundWithID("CommonButton");

			UITaskManager.Instance.StartUITask<TimeLimitedGachaScoreRewardUITask>(typeof(TimeLimitedGachaScoreRewardUITask).Name, (task) =>
			{
				task.SetupForStart(sender.BoxIndex, (byte)(sender.BoxState), sender);
			});
		}

        /// <summary>
        /// Fetches treasure hunt details first. On success this task stops; if the hunt is still
        /// active, TreasureHuntUITask starts with this task's name, otherwise an activity-over tip
        /// shows and the main scene starts. A failed fetch keeps this screen open and shows a retry
        /// tip.
        /// </summary>
        protected void OnBeginTreasureHuntButtonClick()
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            OnUserGuideEnd();

            BlockUIInput();
            OnTreasureHuntDetailInfoNetTask netTask = new OnTreasureHuntDetailInfoNetTask();
            netTask.onStop += (Task task) =>
            {
                UnblockUIInput();
                OnTreasureHuntDetailInfoNetTask returnTask = task as OnTreasureHuntDetailInfoNetTask;
                if (returnTask.isSuccess)
                {
                    Stop();
                    if (GameClient.instance.playerContext.IsTreasureHuntActive())
                    {
                        UITaskManager.Instance.StartUITask<TreasureHuntUITask>(typeof(TreasureHuntUITask).Name, (TreasureHuntUITask treasureTask) =>
                        {
                            treasureTask.SetupForStart(true, this.name);
                        });
                    }
                    else
                    {
                        TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AcitivityIsOver", string.Empty).Value);
                        UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
                    }
                }
                else
                {
                    // 错误类型1：与服务器通讯出问题
                    TipsBoxTask.Show(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("NetTaskFailRetry", "NetTaskFailRetry").Value);
                }

                return;
            };
            netTask.Start();
        }

        /// <summary>
        /// Opens the detail task that matches the reward's item type. Card rewards open card info
        /// with callbacks that restart this task or pause it by name. Item types not listed open
        /// nothing.
        /// </summary>
        protected void OnTreasureHuntRewardItemClick(ItemType itemType, int itemId)
        {
            if (_blockUIInput || state != TaskState.Running)
                return;

            PMCommonUtility.PlaySoundWithID("CommonButton");

            switch (itemType)
            {
                case ItemType.Equip:
                case ItemType.EquipFragment:
                    ConfEquip equipInfo = LogicDataHelper.ConfigDataLoader.GetEquipInfo(itemId);
                    UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) =>
                    {
                        task.SetupForStart(equipInfo, string.Empty, null);
                    });
                    break;
                case ItemType.Kongfu:
                case ItemType.KongfuFragment:
                    ConfKongfu kongfuInfo = LogicDataHelper.ConfigDataLoader.GetKongfuInfo(itemId);
                    UITaskManager.Instance.StartUITask<EquipKongfuDetailUITask>(typeof(EquipKongfuDetailUITask).Name, (EquipKongfuDetailUITask task) =>
                    {
                        task.SetupForStart(kongfuInfo, string.Empty, null);
                    });
                    break;
                case ItemType.Item:
                    ConfItem itemInfo = LogicDataHelper.ConfigDataLoader.GetItemInfo(itemId);
                    UITaskManager.Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, (ItemInfoUITask task) =>
                    {
                        task.SetupForStart(itemInfo);
                    });
                    break;
                case ItemType.Card:
                case ItemType.CardFragment:
                    ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(itemId);
                    UITaskManager.Instance.StartUITask<CardInfoUITask>(typeof(CardInfoUITask).Name, (CardInfoUITask task) =>
                    {
                        task.SetupOnStart(cardInfo, string.Empty, () =>
                        {
                            UITaskManager.Instance.StartUITask<GameActivityUITask>(typeof(GameActivityUITask).Name);
                        }, () =>
                        {
                            UITaskManager.Instance.PauseUITask(this.name);
                        });
                    });
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
