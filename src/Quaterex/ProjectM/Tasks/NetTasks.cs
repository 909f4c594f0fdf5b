/*
 * Each class wraps one request and its ack. RegisterNetworkEvent subscribes a handler to the
 * matching ack event on the shared player context, and StartNetWorking sends the request through
 * the matching player context method. The handler stores the ack, sets isSuccess and stops the
 * task, and UnregisterNetworkEvent removes the handler again. Parameters either come through the
 * constructor or are public fields set before Start. Tasks whose ack has a Result treat 0 as
 * success; the four whose ack has none count any ack as success. Any ack of the right kind that
 * arrives while the handler is registered completes the task.
 */
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.NetWork;
using Quaterex.ProjectM.Protocol;

namespace Quaterex.ProjectM.Tasks
{
    // One request and its ack each, like ActiveInstanceReqNetTask: the ack is kept in Msg, and isSuccess
    // tells whether the server granted the request.

    public class MesshallMealReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Read only when the request is sent, so it must be set before Start; left unset it is
        /// false.
        /// </summary>
        public bool IsLunch;

        public MesshallMealReqNetTask()
            : base(typeof(MesshallMealReqNetTask).Name)
        { }

        public MesshallMealAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            // The same handler is removed in UnregisterNetworkEvent, keeping the shared event free
            // of stale handlers.
            GameClient.instance.playerContext.EventOnMesshallMealAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMesshallMealAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The request goes out after the base class has begun its own networking.
            GameClient.instance.playerContext.OnMesshallMealReq(IsLunch);
        }

        private void OnAck(MesshallMealAck ack)
        {
            Msg = ack;
            // Msg is kept even on failure, so the caller can read the nonzero Result.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class MonthVIPDailyBonusReqNetTask : NetworkTransactionTask
    {
        public MonthVIPDailyBonusReqNetTask()
            : base(typeof(MonthVIPDailyBonusReqNetTask).Name)
        { }

        public MonthVIPDailyBonusAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnMonthVIPDailyBonusAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnMonthVIPDailyBonusAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            // The request has no parameters.
            GameClient.instance.playerContext.OnMonthVIPDailyBonusReq();
        }

        private void OnAck(MonthVIPDailyBonusAck ack)
        {
            Msg = ack;
            // A nonzero Result fails the task, but Stop still runs, so onStop fires on every ack.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class RechargeBonusOpenReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Chooses the gift box to open; it must be set before Start, and left unset it is 0.
        /// </summary>
        public int AchieveNum;

        public RechargeBonusOpenReqNetTask()
            : base(typeof(RechargeBonusOpenReqNetTask).Name)
        { }

        public RechargeBonusOpenAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnRechargeBonusOpenAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnRechargeBonusOpenAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnRechargeBonusOpenReq(AchieveNum);
        }

        private void OnAck(RechargeBonusOpenAck ack)
        {
            Msg = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class PlayerLevelProfitGetReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Fixed at construction; it is sent as the request's Index.
        /// </summary>
        private int _index;

        public PlayerLevelProfitGetReqNetTask(int index)
            : base(typeof(PlayerLevelProfitGetReqNetTask).Name)
        {
            _index = index;
        }

        public PlayerLevelProfitGetAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnPlayerLevelProfitGetAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnPlayerLevelProfitGetAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnPlayerLevelProfitGetReq(_index);
        }

        private void OnAck(PlayerLevelProfitGetAck ack)
        {
            Msg = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    /// <summary>
    /// The class name is spelled as it stands here; it handles FightPowerGiftAck.
    /// </summary>
    public class FighPowerGiftReqNetTask : NetworkTransactionTask
    {
        private int _index;

        public FighPowerGiftReqNetTask(int index)
            : base(typeof(FighPowerGiftReqNetTask).Name)
        {
            _index = index;
        }

        public FightPowerGiftAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnFightPowerGiftAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnFightPowerGiftAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnFightPowerGiftReq(_index);
        }

        private void OnAck(FightPowerGiftAck ack)
        {
            Msg = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class TimeLimitedSRGachaReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// Read when the request is sent, so it must be set before Start.
        /// </summary>
        public bool IsContinuousGacha;

        public TimeLimitedSRGachaReqNetTask()
            : base(typeof(TimeLimitedSRGachaReqNetTask).Name)
        { }

        public TimeLimitedSRGachaAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTimeLimitedSRGachaAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTimeLimitedSRGachaAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTimeLimitedSRGachaReq(IsContinuousGacha);
        }

        private void OnAck(TimeLimitedSRGachaAck ack)
        {
            Msg = ack;
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class TimeLimitedGachaScoreRewardReqNetTask : NetworkTransactionTask
    {
        /// <summary>
        /// The box position in the score reward list; the score box screen passes the index it was
        /// set up with.
        /// </summary>
        private int _index;

        public TimeLimitedGachaScoreRewardReqNetTask(int index)
            : base(typeof(TimeLimitedGachaScoreRewardReqNetTask).Name)
        {
            _index = index;
        }

        public TimeLimitedGachaScoreRewardAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTimeLimitedGachaScoreRewardAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTimeLimitedGachaScoreRewardAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTimeLimitedGachaScoreRewardReq(_index);
        }

        private void OnAck(TimeLimitedGachaScoreRewardAck ack)
        {
            Msg = ack;
            // The score box screen marks the box claimed and shows ItemGet only when this is true.
            isSuccess = ack.Result == 0;
            Stop();
        }
    }

    public class OnTreasureHuntDetailInfoNetTask : NetworkTransactionTask
    {
        public OnTreasureHuntDetailInfoNetTask()
            : base(typeof(OnTreasureHuntDetailInfoNetTask).Name)
        { }

        public TreasureHuntDetailInfoAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnTreasureHuntDetailInfoAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnTreasureHuntDetailInfoAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnTreasureHuntDetailInfoReq();
        }

        private void OnAck(TreasureHuntDetailInfoAck ack)
        {
            Msg = ack;
            // TreasureHuntDetailInfoAck has no Result, so success only means an ack arrived; its
            // TreasureHunt may still be null.
            isSuccess = true;
            Stop();
        }
    }

    public class JuxianzhuangActiveInfoReqNetTask : NetworkTransactionTask
    {
        public JuxianzhuangActiveInfoReqNetTask()
            : base(typeof(JuxianzhuangActiveInfoReqNetTask).Name)
        { }

        public JuxianzhuangActiveInfoAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnJuxianzhuangActiveInfoAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnJuxianzhuangActiveInfoAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnJuxianzhuangActiveInfoReq();
        }

        private void OnAck(JuxianzhuangActiveInfoAck ack)
        {
            Msg = ack;
            // Success only means an ack arrived; MainSceneUITask passes this Msg straight to
            // PVEEventUITask.
            isSuccess = true;
            Stop();
        }
    }

    public class AdventrueInfoReqNetTask : NetworkTransactionTask
    {
        public AdventrueInfoReqNetTask()
            : base(typeof(AdventrueInfoReqNetTask).Name)
        { }

        public AdventureInfoAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnAdventureInfoAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnAdventureInfoAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnAdventureInfoReq();
        }

        private void OnAck(AdventureInfoAck ack)
        {
            Msg = ack;
            // AdventureInfoAck has no Result, so any ack counts as success.
            isSuccess = true;
            Stop();
        }
    }

    public class SFExpressInfoNetTask : NetworkTransactionTask
    {
        public SFExpressInfoNetTask()
            : base(typeof(SFExpressInfoNetTask).Name)
        { }

        public SFExpressInfoAck Msg { get; set; }

        protected override void RegisterNetworkEvent()
        {
            base.RegisterNetworkEvent();
            GameClient.instance.playerContext.EventOnSFExpressInfoAck += OnAck;
        }

        protected override void UnregisterNetworkEvent()
        {
            GameClient.instance.playerContext.EventOnSFExpressInfoAck -= OnAck;
            base.UnregisterNetworkEvent();
        }

        protected override void StartNetWorking()
        {
            base.StartNetWorking();
            GameClient.instance.playerContext.OnSFExpressInfoReq();
        }

        private void OnAck(SFExpressInfoAck ack)
        {
            Msg = ack;
            // SFExpressInfoAck has no Result, so any ack counts as success.
            isSuccess = true;
            Stop();
        }
    }
}
