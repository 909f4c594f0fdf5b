/*
 * Drives one NGUI screen that holds several in-game activity panels behind a row of tabs, showing
 * only one panel at a time. Awake fills the fixed captions from the string table and routes every
 * button click to a handler. Outside code calls SwitchMode to pick a panel and the Update…Info
 * methods to refill that panel from GameClient.instance.playerContext. Clicks leave the class only
 * by raising C# events, which the owner subscribes to. Update runs per-mode timers for the
 * countdowns and the meal states, and ClearContext drops every subscriber and destroys the cloned
 * list items so the screen can be reused.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

/// <summary>
/// Overrides Update and ClearContext from UIControllerBase and calls the base version at the end of
/// each; it also relies on the base's ExcuteNextUpdate to put off grid layout.
/// </summary>
public class GameActivityUIController : UIControllerBase
{
    // 活动类型
    public enum ActivityType
    {
        /// <summary>
        /// Invalid is the starting value of CurrMode, so the first SwitchMode call with any real
        /// mode passes the equality guard and builds the view.
        /// </summary>
        Invalid = 0,
        Messhall = 1,               // 食堂
        AccumulatedRecharge = 2,    // 累计充值
        FirstRecharge = 3,          // 首充
        TimeLimitedGacha = 4,       // 限时抽卡
        /// <summary>
        /// ShowTimeLimitedGachaGet has no tab item and no branch in OnActivityTabItemClick; only
        /// ShowOneGet, ShowOneGetQuick and ShowTenGet switch to it to show the draw cut-scene.
        /// </summary>
        ShowTimeLimitedGachaGet = 5,// 限时抽卡获得卡片
        MonthVIP = 6,               // 月度会员
        BiaoJuProfit = 7,           // 镖局利润
        TreasureHunt = 8,           // 夺宝
        FightPowerGift = 9,         // 战力礼包
    }

    /// <summary>
    /// Set only by UpdateLunchState and UpdateSupperState. Arrive and Packed both leave the active
    /// eat button visible, while NonArrival and Eated show the disabled one.
    /// </summary>
    public enum MealState
    {
        NonArrival = 0,             // 未到时间
        Arrive = 1,                 // 到时间
        Eated = 2,                  // 已领取
        Packed = 3,                 // 已打包
    }

    /// <summary>
    /// Awake dereferences these bound widgets with no null check, so each one must be bound by the
    /// time Awake runs or Awake throws.
    /// </summary>
    [AutoBind]
    public GameObject Footer;
    [AutoBind]
    public GameObject Header;
    [AutoBind]
    public UIButton MainSceneButton;
    [AutoBind]
    public UILabel  GameActivityTitleLabel;

    /// <summary>
    /// Re-laid out through RepositionTabItemsGrid after tabs are shown or hidden with
    /// EnableTabButton.
    /// </summary>
    [AutoBind]
    public UIGrid TabItemsGrid;
    /// <summary>
    /// OnActivityTabItemClick matches the clicked object by reference against each of these eight
    /// tab items to work out which ActivityType to report.
    /// </summary>
    [AutoBind]
    public GameActivityTabItemController MesshallTabItem;
    [AutoBind]
    public GameActivityTabItemController AccumulatedRechargeTabItem;
    [AutoBind]
    public GameActivityTabItemController FirstRechargeTabItem;
    [AutoBind]
    public GameActivityTabItemController TimeLimitedGachaTabItem;
    [AutoBind]
    public GameActivityTabItemController MonthVIPTabItem;
    [AutoBind]
    public GameActivityTabItemController BiaoJuProfitTabItem;
    [AutoBind]
    public GameActivityTabItemController TreasureHuntTabItem;
    [AutoBind]
    public GameActivityTabItemController FightPowerGiftTabItem;

    [HideInInspector]
    public ActivityType CurrMode = ActivityType.Invalid;

    // 秒检查
    private float SecondCheckTimer = 0f;
    // 1分钟检查一次
    private float MinuteCheckTimer = 60.0f;

    // ------ biaojuprofit begin ------
    [AutoBind]
    public GameObject       BiaoJuProfitRoot;
    [AutoBind]
    public UIScrollView     BiaoJuProfitScrollView;
    [AutoBind]
    public GameActivityBiaoJuProfitItemController BiaoJuProfitItem;
    [AutoBind]
    public GameActivityBiaoJuProfitItemController BiaoJuProfitSpecialItem;
    /// <summary>
    /// Horizontal gap, in the parent's local units, added to the template's width between
    /// neighbouring profit columns.
    /// </summary>
    public int DistanceBetweenBiaoJuProfitItem;
    /// <summary>
    /// Holds the clones made by UpdateBiaoJuProfitInfo; the templates themselves are never in it.
    /// Both the rebuild and ClearContextForBiaoJuProfit destroy every entry and empty the list.
    /// </summary>
    private List<GameActivityBiaoJuProfitItemController> BiaoJuProfitItemList = new List<GameActivityBiaoJuProfitItemController>();
    /// <summary>
    /// UpdateBiaoJuProfitInfo passes the delegate held at build time to each item. Delegates are
    /// immutable, so a handler added after the build does not reach items that already exist until
    /// the list is rebuilt.
    /// </summary>
    [HideInInspector]
    public event System.Action<GameActivityBiaoJuProfitItemController>   EventOnBiaoJuProfitGetItemAction;
    // ------ biaojuprofit end ------

    // ------ fightpowergift begin ------
    [AutoBind]
    public GameObject       FightPowerGiftRoot;
    /// <summary>
    /// Prefab loaded from the project, not from the scene; UpdateFightPowerGiftInfo clones it once
    /// for each gift entry.
    /// </summary>
    [AutoBind("Assets/ArtistAssets/Prefabs/UI/FightPowerGiftInfoItemUIPrefab.prefab", BindRange.InProject)]
    [UnbindDependence]
    public GameObject       FightPowerGiftItemUIPrefaber;
    [AutoBind]
    public UIScrollView     FightPowerGiftInfoScrollView;
    /// <summary>
    /// Filled only while empty, so its size stays at the number of gift entries present on the
    /// first UpdateFightPowerGiftInfo call; later calls reuse these objects by index.
    /// </summary>
    private List<GameObject>        FightPowerGiftCache = new List<GameObject>();
    /// <summary>
    /// Re-raised from OnFightPowerGiftItemSpriteClick with the clicked drop item, which each cached
    /// gift item reports through EvntOnGiftItemSpriteClick.
    /// </summary>
    public event System.Action<CommonDropItemUIController>       EventOnFightPowerGiftItemSpriteClick;
    /// <summary>
    /// Re-raised from OnFightPowerGiftButtonClick with the int the gift item reports;
    /// UpdateFightPowerGiftInfo sets each item's Index from its config entry.
    /// </summary>
    public event System.Action<int>       EventOnFightPowerGiftButtonClick;
    // ------ fightpowergift end ------

    // ------ GameActivity - FirstRecharge begin ------
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot")]
    public GameObject       FirstRechargeRoot;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/BGRoot/LabelGiftValue")]
    public UILabel          labelGiftValue;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/Item1")]
    public GetItemUIItemController  giftItemController01;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/Item2")]
    public GetItemUIItemController  giftItemController02;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/Item3")]
    public GetItemUIItemController  giftItemController03;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/Item4")]
    public GetItemUIItemController  giftItemController04;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/BGRoot/MoneyLabel")]
    public UILabel          labelFirstRechargeCurrentGoldTitle;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/ValueLabelRoot/MoneyNumValueLabel")]
    public UILabel          labelFirstRechargeCurrentGoldNum;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/RechargeButton")]
    public UIButton         btnFirstRechargeGoToToRecharge;
    [AutoBind("Root/BodyRoot/Center/FirstRechargeRoot/RechargeButton/Label")]    
    public UILabel          labelFirstRechargeGoToRecharge;
    // ------ GameActivity - FirstRecharge end ------

    // ------ GameActivity - Messhall begin ------
    [AutoBind("Root/BodyRoot/Center/MesshallRoot")]
    public GameObject       MesshallRoot;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatButton1")]    
    public UIButton         eatButton1;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatButton1/Label")]
    public UILabel          eatButton1Label;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatDisableButton1")]    
    public UIButton         eatDisableButton1;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatDisableButton1/Label")]    
    public UILabel          eatDisableButton1Label;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatButton2")]    
    public UIButton         eatButton2;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatButton2/Label")]    
    public UILabel          eatButton2Label;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatDisableButton2")]    
    public UIButton         eatDisableButton2;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/EatButtonRoot/EatDisableButton2/Label")]    
    public UILabel          eatDisableButton2Label;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/InfoBGRoot/LabelInfo")]
    public UILabel          labelInfo;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/InfoBGRoot/MesshallRoot1/LabelLunch")]
    public UILabel          labelLunch;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/InfoBGRoot/MesshallRoot1/LabelLunchTime")]
    public UILabel          labelLunchTime;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/ValueLabelRoot/LunchStateLabel")]
    public UILabel          labelLunchState;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/InfoBGRoot/MesshallRoot2/LabelSupper")]
    public UILabel          labelSuppper;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/InfoBGRoot/MesshallRoot2/LabelSupperTime")]
    public UILabel          labelSupperTime;
    [AutoBind("Root/BodyRoot/Center/MesshallRoot/ValueLabelRoot/SupperStateLabel")]
    public UILabel          labelSupperState;

    /// <summary>
    /// Refreshed once a second while in Messhall mode, and by UpdateMesshallInfo; it keeps its last
    /// value after leaving the mode or after ClearContext.
    /// </summary>
    public MealState LunchState { get; private set; }
    public MealState SupperState { get; private set; }
    // ------ GameActivity - Messhall end ------

    // ------ GameActivity - MonthVIP begin ------
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot")]
    public GameObject   MonthVIPRoot;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/Slogan/LabelSlogan")]
    public UILabel      labelMCSlogan;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/Slogan/LabelTotalValueTitle")]
    public UILabel      labelMCTotalValueTitle;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/ShopButton")]
    public UIButton     btnMCGoToBuy;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/ShopButton/Label")]
    public UILabel      labelMCGoToBuy;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/GetButton")]
    public UIButton     btnMCGetBonus;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/GetButton/Label")]
    public UILabel      labelMCGetBonus;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/AlreadyGotButton")]
    public UIButton     btnMCAlreadyGotBonus;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/AlreadyGotButton/Label")]
    public UILabel      labelMCAlreadyGotBonus;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/BoardRoot/LabelDailyBonus")]
    public UILabel      labelMCDailyBonus;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/AvailableDays/LabelAvailableDaysTitle")]
    public UILabel      labelMCAvailableDaysTitle;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/AvailableDays/LabelAvailableDays")]
    public UILabel      labelMCAvailableDays;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/ValueLabelRoot/LabelCurrGoldTitle")]
    public UILabel      labelMCCurrGoldTitle;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/ValueLabelRoot/LabelCurrGoldValue")]
    public UILabel      labelMCCurrGold;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/Item1")]
    public GetItemUIItemController  MCBonusItem01;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/Item2")]
    public GetItemUIItemController  MCBonusItem02;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/Item3")]
    public GetItemUIItemController  MCBonusItem03;
    [AutoBind("Root/BodyRoot/Center/MonthCardRoot/Item4")]
    public GetItemUIItemController  MCBonusItem04;
    // ------ GameActivity - MonthVIP end ------

    // ------ GameActivity - Recharge begin ------
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot")]
    public GameObject   AccumulatedRechargeRoot;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/GoToRechargeButton")]
    public UIButton     btnGoToRecharge;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/GoToRechargeButton/Label")]
    public UILabel      labelGoToRecharge;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/BGRoot/LabelTimeCountDownTitle")]
    public UILabel      labelTimeCountDownTitle;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/BGRoot/LabelDay")]
    public UILabel      labelDay;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/ValueLabelRoot/CountdownLabel")]
    public UILabel      labelTimeCountDown;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/BGRoot/LabelAccumulatedTitle")]
    public UILabel      labelAccumulatedTitle;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/ValueLabelRoot/AccumulatedRechargeLabel")]
    public UILabel      labelAccumulatedValue;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/BGRoot/LabelHint")]
    public UILabel      labelActiveHint;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/LibaoRoot1")]
    public RechargeBonusItemController rechargeBonusItemCtrl01;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/LibaoRoot2")]
    public RechargeBonusItemController rechargeBonusItemCtrl02;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/LibaoRoot3")]
    public RechargeBonusItemController rechargeBonusItemCtrl03;
    [AutoBind("Root/BodyRoot/Center/AccumulatedRechargeRoot/LibaoRoot4")]
    public RechargeBonusItemController rechargeBonusItemCtrl04;
    // ------ GameActivity - Recharge end ------

    // ------ GameActivity - TimeLimitedGacha begin ------
    //限时抽卡说明
    [AutoBind]
    public GameObject       TimeLimitedGachaInfoRoot;
    [AutoBind]
    public UILabel          TLGInfoTitleLabel;
    [AutoBind]
    public UIButton         TLGInfoCloseButton;
    //限时抽卡
    [AutoBind]
    public GameObject       TimeLimitedGachaRoot;
    /// <summary>
    /// Parent of the card sprites; children are added in UpdateTimeLimitedGachaState, and its
    /// UICenterOnChild drives the looping in OnCardListSpringFinished.
    /// </summary>
    [AutoBind]
    public UIGrid           TLGCardListGrid;
    /// <summary>
    /// Template for every card sprite. It is active only while clones are made, and
    /// OnCardListSpringFinished also treats it as a centred position to jump away from.
    /// </summary>
    [AutoBind]
    public UISprite         TLGCardSpriteSource;
    [AutoBind]
    public UILabel          TLGCountDownTitleLabel;
    [AutoBind]
    public UILabel          TLGTimeCountDownLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/BGRoot/LabelActivityTime")]
    public UILabel          TLGAcitivityTimeTitleLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ValueLabelRoot/StartTimeLabel")]
    public UILabel          TLGStartTimelabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ValueLabelRoot/EndTimeLabel")]
    public UILabel          TLGEndTimeLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/BGRoot/LabelTo")]
    public UILabel          TLGToLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/BGRoot/LabelPreview")]
    public UILabel          TLGPreviewLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ScoreRankScrollViewRoot/BGRoot/LabelScoreRank")]
    public UILabel          TLGScoreRankLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ScoreRankScrollViewRoot/RankListScrollView/Grid")]
    public UIGrid           TLGRankListGrid;
    /// <summary>
    /// Template for rank rows, switched on only while UpdateTimeLimitedGachaState clones it,
    /// including the blank padding rows.
    /// </summary>
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ScoreRankScrollViewRoot/RankListScrollView/Grid/ScoreRankItemSource")]
    public GameActivityScoreRankItemController    TLGRankItemSource;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/RankRewardScrollViewRoot/BGRoot/LabelRankReward")]
    public UILabel          TLGRankRewardTitleLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/RankRewardScrollViewRoot/ScrollView/RewardInfoLabel")]
    public UILabel          TLGRankRewardInfoLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/BGRoot/LabelPossibility")]
    public UILabel          TLGPossibilityLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/BGRoot/LabelTimeLimitedGacha")]
    public UILabel          TLGSRLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/GachaButton")]
    public UISprite         TLGSRGachaButton;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/GachaButton/Label")]
    public UILabel          TLGSRGachaLabel;    
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/CountDownRoot")]
    public GameObject       TLGSRGachaCountDownRoot;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/CountDownRoot/FreeGachaCountDownLabel")]
    public UILabel          TLGSRGachaCountDownTimeLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/CountDownRoot/FreeLabel")]
    public UILabel          TLGFreeSRGachaAfterLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/FreeLabel")]
    public UILabel          TLGFreeSRGachaThisTimeLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/PriceRoot")]
    public GameObject       TLGSRGachaPriceRoot;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/GachaRoot/PriceRoot/LabelPrice")]
    public UILabel          TLGSRGachaPriceLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/PlayerRankRoot/Label")]
    public UILabel          TLGMyRankTitleLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/PlayerRankRoot/RankNumLabel")]
    public UILabel          TLGMyRankLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/PlayerScoreRoot/Label")]
    public UILabel          TLGMyScoreTitleLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/PlayerScoreRoot/ScoreValueLabel")]
    public UILabel          TLGMyScoreLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/BGRoot/MoneyLabel")]
    public UILabel          TLGCurrentGoldTitleLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ValueLabelRoot/MoneyNumValueLabel")]
    public UILabel          TLGCurrentGoldNumLabel;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/InfoButton")]
    public UISprite         TLGInfoButton;
    /// <summary>
    /// The three score boxes get indices 0 to 2 in Awake and are filled by position from
    /// TimeLimitedGachaScoreRewardList in UpdateTimeLimitedGachaState.
    /// </summary>
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ScoreProgressRoot/ItemBox1")]
    public PveInstanceLevelsBoxItemController  TLGBonusBoxCtrl01;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ScoreProgressRoot/ItemBox2")]
    public PveInstanceLevelsBoxItemController  TLGBonusBoxCtrl02;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ScoreProgressRoot/ItemBox3")]
    public PveInstanceLevelsBoxItemController  TLGBonusBoxCtrl03;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/ScoreProgressRoot/ScoreProgressBar")]
    public UIProgressBar    TLGScoreProgressBar;
    //限时抽卡鑑定动画
    [AutoBind]
    public GameObject       TLGGachaCutSceneRoot;
    //限时抽卡兑换
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg")]
    public GameObject       SRGachaDlg;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/LabelTitle")]
    public UILabel          labelSuperRareGachaDlgTitle;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/LabelSRGachaHint")]
    public UILabel          labelSuperRareGachaHint;
    /// <summary>
    /// This field and labelSuperRareGachaFreeGacha bind the same path, so both name one label:
    /// Awake sets its text through this field and OnTimeLimitedGachaButtonClick toggles it through
    /// the other.
    /// </summary>
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/LabelFreeGacha")]
    public UILabel          labelFreeThisTime;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/LabelCost01")]
    public UILabel          labelSuperRareGachaOneGetCost;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/LabelCost02")]
    public UILabel          labelSuperRareGachaTenGetCost;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/LabelFreeGacha")]
    public UILabel          labelSuperRareGachaFreeGacha;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/IconGold01")]    
    public UISprite         iconSuperRareGachaCostIconGold;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/FrameRoot/IconNeedItem")]
    public UISprite         iconSuperRareGachaCostIconNeedItem;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/1GachaButton")]
    public UIButton         btnSuperRareGachaOneGet;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/1GachaButton/Label")]
    public UILabel          labelSuperRareGachaOneGet;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/10GachaButton")]
    public UIButton         btnSuperRareGachaTenGet;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/10GachaButton/Label")]
    public UILabel          labelSuperRareGachaTenGet;
    [AutoBind("Root/BodyRoot/Center/TimeLimitedGachaBaseRoot/TimeLimitedGachaRoot/SuperRareGachaDlg/CloseButton")]
    public UIButton         btnSuperRareGachaClose;
    //鉴定动画ui的预设
    [AutoBind("Assets/ArtistAssets/Prefabs/UI/GachaCutSceneUIPrefab.prefab", BindRange.InProject)]
    [UnbindDependence]
    public GameObject       GachaCutSceneUIPrefab;
    /// <summary>
    /// Null until CutSceneCtrl first creates it; ClearContextForTimeLimitedGacha checks for null
    /// before clearing it and keeps the instance.
    /// </summary>
    private MallUICutSceneController mCutSceneCtrl;

    // ------ GameActivity - TimeLimitedGacha end ------

    [AutoBind("Root/BodyRoot/Center/TreasureHuntRoot")]
    public GameActivityTresureHuntUIController TreasureHuntRoot;

    /// <summary>
    /// Parallel to cardInfoList: entry i of each describes the same card. With two or more cards,
    /// both lists end with copies of their first two entries.
    /// </summary>
    private List<UISprite> cardSpriteList = new List<UISprite>();
    /// <summary>
    /// Not emptied by ClearContextForTimeLimitedGacha; UpdateTimeLimitedGachaState clears it
    /// together with cardSpriteList before rebuilding.
    /// </summary>
    private List<ConfCardInfo> cardInfoList = new List<ConfCardInfo>();

    /// <summary>
    /// Holds real rank rows followed by any transparent padding rows; rows are detached and
    /// destroyed before each rebuild and on clear.
    /// </summary>
    private List<GameActivityScoreRankItemController> rankItemList = new List<GameActivityScoreRankItemController>();

    // ------ GameActivity - Events ------
    public event System.Action EventOnButtonMainSceneClick;
    /// <summary>
    /// Tab clicks only raise this event. This class never calls SwitchMode on a click, so the
    /// visible panel changes only if a subscriber does.
    /// </summary>
    public event System.Action<ActivityType> EventOnActivityTabItemClick;
    /// <summary>
    /// Raised by the accumulated-recharge, first-recharge and month-card shop buttons alike, since
    /// Awake routes all three to OnGoToRechargeButtonClick.
    /// </summary>
    public event System.Action EventOnButtonGoToRechargeClick;  //活动点充值跳转充值界面
    public event System.Action EventOnFirstRechargeGoToRechargeClick;  //首充礼包充值跳转充值界面
    public event System.Action<int> EventOnFirstRechargeBonusItemClick;   //首充礼包大图的点击响应
    // ------ Messhall begin ------
    public event System.Action EventOnButtonHaveLunchClick;
    public event System.Action EventOnButtonHaveSupperClick;
    // ------ Messhall end ------
    public event System.Action EventOnMonthVIPGetBonus;
    // ------ TimeLimitedGacha begin ------
    [HideInInspector]
    public event System.Action EventOnSuperRareGachaOneGetButtonClick;
    [HideInInspector]
    public event System.Action EventOnSuperRareGachaTenGetButtonClick;
    [HideInInspector]
    public event System.Action EventOnOneGetAgainButtonClick;
    [HideInInspector]
    public event System.Action EventOnGachaGetConfirmClick;
    [HideInInspector]
    public event System.Action<ConfCardInfo> EventOnSuperCardSpriteClick;
    // ------ TimeLimitedGacha end ------

    void Awake()
    {
        // Init
        MesshallTabItem.TabText = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Messhall", "").Value;
        // Like every caption set in Awake, the tab texts are read from the string table once;
        // later refresh methods do not touch them.
        AccumulatedRechargeTabItem.TabText = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_DurationRecharge", "").Value;
        FirstRechargeTabItem.TabText = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_FirstRecharge", "").Value;
        TimeLimitedGachaTabItem.TabText = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TimeLimitedRecruit", "").Value;
        MonthVIPTabItem.TabText =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MonthCard", "").Value;
        BiaoJuProfitTabItem.TabText =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_BiaoJuProfit", "").Value;
        TreasureHuntTabItem.TabText =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TreasureHunt", "").Value;
        FightPowerGiftTabItem.TabText =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_FightPowerGift", "").Value;


        // ------ Messhall begin ------
        eatButton1Label.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_HaveMeal", "").Value;
        // All four meal buttons, enabled and disabled, show the same caption; only which one is
        // active changes.
        eatDisableButton1Label.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_HaveMeal", "").Value;
        eatButton2Label.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_HaveMeal", "").Value;
        eatDisableButton2Label.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_HaveMeal", "").Value;
        // ------ Messhall end ------

        // ------ Recharge begin ------
        labelGoToRecharge.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_GoToRecharge", "").Value;
        labelTimeCountDownTitle.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_EventCountDown", "").Value;
        // Fixed unit caption next to the day count that UpdateRechargeInfo writes into
        // labelTimeCountDown.
        labelDay.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("Day", "").Value;
        labelAccumulatedTitle.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AccumulatedRecharge", "").Value;
        labelActiveHint.text =     
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_EventHint", "").Value;
        // ------ Recharge end ------

        // ------ firstrecharge begin ------
        labelFirstRechargeCurrentGoldTitle.text = 
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_CurrentGoldMoney", "").Value;
        labelFirstRechargeGoToRecharge.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_GoToRecharge", "").Value;
        // ------ firstrecharge end ------

        // ------ TimeLimitedGacha begin ------
        TLGCountDownTitleLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_EventCountDown", "").Value;
        TLGAcitivityTimeTitleLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_ActivityTime", "").Value;
        TLGToLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_To", "").Value;
        TLGPreviewLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_SRPreview", "").Value;
        TLGScoreRankLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_ScoreRank", "").Value;
        TLGRankRewardTitleLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_RankReward", "").Value;
        TLGPossibilityLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_PossibilityGet", "").Value;
        TLGSRLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TimeLimitedSR", "").Value;
        TLGSRGachaLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Recruit", "").Value;
        TLGFreeSRGachaAfterLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_FreeGachaAfter", "").Value;
        TLGFreeSRGachaThisTimeLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_FreeThisTime", "").Value;
        TLGMyRankTitleLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MyRank", "").Value;
        TLGMyScoreTitleLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MyScore", "").Value;
        TLGCurrentGoldTitleLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_CurrentGoldMoney", "").Value;

        // Each score box shows the same unit caption beside its threshold number.
        TLGBonusBoxCtrl01.SetNumUnit(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Score", "").Value);
        TLGBonusBoxCtrl02.SetNumUnit(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Score", "").Value);
        TLGBonusBoxCtrl03.SetNumUnit(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Score", "").Value);

        TLGInfoTitleLabel.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TLGSRInfo", "").Value;
        labelSuperRareGachaDlgTitle.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_Title", "").Value;
        labelFreeThisTime.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_FreeThisTime", "").Value;
        labelSuperRareGachaOneGet.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_OneGet", "").Value;
        labelSuperRareGachaTenGet.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TenGet", "").Value;
        // ------ TimeLimitedGacha end ------

        // ------ MonthVIP begin ------
        labelMCTotalValueTitle.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCTotalValue", "").Value;
        labelMCGoToBuy.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCGoBuy", "").Value;
        labelMCDailyBonus.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_DailyBonus", "").Value;
        labelMCAvailableDaysTitle.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_AvailableDays", "").Value;
        labelMCGetBonus.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("MailDetailUI_GetAward", "").Value;
        labelMCAlreadyGotBonus.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("MailDetailUI_GotAward", "").Value;
        labelMCCurrGoldTitle.text =
            LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_CurrentGoldMoney", "").Value;
        // ------ MonthVIP end ------

        labelLunchTime.text = string.Format("{0}:00-{1}:00",
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallLunchStartTime).Value,
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallLunchEndTime).Value);
        // Lunch and supper ranges are printed as whole hours, e.g. start 11 and end 13 give
        // "11:00-13:00". UpdateLunchState and UpdateSupperState compare the same constants with
        // CurrentServerTime.Hour.
        labelSupperTime.text = string.Format("{0}:00-{1}:00",
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallSupperStartTime).Value,
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallSupperEndTime).Value);

        // Register events
        UIEventListener.Get(MainSceneButton.gameObject).onClick += OnMainSceneButtonClick;

        // ------ Messhall begin ------
        UIEventListener.Get(eatButton1.gameObject).onClick += OnHaveMealButtonClick;
        // The disabled-looking buttons are wired too, so a click on them still reaches
        // OnHaveMealButtonClick and raises the lunch or supper event; the subscriber decides what
        // to do with it.
        UIEventListener.Get(eatDisableButton1.gameObject).onClick += OnHaveMealButtonClick;
        UIEventListener.Get(eatButton2.gameObject).onClick += OnHaveMealButtonClick;
        UIEventListener.Get(eatDisableButton2.gameObject).onClick += OnHaveMealButtonClick;
        // ------ Messhall end ------

        UIEventListener.Get(MesshallTabItem.gameObject).onClick += OnActivityTabItemClick;
        // All eight tabs share one handler, which tells them apart by comparing the clicked object
        // with each tab item.
        UIEventListener.Get(AccumulatedRechargeTabItem.gameObject).onClick += OnActivityTabItemClick;        
        UIEventListener.Get(FirstRechargeTabItem.gameObject).onClick += OnActivityTabItemClick;
        UIEventListener.Get(TimeLimitedGachaTabItem.gameObject).onClick += OnActivityTabItemClick;
        UIEventListener.Get(MonthVIPTabItem.gameObject).onClick += OnActivityTabItemClick;
        UIEventListener.Get(BiaoJuProfitTabItem.gameObject).onClick += OnActivityTabItemClick;
        UIEventListener.Get(TreasureHuntTabItem.gameObject).onClick += OnActivityTabItemClick;
        UIEventListener.Get(FightPowerGiftTabItem.gameObject).onClick += OnActivityTabItemClick;

        // Recharge buttons from two panels, and the month-card shop button below, all end in the
        // single EventOnButtonGoToRechargeClick.
        UIEventListener.Get(btnGoToRecharge.gameObject).onClick += OnGoToRechargeButtonClick;
        UIEventListener.Get(btnFirstRechargeGoToToRecharge.gameObject).onClick += OnGoToRechargeButtonClick;
        // ------ firstrecharge begin ------
        UIEventListener.Get(giftItemController01.gameObject).onClick += OnFirstRechargeBonusItemClick;
        // The four first-recharge items share one handler that turns the clicked object into an
        // index from 0 to 3.
        UIEventListener.Get(giftItemController02.gameObject).onClick += OnFirstRechargeBonusItemClick;
        UIEventListener.Get(giftItemController03.gameObject).onClick += OnFirstRechargeBonusItemClick;
        UIEventListener.Get(giftItemController04.gameObject).onClick += OnFirstRechargeBonusItemClick;
        // ------ firstrecharge end ------

        // ------ TimeLimitedGacha begin ------
        UIEventListener.Get(TLGSRGachaButton.gameObject).onClick += OnTimeLimitedGachaButtonClick;
        // The info button and its close button only show and hide TimeLimitedGachaInfoRoot; no
        // event is raised.
        UIEventListener.Get(TLGInfoButton.gameObject).onClick += OnTimeLimitedGachaInfoButtonClick;
        UIEventListener.Get(TLGInfoCloseButton.gameObject).onClick += OnTimeLimitedGachaInfoCloseClick;
        // ------ TimeLimitedGacha end ------

        // ------ MonthVIP begin ------
        UIEventListener.Get(btnMCGoToBuy.gameObject).onClick += OnGoToRechargeButtonClick;
        // Both the get and the already-got buttons raise EventOnMonthVIPGetBonus;
        // UpdateMonthVIPInfo keeps exactly one of them visible.
        UIEventListener.Get(btnMCGetBonus.gameObject).onClick += OnMonthVIPGetBonusButtonClick;
        UIEventListener.Get(btnMCAlreadyGotBonus.gameObject).onClick += OnMonthVIPGetBonusButtonClick;
        // ------ MonthVIP end ------

        UIEventListener.Get(btnSuperRareGachaOneGet.gameObject).onClick += OnSuperRareGachaOneGetButtonClick;
        UIEventListener.Get(btnSuperRareGachaTenGet.gameObject).onClick += OnSuperRareGachaTenGetButtonClick;
        UIEventListener.Get(btnSuperRareGachaClose.gameObject).onClick += OnSuperRareGachaCloseButtonClick;

        // The card grid must carry a UICenterOnChild, as the result is used without a check. Its
        // onFinished callback fires after each centring move and lets OnCardListSpringFinished
        // wrap the list.
        UICenterOnChild cc = TLGCardListGrid.gameObject.GetComponent<UICenterOnChild>();
        cc.onFinished += OnCardListSpringFinished;

        // Init
        rechargeBonusItemCtrl01.BoxIndex = 0;
        // The four recharge boxes get fixed positions 0 to 3 once, before any refresh or callback
        // registration.
        rechargeBonusItemCtrl02.BoxIndex = 1;
        rechargeBonusItemCtrl03.BoxIndex = 2;
        rechargeBonusItemCtrl04.BoxIndex = 3;

        // Box indices 0 to 2 line up with the order in which UpdateTimeLimitedGachaState fills
        // boxItem from the score reward list.
        TLGBonusBoxCtrl01.SetBoxIndex(0);
        TLGBonusBoxCtrl02.SetBoxIndex(1);
        TLGBonusBoxCtrl03.SetBoxIndex(2);
    }

    /// <summary>
    /// Hides every panel root and clears every tab's selection, then shows the root, selects the
    /// tab and sets the title for the requested mode.
    /// </summary>
    public void SwitchMode(ActivityType mode)
    {
        // A call with the current mode does nothing, so the panel, title and selection are left as
        // they are. The cut-scene methods rely on this guard being passed: after
        // ShowTimeLimitedGachaGet, SwitchMode(TimeLimitedGacha) runs in full again.
        if (mode == CurrMode)
            return;

        CurrMode = mode;
        // Header and footer are turned back on for each mode change, so only the
        // ShowTimeLimitedGachaGet case has to hide them again.
        NGUITools.SetActive(Footer, true);
        NGUITools.SetActive(Header, true);

        // Every root is hidden and every tab deselected before the switch, so a new activity needs
        // a line in both of these blocks as well as its own case.
        NGUITools.SetActive(TLGGachaCutSceneRoot, false);
        NGUITools.SetActive(MesshallRoot, false);
        NGUITools.SetActive(AccumulatedRechargeRoot, false);
        NGUITools.SetActive(FirstRechargeRoot, false);
        NGUITools.SetActive(TimeLimitedGachaRoot, false);
        NGUITools.SetActive(MonthVIPRoot, false);
        NGUITools.SetActive(BiaoJuProfitRoot, false);
        NGUITools.SetActive(TreasureHuntRoot.gameObject, false);
        NGUITools.SetActive(FightPowerGiftRoot, false);
        

        MesshallTabItem.IsSelected = false;
        AccumulatedRechargeTabItem.IsSelected = false;
        FirstRechargeTabItem.IsSelected = false;
        TimeLimitedGachaTabItem.IsSelected = false;
        MonthVIPTabItem.IsSelected = false;
        BiaoJuProfitTabItem.IsSelected = false;
        TreasureHuntTabItem.IsSelected = false;
        FightPowerGiftTabItem.IsSelected = false;

        switch(mode)
        {
            case ActivityType.Messhall:
                {
                    
                    // Inside each case the comparison with mode is true, so the root is shown and
                    // the tab is selected.
                    NGUITools.SetActive(MesshallRoot, mode == ActivityType.Messhall);
                    MesshallTabItem.IsSelected = mode == ActivityType.Messhall;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Messhall", "").Value;
                    break;
                }
            case ActivityType.AccumulatedRecharge:
                {
                    NGUITools.SetActive(AccumulatedRechargeRoot, mode == ActivityType.AccumulatedRecharge);
                    AccumulatedRechargeTabItem.IsSelected = mode == ActivityType.AccumulatedRecharge;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_DurationTitle", "").Value;
                    break;
                }
            case ActivityType.FirstRecharge:
                {

                    NGUITools.SetActive(FirstRechargeRoot, mode == ActivityType.FirstRecharge);
                    FirstRechargeTabItem.IsSelected = mode == ActivityType.FirstRecharge;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_FirstRecharge", "").Value;
                    break;
                }
            case ActivityType.TimeLimitedGacha:
                {
                    NGUITools.SetActive(TimeLimitedGachaRoot, mode == ActivityType.TimeLimitedGacha, false);
                    TimeLimitedGachaTabItem.IsSelected = mode == ActivityType.TimeLimitedGacha;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TimeLimitedRecruitTitle", "").Value;
                    break;
                }
            // Closes the draw dialog, hides header, footer and the gacha panel, and shows only the
            // cut-scene root. No tab is selected and the title keeps its previous text.
            case ActivityType.ShowTimeLimitedGachaGet:
                {
                    ShowSuperRareGachaDlg(false);
                    NGUITools.SetActive(Footer, false);
                    NGUITools.SetActive(Header, false);
                    NGUITools.SetActive(TimeLimitedGachaRoot, false);
                    NGUITools.SetActive(TLGGachaCutSceneRoot.gameObject, true, false);
                    break;
                }
            case ActivityType.MonthVIP:
                {
                    NGUITools.SetActive(MonthVIPRoot, mode == ActivityType.MonthVIP, false);
                    MonthVIPTabItem.IsSelected = mode == ActivityType.MonthVIP;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MonthCard", "").Value;
                    break;
                }
            case ActivityType.BiaoJuProfit:
                {
                    NGUITools.SetActive(BiaoJuProfitRoot, mode == ActivityType.BiaoJuProfit);
                    BiaoJuProfitTabItem.IsSelected = mode == ActivityType.BiaoJuProfit;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_BiaoJuProfit", "").Value;
                    break;
                }
            case ActivityType.TreasureHunt:
                {
                    NGUITools.SetActive(TreasureHuntRoot.gameObject, mode == ActivityType.TreasureHunt);
                    TreasureHuntTabItem.IsSelected = mode == ActivityType.TreasureHunt;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TreasureHunt", "").Value;
                    break;
                }
            case ActivityType.FightPowerGift:
                {
                    NGUITools.SetActive(FightPowerGiftRoot, mode == ActivityType.FightPowerGift);
                    FightPowerGiftTabItem.IsSelected = mode == ActivityType.FightPowerGift;
                    GameActivityTitleLabel.text =
                        LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_FightPowerGift", "GameActivityUI_FightPowerGift").Value;
                    break;
                }
        }
    }

    /// <summary>
    /// Shows or hides one tab item. Messhall has an empty case, so its tab is never toggled here;
    /// Invalid and ShowTimeLimitedGachaGet fall to default and do nothing.
    /// </summary>
    public void EnableTabButton(ActivityType type, bool isEnable)
    {
        switch (type)
        {
            case ActivityType.Messhall:
                break;
            case ActivityType.AccumulatedRecharge:
                NGUITools.SetActive(AccumulatedRechargeTabItem.gameObject, isEnable);
                break;
            case ActivityType.FirstRecharge:
                NGUITools.SetActive(FirstRechargeTabItem.gameObject, isEnable);
                break;
            case ActivityType.TimeLimitedGacha:
                NGUITools.SetActive(TimeLimitedGachaTabItem.gameObject, isEnable);
                break;
            case ActivityType.MonthVIP:
                NGUITools.SetActive(MonthVIPTabItem.gameObject, isEnable);
                break;
            case ActivityType.BiaoJuProfit:
                NGUITools.SetActive(BiaoJuProfitTabItem.gameObject, isEnable);
                break;
            case ActivityType.TreasureHunt:
                NGUITools.SetActive(TreasureHuntTabItem.gameObject, isEnable);
                break;
            case ActivityType.FightPowerGift:
                NGUITools.SetActive(FightPowerGiftTabItem.gameObject, isEnable);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Call after EnableTabButton so the grid lays out only the tabs left visible. The Reposition
    /// call is handed to ExcuteNextUpdate rather than run here.
    /// </summary>
    public void RepositionTabItemsGrid()
    {
        // DO NOT Call Reposition immediately, because the gameObject is disabled/enabled

        ExcuteNextUpdate(() =>
        {
            TabItemsGrid.Reposition();
        }, 3);
    }

    /// <summary>
    /// Each tab's new marker comes from a PlayerContext predicate, except the time-limited gacha
    /// tab, which uses the count of free draws left.
    /// </summary>
    public void UpdateNewEventTag()
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        MesshallTabItem.ShowNewEventTag(ctx.HasNewTag_Messhall());
        AccumulatedRechargeTabItem.ShowNewEventTag(ctx.HasNewTag_TotalRecharge());
        // The first-recharge tab never shows a new marker.
        FirstRechargeTabItem.ShowNewEventTag(false);
        TimeLimitedGachaTabItem.ShowNewEventTag(ctx.TimeLimitedGachaCountLeft > 0);
        MonthVIPTabItem.ShowNewEventTag(ctx.HasNewTag_MonthVIP());
        BiaoJuProfitTabItem.ShowNewEventTag(ctx.HasNewTag_BiaoJuProfit());
        TreasureHuntTabItem.ShowNewEventTag(ctx.HasNewTag_TresureHunt());
        FightPowerGiftTabItem.ShowNewEventTag(ctx.HasNewTag_FightPowerGift());
    }

    /// <summary>
    /// Runs per frame but only does work for Messhall, TimeLimitedGacha and TreasureHunt;
    /// base.Update is called last in every mode.
    /// </summary>
    protected override void Update()
    {
        // Both timers grow by the frame time in every mode, even when the current mode does not
        // use them. MinuteCheckTimer starts at 60, so the first TimeLimitedGacha frame already
        // runs the free-draw check. Intervals are subtracted rather than reset so the leftover
        // carries over: with 0.3 s frames, the fourth frame reaches 1.2 and leaves 0.2.
        SecondCheckTimer += Time.deltaTime;
        MinuteCheckTimer += Time.deltaTime;
        PlayerContext ctx = GameClient.instance.playerContext;
        switch (CurrMode)
        {
            case ActivityType.Messhall:
                // Meal states are recomputed once a second so the buttons flip as the server hour
                // crosses a start or end hour.
                if (SecondCheckTimer > 1f)
                {
                    UpdateLunchState();
                    UpdateSupperState();

                    SecondCheckTimer -= 1f;
                }
                break;

            //限时抽卡
            case ActivityType.TimeLimitedGacha:
                // 没0.5秒检查一次限时抽卡倒计时
                if (SecondCheckTimer > 0.5f)
                {
                    // The end time is kept as ticks, so a DateTime is rebuilt from it to compare
                    // with the server clock.
                    DateTime actTime = new DateTime(ctx.TimeLimitedGachaEndTime);
                    if (actTime.CompareTo(ctx.CurrentServerTime) > 0)
                    {
                        TimeSpan deltaTime = actTime.Subtract(ctx.CurrentServerTime);
                        // Whole hours come from TotalHours, so a span over a day keeps counting
                        // hours: 1 day 2 h 3 min 4 s shows as "26:03:04".
                        TLGTimeCountDownLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}"
                        , (int)deltaTime.TotalHours, deltaTime.Minutes, deltaTime.Seconds);
                        SecondCheckTimer -= 0.5f;
                    }
                    else
                    {
                        TLGTimeCountDownLabel.text = "00:00:00";
                    }
                    
                }

                // 没分钟检查一下限时抽卡是否有免费次数
                if (MinuteCheckTimer > 60.0f)
                {
                    // The next free time is also kept as ticks; once the server clock reaches it,
                    // the block below runs.
                    DateTime availableTime = new DateTime(ctx.TimeLimitedGachaNextFreeCountAddTime);
                    if (ctx.CurrentServerTime >= availableTime)
                    {
                        // Adds a free draw on the client as soon as the next free time is reached,
                        // without waiting for the server. The next free time is then unknown until the
                        // server's reply gives it, so no further draw is added. The button is then
                        // redrawn to show the free state.
                        ctx.TimeLimitedGachaCountLeft++;
                        // DateTime.MaxValue is the marker for no known next time;
                        // UpdateSRGachaButtonState hides the countdown when it sees this value.
                        ctx.TimeLimitedGachaNextFreeCountAddTime = DateTime.MaxValue.Ticks;
                        UpdateSRGachaButtonState();                        
                    }
                    else
                    {
                        // Shows hours and minutes only, refreshed once a minute: 90 minutes left
                        // gives "01:30".
                        TimeSpan deltaTime = availableTime.Subtract(ctx.CurrentServerTime);
                        TLGSRGachaCountDownTimeLabel.text = string.Format("{0:D2}:{1:D2}"
                            , (int)deltaTime.TotalHours, deltaTime.Minutes);
                    }
                    MinuteCheckTimer -= 60.0f;
                }
                break;
            case ActivityType.TreasureHunt:
                {
                    // Refreshes the treasure hunt countdown once a second from the shared end time
                    // in treasureHuntContext.
                    if (SecondCheckTimer > 1f)
                    {
                        string timeCountDown = GetTreasureHuntTimeCountDown(ctx.treasureHuntContext.EndTime);
                        TreasureHuntRoot.SetCountDown(timeCountDown);
                        SecondCheckTimer -= 1f;
                    }
                }
                break;
            default:
                {
                    break;
                }
        }
        base.Update();
    }
    public void OnMainSceneButtonClick(GameObject _obj)
    {
        // Every click handler below follows this pattern: with no subscriber the click is dropped
        // silently.
        if (EventOnButtonMainSceneClick != null)
        {
            EventOnButtonMainSceneClick.Invoke();
        }
    }

    /// <summary>
    /// Returns before matching when nobody listens; an object that is not one of the eight tabs
    /// raises nothing.
    /// </summary>
    public void OnActivityTabItemClick(GameObject _tabItem)
    {
        if (EventOnActivityTabItemClick == null)
            return;

        if (_tabItem == MesshallTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.Messhall);
        }
        else if (_tabItem == AccumulatedRechargeTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.AccumulatedRecharge);
        }
        else if (_tabItem == FirstRechargeTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.FirstRecharge);
        }
        else if (_tabItem == TimeLimitedGachaTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.TimeLimitedGacha);
        }
        else if (_tabItem == MonthVIPTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.MonthVIP);
        }
        else if (_tabItem == BiaoJuProfitTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.BiaoJuProfit);
        }
        else if (_tabItem == TreasureHuntTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.TreasureHunt);
        }
        else if (_tabItem == FightPowerGiftTabItem.gameObject)
        {
            EventOnActivityTabItemClick.Invoke(ActivityType.FightPowerGift);
        }
    }

    /// <summary>
    /// Drops every external subscriber and per-tab state so the controller can be reused.
    /// </summary>
    public override void ClearContext()
    {
        // ------ Messhall ------
        ClearContextForMesshall();

        // ------ TimeLimitedGacha ------
        ClearContextForTimeLimitedGacha();

        // ------ Recharge ------
        EventOnButtonGoToRechargeClick = null;
        // The per-activity helpers run first, then the events owned directly by this class are
        // cleared, and the base class is cleared last.
        EventOnFirstRechargeGoToRechargeClick = null;
        EventOnFirstRechargeBonusItemClick = null;
        ClearContextForRecharge();

        // -------- MonthVIP --------
        EventOnMonthVIPGetBonus = null;

        // -------- BiaoJuProfit --------
        ClearContextForBiaoJuProfit();

        // FightPowerGiftCache is not emptied here; its items stay for reuse and are cleared one by
        // one in UpdateFightPowerGiftInfo.
        EventOnFightPowerGiftButtonClick = null;
        EventOnFightPowerGiftItemSpriteClick = null;

        // The treasure hunt panel is its own controller and clears its own state.
        TreasureHuntRoot.ClearContext();

        EventOnButtonMainSceneClick = null;
        EventOnActivityTabItemClick = null;

        base.ClearContext();
    }

    // --------- BiaoJuProfit begin ---------
    public void UpdateBiaoJuProfitInfo(int maxCount)
    {
        // clear
        foreach (GameActivityBiaoJuProfitItemController item in BiaoJuProfitItemList)
        {
            // Old clones are destroyed first so repeated calls do not stack columns. Unity's
            // Destroy takes effect at the end of the frame, so the objects still exist during this
            // call.
            Destroy(item.gameObject);
        }
        BiaoJuProfitItemList.Clear();
        
        // Both templates are switched on so the clones start active, and they are switched off
        // again after the loop so only the clones show.
        BiaoJuProfitItem.gameObject.SetActive(true);
        BiaoJuProfitSpecialItem.gameObject.SetActive(true);
        // j walks the profit list while i counts columns placed. Entries in state 1 are skipped
        // and take no column. With states [1,0,2,0] and maxCount 2, j=0 is skipped, j=1 goes to
        // column 0 and j=2 to column 1, and the loop stops. maxCount 0 places nothing.
        for (int i = 0, j = 0; j < GameClient.instance.playerContext.BiaoJuProfitInfoList.Count && i < maxCount; j++)
        {            
            PlayerContext.PlayerLevelProfitInfo info = GameClient.instance.playerContext.BiaoJuProfitInfoList[j];            
            if (info.State == 1)
            {
                continue;
            }

            GameActivityBiaoJuProfitItemController itemController = null;
            GameObject item = null;
            // Levels that are multiples of ten use the special template, e.g. 30 is special and 35
            // is normal; a NeedLevel of 0 also counts as special.
            if (info.ProfitConfig.NeedLevel % 10 == 0)
            {
                item = Instantiate(BiaoJuProfitSpecialItem.gameObject);
                
            }
            else
            {
                item = Instantiate(BiaoJuProfitItem.gameObject);
                
            }
            // Every clone, special ones included, copies the normal template's parent, scale,
            // rotation and position.
            item.transform.parent = BiaoJuProfitItem.transform.parent;
            item.transform.localScale = BiaoJuProfitItem.transform.localScale;
            item.transform.localRotation = BiaoJuProfitItem.transform.localRotation;
            // Each column is shifted right by the normal template's width plus the gap: width 200,
            // gap 10 and i=2 put the clone 420 units to the right of the template.
            item.transform.localPosition = BiaoJuProfitItem.transform.localPosition + new Vector3((BiaoJuProfitItem.GetItemWidth() + DistanceBetweenBiaoJuProfitItem) * i, 0f, 0f);
            itemController = item.GetComponent<GameActivityBiaoJuProfitItemController>();
           
            BiaoJuProfitItemList.Add(itemController);
                
            itemController.SetProfitConfigInfo(info.ProfitConfig);


            // Both string table entries are used as format strings with the level number as
            // argument {0}.
            itemController.SetTitleInfo(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BiaoJuProfitLevelLimit1", "").Value, info.ProfitConfig.NeedLevel.ToString()));
            itemController.SetDetailInfo(string.Format(LogicDataHelper.ConfigDataLoader.GetStringTableInfo("BiaoJuProfitLevelLimit2", "").Value, info.ProfitConfig.NeedLevel.ToString()));
            itemController.SetGoldMoneyNum(info.ProfitConfig.GoldMoneyNum);
             
            itemController.SetRewardGetState(info.State);
            // Hands over the event's delegate as it is now; see the note on
            // EventOnBiaoJuProfitGetItemAction.
            itemController.SetGetItemButtonClickAction(EventOnBiaoJuProfitGetItemAction);
            i++;
        }

        // Scrolls the view back to its start so a rebuilt list is shown from the first column.
        BiaoJuProfitScrollView.SetDragAmount(0, 0, false);
        BiaoJuProfitItem.gameObject.SetActive(false);
        BiaoJuProfitSpecialItem.gameObject.SetActive(false);
    }

    private void ClearContextForBiaoJuProfit()
    {
        // Only the normal template is cleared here. The clones in the list are destroyed, as in the
        // rebuild, so a reused view does not keep them beside the new layout.
        BiaoJuProfitItem.ClearContext();
        foreach (GameActivityBiaoJuProfitItemController item in BiaoJuProfitItemList)
        {
            Destroy(item.gameObject);
        }
        BiaoJuProfitItemList.Clear();
        // Cleared after the clones are gone, so items destroyed here no longer matter to it.
        EventOnBiaoJuProfitGetItemAction = null;
    }
    // --------- BiaoJuProfit end ---------
    
    // --------- FightPowerGift begin ---------

    public void UpdateFightPowerGiftInfo(Dictionary<string, SpriteInfo> spriteDict)
    {
        // Shows the gift tab itself, whatever EnableTabButton last did with it.
        FightPowerGiftTabItem.gameObject.SetActive(true);
        // Gift items are created once, one per entry in FightPowerGiftInfoList at the time of the
        // first call; later calls refill the same objects by index.
        if (FightPowerGiftCache.Count <= 0)
        {
            for (int i = 0; i < GameClient.instance.playerContext.FightPowerGiftInfoList.Count; ++i)
            {
                // AddChild makes the prefab instance a child of the scroll view's object.
                GameObject itemObj = NGUITools.AddChild(FightPowerGiftInfoScrollView.gameObject, FightPowerGiftItemUIPrefaber);
                FightPowerGiftCache.Add(itemObj);
            }
        }

        for (int i = 0; i < GameClient.instance.playerContext.FightPowerGiftInfoList.Count; ++i)
        {
            GameObject itemObj = FightPowerGiftCache[i];
            PlayerContext.FightPowerGiftInfo info = GameClient.instance.playerContext.FightPowerGiftInfoList[i];
            FightPowerGiftItemUIController itemCtr = itemObj.GetComponent<FightPowerGiftItemUIController>();
            // Each refresh calls the item's ClearContext before subscribing this controller's two
            // handlers again and setting its content.
            itemCtr.ClearContext();
            itemCtr.SetFightPowerGiftItem(info.ConfStaticBox, spriteDict);
            itemCtr.EvntOnGiftItemSpriteClick += OnFightPowerGiftItemSpriteClick;
            itemCtr.EvntOnGiftItemButtonClick += OnFightPowerGiftButtonClick;
            // The Index stored here comes from the gift config; OnFightPowerGiftButtonClick passes
            // on whatever int the item reports.
            itemCtr.Index = info.ConfPlayerFightPowerGift.Index;
            itemCtr.SetFightPowerNum(info.ConfPlayerFightPowerGift.FightPower);
            itemCtr.SetGetButtonState(info.State);
        }

        // Puts the scroll view back at its start after the content changes.
        FightPowerGiftInfoScrollView.ResetPosition();
    }

    /// <summary>
    /// Forwards a gift button click from a cached item to the owner.
    /// </summary>
    public void OnFightPowerGiftButtonClick(int index)
    {
        if (EventOnFightPowerGiftButtonClick != null)
        {
            EventOnFightPowerGiftButtonClick.Invoke(index);
        }
    }

    // 礼包内容的点击
    public void OnFightPowerGiftItemSpriteClick(CommonDropItemUIController ctr)
    {
        if (EventOnFightPowerGiftItemSpriteClick != null)
        {
            EventOnFightPowerGiftItemSpriteClick.Invoke(ctr);
        }
    }
    // --------- FightPowerGift end ---------

    // ---------------- FirstRecharge UI begin ---------------------
    public void UpdateFirstRechargeInfo(Dictionary<string, SpriteInfo> spriteDict)
    {
        // Shows the player's current gold on the first-recharge panel.
        PlayerContext ctx = GameClient.instance.playerContext;
        labelFirstRechargeCurrentGoldNum.text = ctx.goldMoney.ToString();
        
        // 四个大图item
        List<GetItemUIItemController> giftBoxItemList = new List<GetItemUIItemController>(){giftItemController01, giftItemController02, giftItemController03, giftItemController04};
        // The nth entry of the gift map, in the map's own order, fills the nth of the four big
        // items.
        var giftBoxMap = LogicDataHelper.ConfigDataLoader.GetFirstRechargeGfitBoxMap();
        int index = 0;
        foreach(var keyValue in giftBoxMap)
        {
            giftBoxItemList[index].SetFirstRechargeGiftItem(keyValue.Value, spriteDict);
            index++;
        }
    }

    public void OnFirstRechargeBonusItemClick(GameObject _obj)
    {
        if (EventOnFirstRechargeBonusItemClick != null)
        {
            // Indices 0 to 3 follow the same item order that UpdateFirstRechargeInfo fills, so the
            // owner can match an index to the same gift.
            if (_obj == giftItemController01.gameObject)
            {
                EventOnFirstRechargeBonusItemClick.Invoke(0);
            }
            else if (_obj == giftItemController02.gameObject)
            {
                EventOnFirstRechargeBonusItemClick.Invoke(1);
            }
            else if (_obj == giftItemController03.gameObject)
            {
                EventOnFirstRechargeBonusItemClick.Invoke(2);
            }
            else if (_obj == giftItemController04.gameObject)
            {
                EventOnFirstRechargeBonusItemClick.Invoke(3);
            }
        }
    }
    // ---------------- FirstRecharge UI end ---------------------
    // ---------------- Recharge UI begin ---------------------
    public void OnGoToRechargeButtonClick(GameObject _obj)
    {
        if (EventOnButtonGoToRechargeClick != null)
        {
            EventOnButtonGoToRechargeClick.Invoke();
        }
    }
    // ---------------- Recharge UI end ---------------------

    // ------------ Messhall begin -------------------
    public void UpdateLunchState()
    {
        // Checks run in a fixed order: a finished meal wins over any time, then hour before start,
        // then hour before end, else Packed. With start 11 and end 13: 10:59 is NonArrival, 11:00
        // to 12:59 is Arrive, and 13:00 onward is Packed.
        PlayerContext ctx = GameClient.instance.playerContext;

        // The tab's new marker is refreshed on every call, which is once a second in Messhall
        // mode.
        MesshallTabItem.ShowNewEventTag(GameClient.instance.playerContext.HasNewTag_Messhall());

        // IsLunchFinished is checked before the clock, so a taken meal shows as Eated at any hour.
        if (ctx.IsLunchFinished)
        {
            NGUITools.SetActive(eatButton1.gameObject, false);
            NGUITools.SetActive(eatDisableButton1.gameObject, true);
            labelLunchState.text =
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Eated", "").Value;

            LunchState = MealState.Eated;
        }
        else if (ctx.CurrentServerTime.Hour <
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallLunchStartTime).Value)
        {
            NGUITools.SetActive(eatButton1.gameObject, false);
            NGUITools.SetActive(eatDisableButton1.gameObject, true);
            labelLunchState.text = 
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NonArrival", "").Value;
            LunchState = MealState.NonArrival;
        }
        else if (ctx.CurrentServerTime.Hour <
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallLunchEndTime).Value)
        {
            NGUITools.SetActive(eatButton1.gameObject, true);
            NGUITools.SetActive(eatDisableButton1.gameObject, false);
            labelLunchState.text =
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Arrive", "").Value;
            LunchState = MealState.Arrive;
        }
        else
        {
            // 超时，设置为打包
            NGUITools.SetActive(eatButton1.gameObject, true);
            // Packed keeps the active button as in Arrive, so the meal can still be clicked after
            // the end hour; only the state label differs.
            NGUITools.SetActive(eatDisableButton1.gameObject, false);
            labelLunchState.text =
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MealTimeOver", "").Value;
            LunchState = MealState.Packed;
        }
    }

    /// <summary>
    /// Same logic as UpdateLunchState, using the supper constants, the second pair of buttons and
    /// labelSupperState.
    /// </summary>
    public void UpdateSupperState()
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        MesshallTabItem.ShowNewEventTag(GameClient.instance.playerContext.HasNewTag_Messhall());

        // IsSupperFinished is checked before the clock, so a taken supper shows as Eated at any
        // hour.
        if (ctx.IsSupperFinished)
        {
            NGUITools.SetActive(eatButton2.gameObject, false);
            NGUITools.SetActive(eatDisableButton2.gameObject, true);
            labelSupperState.text =
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Eated", "").Value;
            SupperState = MealState.Eated;
        }
        else if (ctx.CurrentServerTime.Hour <
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallSupperStartTime).Value)
        {
            // 需要当前时间的小时数大于晚饭开始的时钟数才表示可以开始领取晚饭
            NGUITools.SetActive(eatButton2.gameObject, false);
            NGUITools.SetActive(eatDisableButton2.gameObject, true);
            labelSupperState.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NonArrival", "").Value;
            SupperState = MealState.NonArrival;
        }
        else if (ctx.CurrentServerTime.Hour <
            LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.MessHallSupperEndTime).Value)
        {
            NGUITools.SetActive(eatButton2.gameObject, true);
            NGUITools.SetActive(eatDisableButton2.gameObject, false);
            labelSupperState.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_Arrive", "").Value;
            SupperState = MealState.Arrive;
        }
        else
        {
            // 超时，设置为打包
            NGUITools.SetActive(eatButton2.gameObject, true);
            NGUITools.SetActive(eatDisableButton2.gameObject, false);
            labelSupperState.text =
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MealTimeOver", "").Value;
            SupperState = MealState.Packed;
        }
    }

    /// <summary>
    /// Runs the same two updates that Update repeats each second, for an immediate refresh.
    /// </summary>
    public void UpdateMesshallInfo()
    {
        UpdateLunchState();
        UpdateSupperState();
    }

    public void OnHaveMealButtonClick(GameObject _btnObj)
    {
        // Each meal's enabled and disabled buttons map to the same event.
        if (_btnObj == eatButton1.gameObject || _btnObj == eatDisableButton1.gameObject)
        {
            if (EventOnButtonHaveLunchClick != null)
            {
                EventOnButtonHaveLunchClick.Invoke();
            }
        }
        else if (_btnObj == eatButton2.gameObject || _btnObj == eatDisableButton2.gameObject)
        {
            if (EventOnButtonHaveSupperClick != null)
            {
                EventOnButtonHaveSupperClick.Invoke();
            }
        }
    }

    private void ClearContextForMesshall()
    {
        // Only the subscribers are dropped; LunchState and SupperState keep their last values.
        EventOnButtonHaveLunchClick = null;
        EventOnButtonHaveSupperClick = null;
    }
    // ------------ Messhall end -------------------

    // ------------ MonthVIP Begin ------------
    public void UpdateMonthVIPInfo(Dictionary<string, SpriteInfo> spriteDict)
    {
        // The slogan is built by joining: cost, first text, gold amount, second text. A cost of 30
        // and gold of 300 give "30" + first text + "300" + second text.
        ConfMallRecharge conf = GameClient.instance.configLoader.GetMallRechargeInfo(7);
        labelMCSlogan.text = conf.RMBCostNum.ToString()
                            + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCSlogan01", "").Value
                            + conf.RechargeGoldNum.ToString()
                            + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_MCSlogan02", "").Value;

        PlayerContext ctx = GameClient.instance.playerContext;
        MonthVIPTabItem.ShowNewEventTag(ctx.HasNewTag_MonthVIP());

        List<GetItemUIItemController> bonusItemList = new List<GetItemUIItemController>() {MCBonusItem01, MCBonusItem02, MCBonusItem03, MCBonusItem04};
        int index = 0;
        // Bonus entries fill the four slots in list order; slots past the list's count are not
        // touched and keep what they showed before.
        foreach (ProDropItemInfo info in ctx.MonthVIPDailyBonus)
        {
            bonusItemList[index++].SetDropItem(info, spriteDict);
        }

        labelMCCurrGold.text = ctx.goldMoney.ToString();
        labelMCAvailableDays.text = ctx.MonthVIPExpireDayNum.ToString();

        // Exactly one of the two buttons is visible, chosen by whether today's bonus is taken.
        NGUITools.SetActive(btnMCGetBonus.gameObject, !ctx.IsTodayMonthVIPBonusTaken);
        NGUITools.SetActive(btnMCAlreadyGotBonus.gameObject, ctx.IsTodayMonthVIPBonusTaken);
    }

    public void OnMonthVIPGetBonusButtonClick(GameObject _obj)
    {
        if (EventOnMonthVIPGetBonus != null)
        {
            EventOnMonthVIPGetBonus.Invoke();
        }
    }
    // ------------ MonthVIP End --------------

    // ----------- Recharge begin -------------------
    public void UpdateRechargeInfo()
    {
        // The end time is kept as ticks and rebuilt into a DateTime to compare with the server
        // clock.
        PlayerContext ctx = GameClient.instance.playerContext;
        DateTime actEndTime = new DateTime(ctx.RechargeActivityCtx.ActiveEndTime);
        // Only whole days are shown, cut off toward zero: 2 days 23 hours left gives "2", and
        // after the end the value turns negative.
        labelTimeCountDown.text = actEndTime.Subtract(ctx.CurrentServerTime).Days.ToString();
        labelAccumulatedValue.text = ctx.RechargeActivityCtx.TotalRechargeNum.ToString();
        rechargeBonusItemCtrl01.UpdateRechargeBonusBoxItemState();
        rechargeBonusItemCtrl02.UpdateRechargeBonusBoxItemState();
        rechargeBonusItemCtrl03.UpdateRechargeBonusBoxItemState();
        rechargeBonusItemCtrl04.UpdateRechargeBonusBoxItemState();

        AccumulatedRechargeTabItem.ShowNewEventTag(ctx.HasNewTag_TotalRecharge());
    }

    public void RegRechargeBonusBoxClickEvent(System.Action<RechargeBonusItemController> previewAction, System.Action<RechargeBonusItemController> getAction)
    {
        // All four boxes get the same preview and get callbacks; they differ only by the BoxIndex
        // set in Awake.
        RechargeBonusItemController[] rechargeBonusItem = new RechargeBonusItemController[4] { rechargeBonusItemCtrl01, rechargeBonusItemCtrl02, rechargeBonusItemCtrl03, rechargeBonusItemCtrl04 };
        foreach(var item in rechargeBonusItem)
        {
            item.SetBoxPreviewClickEvent(previewAction);
            item.SetBoxButtonClickEvent(getAction);
        }
    }

    private void ClearContextForRecharge()
    {
        // Each box clears its own context; the boxes themselves stay in place.
        rechargeBonusItemCtrl01.ClearContext();
        rechargeBonusItemCtrl02.ClearContext();
        rechargeBonusItemCtrl03.ClearContext();
        rechargeBonusItemCtrl04.ClearContext();
    }
    // --------------- Recharge end -------------------

    // ---------------- TimeLimitedGacha begin -------------------

    public void UpdateTimeLimitedGachaState(Dictionary<string, SpriteInfo> spriteDict)
    {
        // Rebuilds the whole gacha panel: the card carousel, the rank list, the reward text, the
        // draw button, the player's rank and score, the score boxes and the progress bar, and then
        // closes the dialog and cut-scene.
        PlayerContext ctx = GameClient.instance.playerContext;

        TimeLimitedGachaTabItem.ShowNewEventTag(ctx.TimeLimitedGachaCountLeft > 0);

        // Start and end are kept as ticks and printed with a 24-hour clock.
        DateTime beginTime = new DateTime(ctx.TimeLimitedGachaStartTime);
        DateTime endTime = new DateTime(ctx.TimeLimitedGachaEndTime);
        TLGStartTimelabel.text = beginTime.ToString("yyyy-MM-dd HH:mm:ss");
        TLGEndTimeLabel.text = endTime.ToString("yyyy-MM-dd HH:mm:ss");

        // Old cards are detached before Destroy. Destroy is deferred, so without detaching they
        // would still sit under the grid when it is laid out again.
        foreach (UISprite sSource in cardSpriteList)
        {
            sSource.gameObject.transform.parent = null;
            Destroy(sSource.gameObject);
        }
        cardSpriteList.Clear();
        cardInfoList.Clear();

        // The template is active only while cloning, so the clones start active and the template
        // itself stays hidden.
        NGUITools.SetActive(TLGCardSpriteSource.gameObject, true);

        foreach (int cardId in ctx.TimeLimitedGachaCardList)
        {
            // Each card ID must resolve to card info and picture info.
            ConfCardInfo cardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(cardId);
            ConfCardPictureInfo cardPicInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(cardInfo.CardPictureId);
            GameObject cardItem = Instantiate(TLGCardSpriteSource.gameObject);
            UISprite card = cardItem.GetComponent<UISprite>();

            // spriteDict must hold every card's NormalPicRes key; the Dictionary indexer throws
            // KeyNotFoundException otherwise.
            card.atlas = spriteDict[cardPicInfo.NormalPicRes].atlas;
            card.spriteName = spriteDict[cardPicInfo.NormalPicRes].spriteName;
            UILabel cardLabel = cardItem.GetComponentInChildren<UILabel>();
            cardLabel.text = cardInfo.CharacterName;

            cardSpriteList.Add(card);
            cardInfoList.Add(cardInfo);
        }

        NGUITools.SetActive(TLGCardSpriteSource.gameObject, false);

        // With two or more cards, copies of the first two are added at the end, so [A,B,C] becomes
        // [A,B,C,A',B'] and cardInfoList becomes [a,b,c,a,b]. OnCardListSpringFinished uses these
        // copies to jump back to the matching real card.
        if (ctx.TimeLimitedGachaCardList.Count >= 2)
        {
            GameObject cardItem0 = Instantiate(cardSpriteList[0].gameObject);
            UISprite card0 = cardItem0.GetComponent<UISprite>();
            cardSpriteList.Add(card0);
            cardInfoList.Add(cardInfoList[0]);
            GameObject cardItem1 = Instantiate(cardSpriteList[1].gameObject);
            UISprite card1 = cardItem1.GetComponent<UISprite>();
            cardSpriteList.Add(card1);
            cardInfoList.Add(cardInfoList[1]);
        }

        int _index = 0;
        foreach (UISprite sSource in cardSpriteList)
        {
            // Each card is renamed card0, card1 and so on in list order and moved under the grid
            // at unit scale.
            sSource.gameObject.name = "card" + _index.ToString();
            sSource.transform.parent = TLGCardListGrid.transform;
            sSource.transform.localScale = Vector3.one;
            _index++;
        }

        // Registered after the copies are added, so the copies answer clicks too.
        RegSuperCardSpriteClickAction();

        // Layout is put off through ExcuteNextUpdate, by which time the detached old cards are
        // gone.
        ExcuteNextUpdate(() =>
        {
            TLGCardListGrid.Reposition();
        }, 1);


        //鉴定限时抽卡
        TimeLimitedGachaTabItem.ShowNewEventTag(ctx.TimeLimitedGachaCountLeft > 0);

        // Rank rows are rebuilt in the same way as the cards: the old ones are detached and
        // destroyed, then the template is cloned.
        foreach (GameActivityScoreRankItemController item in rankItemList)
        {
            item.gameObject.transform.parent = null;
            Destroy(item.gameObject);
        }
        rankItemList.Clear();
        NGUITools.SetActive(TLGRankItemSource.gameObject, true);

        foreach (ProScoreRank info in ctx.TimeLimitedGachaRankList)
        {
            GameObject rankItem = Instantiate(TLGRankItemSource.gameObject);
            GameActivityScoreRankItemController rankController = rankItem.GetComponent<GameActivityScoreRankItemController>();
            rankController.InitRankItem(info.Rank, info.Name, info.Score);
            rankController.transform.parent = TLGRankListGrid.transform;
            rankController.transform.localScale = Vector3.one;
            rankItemList.Add(rankController);
        }

        // Pads the list with transparent rows up to six: four ranks add two blank rows, while six
        // or more add none. Alpha 0 hides them but they still take grid slots.
        for (int i = ctx.TimeLimitedGachaRankList.Count; i < 6; i++)
        {
            GameObject rankItem = Instantiate(TLGRankItemSource.gameObject);
            GameActivityScoreRankItemController rankController = rankItem.GetComponent<GameActivityScoreRankItemController>();
            // The rank row template must carry a UIWidget on its root, as this call is not
            // checked.
            rankController.gameObject.GetComponent<UIWidget>().alpha = 0f;
            rankController.transform.parent = TLGRankListGrid.transform;
            rankController.transform.localScale = Vector3.one;
            rankItemList.Add(rankController);
        }
        NGUITools.SetActive(TLGRankItemSource.gameObject, false);

        ExcuteNextUpdate(() =>
        {
            TLGRankListGrid.Reposition();
        }, 1);

        // After the reward text changes length, its parent scroll view is pulled back inside its
        // bounds at once.
        TLGRankRewardInfoLabel.text = ctx.TimeLimitedGachaRewardDesc;
        TLGRankRewardInfoLabel.transform.parent.gameObject.GetComponent<UIScrollView>().RestrictWithinBounds(true);

        UpdateSRGachaButtonState();

        // A rank equal to UInt16.MaxValue shows the not-on-list text instead of a number.
        if (ctx.TimeLimitedPlayerRank == UInt16.MaxValue)
        {
            TLGMyRankLabel.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_NotOnRankList", "").Value;
        }
        else
        {
            TLGMyRankLabel.text = ctx.TimeLimitedPlayerRank.ToString();
        }
        TLGMyScoreLabel.text = ctx.TimeLimitedPlayerScore.ToString();
        TLGCurrentGoldNumLabel.text = ctx.goldMoney.ToString();

        // Boxes are filled in list order. State 2 means taken, 1 means the score is reached but
        // not taken, and 0 means not reached. With thresholds 100, 200, 300, none taken and a
        // score of 150, the states are 1, 0, 0.
        int index = 0;
        PveInstanceLevelsBoxItemController[] boxItem = new PveInstanceLevelsBoxItemController[3] { TLGBonusBoxCtrl01, TLGBonusBoxCtrl02, TLGBonusBoxCtrl03 };
        foreach (var quest in ctx.TimeLimitedGachaScoreRewardList)
        {
            boxItem[index].SetBoxItemId(quest.BoxId);
            boxItem[index].SetStarNum(quest.Score);
            if (quest.IsTaken)
            {
                boxItem[index].SetBoxState(2);
            }
            else if (ctx.TimeLimitedPlayerScore >= quest.Score)
            {
                boxItem[index].SetBoxState(1);
            }
            else
            {
                boxItem[index].SetBoxState(0);
            }
            index++;
        }

        // The bar is the score divided by the third reward's threshold, so the list needs at least
        // three entries: a score of 150 against 300 gives 0.5.
        TLGScoreProgressBar.value = (ctx.TimeLimitedPlayerScore * 1f) / ctx.TimeLimitedGachaScoreRewardList[2].Score;

        // A refresh closes the draw dialog and the cut-scene, returning to the main panel.
        ShowSuperRareGachaDlg(false);
        NGUITools.SetActive(TLGGachaCutSceneRoot, false);
    }

    /// <summary>
    /// Gives every card sprite, copies included, the same click handler.
    /// </summary>
    private void RegSuperCardSpriteClickAction()
    {
        for (int i = 0; i < cardSpriteList.Count; ++i)
        {
            GameObject item = cardSpriteList[i].gameObject;
            // Assigning with = replaces any earlier handler on the object, so calling this again
            // does not stack clicks.
            UIEventListener.Get(item).onClick = OnSuperCardSpriteClick;
        }
    }

    /// <summary>
    /// Finds the clicked object by linear search; a copy sits at a later index but maps to the same
    /// info, because cardInfoList was copied in step.
    /// </summary>
    private void OnSuperCardSpriteClick(GameObject go)
    {
        for (int i = 0; i < cardSpriteList.Count; ++i)
        {
            if (cardSpriteList[i].gameObject == go)
            {
                if (EventOnSuperCardSpriteClick != null)
                {
                    EventOnSuperCardSpriteClick.Invoke(cardInfoList[i]);
                }
                return;
            }
        }
    }

    /// <summary>
    /// With free draws left, the free label shows. With none, the price and, unless the next free
    /// time is the MaxValue marker, the countdown to it show.
    /// </summary>
    protected void UpdateSRGachaButtonState()
    {
        PlayerContext ctx = GameClient.instance.playerContext;
        // The free label and the price root are driven by opposite tests on the same count.
        NGUITools.SetActive(TLGFreeSRGachaThisTimeLabel.gameObject, ctx.TimeLimitedGachaCountLeft > 0);
        NGUITools.SetActive(TLGSRGachaPriceRoot, ctx.TimeLimitedGachaCountLeft == 0);
        if (ctx.TimeLimitedGachaCountLeft == 0)
        {            
            // The one-draw price comes from the same gacha config entry that
            // OnTimeLimitedGachaButtonClick reads for its cost label.
            TLGSRGachaPriceLabel.text = LogicDataHelper.ConfigDataLoader.GetGachaInfo(3).NeedGold.ToString();
            DateTime nextFreeTime = new DateTime(ctx.TimeLimitedGachaNextFreeCountAddTime);
            NGUITools.SetActive(TLGSRGachaCountDownRoot.gameObject, nextFreeTime != DateTime.MaxValue);
            TimeSpan deltaTime = nextFreeTime.Subtract(ctx.CurrentServerTime);
            // Total hours and minutes: 25 hours 5 minutes shows as "25:05".
            TLGSRGachaCountDownTimeLabel.text = string.Format("{0:D2}:{1:D2}", (int)deltaTime.TotalHours, deltaTime.Minutes);
        }
        else
        {
            NGUITools.SetActive(TLGSRGachaCountDownRoot.gameObject, false);
        }
    }

    /// <summary>
    /// All three score boxes get the same click callback.
    /// </summary>
    public void RegScoreBonusBoxItemClickEvent(System.Action<PveInstanceLevelsBoxItemController> action)
    {
        PveInstanceLevelsBoxItemController[] boxItem = new PveInstanceLevelsBoxItemController[3] { TLGBonusBoxCtrl01, TLGBonusBoxCtrl02, TLGBonusBoxCtrl03 };
        foreach (var item in boxItem)
        {
            item.SetBoxItemClickEvent(action);
        }
    }

    /// <summary>
    /// Opens the draw dialog and sets its cost display and its hint before the user picks one or
    /// ten draws.
    /// </summary>
    public void OnTimeLimitedGachaButtonClick(GameObject _obj)
    {
        NGUITools.SetActive(SRGachaDlg, true);

        PlayerContext ctx = GameClient.instance.playerContext;
        // A free draw hides both cost icons and the one-draw cost and shows the free label;
        // otherwise the gold icon and the configured gold price show.
        if (ctx.TimeLimitedGachaCountLeft > 0)
        {
            NGUITools.SetActive(labelSuperRareGachaFreeGacha.gameObject, true);
            NGUITools.SetActive(iconSuperRareGachaCostIconGold.gameObject, false);
            NGUITools.SetActive(iconSuperRareGachaCostIconNeedItem.gameObject, false);
            NGUITools.SetActive(labelSuperRareGachaOneGetCost.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(labelSuperRareGachaFreeGacha.gameObject, false);
            NGUITools.SetActive(labelSuperRareGachaOneGetCost.gameObject, true);
            NGUITools.SetActive(iconSuperRareGachaCostIconGold.gameObject, true);
            NGUITools.SetActive(iconSuperRareGachaCostIconNeedItem.gameObject, false);

            ConfGachaInfo conf = GameClient.instance.configLoader.GetGachaInfo(3);
            labelSuperRareGachaOneGetCost.text = conf.NeedGold.ToString();
        }

        // The ten-draw cost is a separate config constant and is shown whether or not a free draw
        // is left.
        labelSuperRareGachaTenGetCost.text = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.SRGachaTenDrawGoldCost).Value.ToString();

        //超级兑换提示
        int threshold = LogicDataHelper.ConfigDataLoader.GetConfigableConst(ConfigableConstId.SRGachaOutBurstThreshold).Value;
        // A zero burst count shows the full threshold as the number of draws left.
        if (ctx.TimeLimitedGachaSRBurstCount != 0)
        {
            // The count modulo the threshold gives draws since the last burst. With threshold 10:
            // count 23 gives 3 and the hint shows 7 left in red, while count 20 gives 0 and the
            // other message. The threshold must not be 0 when the count is non-zero, or the modulo
            // throws DivideByZeroException.
            int st = ctx.TimeLimitedGachaSRBurstCount % threshold;
            if (st == 0)
            {
                labelSuperRareGachaHint.text =
                    LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_CurrentSuperRare", "").Value
                    + "[FFFF00]4" + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TimeLeftInfo03", "").Value;
            }
            else
            {
                labelSuperRareGachaHint.text =
                 LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TimeLeftInfo01", "").Value
                 + "[FF0000]" + (threshold - st).ToString() + "[-]"
                 + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TimeLeftInfo02", "").Value
                 + "[FFFF00]4" + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TimeLeftInfo03", "").Value;
            }
        }
        else
        {
            labelSuperRareGachaHint.text =
                LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TimeLeftInfo01", "").Value
                + "[FF0000]" + threshold.ToString() + "[-]"
                + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TimeLeftInfo02", "").Value
                + "[FFFF00]4" + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("SuperRareGachaDlg_TimeLeftInfo03", "").Value;
        }
    }

    /// <summary>
    /// Opens the info overlay; OnTimeLimitedGachaInfoCloseClick hides it again.
    /// </summary>
    public void OnTimeLimitedGachaInfoButtonClick(GameObject _obj)
    {
        NGUITools.SetActive(TimeLimitedGachaInfoRoot, true);
    }

    public void OnTimeLimitedGachaInfoCloseClick(GameObject _obj)
    {
        NGUITools.SetActive(TimeLimitedGachaInfoRoot, false);
    }

    public void OnTimeLimitedGachaCardItemClick(GameObject _obj)
    {
    }

    public void OnSuperRareGachaOneGetButtonClick(GameObject _obj)
    {
        if (EventOnSuperRareGachaOneGetButtonClick != null)
        {
            EventOnSuperRareGachaOneGetButtonClick.Invoke();
        }
    }

    public void OnSuperRareGachaTenGetButtonClick(GameObject _obj)
    {
        if (EventOnSuperRareGachaTenGetButtonClick != null)
        {
            EventOnSuperRareGachaTenGetButtonClick.Invoke();
        }
    }

    // 单抽鉴定动画界面上的“确定”按钮：关闭鉴定动画界面，显示鉴定结果界面（没有“再来一发”）
    public void OnGachaOneGetConfirmButtonClick()
    {
        if (EventOnGachaGetConfirmClick != null)
        {
            EventOnGachaGetConfirmClick.Invoke();
        }
    }

    // 单抽置入4*以上的卡片后鉴定动画界面上的“再来一发”按钮
    public void OnGachaOneGetAgainButtonClick()
    {
        if (EventOnOneGetAgainButtonClick != null)
        {
            EventOnOneGetAgainButtonClick.Invoke();
        }
    }

    // 十连抽鉴定动画界面上的“确定”按钮：关闭鉴定动画界面，显示鉴定结果界面（没有“再来一发”）
    public void OnGachaTenGetConfirmButtonClick()
    {
        // The ten-draw confirm raises the same event as the one-draw confirm, so the owner cannot
        // tell them apart by event.
        if (EventOnGachaGetConfirmClick != null)
        {
            EventOnGachaGetConfirmClick.Invoke();
        }
    }

    public void OnSuperRareGachaCloseButtonClick(GameObject _obj)
    {
        ShowSuperRareGachaDlg(false);
    }

    /// <summary>
    /// Called with false when the view refreshes, when the cut-scene shows, and from the dialog's
    /// close button.
    /// </summary>
    protected void ShowSuperRareGachaDlg(bool _show)
    {
        NGUITools.SetActive(SRGachaDlg, _show);
    }
    /// <summary>
    /// SwitchMode runs first, so the cut-scene root is active before CutSceneCtrl creates or sets
    /// up the cut-scene under it.
    /// </summary>
    public void ShowOneGet(ClientCardInfo cardInfo, SpriteInfo normalSpriteInfo, SpriteInfo cardSpriteInfo)
    {
        SwitchMode(ActivityType.ShowTimeLimitedGachaGet);
        CutSceneCtrl.InitGachaCutScene(MallUICutSceneController.GachaType.BounsBoothGet, cardInfo, normalSpriteInfo, cardSpriteInfo);
    }

    /// <summary>
    /// Same set-up as ShowOneGet, then asks the cut-scene to jump straight to the quick result for
    /// this card.
    /// </summary>
    public void ShowOneGetQuick(ClientCardInfo cardInfo, SpriteInfo normalSpriteInfo, SpriteInfo cardSpriteInfo)
    {
        SwitchMode(ActivityType.ShowTimeLimitedGachaGet);
        CutSceneCtrl.InitGachaCutScene(MallUICutSceneController.GachaType.BounsBoothGet, cardInfo, normalSpriteInfo, cardSpriteInfo);
        CutSceneCtrl.ShowOneGachaGetQuick(cardInfo, normalSpriteInfo);
    }

    /// <summary>
    /// The ten-draw cut-scene gets the whole card list and the sprite dictionary at once.
    /// </summary>
    public void ShowTenGet(List<ClientCardInfo> CardInfoList, Dictionary<string, SpriteInfo> spriteInfoDic)
    {
        SwitchMode(ActivityType.ShowTimeLimitedGachaGet);
        CutSceneCtrl.InitGachaCutScene(CardInfoList, spriteInfoDic);
    }

    public void OnCardListSpringFinished()
    {
        // With fewer than two cards no copies are added, so there is nothing to loop.
        if (cardSpriteList.Count < 2)
            return;

        // With [A,B,C,A',B'] (count 5): resting on A or on the template jumps to A' at index 3
        // (count-2), and resting on B' at index 4 (count-1) jumps to B at index 1. The copy looks
        // the same as the real card, so the jump cannot be seen.
        UICenterOnChild cc = TLGCardListGrid.gameObject.GetComponent<UICenterOnChild>();
        if (cc.centeredObject == cardSpriteList[0].gameObject || cc.centeredObject == TLGCardSpriteSource.gameObject)
        {
            CenterCardListOnObject(cardSpriteList[cardSpriteList.Count - 2].gameObject);
        }
        else if (cc.centeredObject == cardSpriteList[cardSpriteList.Count - 1].gameObject)
        {
            CenterCardListOnObject(cardSpriteList[1].gameObject);
        }
    }

    /// <summary>
    /// Centres the card strip on an object at once, with no spring, by moving the panel and its
    /// clip offset in opposite directions along x.
    /// </summary>
    protected void CenterCardListOnObject(GameObject _obj)
    {
        UIPanel panel = TLGCardListGrid.transform.parent.gameObject.GetComponent<UIPanel>();

        Transform bounds = panel.transform;
        Vector3[] corners = panel.worldCorners;
        // NGUI's worldCorners run from bottom-left (0) to top-right (2), so their midpoint is the
        // panel's centre.
        Vector3 worldCtr = (corners[2] + corners[0]) * 0.5f;
        Vector3 panelCenter = bounds.InverseTransformPoint(_obj.transform.position);
        Vector3 panelCenter2 = bounds.InverseTransformPoint(worldCtr);
        Vector3 offset = panelCenter - panelCenter2;
        offset.y = 0;
        offset.z = 0;

        // If the object is 120 units right of centre, the panel moves 120 left while clipOffset
        // grows by 120, which keeps the clip window over the content so the object ends up in the
        // middle.
        panel.transform.localPosition -= offset;
        panel.clipOffset += new Vector2(offset.x, 0);
    }

    /// <summary>
    /// Destroys the card and rank clones, clears the existing cut-scene and the score boxes, and
    /// drops the gacha events; the cut-scene instance itself is kept.
    /// </summary>
    private void ClearContextForTimeLimitedGacha()
    {
        foreach (UISprite sSource in cardSpriteList)
        {
            sSource.gameObject.transform.parent = null;
            Destroy(sSource.gameObject);
        }
        cardSpriteList.Clear();

        foreach (GameActivityScoreRankItemController controller in rankItemList)
        {
            controller.gameObject.transform.parent = null;
            Destroy(controller.gameObject);
        }
        rankItemList.Clear();

        // Nothing to clear if no draw has been shown yet.
        if(mCutSceneCtrl != null)
        {
            mCutSceneCtrl.ClearContext();
        }

        TLGBonusBoxCtrl01.ClearContext();
        TLGBonusBoxCtrl02.ClearContext();
        TLGBonusBoxCtrl03.ClearContext();

        EventOnSuperRareGachaOneGetButtonClick = null;
        EventOnSuperRareGachaTenGetButtonClick = null;

        EventOnOneGetAgainButtonClick = null;
        EventOnGachaGetConfirmClick = null;

        EventOnSuperCardSpriteClick = null;
    }

    /// <summary>
    /// Creates the cut-scene on first use under TLGGachaCutSceneRoot at unit scale and zero
    /// position, and returns the same instance afterwards.
    /// </summary>
    public MallUICutSceneController CutSceneCtrl
    {
        get
        {
            if(mCutSceneCtrl == null)
            {
                mCutSceneCtrl = Instantiate(GachaCutSceneUIPrefab).GetComponent<MallUICutSceneController>();
                mCutSceneCtrl.transform.parent = TLGGachaCutSceneRoot.transform;
                mCutSceneCtrl.gameObject.transform.localScale = Vector3.one;
                mCutSceneCtrl.gameObject.transform.localPosition = Vector3.zero;
                // Subscribed only when the instance is created, so the three handlers are added
                // once; they forward to this class's own events.
                mCutSceneCtrl.EventOnOneGetAgainButtonClick += OnGachaOneGetAgainButtonClick;
                mCutSceneCtrl.EventOnOneGetConfirmButtonClick += OnGachaOneGetConfirmButtonClick;
                mCutSceneCtrl.EventOnTenGetConfirmButtonClick += OnGachaTenGetConfirmButtonClick;
            }
            return mCutSceneCtrl;
        }
    }
    // ---------------- TimeLimitedGacha end -------------------

    public void UpdateTreasureHuntInfo(Dictionary<string, SpriteInfo> spriteDict)
    {
        // Fills the treasure hunt panel from treasureHuntContext: the reward item, the current
        // gold, the start-to-end text, the icon and the countdown.
        PlayerContext ctx = GameClient.instance.playerContext;

        TreasureHuntRoot.SetRewardItemInfo(ctx.treasureHuntContext.RewardItemType, ctx.treasureHuntContext.RewardItemId);
        TreasureHuntRoot.SetCurrGold(ctx.goldMoney);
        // The template is used with five arguments: year, month, day, hour and minute, as {0} to
        // {4}.
        string dayInfoTemp = LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_TimeInfo", "").Value;
        DateTime tempStartTime = ctx.treasureHuntContext.StartTime;
        string startTimeInfo = string.Format(dayInfoTemp, tempStartTime.Year, tempStartTime.Month, tempStartTime.Day, tempStartTime.Hour, tempStartTime.Minute);
        DateTime tempEndTime = ctx.treasureHuntContext.EndTime;
        string endTimeInfo = string.Format(dayInfoTemp, tempEndTime.Year, tempEndTime.Month, tempEndTime.Day, tempEndTime.Hour, tempEndTime.Minute);
        TreasureHuntRoot.SetActivityTimeInfo(startTimeInfo + LogicDataHelper.ConfigDataLoader.GetStringTableInfo("GameActivityUI_To", "").Value + endTimeInfo);

        SpriteInfo temp = null;
        // A missing icon path leaves temp null, so the panel gets a null icon instead of the
        // lookup throwing.
        spriteDict.TryGetValue(ctx.treasureHuntContext.RewardItemIconPath, out temp);
        if (temp != null)
        {
            TreasureHuntRoot.SetItemIconInfo(temp, ctx.treasureHuntContext.RewardItemName, ctx.treasureHuntContext.RewardItemIsFragment);
        }
        else
        {
            TreasureHuntRoot.SetItemIconInfo(null, ctx.treasureHuntContext.RewardItemName, ctx.treasureHuntContext.RewardItemIsFragment);
        }
        string tempTimeCountDown = GetTreasureHuntTimeCountDown(tempEndTime);
        TreasureHuntRoot.SetCountDown(tempTimeCountDown);
    }


    /// <summary>
    /// Returns "00:00:00" once the server time is past the end; exactly at the end the span is zero
    /// and also prints "00:00:00".
    /// </summary>
    protected string GetTreasureHuntTimeCountDown(DateTime endTime)
    {
        DateTime now = GameClient.instance.playerContext.CurrentServerTime;
        if (now > endTime)
        {
            return "00:00:00";
        }
        else
        {
            TimeSpan deltaTime = endTime - now;
            // Days*24 + Hours gives whole hours past a day: 1 day 2 h 3 min 4 s gives "26:03:04".
            return string.Format("{0:00}:{1:00}:{2:00}", deltaTime.Days*24 + deltaTime.Hours, deltaTime.Minutes, deltaTime.Seconds);
        }
    }

}
