/*
 * Two info screens built on SimpleInfoUITask, which asks for title, text and confirm text through
 * overrides and calls OnConfirm or OnClose. The score box screen needs SetupForStart before it
 * starts, because GetText indexes the player context's score reward list with the stored box
 * index. Confirm sends a claim request and blocks input until the net task stops. On success it
 * marks the box controller claimed, stops this screen and opens GetItemUITask with the items
 * granted. The treasure hunt screen reads the player context's treasure hunt data and, on close,
 * restarts the named return task or falls back to MainSceneUITask.
 */
using System;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    /// <summary>
    /// A gacha score box: its score and content; when reached (state 1) its get button claims it.
    /// </summary>
    public class TimeLimitedGachaScoreRewardUITask : SimpleInfoUITask
    {
        private int _boxIndex;
        private byte _boxState;
        /// <summary>
        /// The box widget on the calling screen; confirm updates its state so that screen shows the
        /// claim without reloading.
        /// </summary>
        private PveInstanceLevelsBoxItemController _box;

        public TimeLimitedGachaScoreRewardUITask() : base(typeof(TimeLimitedGachaScoreRewardUITask).Name) { }

        public void SetupForStart(int boxIndex, byte boxState, PveInstanceLevelsBoxItemController box)
        {
            _boxIndex = boxIndex;
            _boxState = boxState;
            _box = box;
        }

        protected override string GetTitle() { return Str("ScoreRewardUI_Title"); }

        protected override string GetText()
        {
            // GetText has no range check, so a box index outside the list fails here.
            ProScoreReward reward = GameClient.instance.playerContext.TimeLimitedGachaScoreRewardList[_boxIndex];
            return string.Format(Str("ScoreRewardUI_Need"), reward.Score) + "\n" + ItemLines(reward.Content);
        }

        protected override string GetConfirmText()
        {
            return _boxState == 1 ? Str("MailDetailUI_GetAward") : null;
        }

        protected override void OnConfirm()
        {
            // Input stays blocked until the request ends, so a second tap cannot send a second
            // claim; every outcome unblocks it first thing in onStop.
            BlockUIInput();
            TimeLimitedGachaScoreRewardReqNetTask netTask = new TimeLimitedGachaScoreRewardReqNetTask(_boxIndex);
            netTask.onStop += (Task task) =>
            {
                UnblockUIInput();
                if (netTask.isSuccess)
                {
                    // State 2 is set on the widget before this screen stops, so the box shows as
                    // claimed once this screen closes.
                    _box.SetBoxState(2);
                    Stop();
                    UITaskManager.Instance.StartUITask<GetItemUITask>(typeof(GetItemUITask).Name, (GetItemUITask getItemTask) => getItemTask.SetupForStart(netTask.Msg.ItemGet, null));
                }
                else if (netTask.isRelogin)
                {
                    // On either failure the screen stays open and the box keeps its state, so the
                    // claim can be tried again.
                    TipsBoxTask.Show(Str("NetTaskFailRelogin"));
                }
                else
                {
                    TipsBoxTask.Show(Str("NetTaskFail"));
                }
            };
            netTask.Start();
        }
    }

    /// <summary>
    /// The treasure hunt: its reward and end time. Back starts the task it came from.
    /// </summary>
    public class TreasureHuntUITask : SimpleInfoUITask
    {
        private bool _fromActivity;
        private string _returnTaskName;

        public TreasureHuntUITask() : base(typeof(TreasureHuntUITask).Name) { }

        public void SetupForStart(bool fromActivity, string returnTaskName)
        {
            _fromActivity = fromActivity;
            _returnTaskName = returnTaskName;
        }

        protected override string GetTitle() { return Str("GameActivityUI_TreasureHunt"); }

        protected override string GetText()
        {
            PlayerContext.TreasureHuntContext hunt = GameClient.instance.playerContext.treasureHuntContext;
            // EndTime is formatted as year-month-day hours:minutes, for example 2 March at 9:05 in
            // the evening shows as its year followed by -03-02 21:05.
            return string.Format(Str("TreasureHuntUI_Text"), hunt.RewardItemName, hunt.EndTime.ToString("yyyy-MM-dd HH:mm"));
        }

        protected override void OnClose()
        {
            // The return task is looked up by its name, and MainSceneUITask starts only when no
            // task of that name is found.
            Stop();
            UITaskBase from = UITaskManager.Instance.FindUITask(_returnTaskName);
            if (from != null)
                from.Start();
            else
                UITaskManager.Instance.StartUITask<MainSceneUITask>(typeof(MainSceneUITask).Name);
        }
    }
}
