/*
 * Exercises the time-limited gacha tab: its dates and countdowns, the looping card carousel, the
 * rank list, the score boxes and their rewards. It also covers single and ten draws with their
 * free count, gold cost and burst hint. Every test opens the tab from the activity screen, with
 * server edits applied before login. It then checks labels, sprites, and the server's gold and
 * cards.
 */
using System;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;
using ServerStandIn;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class GachaTests
    {
        private static Game OpenGacha(Action<ServerState> edit = null)
        {
            Game game = new Game(edit);
            game.Click("ActivityButton");
            game.Click("TimeLimitedGachaTabItem");
            return game;
        }

        /// <summary>
        /// With a score of 100 and the first reward taken, the first box is opened, the second
        /// ready and the third locked. The bar reads 100/300, about 0.333 to three places. card4
        /// and card5 are the loop's copies that the carousel test relies on. Only six rank labels
        /// are found, while the rank clone at index 6 is fully transparent. The player is off the
        /// list, and the default free draw shows its label.
        /// </summary>
        [Fact]
        public void TheTabShowsDatesLoopingCardsPaddedRanksMyRankAndScoreBoxes()
        {
            Game game = OpenGacha(s => { s.Player.TimeLimitedGacha.PlayerScore = 100; s.Player.TimeLimitedGacha.ScoreRewardList[0].IsTaken = true; });
            Assert.Equal("2026-12-10 00:00:00", game.Label("StartTimeLabel"));
            Assert.Equal("83:29:5", game.Label("TLGTimeCountDownLabel").Substring(0, 7));
            Assert.Equal("令狐冲", game.Label("card4/CardNameLabel"));
            Assert.Equal("任盈盈", game.Label("card5/CardNameLabel"));
            Assert.Equal(6, game.Player.Find("RankLabel").Count);
            Assert.Equal(0f, game.Find("ScoreRankItemSource(Clone)[6]").GetComponent<UIWidget>().alpha);
            Assert.Equal("未上榜", game.Label("RankNumLabel"));
            Assert.Equal("box_opened", game.Find("ItemBox1").GetComponent<UISprite>().spriteName);
            Assert.Equal("box_ready", game.Find("ItemBox2").GetComponent<UISprite>().spriteName);
            Assert.Equal("box_locked", game.Find("ItemBox3").GetComponent<UISprite>().spriteName);
            Assert.Equal(100f / 300f, game.Find("ScoreProgressBar").GetComponent<UIProgressBar>().value, 3);
            Assert.True(game.Shown("GachaRoot/FreeLabel"));
            game.Click("InfoButton");
            Assert.Equal("限时招募说明", game.Label("TLGInfoTitleLabel"));
            game.Click("TLGInfoCloseButton");
            Assert.False(game.Shown("TLGInfoTitleLabel"));
        }

        /// <summary>
        /// The hint counts the draws left before a four-star card is certain. It shows 7 with the
        /// default count and 10 with a count of 0, and switches to the guaranteed text once the
        /// count is 20.
        /// </summary>
        [Fact]
        public void TheDrawDialogCountsDownToTheBurst()
        {
            Game game = OpenGacha();
            game.Click("GachaButton");
            Assert.Equal("再招募[FF0000]7[-]次必得[FFFF00]4星卡牌[-]", game.Label("LabelSRGachaHint"));
            game = OpenGacha(s => s.Player.TimeLimitedGacha.SRBurstCount = 0);
            game.Click("GachaButton");
            Assert.Contains("[FF0000]10[-]", game.Label("LabelSRGachaHint"));
            game = OpenGacha(s => s.Player.TimeLimitedGacha.SRBurstCount = 20);
            game.Click("GachaButton");
            Assert.StartsWith("本次招募必得", game.Label("LabelSRGachaHint"));
        }

        /// <summary>
        /// The first single draw is free; it shows the cut-in, then the card after a second. The
        /// again button costs 280, leaving 3000 - 280 = 2720 gold, and skips the cut-in. Confirming
        /// writes the new gold and a score of 40 back to the tab, and the server holds both cards.
        /// </summary>
        [Fact]
        public void SingleFreeThenAgainWithGoldThenConfirmRefreshesTheTab()
        {
            Game game = OpenGacha();
            game.Click("GachaButton");
            game.Click("1GachaButton");
            Assert.Equal("cutin_4002", game.Find("CutInSprite").GetComponent<UISprite>().spriteName);
            game.Wait(1);
            Assert.Equal("任盈盈", game.Label("OneCardNameLabel"));
            Assert.Equal("280", game.Label("OneGachaGet/PriceRoot/PriceLabel"));
            game.Click("AgainButton");
            Assert.False(game.Shown("CutInSprite"));
            Assert.Equal("东方不败", game.Label("OneCardNameLabel"));
            Assert.Equal(2720, game.Server.Player.Gold);
            game.Click("OneGachaGet/ConfirmButton");
            Assert.Equal("2720", game.Label("TimeLimitedGachaRoot/ValueLabelRoot/MoneyNumValueLabel"));
            Assert.Equal("40", game.Label("ScoreValueLabel"));
            Assert.True(game.Shown("PriceRoot/LabelPrice"));
            Assert.Equal(2, game.Server.Player.Cards.Count);
        }

        /// <summary>
        /// The treasure hunt screen stops the activity screen, and the tab button starts it again.
        /// The second draw's confirm must still return to the activity screen, and the score after
        /// both draws is 40, as in the two-draw case.
        /// </summary>
        [Fact]
        public void AfterTheScreenIsStoppedAndStartedAgainTheDrawResultStillConfirms()
        {
            Game game = OpenGacha();
            game.Click("GachaButton");
            game.Click("1GachaButton");
            game.Wait(1);
            game.Click("OneGachaGet/ConfirmButton");
            game.Click("TreasureHuntTabItem");
            game.Click("BeginButton");
            game.Click("CloseButton");
            game.Click("TimeLimitedGachaTabItem");
            game.Click("GachaButton");
            game.Click("1GachaButton");
            game.Wait(1);
            game.Click("OneGachaGet/ConfirmButton");
            Assert.True(game.Shown("MainSceneButton"));
            Assert.Equal("40", game.Label("ScoreValueLabel"));
        }

        /// <summary>
        /// Gold of 5000 covers a ten draw, which leaves 2200, so the draw costs 2800. With one
        /// Card0 found, the grid must hold eleven children for the sum to reach ten. Cards 0 and 2
        /// come from different atlases, so each card sets its own atlas.
        /// </summary>
        [Fact]
        public void TenDrawShowsTenCardsEachFromItsOwnAtlas()
        {
            Game game = OpenGacha(s => s.Player.Gold = 5000);
            game.Click("GachaButton");
            game.Click("10GachaButton");
            Assert.Equal(10, game.Player.Find("TenCardGrid/Card0").Count + game.Find("TenCardGrid").transform.childCount - 2);
            UISprite first = game.Find("TenCardGrid/Card0").GetComponent<UISprite>();
            UISprite third = game.Find("TenCardGrid/Card2").GetComponent<UISprite>();
            Assert.Equal("card_4002", first.spriteName);
            Assert.Equal("CardAtlas01", first.atlas.name);
            Assert.Equal("card_4004", third.spriteName);
            Assert.Equal("CardAtlas02", third.atlas.name);
            game.Click("TenConfirmButton");
            Assert.Equal("2200", game.Label("TimeLimitedGachaRoot/ValueLabelRoot/MoneyNumValueLabel"));
        }

        /// <summary>
        /// With no gold the free draw still goes through. The next draw, with no free count left,
        /// opens the lack-money box over the activity screen, and the screen comes back when the
        /// box closes.
        /// </summary>
        [Fact]
        public void GoldIsCheckedOnlyWhenNoFreeDrawIsLeftAndShortGoldOpensTheLackMoneyBox()
        {
            Game game = OpenGacha(s => s.Player.Gold = 0);
            game.Click("GachaButton");
            game.Click("1GachaButton");
            game.Wait(1);
            Assert.True(game.Shown("OneCardNameLabel"));
            game.Click("OneGachaGet/ConfirmButton");
            game.Click("GachaButton");
            game.Click("1GachaButton");
            Assert.Equal("元宝不足", game.Label("LackMoneyMsgBoxUITask/SimpleInfoUI/TitleLabel"));
            Assert.False(game.Shown("GameActivityTitleLabel"));
            game.Click("CloseButton");
            Assert.True(game.Shown("GameActivityTitleLabel"));
        }

        /// <summary>
        /// The next free time is one minute ahead. After 70 seconds the free label shows, and after
        /// 60 more the count left is still 1, not 2. The draw keeps gold at 3000. The countdown
        /// then reads 23:58: about 131 seconds have run, 71 of them past the free time, and a day
        /// counted from that time leaves 23 hours 58 minutes and some seconds.
        /// </summary>
        [Fact]
        public void ADrawOnceTheNextFreeTimeIsReachedIsFreeAndTheNextComesADayLater()
        {
            Game game = OpenGacha(s => { s.Player.TimeLimitedGacha.CountLeft = 0; s.Player.TimeLimitedGacha.NextFreeCountAddTime = s.ServerTime.AddMinutes(1).Ticks; });
            game.Wait(70);
            Assert.True(game.Shown("GachaRoot/FreeLabel"));
            game.Wait(60);
            Assert.Equal(1, GameClient.instance.playerContext.TimeLimitedGachaCountLeft);
            game.Click("GachaButton");
            game.Click("1GachaButton");
            Assert.Equal(3000, game.Server.Player.Gold);
            game.Wait(1);
            game.Click("OneGachaGet/ConfirmButton");
            Assert.Equal("23:58", game.Label("FreeGachaCountDownLabel"));
        }

        /// <summary>
        /// With an end time already passed, a draw only tips and adds no card.
        /// </summary>
        [Fact]
        public void AfterTheEndADrawOnlyTips()
        {
            Game game = OpenGacha(s => s.Player.TimeLimitedGacha.EndTime = new DateTime(2026, 12, 13, 12, 0, 0).Ticks);
            game.Click("GachaButton");
            game.Click("1GachaButton");
            Assert.Contains("Tip: 活动已结束", game.TakeOutput());
            Assert.Empty(game.Server.Player.Cards);
        }

        /// <summary>
        /// Centering the first card lands its copy card4 at the panel centre, and centering the
        /// last copy card5 lands card1 there, so the loop wraps both ways. With a single card there
        /// are no copies, and the centred object stays card0.
        /// </summary>
        [Fact]
        public void TheCarouselJumpsFromTheFirstCardToItsCopyAndFromTheLastCopyToTheSecond()
        {
            Game game = OpenGacha();
            UICenterOnChild center = game.Find("TLGCardListGrid").GetComponent<UICenterOnChild>();
            UIPanel panel = game.Find("CardListPanel").GetComponent<UIPanel>();
            center.CenterOn(game.Find("card0").transform);
            Assert.Equal(Center(panel).x, game.Find("card4").transform.position.x, 3);
            center.CenterOn(game.Find("card5").transform);
            Assert.Equal(Center(panel).x, game.Find("card1").transform.position.x, 3);
            game = OpenGacha(s => s.Player.TimeLimitedGacha.CardList = new System.Collections.Generic.List<int> { 4001 });
            center = game.Find("TLGCardListGrid").GetComponent<UICenterOnChild>();
            center.CenterOn(game.Find("card0").transform);
            Assert.Same(game.Find("card0"), center.centeredObject);
        }

        /// <summary>
        /// Averages NGUI's first and third world corners, bottom-left and top-right, which gives
        /// the panel's centre.
        /// </summary>
        private static Vector3 Center(UIPanel panel)
        {
            Vector3[] corners = panel.worldCorners;
            return (corners[0] + corners[2]) * 0.5f;
        }

        /// <summary>
        /// A card click replaces the activity screen with card info, and back restores the screen
        /// on the gacha tab.
        /// </summary>
        [Fact]
        public void ACardOpensItsInfoAndBackReturnsToTheTab()
        {
            Game game = OpenGacha();
            game.Click("card2");
            Assert.False(game.Shown("GameActivityTitleLabel"));
            Assert.True(game.Shown("CardInfoUI"));
            game.Click("CardInfoUI/BackButton");
            Assert.Equal("限时招募活动", game.Label("GameActivityTitleLabel"));
        }

        /// <summary>
        /// The boxed card takes instance id 1000 from the server counter, which then reads 1001.
        /// The client finds the card under that id, so both sides hold it.
        /// </summary>
        [Fact]
        public void ACardFromAScoreBoxJoinsThePlayersCardsOnBothSides()
        {
            Game game = OpenGacha(s => s.Player.TimeLimitedGacha.PlayerScore = 300);
            game.Click("ItemBox3");
            game.Click("TimeLimitedGachaScoreRewardUITask/SimpleInfoUI/ConfirmButton");
            ProCardInfo card = game.Server.Player.Cards.Find(c => c.CardId == 4003);
            Assert.Equal(1000UL, card.InstanceId);
            Assert.Equal(1001UL, game.Server.NextCardInstanceId);
            Assert.NotNull(GameClient.instance.playerContext.GetClientCardInfoById(card.InstanceId));
        }

        /// <summary>
        /// At score 30 the second box has no confirm button and only closes. The first box, at its
        /// threshold of 30, claims 100 gold, turns opened and marks the first reward taken on the
        /// server.
        /// </summary>
        [Fact]
        public void AReachedScoreBoxIsClaimedOnceAndAnUnreachedOneHasNoGetButton()
        {
            Game game = OpenGacha(s => s.Player.TimeLimitedGacha.PlayerScore = 30);
            game.Click("ItemBox2");
            Assert.False(game.Shown("TimeLimitedGachaScoreRewardUITask/SimpleInfoUI/ConfirmButton"));
            game.Click("CloseButton");
            game.Click("ItemBox1");
            Assert.StartsWith("积分达到30可领取", game.Label("TimeLimitedGachaScoreRewardUITask/SimpleInfoUI/TextLabel"));
            game.Click("TimeLimitedGachaScoreRewardUITask/SimpleInfoUI/ConfirmButton");
            Assert.Equal("元宝 x100", game.Label("GetItemUITask/SimpleInfoUI/TextLabel"));
            Assert.Equal("box_opened", game.Find("ItemBox1").GetComponent<UISprite>().spriteName);
            Assert.True(game.Server.Player.TimeLimitedGacha.ScoreRewardList[0].IsTaken);
        }
    }
}
