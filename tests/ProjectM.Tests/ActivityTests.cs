using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Quaterex.ProjectM.Tasks;
using ServerStandIn;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class ActivityTests
    {
        /// <summary>
        /// The edit is applied before login, so the screen opens on the changed player data.
        /// </summary>
        private static Game OpenActivity(Action<ServerState> edit = null)
        {
            Game game = new Game(edit);
            game.Click("ActivityButton");
            return game;
        }

        /// <summary>
        /// The gacha tab is closed here to show that a closed feature drops its tab. The first
        /// recharge tab is hidden by the default recharge totals; another test sets them to zero to
        /// reveal it.
        /// </summary>
        [Fact]
        public void OpensFromTheMainSceneWithTabsByStateTitlesTagsAndTheCanteenSound()
        {
            Game game = OpenActivity(s => s.Player.TimeLimitedGacha.IsOpen = false);
            Assert.Equal("食堂", game.Label("GameActivityTitleLabel"));
            Assert.True(game.Shown("MesshallTabItem/SelectedSprite"));
            Assert.True(game.Shown("MesshallTabItem/NewTag"));
            Assert.False(game.Shown("FirstRechargeTabItem"));
            Assert.False(game.Shown("TimeLimitedGachaTabItem"));
            Assert.Equal("战力礼包", game.Label("FightPowerGiftTabItem/TabLabel"));
            Assert.Contains("[sound] TakeFood", game.Output.ToString());
        }

        [Fact]
        public void AStoredTabThatIsClosedFallsBackToTheCanteen()
        {
            Game game = new Game(s => s.Player.FightPowerGiftOpen = false);
            UITaskManager.Instance.StartUITask<GameActivityUITask>("GameActivityUITask", t => t.SetupForStartByCustomTabType(GameActivityUIController.ActivityType.FightPowerGift));
            game.Wait(1);
            Assert.Equal("食堂", game.Label("GameActivityTitleLabel"));
            Assert.False(game.Shown("FightPowerGiftTabItem"));
        }

        /// <summary>
        /// At level 9 the treasure hunt tab (level 15) and the fight power gift tab (level 10) each
        /// refuse with a tip, and the canteen stays selected. The month card tab does open at this
        /// level and switches the title.
        /// </summary>
        [Fact]
        public void LevelGatedTabsGiveTheirTipAndStayPutOthersSwitch()
        {
            Game game = OpenActivity(s => s.Player.Level = 9);
            game.Click("TreasureHuntTabItem");
            game.Click("FightPowerGiftTabItem");
            Assert.Equal("食堂", game.Label("GameActivityTitleLabel"));
            string output = game.TakeOutput();
            Assert.Contains("Tip: 镖局15级开启夺宝", output);
            Assert.Contains("Tip: 镖局10级开启战力礼包", output);
            game.Click("MonthVIPTabItem");
            Assert.Equal("月卡", game.Label("GameActivityTitleLabel"));
        }

        /// <summary>
        /// Eating lunch inside its hours succeeds, marks lunch eaten and leaves stamina at 110. The
        /// supper button before its hour and the lunch button afterwards each only tip, and supper
        /// stays untaken on the server.
        /// </summary>
        [Fact]
        public void LunchInItsHoursGivesStaminaAndShowsEatenSupperBeforeItsHourIsRefused()
        {
            Game game = OpenActivity();
            game.Click("EatButton1");
            Assert.Contains("Tip: 吃饭成功，体力增加", game.TakeOutput());
            Assert.Equal("已吃", game.Label("LunchStateLabel"));
            Assert.Equal(110, game.Server.Player.Stamina);
            game.Click("EatDisableButton2");
            game.Click("EatDisableButton1");
            string output = game.TakeOutput();
            Assert.Contains("Tip: 未到时间", output);
            Assert.Contains("Tip: 已吃", output);
            Assert.False(game.Server.Player.SupperTaken);
        }

        /// <summary>
        /// At 11:59:57 lunch is not yet open; three seconds later, at 12:00:00, it is, so the start
        /// edge belongs to the window. At 13:59:57 lunch is still open, and at 14:00:00 it turns to
        /// packing, which still gives stamina. Supper marked taken shows eaten whatever the hour.
        /// </summary>
        [Fact]
        public void MealStateFollowsTheHourAtTheWindowEdgesAndEatenWins()
        {
            Game game = OpenActivity(s => { s.ServerTime = new DateTime(2026, 12, 13, 11, 59, 57); s.Player.SupperTaken = true; });
            Assert.Equal("未到时间", game.Label("LunchStateLabel"));
            game.Wait(3);
            Assert.Equal("开饭了", game.Label("LunchStateLabel"));
            Assert.Equal("已吃", game.Label("SupperStateLabel"));

            game = OpenActivity(s => s.ServerTime = new DateTime(2026, 12, 13, 13, 59, 57));
            Assert.Equal("开饭了", game.Label("LunchStateLabel"));
            game.Wait(3);
            Assert.Equal("已过时，可打包", game.Label("LunchStateLabel"));
            game.Click("EatButton1");
            Assert.Contains("Tip: 打包成功，体力增加", game.TakeOutput());
            Assert.Equal("已吃", game.Label("LunchStateLabel"));
        }

        /// <summary>
        /// Claiming adds 100 gold to the default 3000, giving 3100, and shows both rewards in the
        /// get-item dialog. After confirming, the claimed button replaces the get button and only
        /// tips. With no card days left, the get button tips instead of claiming.
        /// </summary>
        [Fact]
        public void MonthCardBonusIsClaimedOnceADayAndNeedsACard()
        {
            Game game = OpenActivity();
            game.Click("MonthVIPTabItem");
            Assert.Equal("25元购买月卡，立得300元宝", game.Label("LabelSlogan"));
            Assert.Equal("20", game.Label("LabelAvailableDays"));
            Assert.Equal("体力丹", game.Label("MonthCardRoot/Item2/NameLabel"));
            game.Click("MonthCardRoot/GetButton");
            Assert.Equal("元宝 x100\n体力丹 x2", game.Label("GetItemUITask/SimpleInfoUI/TextLabel"));
            Assert.Equal(3100, game.Server.Player.Gold);
            game.Click("ConfirmButton");
            Assert.True(game.Shown("MonthCardRoot/AlreadyGotButton"));
            game.Click("MonthCardRoot/AlreadyGotButton");
            Assert.Contains("Tip: 今日奖励已领取", game.TakeOutput());

            game = OpenActivity(s => s.Player.MonthVIPExpireDayNum = 0);
            game.Click("MonthVIPTabItem");
            game.Click("MonthCardRoot/GetButton");
            Assert.Contains("Tip: 请先购买月卡", game.TakeOutput());
        }

        /// <summary>
        /// Leaving restores the main scene with its default 3000 gold, and the activity button
        /// opens the screen again.
        /// </summary>
        [Fact]
        public void TheMainSceneButtonGoesBack()
        {
            Game game = OpenActivity();
            game.Click("MainSceneButton");
            Assert.False(game.Shown("GameActivityTitleLabel"));
            Assert.Equal("3000", game.Label("GoldLabel"));
            game.Click("ActivityButton");
            Assert.Equal("食堂", game.Label("GameActivityTitleLabel"));
        }

        /// <summary>
        /// Box states follow the recharge total of 500: the first box is already taken, the second
        /// is reached, and the last two are not. Claiming the second box flips it to taken.
        /// Clicking the taken first box or the unreached fourth box only tips.
        /// </summary>
        [Fact]
        public void AccumulatedRechargeOpensAReachedBoxAndRefusesTheOthers()
        {
            Game game = OpenActivity();
            game.Click("AccumulatedRechargeTabItem");
            Assert.Equal("6", game.Label("CountdownLabel"));
            Assert.Equal("500", game.Label("AccumulatedRechargeLabel"));
            Assert.Equal(new[] { "已领取", "领取", "未达成", "未达成" }, BoxStates(game));
            game.Click("LibaoRoot3/PreviewButton");
            Assert.Equal("玄铁剑 x1", game.Label("GiftPreviewUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            game.Click("LibaoRoot2/GetButton");
            Assert.Equal("元宝 x150\n突破石 x2", game.Label("GetItemUITask/SimpleInfoUI/TextLabel"));
            game.Click("ConfirmButton");
            Assert.Equal("已领取", BoxStates(game)[1]);
            game.Click("LibaoRoot1/GetButton");
            game.Click("LibaoRoot4/GetButton");
            string output = game.TakeOutput();
            Assert.Contains("Tip: 礼包已领取", output);
            Assert.Contains("Tip: 累计充值不足", output);
        }

        /// <summary>
        /// Reads the state label under each of the four boxes, LibaoRoot1 to LibaoRoot4, in order.
        /// </summary>
        private static string[] BoxStates(Game game)
        {
            string[] states = new string[4];
            for (int i = 0; i < 4; i++)
                states[i] = game.Label("LibaoRoot" + (i + 1) + "/GetButton/StateLabel");
            return states;
        }

        /// <summary>
        /// Both recharge totals are zeroed so the first recharge tab appears. Item clicks open a
        /// detail or an info dialog, and the recharge button replaces the activity screen. Closing
        /// the recharge screen lands on the main scene, not back on the activity screen.
        /// </summary>
        [Fact]
        public void FirstRechargeGiftsOpenTheirDetailsAndTheButtonsOpenTheRechargeScreen()
        {
            Game game = OpenActivity(s => { s.Player.MallRechargeNumTotal = 0; s.Player.RechargeActivity.TotalRechargeNum = 0; });
            game.Click("FirstRechargeTabItem");
            Assert.Equal("3000", game.Label("FirstRechargeRoot/ValueLabelRoot/MoneyNumValueLabel"));
            Assert.Equal("equip_1001", game.Find("FirstRechargeRoot/Item1/IconSprite").GetComponent<UISprite>().spriteName);
            game.Click("FirstRechargeRoot/Item2");
            Assert.Equal("降龙十八掌", game.Label("EquipKongfuDetailUITask/SimpleInfoUI/TitleLabel"));
            game.Click("CloseButton");
            game.Click("FirstRechargeRoot/Item3");
            Assert.Equal("卡牌突破所需材料", game.Label("ItemInfoUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            game.Click("RechargeButton");
            Assert.False(game.Shown("GameActivityTitleLabel"));
            Assert.StartsWith("6元 = 60元宝", game.Label("RechargeUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            Assert.True(game.Shown("GoldLabel"));
        }

        /// <summary>
        /// Opening recharge stops the activity screen, and the activity button starts it again. The
        /// output after one gift click must hold exactly one CommonButton match, so the restart
        /// must not leave a second handler on the gift.
        /// </summary>
        [Fact]
        public void AfterTheScreenIsStoppedAndStartedAgainAGiftClickRunsOnce()
        {
            Game game = OpenActivity(s => { s.Player.MallRechargeNumTotal = 0; s.Player.RechargeActivity.TotalRechargeNum = 0; });
            game.Click("FirstRechargeTabItem");
            game.Click("RechargeButton");
            game.Click("CloseButton");
            game.Click("ActivityButton");
            game.Click("FirstRechargeTabItem");
            game.TakeOutput();
            game.Click("FirstRechargeRoot/Item3");
            Assert.Single(Regex.Matches(game.TakeOutput(), "CommonButton"));
        }
    }
}
