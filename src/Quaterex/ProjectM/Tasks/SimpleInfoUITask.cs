/*
 * Hosts info screens on one shared SimpleInfoUI layout. Each subclass supplies a title, text and
 * optional confirm text, and the base passes them to SimpleInfoUIController.SetInfo on every
 * refresh. StartLoadLayerRes makes a layer named after the task and UITaskBase loads it. It then
 * calls OnLoadResComplete, which finds the controller, hooks its buttons, pushes the layer and
 * unblocks input. Confirm defaults to close and close defaults to Stop; subclasses override both
 * to run callbacks or open other screens. Str and ItemLines turn string-table keys and drop lists
 * into display text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Controller;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A screen that shows a title and text on the shared SimpleInfoUI view, in a layer of its own name.
    /// Close stops it; confirm, when the screen has it, does the screen's action.
    /// </summary>
    public class SimpleInfoUITask : UITaskBase
    {
        public SimpleInfoUITask(string name)
            : base(name)
        {
        }

        protected override void StartLoadLayerRes(ScreenLayerDelegate OnLayerLoadFinished)
        {
            // The layer name is the task's name, so each subclass gets its own layer even though
            // all of them load the same SimpleInfoUI resource.
            _uiLayer = SceneManager.instance.FindOrCreateLayer(name, ScreenLayerType.UI, ResourcePathHelper.GetResPath("SimpleInfoUI"));
            // The layer's events reach OnLayerLoadFinished, which goes on to load sprites only if
            // the task is still running.
            _uiLayer.events += OnLayerLoadFinished;
        }

        protected override void OnLoadResComplete()
        {
            // _infoCtrl reads _uiCtrl, which UITaskBase.OnStop sets to null after clearing the
            // controller's events. After a stop, the next start therefore fetches the controller
            // and hooks the buttons again. A resume after a pause skips this and keeps the earlier
            // hooks.
            if (_infoCtrl == null)
            {
                // Takes the first controller under the layer, inactive ones included; if there is
                // none, the indexing throws.
                _infoCtrl = _uiLayer.GetComponentsInChildren<SimpleInfoUIController>(true)[0];
                // Clicks are dropped while input is blocked during a load, and once the task is no
                // longer running.
                _infoCtrl.EventOnConfirm += () => { if (!_blockUIInput && state == Core.TaskState.Running) OnConfirm(); };
                _infoCtrl.EventOnClose += () => { if (!_blockUIInput && state == Core.TaskState.Running) OnClose(); };
            }
            SceneManager.instance.PushStack(_uiLayer);
            // Input stays blocked until the view has been filled.
            UpdateDynamicDataToView();
            UnblockUIInput();
        }

        protected override void UpdateDynamicDataToViewImpl(string param = "")
        {
            // The controller is null until the load completes. A refresh before that is skipped,
            // and OnLoadResComplete fills the view later.
            if (_infoCtrl != null)
                _infoCtrl.SetInfo(GetTitle(), GetText(), GetConfirmText());
        }

        protected virtual string GetTitle() { return string.Empty; }
        protected virtual string GetText() { return string.Empty; }

        /// <summary>
        /// Null: no confirm button.
        /// </summary>
        protected virtual string GetConfirmText() { return null; }

        /// <summary>
        /// Screens without their own confirm action treat confirm as close, so both buttons run the
        /// same OnClose override.
        /// </summary>
        protected virtual void OnConfirm() { OnClose(); }

        protected virtual void OnClose() { Stop(); }

        protected static string Str(string key)
        {
            return LogicDataHelper.ConfigDataLoader.GetStringTableInfo(key).Value;
        }

        /// <summary>
        /// "name x count" a line.
        /// </summary>
        protected static string ItemLines(List<ProDropItemInfo> items)
        {
            StringBuilder sb = new StringBuilder();
            foreach (ProDropItemInfo item in items)
                sb.Append(PlayerContext.GetItemName((ItemType)item.Type, item.Id)).Append(" x").Append(item.Num).Append('\n');
            // TrimEnd drops the final newline, e.g. two items give "A x2\nB x1". An empty list
            // gives an empty string.
            return sb.ToString().TrimEnd('\n');
        }

        /// <summary>
        /// A typed view of _uiCtrl, so when the base class clears _uiCtrl this is reset too.
        /// </summary>
        private SimpleInfoUIController _infoCtrl
        {
            get { return _uiCtrl as SimpleInfoUIController; }
            set { _uiCtrl = value; }
        }
    }

    public class GetItemUITask : SimpleInfoUITask
    {
        private List<ProDropItemInfo> _items = new List<ProDropItemInfo>();
        private Action _onClose;

        public GetItemUITask() : base(typeof(GetItemUITask).Name) { }

        public void SetupForStart(List<ProDropItemInfo> items, Action onClose)
        {
            _items = items;
            _onClose = onClose;
        }

        protected override string GetTitle() { return Str("GetItemUI_Title"); }
        protected override string GetText() { return ItemLines(_items); }
        /// <summary>
        /// A non-null confirm text shows the confirm button. Confirm falls through to the default
        /// OnConfirm, which calls OnClose, so either button stops the screen and runs _onClose.
        /// </summary>
        protected override string GetConfirmText() { return Str("Common_Confirm"); }

        protected override void OnClose()
        {
            Stop();
            if (_onClose != null)
                _onClose();
        }
    }

    public class GiftPreviewUITask : SimpleInfoUITask
    {
        private List<ProDropItemInfo> _content = new List<ProDropItemInfo>();

        public GiftPreviewUITask() : base(typeof(GiftPreviewUITask).Name) { }

        public void SetupForStart(List<ProDropItemInfo> content)
        {
            _content = content;
        }

        protected override string GetTitle() { return Str("GiftPreviewUI_Title"); }
        /// <summary>
        /// With no confirm text and no OnClose override, only the close button shows, and it just
        /// stops the screen.
        /// </summary>
        protected override string GetText() { return ItemLines(_content); }
    }

    /// <summary>
    /// The recharge offers; there is no purchase here. Back goes to the main scene.
    /// </summary>
    public class RechargeUITask : SimpleInfoUITask
    {
        public RechargeUITask() : base(typeof(RechargeUITask).Name) { }

        public void SetupForStart(string mode)
        {
        }

        protected override string GetTitle() { return Str("RechargeUI_Title"); }

        protected override string GetText()
        {
            StringBuilder sb = new StringBuilder();
            // Walks ids from 1 upward and stops at the first id with no row, so rows need
            // consecutive ids; e.g. rows 1, 2 and 4 show only the first two.
            for (int id = 1; LogicDataHelper.ConfigDataLoader.GetMallRechargeInfo(id) != null; id++)
            {
                ConfMallRecharge row = LogicDataHelper.ConfigDataLoader.GetMallRechargeInfo(id);
                sb.AppendLine(string.Format(Str("RechargeUI_Row"), row.RMBCostNum, row.RechargeGoldNum));
            }
            // TrimEnd removes the line break AppendLine left after the last row.
            return sb.ToString().TrimEnd();
        }

        protected override void OnClose()
        {
            Stop();
            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }
    }

    /// <summary>
    /// An equip's or kongfu's name and description. Close runs onClose, else resumes the screen it came from.
    /// </summary>
    public class EquipKongfuDetailUITask : SimpleInfoUITask
    {
        private ConfGoods _goods;
        private string _returnTaskName;
        private Action _onClose;

        public EquipKongfuDetailUITask() : base(typeof(EquipKongfuDetailUITask).Name) { }

        public void SetupForStart(ConfGoods goods, string returnTaskName = "", Action onClose = null)
        {
            _goods = goods;
            _returnTaskName = returnTaskName;
            _onClose = onClose;
        }

        protected override string GetTitle() { return _goods.Name; }
        protected override string GetText() { return _goods.Description; }

        protected override void OnClose()
        {
            Stop();
            // A callback takes priority over resuming the named screen.
            if (_onClose != null)
            {
                _onClose();
                return;
            }
            // An empty name skips the lookup, and a name with no task also gives null, so in both
            // cases nothing resumes.
            UITaskBase from = string.IsNullOrEmpty(_returnTaskName) ? null : UITaskManager.Instance.FindUITask(_returnTaskName);
            if (from != null)
                from.Resume();
        }
    }

    public class ItemInfoUITask : SimpleInfoUITask
    {
        private ConfItem _item;
        private Action _onClose;

        public ItemInfoUITask() : base(typeof(ItemInfoUITask).Name) { }

        public void SetupForStart(ConfItem item, Action onClose = null)
        {
            _item = item;
            _onClose = onClose;
        }

        protected override string GetTitle() { return _item.Name; }
        protected override string GetText() { return _item.Description; }

        protected override void OnClose()
        {
            Stop();
            if (_onClose != null)
                _onClose();
        }
    }

    /// <summary>
    /// "Not enough gold": recharge opens the recharge screen, cancel runs onCancel.
    /// </summary>
    public class LackMoneyMsgBoxUITask : SimpleInfoUITask
    {
        private Action _onCancel;
        private Action _onStart;

        public LackMoneyMsgBoxUITask() : base(typeof(LackMoneyMsgBoxUITask).Name) { }

        public void SetupForStart(Action onCancel, Action onStart)
        {
            _onCancel = onCancel;
            _onStart = onStart;
        }

        protected override bool OnStart()
        {
            // Runs the caller's hook before the base start blocks input and begins loading the
            // layer.
            if (_onStart != null)
                _onStart();
            return base.OnStart();
        }

        protected override string GetTitle() { return Str("LackMoneyMsgBox_Title"); }
        protected override string GetText() { return Str("LackMoneyMsgBox_Text"); }
        protected override string GetConfirmText() { return Str("GameActivityUI_GoToRecharge"); }

        /// <summary>
        /// Confirm stops this box and opens the recharge screen; _onCancel is not run on this path.
        /// </summary>
        protected override void OnConfirm()
        {
            Stop();
            UITaskManager.Instance.StartUITask<RechargeUITask>(typeof(RechargeUITask).Name, (RechargeUITask task) => task.SetupForStart("Recharge"));
        }

        protected override void OnClose()
        {
            Stop();
            if (_onCancel != null)
                _onCancel();
        }
    }
}
