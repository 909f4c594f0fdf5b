/*
 * Keeps the client's copy of the player's state and routes server messages into it. The
 * constructor fills a table from message type to handler. OnMessage looks up each incoming message
 * there, and the handler updates the state when there is any to update, then raises the matching
 * event. Requests go out through the net connection. Lists the UI reads, such as level profits,
 * fight power gifts and the treasure hunt summary, are rebuilt from config and player data at
 * login and after the acks that change them. Config comes through the shared static loader in
 * LogicDataHelper.
 */
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.NetWork.Net;
using Quaterex.ProjectM.Protocol;
using UnityEngine;

namespace Quaterex.ProjectM.LogicData
{
    public static class LogicDataHelper
    {
        /// <summary>
        /// Shared config source read by the list builders, the item detail lookups and the red dot
        /// checks. It must be assigned before the login ack arrives, since that ack builds lists
        /// from it.
        /// </summary>
        public static ConfigDataLoader ConfigDataLoader;
    }

    /// <summary>
    /// The player's state on the client. Each request goes out through an OnXxxReq method; on each ack the
    /// state is updated from the ack first, then the ack's event is raised.
    /// </summary>
    public class PlayerContext
    {
        /// <summary>
        /// One row per level profit config row, paired with whether the player has taken it.
        /// </summary>
        public class PlayerLevelProfitInfo
        {
            /// <summary>1 when taken.</summary>
            public int State;
            public ConfPlayerLevelProfit ProfitConfig;
        }

        /// <summary>
        /// One row per fight power gift config row, together with the box it gives.
        /// </summary>
        public class FightPowerGiftInfo
        {
            public ConfStaticBox ConfStaticBox;
            public ConfPlayerFightPowerGift ConfPlayerFightPowerGift;
            /// <summary>0 fight power short, 1 can be taken, 2 taken.</summary>
            public int State;
        }

        /// <summary>
        /// A plain summary of the current treasure hunt for display. Until it is first built, it
        /// keeps its defaults, with empty icon and name strings.
        /// </summary>
        public class TreasureHuntContext
        {
            public DateTime StartTime;
            public DateTime EndTime;
            public ItemType RewardItemType;
            public int RewardItemId;
            public string RewardItemIconPath = "";
            public string RewardItemName = "";
            public bool RewardItemIsFragment;
        }

        /// <summary>
        /// Must be set before any request method is called, because each request calls Send on it
        /// directly.
        /// </summary>
        public NetConnection net;

        /// <summary>
        /// Replaced as a whole by the login ack; every other ack changes it in place. Before login
        /// it is an empty instance.
        /// </summary>
        private ProPlayerInfo _player = new ProPlayerInfo();
        /// <summary>
        /// Server time in DateTime ticks at login. It is paired with the Unity time at that moment
        /// so CurrentServerTime can add the seconds passed since.
        /// </summary>
        private long _loginServerTime;
        private float _loginTime;
        /// <summary>
        /// Keyed by the exact runtime type of a message, so a message of a derived type finds no
        /// handler.
        /// </summary>
        private Dictionary<Type, Action<object>> _handlers = new Dictionary<Type, Action<object>>();
        private List<PlayerLevelProfitInfo> _biaoJuProfitInfoList = new List<PlayerLevelProfitInfo>();
        private List<FightPowerGiftInfo> _fightPowerGiftInfoList = new List<FightPowerGiftInfo>();
        private TreasureHuntContext _treasureHuntContext = new TreasureHuntContext();

        public event Action<LoginAck> EventOnLoginAck;
        public event Action EventOnServerWillStopNtf;
        public event Action<MesshallMealAck> EventOnMesshallMealAck;
        public event Action<MonthVIPDailyBonusAck> EventOnMonthVIPDailyBonusAck;
        public event Action<RechargeBonusOpenAck> EventOnRechargeBonusOpenAck;
        public event Action<PlayerLevelProfitGetAck> EventOnPlayerLevelProfitGetAck;
        public event Action<FightPowerGiftAck> EventOnFightPowerGiftAck;
        public event Action<TimeLimitedSRGachaAck> EventOnTimeLimitedSRGachaAck;
        public event Action<TimeLimitedGachaScoreRewardAck> EventOnTimeLimitedGachaScoreRewardAck;
        public event Action<TreasureHuntDetailInfoAck> EventOnTreasureHuntDetailInfoAck;
        public event Action<JuxianzhuangActiveInfoAck> EventOnJuxianzhuangActiveInfoAck;
        public event Action<ActiveInstanceInfoAck> EventOnActiveInstanceInfoAck;
        public event Action<AdventureInfoAck> EventOnAdventureInfoAck;
        public event Action<SFExpressInfoAck> EventOnSFExpressInfoAck;

        /// <summary>
        /// Registration uses the indexer, so a second entry for the same type would replace the
        /// first. Juxianzhuang and active instance acks only raise their events. Adventure and SF
        /// express acks are stored whole in public fields before their events fire.
        /// </summary>
        public PlayerContext()
        {
            _handlers[typeof(LoginAck)] = m => OnLoginAck((LoginAck)m);
            _handlers[typeof(ServerWillStopNtf)] = m => { if (EventOnServerWillStopNtf != null) EventOnServerWillStopNtf(); };
            _handlers[typeof(MesshallMealAck)] = m => OnMesshallMealAck((MesshallMealAck)m);
            _handlers[typeof(MonthVIPDailyBonusAck)] = m => OnMonthVIPDailyBonusAck((MonthVIPDailyBonusAck)m);
            _handlers[typeof(RechargeBonusOpenAck)] = m => OnRechargeBonusOpenAck((RechargeBonusOpenAck)m);
            _handlers[typeof(PlayerLevelProfitGetAck)] = m => OnPlayerLevelProfitGetAck((PlayerLevelProfitGetAck)m);
            _handlers[typeof(FightPowerGiftAck)] = m => OnFightPowerGiftAck((FightPowerGiftAck)m);
            _handlers[typeof(TimeLimitedSRGachaAck)] = m => OnTimeLimitedSRGachaAck((TimeLimitedSRGachaAck)m);
            _handlers[typeof(TimeLimitedGachaScoreRewardAck)] = m => OnTimeLimitedGachaScoreRewardAck((TimeLimitedGachaScoreRewardAck)m);
            _handlers[typeof(TreasureHuntDetailInfoAck)] = m => OnTreasureHuntDetailInfoAck((TreasureHuntDetailInfoAck)m);
            _handlers[typeof(JuxianzhuangActiveInfoAck)] = m => { if (EventOnJuxianzhuangActiveInfoAck != null) EventOnJuxianzhuangActiveInfoAck((JuxianzhuangActiveInfoAck)m); };
            _handlers[typeof(ActiveInstanceInfoAck)] = m => { if (EventOnActiveInstanceInfoAck != null) EventOnActiveInstanceInfoAck((ActiveInstanceInfoAck)m); };
            _handlers[typeof(AdventureInfoAck)] = m => { AdventureInfo = (AdventureInfoAck)m; if (EventOnAdventureInfoAck != null) EventOnAdventureInfoAck(AdventureInfo); };
            _handlers[typeof(SFExpressInfoAck)] = m => { SFExpressInfo = (SFExpressInfoAck)m; if (EventOnSFExpressInfoAck != null) EventOnSFExpressInfoAck(SFExpressInfo); };
        }

        /// <summary>
        /// Hands one message from the server to its handler.
        /// </summary>
        public void OnMessage(object message)
        {
            Action<object> handler;
            // A null message throws here, since GetType is called on it. A message with no entry
            // is logged and dropped.
            if (_handlers.TryGetValue(message.GetType(), out handler))
                handler(message);
            else
                Debug.LogError("No handler for " + message.GetType().Name);
        }

        #region requests

        /// <summary>
        /// Each request only sends. The state changes only when the matching ack comes back through
        /// OnMessage.
        /// </summary>
        public void OnLoginReq(string account) { net.Send(new LoginReq { Account = account }); }
        public void OnMesshallMealReq(bool isLunch) { net.Send(new MesshallMealReq { IsLunch = isLunch }); }
        public void OnMonthVIPDailyBonusReq() { net.Send(new MonthVIPDailyBonusReq()); }
        public void OnRechargeBonusOpenReq(int achieveNum) { net.Send(new RechargeBonusOpenReq { AchieveNum = achieveNum }); }
        public void OnPlayerLevelProfitGetReq(int index) { net.Send(new PlayerLevelProfitGetReq { Index = index }); }
        public void OnFightPowerGiftReq(int index) { net.Send(new FightPowerGiftReq { Index = index }); }
        public void OnTimeLimitedSRGachaReq(bool isContinuousGacha) { net.Send(new TimeLimitedSRGachaReq { IsContinuousGacha = isContinuousGacha }); }
        public void OnTimeLimitedGachaScoreRewardReq(int boxIndex) { net.Send(new TimeLimitedGachaScoreRewardReq { BoxIndex = boxIndex }); }
        public void OnTreasureHuntDetailInfoReq() { net.Send(new TreasureHuntDetailInfoReq()); }
        public void OnJuxianzhuangActiveInfoReq() { net.Send(new JuxianzhuangActiveInfoReq()); }
        public void OnActiveInstanceReq() { net.Send(new ActiveInstanceReq()); }
        public void OnAdventureInfoReq() { net.Send(new AdventureInfoReq()); }
        public void OnSFExpressInfoReq() { net.Send(new SFExpressInfoReq()); }

        #endregion

        #region acks

        private void OnLoginAck(LoginAck ack)
        {
            // The player data is replaced before the builders run, because each builder reads
            // _player. The event is raised last so listeners see the rebuilt lists.
            _player = ack.Player;
            _loginServerTime = ack.ServerTime;
            _loginTime = Time.time;
            _biaoJuProfitInfoList = BuildBiaoJuProfitInfoList();
            _fightPowerGiftInfoList = BuildFightPowerGiftInfoList();
            _treasureHuntContext = BuildTreasureHuntContext();
            if (EventOnLoginAck != null) EventOnLoginAck(ack);
        }

        private void OnMesshallMealAck(MesshallMealAck ack)
        {
            // Result 0 is success. On any other result the state is left untouched but the event
            // is still raised, so listeners must check Result themselves; this holds for every ack
            // below that carries a Result.
            if (ack.Result == 0)
            {
                if (ack.IsLunch) _player.LunchTaken = true;
                else _player.SupperTaken = true;
                // Stamina is set to the server's value, not added to.
                _player.Stamina = ack.Stamina;
            }
            if (EventOnMesshallMealAck != null) EventOnMesshallMealAck(ack);
        }

        private void OnMonthVIPDailyBonusAck(MonthVIPDailyBonusAck ack)
        {
            if (ack.Result == 0)
            {
                _player.MonthVIPBonusTakenToday = true;
                AddDropItems(_player, ack.Bonus, ack.NewCards);
            }
            if (EventOnMonthVIPDailyBonusAck != null) EventOnMonthVIPDailyBonusAck(ack);
        }

        private void OnRechargeBonusOpenAck(RechargeBonusOpenAck ack)
        {
            if (ack.Result == 0)
            {
                foreach (ProRechargeGiftBox box in _player.RechargeActivity.ActiveGiftBoxInfoList)
                {
                    // Every box with that achieve number is marked, so boxes sharing a number are
                    // all opened by one ack.
                    if (box.AchieveNum == ack.AchieveNum) box.IsOpened = true;
                }
                AddDropItems(_player, ack.BoxContent, ack.NewCards);
            }
            if (EventOnRechargeBonusOpenAck != null) EventOnRechargeBonusOpenAck(ack);
        }

        private void OnPlayerLevelProfitGetAck(PlayerLevelProfitGetAck ack)
        {
            if (ack.Result == 0)
            {
                _player.LevelProfitTaken.Add(ack.Index);
                _player.Gold += ack.GoldMoneyNum;
                // Rebuilding flips the taken row's State to 1. For example, an ack for index 2
                // marks row 2 as taken and adds the ack's gold to the total.
                _biaoJuProfitInfoList = BuildBiaoJuProfitInfoList();
            }
            if (EventOnPlayerLevelProfitGetAck != null) EventOnPlayerLevelProfitGetAck(ack);
        }

        private void OnFightPowerGiftAck(FightPowerGiftAck ack)
        {
            if (ack.Result == 0)
            {
                _player.FightPowerGiftTaken.Add(ack.Index);
                AddDropItems(_player, ack.ItemGet, ack.NewCards);
                // Rebuilding turns the taken gift's State to 2 and recomputes every other gift
                // against the current fight power.
                _fightPowerGiftInfoList = BuildFightPowerGiftInfoList();
            }
            if (EventOnFightPowerGiftAck != null) EventOnFightPowerGiftAck(ack);
        }

        private void OnTimeLimitedSRGachaAck(TimeLimitedSRGachaAck ack)
        {
            if (ack.Result == 0)
            {
                // Unlike AddDropItems, gold is overwritten with the server's total here, while the
                // new cards are appended.
                _player.Cards.AddRange(ack.NewCards);
                _player.Gold = ack.Gold;
                _player.TimeLimitedGacha.CountLeft = ack.CountLeft;
                _player.TimeLimitedGacha.NextFreeCountAddTime = ack.NextFreeCountAddTime;
                _player.TimeLimitedGacha.PlayerScore = ack.PlayerScore;
                _player.TimeLimitedGacha.SRBurstCount = ack.SRBurstCount;
            }
            if (EventOnTimeLimitedSRGachaAck != null) EventOnTimeLimitedSRGachaAck(ack);
        }

        private void OnTimeLimitedGachaScoreRewardAck(TimeLimitedGachaScoreRewardAck ack)
        {
            if (ack.Result == 0)
            {
                // BoxIndex is used as a position in ScoreRewardList, so it must lie within that
                // list.
                _player.TimeLimitedGacha.ScoreRewardList[ack.BoxIndex].IsTaken = true;
                AddDropItems(_player, ack.ItemGet, ack.NewCards);
            }
            if (EventOnTimeLimitedGachaScoreRewardAck != null) EventOnTimeLimitedGachaScoreRewardAck(ack);
        }

        private void OnTreasureHuntDetailInfoAck(TreasureHuntDetailInfoAck ack)
        {
            // This ack has no result check: the hunt is always replaced and its summary rebuilt.
            _player.TreasureHunt = ack.TreasureHunt;
            _treasureHuntContext = BuildTreasureHuntContext();
            if (EventOnTreasureHuntDetailInfoAck != null) EventOnTreasureHuntDetailInfoAck(ack);
        }

        #endregion

        /// <summary>
        /// Puts received items into the player's state: gold, money, items and kongfu fragments, and the
        /// received cards as the server made them.
        /// </summary>
        public static void AddDropItems(ProPlayerInfo player, List<ProDropItemInfo> items, List<ProCardInfo> newCards)
        {
            // Cards come straight from the server's list. Item entries change only the four kinds
            // handled below; any other type, such as Equip or Card, is skipped.
            player.Cards.AddRange(newCards);
            foreach (ProDropItemInfo item in items)
            {
                switch ((ItemType)item.Type)
                {
                    case ItemType.GoldMoney:
                        player.Gold += item.Num;
                        break;
                    case ItemType.Money:
                        player.Money += item.Num;
                        break;
                    case ItemType.Item:
                        int count;
                        // TryGetValue leaves count at 0 when the id is missing, so a new entry
                        // starts at Num. With 3 held and a Num of 5, the count becomes 8.
                        player.Items.TryGetValue(item.Id, out count);
                        player.Items[item.Id] = count + item.Num;
                        break;
                    case ItemType.KongfuFragment:
                        // The first fragment with that kongfu id gets the amount. If there is
                        // none, a new fragment is added starting at Num.
                        ProKongfuFragment fragment = player.KongfuFragments.Find(f => f.KongfuId == item.Id);
                        if (fragment == null)
                            player.KongfuFragments.Add(new ProKongfuFragment { KongfuId = item.Id, Num = item.Num });
                        else
                            fragment.Num += item.Num;
                        break;
                }
            }
        }

        #region state

        public DateTime CurrentServerTime
        {
            // Adds the Unity seconds passed since login to the login ticks. For example, a
            // Time.time of 12 at login and 72.5 now adds 60.5 seconds.
            get { return new DateTime(_loginServerTime).AddSeconds(Time.time - _loginTime); }
        }

        public string playerName { get { return _player.Name; } }
        public int goldMoney { get { return _player.Gold; } }
        public int money { get { return _player.Money; } }
        public int bjLevel { get { return _player.Level; } }
        public int stamina { get { return _player.Stamina; } }
        public int expPoint { get { return _player.ExpPoint; } }
        public int fightPower { get { return _player.FightPower; } }
        /// <summary>
        /// The setter changes only the client copy, and nothing is sent to the server.
        /// UserGuideManager.FinishStep advances the guide through it.
        /// </summary>
        public int userGuideStep { get { return _player.UserGuideStep; } set { _player.UserGuideStep = value; } }

        public int GetItemCount(int itemId)
        {
            int count;
            _player.Items.TryGetValue(itemId, out count);
            return count;
        }

        public bool IsLunchFinished { get { return _player.LunchTaken; } }
        public bool IsSupperFinished { get { return _player.SupperTaken; } }

        /// <summary>
        /// A meal can be taken now: not taken and its start hour reached (late meals are packed).
        /// </summary>
        public bool HasNewTag_Messhall()
        {
            ConfigDataLoader conf = LogicDataHelper.ConfigDataLoader;
            // Only the hour of server time is compared, against the configured start hours. For
            // example, with lunch starting at 11 and a server hour of 14, an untaken lunch shows
            // the tag.
            int hour = CurrentServerTime.Hour;
            return (!IsLunchFinished && hour >= conf.GetConfigableConst(ConfigableConstId.MessHallLunchStartTime).Value)
                || (!IsSupperFinished && hour >= conf.GetConfigableConst(ConfigableConstId.MessHallSupperStartTime).Value);
        }

        public int MallRechargeNumTotal { get { return _player.MallRechargeNumTotal; } }
        public ProRechargeActivity RechargeActivityCtx { get { return _player.RechargeActivity; } }

        public bool HasNewTag_TotalRecharge()
        {
            // An activity id of 0 means no activity is running, so there is no tag.
            if (RechargeActivityCtx.CurrentActivityId == 0)
                return false;
            foreach (ProRechargeGiftBox box in RechargeActivityCtx.ActiveGiftBoxInfoList)
            {
                // A box qualifies once the total reaches its number. With 300 recharged, an
                // unopened box at 200 shows the tag.
                if (!box.IsOpened && RechargeActivityCtx.TotalRechargeNum >= box.AchieveNum)
                    return true;
            }
            return false;
        }

        public List<ProDropItemInfo> MonthVIPDailyBonus { get { return _player.MonthVIPDailyBonus; } }
        public int MonthVIPExpireDayNum { get { return _player.MonthVIPExpireDayNum; } }
        public bool IsTodayMonthVIPBonusTaken { get { return _player.MonthVIPBonusTakenToday; } }

        public bool HasNewTag_MonthVIP()
        {
            return MonthVIPExpireDayNum > 0 && !IsTodayMonthVIPBonusTaken;
        }

        public bool IsTimeLimitedGachaOpen { get { return _player.TimeLimitedGacha.IsOpen; } }
        public long TimeLimitedGachaStartTime { get { return _player.TimeLimitedGacha.StartTime; } }
        public long TimeLimitedGachaEndTime { get { return _player.TimeLimitedGacha.EndTime; } }
        /// <summary>
        /// These setters change only the client copy; the gacha ack sets the same fields from the
        /// server.
        /// </summary>
        public long TimeLimitedGachaNextFreeCountAddTime { get { return _player.TimeLimitedGacha.NextFreeCountAddTime; } set { _player.TimeLimitedGacha.NextFreeCountAddTime = value; } }
        public int TimeLimitedGachaCountLeft { get { return _player.TimeLimitedGacha.CountLeft; } set { _player.TimeLimitedGacha.CountLeft = value; } }
        public List<int> TimeLimitedGachaCardList { get { return _player.TimeLimitedGacha.CardList; } }
        public List<ProScoreRank> TimeLimitedGachaRankList { get { return _player.TimeLimitedGacha.RankList; } }
        public string TimeLimitedGachaRewardDesc { get { return _player.TimeLimitedGacha.RewardDesc; } }
        public int TimeLimitedPlayerRank { get { return _player.TimeLimitedGacha.PlayerRank; } }
        public int TimeLimitedPlayerScore { get { return _player.TimeLimitedGacha.PlayerScore; } }
        public List<ProScoreReward> TimeLimitedGachaScoreRewardList { get { return _player.TimeLimitedGacha.ScoreRewardList; } }
        public int TimeLimitedGachaSRBurstCount { get { return _player.TimeLimitedGacha.SRBurstCount; } }

        public ClientCardInfo GetClientCardInfoById(ulong instanceId)
        {
            // Returns a new ClientCardInfo on each call, or null when no card has that instance
            // id.
            ProCardInfo card = _player.Cards.Find(c => c.InstanceId == instanceId);
            return card == null ? null : new ClientCardInfo(card.InstanceId, card.CardId);
        }

        public bool HasCard(int cardId)
        {
            return _player.Cards.Exists(c => c.CardId == cardId);
        }

        /// <summary>
        /// Built from config and the player's taken rows at login and after each claim.
        /// </summary>
        public List<PlayerLevelProfitInfo> BiaoJuProfitInfoList { get { return _biaoJuProfitInfoList; } }

        private List<PlayerLevelProfitInfo> BuildBiaoJuProfitInfoList()
        {
            List<PlayerLevelProfitInfo> list = new List<PlayerLevelProfitInfo>();
            foreach (ConfPlayerLevelProfit conf in LogicDataHelper.ConfigDataLoader.GetPlayerLevelProfitList())
                list.Add(new PlayerLevelProfitInfo { ProfitConfig = conf, State = _player.LevelProfitTaken.Contains(conf.Index) ? 1 : 0 });
            return list;
        }

        public bool HasNewTag_BiaoJuProfit()
        {
            foreach (PlayerLevelProfitInfo info in BiaoJuProfitInfoList)
            {
                // An untaken row whose needed level is at or below the player's level counts. A
                // level 10 player with an untaken level 8 row gets the tag.
                if (info.State != 1 && info.ProfitConfig.NeedLevel <= bjLevel)
                    return true;
            }
            return false;
        }

        public bool IsOpenFightPowerGift { get { return _player.FightPowerGiftOpen; } }

        /// <summary>
        /// Built from config, the fight power and the taken gifts at login and after each claim.
        /// </summary>
        public List<FightPowerGiftInfo> FightPowerGiftInfoList { get { return _fightPowerGiftInfoList; } }

        private List<FightPowerGiftInfo> BuildFightPowerGiftInfoList()
        {
            List<FightPowerGiftInfo> list = new List<FightPowerGiftInfo>();
            foreach (ConfPlayerFightPowerGift conf in LogicDataHelper.ConfigDataLoader.GetPlayerFightPowerGiftList())
            {
                // Taken wins over power: a taken gift is 2 whatever the power. Otherwise, 5000
                // power gives 1 against a 4000 gift and 0 against a 6000 gift. The power is read
                // at build time, so later changes show only after the next rebuild.
                int state = _player.FightPowerGiftTaken.Contains(conf.Index) ? 2 : (fightPower >= conf.FightPower ? 1 : 0);
                list.Add(new FightPowerGiftInfo { ConfPlayerFightPowerGift = conf, ConfStaticBox = LogicDataHelper.ConfigDataLoader.GetStaticBox(conf.BoxId), State = state });
            }
            return list;
        }

        public bool HasNewTag_FightPowerGift()
        {
            return IsOpenFightPowerGift && FightPowerGiftInfoList.Exists(info => info.State == 1);
        }

        /// <summary>
        /// Built from the hunt and its reward's config row at login and on each detail ack.
        /// </summary>
        public TreasureHuntContext treasureHuntContext { get { return _treasureHuntContext; } }

        private TreasureHuntContext BuildTreasureHuntContext()
        {
            ProTreasureHunt hunt = _player.TreasureHunt;
            TreasureHuntContext ctx = new TreasureHuntContext();
            // The stored start and end times are DateTime ticks.
            ctx.StartTime = new DateTime(hunt.StartTime);
            ctx.EndTime = new DateTime(hunt.EndTime);
            ctx.RewardItemType = (ItemType)hunt.RewardItemType;
            ctx.RewardItemId = hunt.RewardItemId;
            // Type 0 means no reward: the icon path and name keep their empty defaults and the
            // fragment flag stays false. For any other type, the icon path becomes null when no
            // config row matches.
            if (hunt.RewardItemType != 0)
            {
                string quality;
                bool isAutoAdapt = false;
                GetDetailFromItemIdAndType(ctx.RewardItemType, ctx.RewardItemId, out ctx.RewardItemIconPath, out quality, ref isAutoAdapt);
                ctx.RewardItemName = GetItemName(ctx.RewardItemType, ctx.RewardItemId);
                ctx.RewardItemIsFragment = ctx.RewardItemType == ItemType.EquipFragment || ctx.RewardItemType == ItemType.KongfuFragment || ctx.RewardItemType == ItemType.CardFragment;
            }
            return ctx;
        }

        public bool IsTreasureHuntActive()
        {
            DateTime now = CurrentServerTime;
            // An end time of 0 means there is no hunt. Otherwise now must lie between start and
            // end, with both ends included.
            return _player.TreasureHunt.EndTime > 0 && now >= new DateTime(_player.TreasureHunt.StartTime) && now <= new DateTime(_player.TreasureHunt.EndTime);
        }

        public bool HasNewTag_TresureHunt()
        {
            return IsTreasureHuntActive();
        }

        public List<ProKongfuFragment> clientKongfuFragmentList { get { return _player.KongfuFragments; } }
        public DateTime avoidBattleEndTime { get { return new DateTime(_player.AvoidBattleEndTime); } }
        /// <summary>
        /// Null until the first adventure info ack arrives; its handler stores the whole ack here.
        /// </summary>
        public AdventureInfoAck AdventureInfo;
        /// <summary>
        /// Null until the first SF express info ack arrives; its handler stores the whole ack here.
        /// </summary>
        public SFExpressInfoAck SFExpressInfo;

        #endregion

        #region item details

        /// <summary>
        /// The icon path and quality of the config row of that type and id; gold and money have their own icons.
        /// </summary>
        public static void GetDetailFromItemIdAndType(ItemType type, int id, out string iconPath, out string quality, ref bool isAutoAdaptForPixel8888)
        {
            // Both outputs start as null, so an unknown type, or an id with no config row, leaves
            // them null.
            iconPath = null;
            quality = null;
            if (type == ItemType.GoldMoney || type == ItemType.Money)
            {
                // Gold and money get fixed atlas icons and no quality.
                iconPath = type == ItemType.GoldMoney ? "CommonAtlas/icon_gold" : "CommonAtlas/icon_money";
                return;
            }
            ConfCardInfo card;
            ConfGoods goods = FindGoods(type, id, out card);
            // Cards and card fragments take the icon from the card's picture row and the card's
            // own quality. Other types use their goods row.
            if (card != null)
            {
                iconPath = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(card.CardPictureId).NormalPicRes;
                quality = card.Quality;
            }
            else if (goods != null)
            {
                iconPath = goods.IconPath;
                quality = goods.Quality;
            }
        }

        public static void GetDetailFromDropItemInfo(ProDropItemInfo item, out string iconPath, out string quality, ref bool isAutoAdaptForPixel8888)
        {
            // Casts the raw type of a drop entry and defers to the lookup above.
            GetDetailFromItemIdAndType((ItemType)item.Type, item.Id, out iconPath, out quality, ref isAutoAdaptForPixel8888);
        }

        public static string GetItemName(ItemType type, int id)
        {
            if (type == ItemType.GoldMoney || type == ItemType.Money)
                return LogicDataHelper.ConfigDataLoader.GetStringTableInfo(type == ItemType.GoldMoney ? "GoldMoney" : "Money").Value;
            ConfCardInfo card;
            ConfGoods goods = FindGoods(type, id, out card);
            if (card != null)
                return card.CharacterName;
            // When no row matches, the name is empty rather than null.
            return goods == null ? string.Empty : goods.Name;
        }

        /// <summary>
        /// The equip, kongfu or item row of that type and id; for a card or its fragment, the card row instead.
        /// </summary>
        private static ConfGoods FindGoods(ItemType type, int id, out ConfCardInfo card)
        {
            ConfigDataLoader conf = LogicDataHelper.ConfigDataLoader;
            // card is set only for the two card types, and in that case the method returns null,
            // so callers check card first.
            card = null;
            switch (type)
            {
                case ItemType.Equip:
                case ItemType.EquipFragment:
                    return conf.GetEquipInfo(id);
                case ItemType.Kongfu:
                case ItemType.KongfuFragment:
                    return conf.GetKongfuInfo(id);
                case ItemType.Item:
                    return conf.GetItemInfo(id);
                case ItemType.Card:
                case ItemType.CardFragment:
                    card = conf.GetCardInfo(id);
                    return null;
                default:
                    return null;
            }
        }

        #endregion
    }
}
