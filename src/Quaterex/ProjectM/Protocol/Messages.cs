/*
 * Plain data classes for what the client and server send each other. Req classes carry the
 * client's parameters. Ack classes carry the server's answer, and the net tasks treat an ack's
 * Result of 0 as granted. Pro classes are records nested inside messages and reused across several
 * of them. ProPlayerInfo gathers the player's whole state and reaches the client inside LoginAck.
 * List, string and nested-record fields start as empty objects rather than null, except where a
 * field has no initializer.
 */
using System.Collections.Generic;

namespace Quaterex.ProjectM.Protocol
{
    // Times are DateTime ticks.

    public class ProDropItemInfo
    {
        /// <summary>
        /// One entry of a drop or reward list; score boxes, recharge gift boxes, the month VIP
        /// bonus and the reward acks all reuse it.
        /// </summary>
        public int Type;
        public int Id;
        public int Num;
    }

    /// <summary>
    /// One row of ProTimeLimitedGacha.RankList.
    /// </summary>
    public class ProScoreRank
    {
        public int Rank;
        public string Name;
        public int Score;
    }

    /// <summary>
    /// One gacha score box; TimeLimitedGachaScoreRewardUITask finds it by box index and shows its
    /// Score and Content.
    /// </summary>
    public class ProScoreReward
    {
        public int BoxId;
        public int Score;
        public bool IsTaken;
        /// <summary>
        /// Starts as an empty list, so a box with no content formats to no item lines instead of
        /// failing on null.
        /// </summary>
        public List<ProDropItemInfo> Content = new List<ProDropItemInfo>();
    }

    /// <summary>
    /// The NewCards lists in the reward acks are made of these.
    /// </summary>
    public class ProCardInfo
    {
        public ulong InstanceId;
        public int CardId;
    }

    public class ProRechargeGiftBox
    {
        public int AchieveNum;
        public bool IsOpened;
        public List<ProDropItemInfo> BoxContent = new List<ProDropItemInfo>();
    }

    public class ProRechargeActivity
    {
        public int CurrentActivityId;
        public long ActiveEndTime;
        public int TotalRechargeNum;
        /// <summary>
        /// Each box is told apart by AchieveNum, which is the value RechargeBonusOpenReq sends to
        /// open a box and RechargeBonusOpenAck echoes back.
        /// </summary>
        public List<ProRechargeGiftBox> ActiveGiftBoxInfoList = new List<ProRechargeGiftBox>();
    }

    public class ProTimeLimitedGacha
    {
        public bool IsOpen;
        public long StartTime;
        public long EndTime;
        /// <summary>
        /// TimeLimitedSRGachaAck carries fresh values for this field, CountLeft, PlayerScore and
        /// SRBurstCount under the same names.
        /// </summary>
        public long NextFreeCountAddTime;
        public int CountLeft;
        public List<int> CardList = new List<int>();
        public List<ProScoreRank> RankList = new List<ProScoreRank>();
        public string RewardDesc = "";
        public int PlayerRank;
        public int PlayerScore;
        /// <summary>
        /// BoxIndex in TimeLimitedGachaScoreRewardReq and its ack is a position in this list.
        /// </summary>
        public List<ProScoreReward> ScoreRewardList = new List<ProScoreReward>();
        public int SRBurstCount;
    }

    public class ProTreasureHunt
    {
        public long StartTime;
        public long EndTime;
        public int RewardItemType;
        public int RewardItemId;
    }

    public class ProActiveWindow
    {
        public long ActiveStartTime;
        public long ActiveEndTime;
    }

    public class ProKongfuFragment
    {
        public int KongfuId;
        public int Num;
    }

    /// <summary>
    /// Everything the client holds of its player; the login ack carries it.
    /// </summary>
    public class ProPlayerInfo
    {
        public string Name = "";
        public int Level;
        public int Gold;
        public int Money;
        public int Stamina;
        public int ExpPoint;
        public int FightPower;
        public int UserGuideStep;
        public bool LunchTaken;
        public bool SupperTaken;
        public int MallRechargeNumTotal;
        /// <summary>
        /// Nested records are created up front, so a new ProPlayerInfo can be read without null
        /// checks on these members.
        /// </summary>
        public ProRechargeActivity RechargeActivity = new ProRechargeActivity();
        public int MonthVIPExpireDayNum;
        public bool MonthVIPBonusTakenToday;
        public List<ProDropItemInfo> MonthVIPDailyBonus = new List<ProDropItemInfo>();
        public ProTimeLimitedGacha TimeLimitedGacha = new ProTimeLimitedGacha();
        public List<ProCardInfo> Cards = new List<ProCardInfo>();
        public Dictionary<int, int> Items = new Dictionary<int, int>();
        public List<int> LevelProfitTaken = new List<int>();
        public bool FightPowerGiftOpen;
        public List<int> FightPowerGiftTaken = new List<int>();
        public ProTreasureHunt TreasureHunt = new ProTreasureHunt();
        public List<ProKongfuFragment> KongfuFragments = new List<ProKongfuFragment>();
        public long AvoidBattleEndTime;
    }

    public class LoginReq
    {
        public string Account;
    }

    public class LoginAck
    {
        public long ServerTime;
        /// <summary>
        /// Has no initializer, so it stays null unless the ack sets it.
        /// </summary>
        public ProPlayerInfo Player;
    }

    /// <summary>
    /// The server is going to stop; it answers any request with this.
    /// </summary>
    public class ServerWillStopNtf
    {
    }

    public class MesshallMealReq
    {
        public bool IsLunch;
    }

    public class MesshallMealAck
    {
        /// <summary>
        /// 0 makes the matching net task report success; any other value makes it report failure,
        /// and the ack is still kept for the caller to read.
        /// </summary>
        public int Result;
        public bool IsLunch;
        public bool IsPacked;
        public int Stamina;
    }

    public class MonthVIPDailyBonusReq
    {
    }

    public class MonthVIPDailyBonusAck
    {
        public int Result;
        public List<ProDropItemInfo> Bonus = new List<ProDropItemInfo>();
        public List<ProCardInfo> NewCards = new List<ProCardInfo>();
    }

    public class RechargeBonusOpenReq
    {
        public int AchieveNum;
    }

    public class RechargeBonusOpenAck
    {
        public int Result;
        public int AchieveNum;
        public List<ProDropItemInfo> BoxContent = new List<ProDropItemInfo>();
        public List<ProCardInfo> NewCards = new List<ProCardInfo>();
    }

    public class PlayerLevelProfitGetReq
    {
        public int Index;
    }

    public class PlayerLevelProfitGetAck
    {
        public int Result;
        public int Index;
        public int GoldMoneyNum;
    }

    public class FightPowerGiftReq
    {
        public int Index;
    }

    public class FightPowerGiftAck
    {
        public int Result;
        public int Index;
        public List<ProDropItemInfo> ItemGet = new List<ProDropItemInfo>();
        public List<ProCardInfo> NewCards = new List<ProCardInfo>();
    }

    public class TimeLimitedSRGachaReq
    {
        public bool IsContinuousGacha;
    }

    public class TimeLimitedSRGachaAck
    {
        public int Result;
        /// <summary>
        /// Card ids arrive here as strings, while NewCards carries them as ulong InstanceId values.
        /// </summary>
        public List<string> CardInsIdList = new List<string>();
        public List<ProCardInfo> NewCards = new List<ProCardInfo>();
        public int Gold;
        public int CountLeft;
        public long NextFreeCountAddTime;
        public int PlayerScore;
        public int SRBurstCount;
    }

    public class TimeLimitedGachaScoreRewardReq
    {
        public int BoxIndex;
    }

    public class TimeLimitedGachaScoreRewardAck
    {
        public int Result;
        public int BoxIndex;
        public List<ProDropItemInfo> ItemGet = new List<ProDropItemInfo>();
        public List<ProCardInfo> NewCards = new List<ProCardInfo>();
    }

    public class TreasureHuntDetailInfoReq
    {
    }

    public class TreasureHuntDetailInfoAck
    {
        /// <summary>
        /// Has no initializer, unlike ProPlayerInfo.TreasureHunt, so it can be null. This ack has
        /// no Result field, so its net task succeeds on any arrival.
        /// </summary>
        public ProTreasureHunt TreasureHunt;
    }

    public class JuxianzhuangActiveInfoReq
    {
    }

    public class JuxianzhuangActiveInfoAck
    {
        /// <summary>
        /// Neither window is initialized here. MainSceneUITask hands this whole ack to
        /// PVEEventUITask.
        /// </summary>
        public ProActiveWindow DefaultActive;
        public ProActiveWindow DynamicActive;
    }

    public class ActiveInstanceReq
    {
    }

    public class ActiveInstanceInfoAck
    {
        /// <summary>
        /// This ack, AdventureInfoAck and SFExpressInfoAck have no Result field, so their net tasks
        /// count any arrival as success.
        /// </summary>
        public string InstanceName = "";
        public int TimesLeft;
        public long ActiveEndTime;
    }

    public class AdventureInfoReq
    {
    }

    public class AdventureInfoAck
    {
        public string AdventureName = "";
        public int Progress;
    }

    public class SFExpressInfoReq
    {
    }

    public class SFExpressInfoAck
    {
        public int ExpressCountLeft;
        public string CurrentRoute = "";
    }
}
