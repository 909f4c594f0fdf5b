using System;
using System.Collections.Generic;
using Quaterex.ProjectM.Tasks;
using ServerStandIn;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class ActivityRewardTests
    {
        private static Game OpenTab(string tab, Action<ServerState> edit = null)
        {
            Game game = new Game(edit);
            game.Click("ActivityButton");
            game.Click(tab);
            return game;
        }

        private static List<string> ProfitTitles(Game game)
        {
            List<string> titles = new List<string>();
            foreach (GameObject go in game.Player.Find("TitleLabel"))
                titles.Add(go.transform.parent.name + ":" + go.GetComponent<UILabel>().text);
            return titles;
        }

        [Fact]
        public void LevelProfitListSkipsClaimedRowsKeepsTenAndMarksEveryTenthLevelSpecial()
        {
            Game game = OpenTab("BiaoJuProfitTabItem", s => s.Player.LevelProfitTaken = new List<int> { 1, 3 });
            List<string> titles = ProfitTitles(game);
            Assert.Equal(10, titles.Count);
            Assert.Equal("BiaoJuProfitItem(Clone):4级利润", titles[0]);
            Assert.Equal("BiaoJuProfitItem(Clone):8级利润", titles[1]);
            Assert.Equal("BiaoJuProfitSpecialItem(Clone):10级利润", titles[2]);
            Assert.Equal("BiaoJuProfitSpecialItem(Clone):20级利润", titles[7]);
            Assert.Equal("BiaoJuProfitItem(Clone):24级利润", titles[9]);
            game.Click("TreasureHuntTabItem");
            game.Click("BeginButton");
            game.Click("CloseButton");
            game.Click("BiaoJuProfitTabItem");
            Assert.Equal(10, ProfitTitles(game).Count);
        }

        [Fact]
        public void LevelProfitClaimGivesItsGoldAndAnUnreachedRowGivesTheLevelTip()
        {
            Game game = OpenTab("BiaoJuProfitTabItem");
            game.Click("BiaoJuProfitItem(Clone)[1]/GetButton");
            Assert.Equal("元宝 x50", game.Label("GetItemUITask/SimpleInfoUI/TextLabel"));
            Assert.Equal("已领取", game.Label("BiaoJuProfitItem(Clone)[1]/GetButton/StateLabel"));
            Assert.Equal(3050, game.Server.Player.Gold);
            game.Click("ConfirmButton");
            game.Click("BiaoJuProfitItem(Clone)[1]/GetButton");
            game.Click("BiaoJuProfitItem(Clone)[7]/GetButton");
            string output = game.TakeOutput();
            Assert.Contains("Tip: 利润已领取", output);
            Assert.Contains("Tip: 镖局等级不足", output);
        }

        [Fact]
        public void LevelProfitShowsTheServersTakenAndLevelRefusals()
        {
            Game game = OpenTab("BiaoJuProfitTabItem");
            game.Server.Player.LevelProfitTaken.Add(3);
            game.Server.Player.Level = 7;
            game.Click("BiaoJuProfitItem(Clone)[1]/GetButton");
            game.Click("BiaoJuProfitItem(Clone)[2]/GetButton");
            string output = game.TakeOutput();
            Assert.Contains("Tip: 利润已领取", output);
            Assert.Contains("Tip: 镖局等级不足", output);
            Assert.Equal("领取", game.Label("BiaoJuProfitItem(Clone)[1]/GetButton/StateLabel"));
        }

        [Fact]
        public void FightPowerGiftClaimRefreshesAndTheServersRefusalsShowTheirTips()
        {
            Game game = OpenTab("FightPowerGiftTabItem");
            game.Click("FightPowerGiftInfoItemUIPrefab[2]/GetButton");
            Assert.Equal("软猬甲 x1\n强化石 x10", game.Label("GetItemUITask/SimpleInfoUI/TextLabel"));
            Assert.Equal(10, game.Server.Player.Items[3003]);
            game.Click("ConfirmButton");
            Assert.Equal("已领取", game.Label("FightPowerGiftInfoItemUIPrefab[2]/GetButton/StateLabel"));
            game.Click("FightPowerGiftInfoItemUIPrefab[2]/GetButton");
            game.Click("FightPowerGiftInfoItemUIPrefab[3]/GetButton");
            string output = game.TakeOutput();
            Assert.Contains("Tip: 礼包已领取", output);
            Assert.Contains("Tip: 战力不足", output);
        }

        [Fact]
        public void AGiftItemOpensItsDetailAndClosingComesBackToTheFightPowerTab()
        {
            Game game = OpenTab("FightPowerGiftTabItem");
            game.Click("MonthVIPTabItem");
            game.Click("FightPowerGiftTabItem");
            game.Click("FightPowerGiftInfoItemUIPrefab[3]/ItemGrid/DropItem0");
            Assert.Equal("凌波微步", game.Label("EquipKongfuDetailUITask/SimpleInfoUI/TitleLabel"));
            game.Click("CloseButton");
            Assert.False(game.Shown("EquipKongfuDetailUITask/SimpleInfoUI/TitleLabel"));
            Assert.Equal("战力礼包", game.Label("GameActivityTitleLabel"));
        }

        [Fact]
        public void TreasureHuntTabShowsItsRewardAndTimesCountsDownAndOpensTheHunt()
        {
            Game game = OpenTab("TreasureHuntTabItem");
            Assert.Equal("2026年12月12日0时00分至2026年12月15日22时00分", game.Label("TimeInfoLabel"));
            Assert.Equal("凌波微步", game.Label("RewardNameLabel"));
            Assert.Equal("3000", game.Find("TreasureHuntRoot/GoldLabel").GetComponent<UILabel>().text);
            string before = game.Label("CountDownLabel");
            game.Wait(5);
            Assert.True(string.CompareOrdinal(game.Label("CountDownLabel"), before) < 0);
            game.Click("RewardItem");
            Assert.Equal("凌波微步", game.Label("EquipKongfuDetailUITask/SimpleInfoUI/TitleLabel"));
            game.Click("CloseButton");
            game.Click("BeginButton");
            Assert.False(game.Shown("GameActivityTitleLabel"));
            Assert.Contains("凌波微步", game.Label("TreasureHuntUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            Assert.Equal("夺宝", game.Label("GameActivityTitleLabel"));
        }

        [Fact]
        public void TreasureHuntCountdownCountsDaysInHoursAndStopsAtZero()
        {
            DateTime now = new DateTime(2026, 12, 13, 12, 30, 0);
            Game game = OpenTab("TreasureHuntTabItem", s => s.Player.TreasureHunt.EndTime = now.AddDays(1).AddHours(3).AddMinutes(4).AddSeconds(9).Ticks);
            Assert.StartsWith("27:04:0", game.Label("CountDownLabel"));
            game = OpenTab("TreasureHuntTabItem", s => s.Player.TreasureHunt.EndTime = now.AddSeconds(4).Ticks);
            game.Wait(3);
            Assert.Equal("00:00:00", game.Label("CountDownLabel"));
        }

        [Fact]
        public void AHuntThatHasEndedHidesItsTab()
        {
            Game game = OpenTab("MonthVIPTabItem", s => s.Player.TreasureHunt.EndTime = new DateTime(2026, 12, 13, 12, 0, 0).Ticks);
            Assert.False(game.Shown("TreasureHuntTabItem"));
        }
    }
}
