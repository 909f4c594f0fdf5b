using System.Collections.Generic;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

namespace Quaterex.ProjectM.VO
{
    /// <summary>
    /// The items an evolution needs, as the three parallel lists the evolution panel takes.
    /// </summary>
    public class CardEvolutionNeedVO
    {
        public List<SpriteInfo> Sprites = new List<SpriteInfo>();
        public List<KeyValuePair<uint, uint>> Counts = new List<KeyValuePair<uint, uint>>();
        public List<KeyValuePair<ItemType, int>> Items = new List<KeyValuePair<ItemType, int>>();
    }
}
