/*
 * Shows one config card on a screen chosen by mode. SetupOnStart must come before start, because
 * loading reads the card. When the task starts, the onStart callback runs before the base start
 * logic. Loading takes three steps: StartLoadLayerRes finds or creates the layer.
 * CollectAllSpriteForLoadDynamicRes then lists the active skill icon, every passive skill icon and
 * the icons of the evolution's needed items. OnLoadResComplete binds the controller once, pushes
 * the layer, fills the view and unblocks input. Back stops the task and then runs onReturn.
 * Tapping a needed item of type Item opens ItemInfoUITask over this screen without pausing it.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.CommonUtility;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A card's info on all its panels. onStart runs when it starts; back stops it and runs onReturn; a
    /// needed item opens its info.
    /// </summary>
    public class CardInfoUITask : UITaskBase
    {
        private ConfCardInfo _card;
        /// <summary>
        /// Passed as-is to ShowPanel to choose which panel is visible.
        /// </summary>
        private string _mode;
        private Action _onReturn;
        private Action _onStart;

        public CardInfoUITask()
            : base(typeof(CardInfoUITask).Name)
        {
        }

        public void SetupOnStart(ConfCardInfo card, string mode, Action onReturn, Action onStart)
        {
            _card = card;
            _mode = mode;
            _onReturn = onReturn;
            _onStart = onStart;
        }

        protected override bool OnStart()
        {
            if (_onStart != null)
                _onStart();
            return base.OnStart();
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            // The layer name and the resource key are the same string.
            _uiLayer = SceneManager.instance.FindOrCreateLayer("CardInfoUI", ScreenLayerType.UI, ResourcePathHelper.GetResPath("CardInfoUI"));
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void CollectAllSpriteForLoadDynamicRes(Dictionary<string, SpriteInfo> spriteDict)
        {
            ConfigDataLoader conf = LogicDataHelper.ConfigDataLoader;
            List<string> paths = new List<string>();
            paths.Add(conf.GetSkillInfo(_card.ActiveSkillId).IconPath);
            foreach (ConfCardPassiveSkill passive in conf.GetCardPassiveSkills(_card.Id))
                paths.Add(conf.GetSkillInfo(passive.SkillId).IconPath);
            // The evolution is looked up with the fixed key 1, not the card's id. A null result
            // adds no needed-item icons.
            ConfCardEvolution evolution = conf.GetCardEvolution(1);
            if (evolution != null)
            {
                foreach (ConfBoxItem item in evolution.NeedItems)
                {
                    string iconPath;
                    string quality;
                    // A ref argument must be assigned before the call; its value after the call is
                    // not read here.
                    bool isAutoAdaptForPixel8888 = false;
                    PlayerContext.GetDetailFromItemIdAndType(item.Type, item.Id, out iconPath, out quality, ref isAutoAdaptForPixel8888);
                    paths.Add(iconPath);
                }
            }
            foreach (string path in paths)
            {
                // Empty paths are skipped and repeated ones added once; for example, two passives
                // sharing an icon add a single SpriteInfo, where a second Add with the same key
                // would throw.
                if (!string.IsNullOrEmpty(path) && !spriteDict.ContainsKey(path))
                    spriteDict.Add(path, new SpriteInfo(path));
            }
        }

        protected override void OnLoadResComplete()
        {
            // The controller is found and the handlers are attached only on the first load; a
            // later load reuses them, so no handler is attached twice. Indexing [0] throws if the
            // layer has no CardInfoUIController.
            if (_cardInfoCtrl == null)
            {
                _cardInfoCtrl = _uiLayer.GetComponentsInChildren<CardInfoUIController>(true)[0];
                _cardInfoCtrl.EventOnBackClick += OnBackClick;
                _cardInfoCtrl.evolutionCtrl.RegNeedItemButtonEvent(OnNeedItemClick);
            }
            SceneManager.instance.PushStack(_uiLayer);
            UpdateDynamicDataToView();
            // Input opens only after the view holds this card's data.
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // _spriteDict holds the sprites whose paths were collected for loading.
            _cardInfoCtrl.SetCard(_card, _spriteDict);
            _cardInfoCtrl.ShowPanel(_mode);
        }

        private void OnBackClick()
        {
            // Clicks are ignored while input is blocked or the task is not running.
            if (_blockUIInput || state != TaskState.Running)
                return;
            PMCommonUtility.PlaySoundWithID("CommonButton");
            // The task stops before onReturn runs, so the callback sees this screen already
            // stopped.
            Stop();
            if (_onReturn != null)
                _onReturn();
        }

        private void OnNeedItemClick(CardInfoUINeedItemSubController item)
        {
            // Needed items of any other type do nothing when tapped.
            if (_blockUIInput || state != TaskState.Running || item.ItemType != ItemType.Item)
                return;
            UITaskManager.Instance.StartUITask<ItemInfoUITask>(typeof(ItemInfoUITask).Name, (ItemInfoUITask task) => task.SetupForStart(LogicDataHelper.ConfigDataLoader.GetItemInfo(item.ItemId)));
        }

        /// <summary>
        /// A typed view of the base _uiCtrl; it reads null if _uiCtrl holds another controller
        /// type.
        /// </summary>
        private CardInfoUIController _cardInfoCtrl
        {
            get { return _uiCtrl as CardInfoUIController; }
            set { _uiCtrl = value; }
        }
    }
}
