/*
 * Builds a client-side card from its instance id and card id. It looks up the card's config row,
 * then follows that row's CardPictureId to the matching picture row in the loaded tables.
 */
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.LogicData;

namespace Quaterex.ProjectM.ClientLogicData
{
    /// <summary>
    /// A card instance the player owns, with its config rows.
    /// </summary>
    public class ClientCardInfo
    {
        public ulong InstanceId;
        public ConfCardInfo confCardInfo;
        public ConfCardPictureInfo confCardPictureInfo;

        public ClientCardInfo(ulong instanceId, int cardId)
        {
            InstanceId = instanceId;
            confCardInfo = LogicDataHelper.ConfigDataLoader.GetCardInfo(cardId);
            confCardPictureInfo = LogicDataHelper.ConfigDataLoader.GetCardPictureInfo(confCardInfo.CardPictureId);
        }
    }
}
