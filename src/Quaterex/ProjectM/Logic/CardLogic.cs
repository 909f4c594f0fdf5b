using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.VO;

namespace Quaterex.ProjectM.Logic
{
    /// <summary>
    /// Rules of a card's growth that the card info screen shows.
    /// </summary>
    public static class CardLogic
    {
        /// <summary>
        /// The first passive skill that unlocks above this evolution, or null at the top.
        /// </summary>
        public static ConfCardPassiveSkill GetNextUnlockSkill(int cardId, int evolution)
        {
            ConfCardPassiveSkill next = null;
            foreach (ConfCardPassiveSkill skill in LogicDataHelper.ConfigDataLoader.GetCardPassiveSkills(cardId))
            {
                if (skill.UnlockEvolution > evolution && (next == null || skill.UnlockEvolution < next.UnlockEvolution))
                    next = skill;
            }
            return next;
        }

        /// <summary>
        /// Each needed item with the player's count against the need.
        /// </summary>
        public static CardEvolutionNeedVO GetEvolutionNeeds(ConfCardEvolution evolution, PlayerContext player, Dictionary<string, SpriteInfo> spriteDict)
        {
            CardEvolutionNeedVO needs = new CardEvolutionNeedVO();
            foreach (ConfBoxItem item in evolution.NeedItems)
            {
                string iconPath;
                string quality;
                bool isAutoAdaptForPixel8888 = false;
                PlayerContext.GetDetailFromItemIdAndType(item.Type, item.Id, out iconPath, out quality, ref isAutoAdaptForPixel8888);
                SpriteInfo sprite = null;
                if (iconPath != null)
                    spriteDict.TryGetValue(iconPath, out sprite);
                needs.Sprites.Add(sprite);
                needs.Counts.Add(new KeyValuePair<uint, uint>((uint)player.GetItemCount(item.Id), (uint)item.Num));
                needs.Items.Add(new KeyValuePair<ItemType, int>(item.Type, item.Id));
            }
            return needs;
        }
    }
}
