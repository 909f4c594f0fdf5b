using System;
using Quaterex.ProjectM.Protocol;
using ServerStandIn;
using Xunit;

namespace ProjectM.Tests
{
    public class PVEEventTests
    {
        /// <summary>
        /// Windows set in tests are offsets from this time. For example, Now plus one hour reads 59
        /// minutes once a few seconds have run.
        /// </summary>
        private static readonly DateTime Now = new DateTime(2026, 12, 13, 12, 30, 0);

        private static Game OpenEvents(Action<ServerState> edit = null)
        {
            Game game = new Game(edit);
            game.Click("PVEEventButton");
            return game;
        }

        /// <summary>
        /// The grid holds six items plus one other child, so the count subtracts one. Adventure and
        /// the treasure instance are locked at the default level. The first unlocked item, the
        /// express, is selected and its description shown. At level 4, below the express's level 5,
        /// enter logs no error and stays on the list.
        /// </summary>
        [Fact]
        public void TheListLocksByLevelShowsBothWindowsAndSelectsTheFirstUnlockedItem()
        {
            Game game = OpenEvents();
            Assert.Equal(6, game.Player.Find("EventListGrid").Count == 1 ? game.Find("EventListGrid").transform.childCount - 1 : 0);
            Assert.True(game.Shown("AdventureItem/LockSprite"));
            Assert.True(game.Shown("ChuangWangBaoZangItem/LockSprite"));
            Assert.False(game.Shown("JieBiaoItem/LockSprite"));
            Assert.Equal("1天3小时19分钟", game.Label("JuXianZhuangItem/TimeLabel"));
            Assert.Equal("7小时29分钟", game.Label("JuXianZhuangSpecialItem/TimeLabel"));
            Assert.True(game.Shown("SFExpressItem/SelectedSprite"));
            Assert.Equal("镖局5级开启顺丰镖局", game.Label("DescribeLabel"));
            game = OpenEvents(s => s.Player.Level = 4);
            game.Click("EnterButton");
            Assert.DoesNotContain("[error]", game.TakeOutput());
            Assert.True(game.Shown("DescribeLabel"));
        }

        /// <summary>
        /// A window starting one second ahead still shows its item. Countdowns drop seconds and
        /// zero parts: 2 days 5 minutes 30 seconds reads as 2 days 5 minutes, and 3 hours 30
        /// seconds as 3 hours. A window that has already ended hides its item.
        /// </summary>
        [Fact]
        public void WindowsIncludeTheirEdgesAndCountdownsDropZeroParts()
        {
            Game game = OpenEvents(s =>
            {
                s.JuxianzhuangDynamic = new ProActiveWindow { ActiveStartTime = Now.AddSeconds(1).Ticks, ActiveEndTime = Now.AddDays(2).AddMinutes(5).AddSeconds(30).Ticks };
                s.JuxianzhuangDefault = new ProActiveWindow { ActiveStartTime = Now.AddDays(-1).Ticks, ActiveEndTime = Now.AddSeconds(30).AddHours(3).Ticks };
            });
            Assert.Equal("2天5分钟", game.Label("JuXianZhuangSpecialItem/TimeLabel"));
            Assert.Equal("3小时", game.Label("JuXianZhuangItem/TimeLabel"));

            game = OpenEvents(s => s.JuxianzhuangDynamic = new ProActiveWindow { ActiveStartTime = Now.AddMinutes(-5).Ticks, ActiveEndTime = Now.AddMinutes(-1).Ticks });
            Assert.False(game.Shown("JuXianZhuangSpecialItem"));
        }

        /// <summary>
        /// Without a window, the regular event stays locked and blank even at level 60, and
        /// clicking it gives its level tip.
        /// </summary>
        [Fact]
        public void TheRegularEventIsLockedWithoutAWindowWhateverTheLevel()
        {
            Game game = OpenEvents(s => { s.JuxianzhuangDefault = null; s.Player.Level = 60; });
            Assert.True(game.Shown("JuXianZhuangItem/LockSprite"));
            Assert.Equal(string.Empty, game.Label("JuXianZhuangItem/TimeLabel"));
            game.Click("JuXianZhuangItem");
            Assert.Contains("Tip: 镖局8级开启聚贤庄委任", game.TakeOutput());
        }

        /// <summary>
        /// A locked item tips and leaves the selection alone. A first click selects an item, and a
        /// second click on the selected item enters it. Closing an event screen rebuilds the list
        /// from the server, so an end moved to Now plus one hour reads 59 minutes. Enter opens the
        /// selected item's screen, and close returns to the list.
        /// </summary>
        [Fact]
        public void ALockedItemTipsSelectingTwiceOrEnterGoesInAndComingBackRebuildsFromTheServer()
        {
            Game game = OpenEvents();
            game.Click("AdventureItem");
            Assert.Contains("Tip: 镖局18级开启奇遇", game.TakeOutput());
            Assert.True(game.Shown("SFExpressItem/SelectedSprite"));
            game.Click("JieBiaoItem");
            Assert.True(game.Shown("JieBiaoItem/SelectedSprite"));
            game.Click("JieBiaoItem");
            Assert.StartsWith("降龙十八掌 x3", game.Label("KongfuRobUITask/SimpleInfoUI/TextLabel"));
            game.Server.JuxianzhuangDynamic.ActiveEndTime = Now.AddHours(1).Ticks;
            game.Click("CloseButton");
            Assert.Equal("59分钟", game.Label("JuXianZhuangSpecialItem/TimeLabel"));

            game.Click("SFExpressItem");
            game.Click("EnterButton");
            Assert.Equal("当前路线：洛阳至长安，剩余次数5", game.Label("SFExpressageUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            game.Click("JuXianZhuangItem");
            game.Click("EnterButton");
            Assert.StartsWith("委任时间：2026-12-12 00:00", game.Label("JuXianZhuangWeiRenUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            Assert.True(game.Shown("DescribeLabel"));
        }

        /// <summary>
        /// These events query the server before their screen shows the floor and count or the
        /// progress. Closing the adventure screen goes to the main scene, not the list.
        /// </summary>
        [Fact]
        public void InstanceAndAdventureAskTheServerFirst()
        {
            Game game = OpenEvents(s => s.Player.Level = 25);
            game.Click("ChuangWangBaoZangItem");
            game.Click("EnterButton");
            Assert.StartsWith("闯王宝藏·第一层，剩余次数3", game.Label("ChuangWangBaoZangUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            Assert.True(game.Shown("DescribeLabel"));
            game.Click("AdventureItem");
            game.Click("EnterButton");
            Assert.Equal("华山论剑，进度40%", game.Label("AdventureUITask/SimpleInfoUI/TextLabel"));
            game.Click("CloseButton");
            Assert.True(game.Shown("GoldLabel"));
        }

        /// <summary>
        /// With the server stopping, enter only gives the relogin tip, and the list stays.
        /// </summary>
        [Fact]
        public void WhenTheServerIsStoppingTheEnterGivesTheReloginTip()
        {
            Game game = OpenEvents();
            game.Server.Stopping = true;
            game.Click("EnterButton");
            Assert.Contains("Tip: 服务器即将维护，请重新登录", game.TakeOutput());
            Assert.True(game.Shown("DescribeLabel"));
        }

        [Fact]
        public void TheMainButtonGoesBack()
        {
            Game game = OpenEvents();
            game.Click("MainUIButton");
            Assert.False(game.Shown("DescribeLabel"));
            Assert.True(game.Shown("GoldLabel"));
        }

        /// <summary>
        /// Guide step 3 selects the rob item and shows its text. Clicks elsewhere are ignored until
        /// the guide label is clicked, after which selection works again.
        /// </summary>
        [Fact]
        public void AGuideStepSelectsItsItemAndBlocksInputUntilItIsClicked()
        {
            Game game = OpenEvents(s => s.Player.UserGuideStep = 3);
            Assert.True(game.Shown("JieBiaoItem/SelectedSprite"));
            Assert.Equal("劫镖可以抢夺武功残页", game.Label("GuideLabel"));
            game.Click("SFExpressItem");
            Assert.True(game.Shown("JieBiaoItem/SelectedSprite"));
            game.Click("GuideLabel");
            Assert.False(game.Shown("GuideLabel"));
            game.Click("SFExpressItem");
            Assert.True(game.Shown("SFExpressItem/SelectedSprite"));
        }

        /// <summary>
        /// Step 1 selects the regular event. After its label is clicked and the express selected, a
        /// new guide text appears, and enter does nothing until that label is clicked too.
        /// </summary>
        [Fact]
        public void AClickActivatedStepLaunchesOnTheNextClick()
        {
            Game game = OpenEvents(s => s.Player.UserGuideStep = 1);
            Assert.True(game.Shown("JuXianZhuangItem/SelectedSprite"));
            game.Click("GuideLabel");
            game.Click("SFExpressItem");
            Assert.Equal("点击进入开始委任", game.Label("GuideLabel"));
            game.Click("EnterButton");
            Assert.False(game.Shown("SFExpressageUITask/SimpleInfoUI/TextLabel"));
            game.Click("GuideLabel");
            game.Click("EnterButton");
            Assert.True(game.Shown("SFExpressageUITask/SimpleInfoUI/TextLabel"));
        }
    }
}
