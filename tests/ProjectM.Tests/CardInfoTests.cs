/*
 * Opens a card's info screen from the time-limited gacha tab and checks its main, enhance,
 * evolution and link panels. It also checks the colours that mark met and unmet requirements.
 * Server edits made before login, such as an added card or changed resources, decide those
 * colours.
 */
using System;
using Quaterex.ProjectM.Protocol;
using ServerStandIn;
using UnityEngine;
using Xunit;

namespace ProjectM.Tests
{
    public class CardInfoTests
    {
        private static Game OpenCard(string card, Action<ServerState> edit = null)
        {
            Game game = new Game(edit);
            game.Click("ActivityButton");
            game.Click("TimeLimitedGachaTabItem");
            game.Click(card);
            return game;
        }

        /// <summary>
        /// The enhance button replaces the main info panel. The evolution item count reads owned
        /// over needed, three over two, and the item's sprite opens the item info dialog.
        /// </summary>
        [Fact]
        public void AGachaCardOpensAllPanelsFilledAndANeededItemOpensItsInfo()
        {
            Game game = OpenCard("card2");
            Assert.Equal("东方不败", game.Label("Name-value"));
            Assert.Equal("刺客", game.Label("ProfessionValueLabel"));
            Assert.Equal("X 4", game.Label("SkillCostLabel"));
            Assert.Equal("skillball_needle", game.Find("SkillBallBg").GetComponent<UISprite>().spriteName);
            game.Click("EnhanceButton");
            Assert.False(game.Shown("Name-value"));
            Assert.Equal("120", game.Label("EnhanceRoot_Preview_LabelOldATKValue"));
            Assert.Equal("140", game.Label("EnhanceRoot_Preview_LabelNewATKValue"));
            Assert.Equal("LV:1/60", game.Label("EnhanceRoot_DetailInfo_LabelLevel"));
            game.Click("EvolutionButton");
            Assert.Equal("破剑式", game.Label("EvolutionRoot_Preview_PassiveSkillName"));
            Assert.Equal("3/2", game.Label("EvolutionRoot_DetailInfo_ItemInfo_Item1/ItemInfoNum"));
            game.Click("EvolutionRoot_DetailInfo_ItemInfo_Item1/ItemInfoSprite");
            Assert.Equal("突破石", game.Label("ItemInfoUITask/SimpleInfoUI/TitleLabel"));
            game.Click("ItemInfoUITask/SimpleInfoUI/CloseButton");
            game.Click("LinkButton");
            Assert.Equal("日月神教", game.Label("FriendsLinkNameLabel1"));
        }

        /// <summary>
        /// With card 4002 owned, the first friend link shows green and the second gray. Link slots
        /// beyond the card's link data are hidden rather than shown empty.
        /// </summary>
        [Fact]
        public void LinkSlotsPastTheDataAreHiddenAndOwnedLinksShowUnlocked()
        {
            Game game = OpenCard("card0", s => s.Server_AddCard(4002));
            game.Click("LinkButton");
            Assert.False(game.Shown("FriendsLinkNameLabel3"));
            Assert.False(game.Shown("WeaponLinkNameLabel2"));
            Assert.Equal(Color.green, game.Find("FriendsLinkNameLabel1").GetComponent<UILabel>().color);
            Assert.Equal(Color.gray, game.Find("FriendsLinkNameLabel2").GetComponent<UILabel>().color);
            Assert.Equal("学会凌波微步，闪避+10%", game.Label("KongfuLinkDescLabel1"));
        }

        /// <summary>
        /// The unlocked first passive skill has no unlock text and a green name, while the locked
        /// third skill shows its unlock condition and a white name. With experience 99 the enhance
        /// count turns red. The money of 10000 and the first evolution item show white, while the
        /// need level and the second evolution item show red.
        /// </summary>
        [Fact]
        public void ShortAndMetRequirementsTakeTheirColoursAndLockedSkillsTheirUnlockText()
        {
            Game game = OpenCard("card2", s => { s.Player.ExpPoint = 99; s.Player.Money = 10000; s.Player.Items[3001] = 4; });
            Assert.Equal(string.Empty, game.Label("PassiveSkill0/UnLockCondition"));
            Assert.Equal(Color.green, game.Find("PassiveSkill0/SkillName").GetComponent<UILabel>().color);
            Assert.Equal("（突破到+3解锁）", game.Label("PassiveSkill2/UnLockCondition"));
            Assert.Equal(Color.white, game.Find("PassiveSkill2/SkillName").GetComponent<UILabel>().color);
            game.Click("EnhanceButton");
            Assert.Equal(Color.red, game.Find("EnhanceRoot_DetailInfo_LabelHasLiLianNum").GetComponent<UILabel>().color);
            game.Click("EvolutionButton");
            Assert.Equal(Color.red, game.Find("EvolutionRoot_DetailInfo_LabelNeedLevelValue").GetComponent<UILabel>().color);
            Assert.Equal(Color.white, game.Find("EvolutionRoot_DetailInfo_CostMoneyValue").GetComponent<UILabel>().color);
            Assert.Equal(Color.white, game.Find("EvolutionRoot_DetailInfo_ItemInfo_Item1/ItemInfoNum").GetComponent<UILabel>().color);
            Assert.Equal(Color.red, game.Find("EvolutionRoot_DetailInfo_ItemInfo_Item2/ItemInfoNum").GetComponent<UILabel>().color);
            Assert.False(game.Shown("FlyLeverequire"));
        }
    }

    /// <summary>
    /// Gives the edited state a new card. The post-increment hands out instance ids in sequence: a
    /// first card gets the current NextCardInstanceId and the counter moves on by one, as the gacha
    /// score box test checks with 1000 and 1001.
    /// </summary>
    internal static class ServerStateExtensions
    {
        public static void Server_AddCard(this ServerState state, int cardId)
        {
            state.Player.Cards.Add(new ProCardInfo { InstanceId = state.NextCardInstanceId++, CardId = cardId });
        }
    }
}
