/*
 * Five info screens built on SimpleInfoUITask, each filling the shared title and text from data
 * handed to it or read from the player context. A caller passes data through the setup callback of
 * UITaskManager.StartUITask, which runs before the screen starts or refreshes, so GetText always
 * reads the newest values. None of these screens supplies confirm text, so only the close button
 * shows. Closing stops the screen first, then runs the caller's callback, or opens the main scene
 * or the PVE events screen where that screen has no callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    // The screens the PVE events screen opens. Each shows what it was handed and goes back as its caller
    // expects.

    public class ChuangWangBaoZangUITask : SimpleInfoUITask
    {
        private ActiveInstanceInfoAck _info;
        private Action _onReturn;

        public ChuangWangBaoZangUITask() : base(typeof(ChuangWangBaoZangUITask).Name) { }

        public void SetupForStart(ActiveInstanceInfoAck info, Action onReturn)
        {
            _info = info;
            _onReturn = onReturn;
        }

        protected override string GetTitle() { return Str("PVEEvent_ChuangWangBaoZangItem"); }

        protected override string GetText()
        {
            // The end time goes through the DateTime constructor that takes ticks and prints to
            // the minute. SetupForStart must have run first, because _info is dereferenced here.
            return string.Format(Str("ChuangWangBaoZangUI_Text"), _info.InstanceName, _info.TimesLeft, new DateTime(_info.ActiveEndTime).ToString("yyyy-MM-dd HH:mm"));
        }

        protected override void OnClose()
        {
            // Stop comes before the callback, so this layer is already popped when the callback
            // opens another screen.
            Stop();
            if (_onReturn != null)
                _onReturn();
        }
    }

    public class JuXianZhuangWeiRenUITask : SimpleInfoUITask
    {
        private ProActiveWindow _details;
        private bool _isDefaultActive;
        private Action _onReturn;

        public JuXianZhuangWeiRenUITask() : base(typeof(JuXianZhuangWeiRenUITask).Name) { }

        public void SetupForStart(ProActiveWindow details, bool isDefaultActive, Action onReturn)
        {
            _details = details;
            _isDefaultActive = isDefaultActive;
            _onReturn = onReturn;
        }

        protected override string GetTitle()
        {
            // The default event and the special one share this screen and differ only in the title
            // key.
            return Str(_isDefaultActive ? "PVEEvent_JuXianZhuangItem" : "PVEEvent_JuXianZhuangSpecialItem");
        }

        protected override string GetText()
        {
            // A null window shows the fixed no-event text instead of the two times.
            if (_details == null)
                return Str("JuXianZhuangUI_NoEvent");
            return string.Format(Str("JuXianZhuangUI_Text"), new DateTime(_details.ActiveStartTime).ToString("yyyy-MM-dd HH:mm"), new DateTime(_details.ActiveEndTime).ToString("yyyy-MM-dd HH:mm"));
        }

        protected override void OnClose()
        {
            Stop();
            // Without a callback, closing falls back to the PVE events screen, which StartUITask
            // resumes if it was paused.
            if (_onReturn != null)
                _onReturn();
            else
                UITaskManager.Instance.StartUITask<PVEEventUITask>(typeof(PVEEventUITask).Name);
        }
    }

    public class KongfuRobUITask : SimpleInfoUITask
    {
        private List<ProKongfuFragment> _fragments = new List<ProKongfuFragment>();
        private DateTime _avoidBattleEndTime;
        private Action _returnAction;

        public KongfuRobUITask() : base(typeof(KongfuRobUITask).Name) { }

        public void SetupForStartWithNewReturnAction(List<ProKongfuFragment> fragments, DateTime avoidBattleEndTime, Action returnAction)
        {
            _fragments = fragments;
            _avoidBattleEndTime = avoidBattleEndTime;
            _returnAction = returnAction;
        }

        protected override string GetTitle() { return Str("PVEEvent_JieBiaoItem"); }

        protected override string GetText()
        {
            StringBuilder sb = new StringBuilder();
            // Each fragment gives one line of name and count, e.g. Num 3 gives "Name x3". Every
            // line ends in a newline, so the avoid-battle line follows the last one.
            foreach (ProKongfuFragment fragment in _fragments)
                sb.Append(LogicDataHelper.ConfigDataLoader.GetKongfuInfo(fragment.KongfuId).Name).Append(" x").Append(fragment.Num).Append('\n');
            // Adding the StringBuilder to a string uses its ToString, so an empty fragment list
            // leaves only the avoid-battle line.
            return sb + string.Format(Str("KongfuRobUI_AvoidBattle"), _avoidBattleEndTime.ToString("yyyy-MM-dd HH:mm"));
        }

        protected override void OnClose()
        {
            Stop();
            if (_returnAction != null)
                _returnAction();
        }
    }

    public class AdventureUITask : SimpleInfoUITask
    {
        public AdventureUITask() : base(typeof(AdventureUITask).Name) { }

        protected override string GetTitle() { return Str("PVEEvent_AdventureItem"); }

        protected override string GetText()
        {
            // The player context is read at each refresh rather than taken from setup data, so the
            // screen shows whatever AdventureInfo holds when the view updates.
            AdventureInfoAck info = GameClient.instance.playerContext.AdventureInfo;
            return string.Format(Str("AdventureUI_Text"), info.AdventureName, info.Progress);
        }

        protected override void OnClose()
        {
            Stop();
            // Back leads to the main scene, and there is no caller callback on this screen.
            UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }
    }

    public class SFExpressageUITask : SimpleInfoUITask
    {
        private Action _onReturn;

        public SFExpressageUITask() : base(typeof(SFExpressageUITask).Name) { }

        public void SetupForStart(string mode, Action onReturn)
        {
            _onReturn = onReturn;
        }

        protected override string GetTitle() { return Str("PVEEvent_SFExpressItem"); }

        protected override string GetText()
        {
            // Like the adventure screen, this reads the player context at display time.
            SFExpressInfoAck info = GameClient.instance.playerContext.SFExpressInfo;
            return string.Format(Str("SFExpressageUI_Text"), info.CurrentRoute, info.ExpressCountLeft);
        }

        protected override void OnClose()
        {
            Stop();
            if (_onReturn != null)
                _onReturn();
        }
    }
}
