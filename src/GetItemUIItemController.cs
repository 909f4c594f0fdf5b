/*
 * Draws one item tile from an item type and id: it looks up the icon path through PlayerContext,
 * finds the sprite in the given dictionary and sets the item's name and a count text. Both public
 * setters go through SetItem. They differ only in where the type and id come from and in what the
 * count shows.
 */
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

/// <summary>
/// One item tile: icon, name and count.
/// </summary>
public class GetItemUIItemController : UIControllerBase
{
    [AutoBind]
    public UISprite IconSprite;
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public UILabel CountLabel;

    public void SetFirstRechargeGiftItem(ConfFirstRechargeGiftBox giftBox, Dictionary<string, SpriteInfo> spriteDict)
    {
        // First recharge gifts show an empty count.
        SetItem(giftBox.ItemType, giftBox.ItemId, string.Empty, spriteDict);
    }

    public void SetDropItem(ProDropItemInfo item, Dictionary<string, SpriteInfo> spriteDict)
    {
        // The count is shown as "x" and the number, so a drop with Num 5 shows "x5".
        SetItem((ItemType)item.Type, item.Id, "x" + item.Num, spriteDict);
    }

    private void SetItem(ItemType type, int id, string count, Dictionary<string, SpriteInfo> spriteDict)
    {
        string iconPath;
        string quality;
        bool isAutoAdaptForPixel8888 = false;
        PlayerContext.GetDetailFromItemIdAndType(type, id, out iconPath, out quality, ref isAutoAdaptForPixel8888);
        SpriteInfo sprite = null;
        // A null icon path skips the lookup. A path that is not in the dictionary leaves the
        // sprite null as well, and both cases blank the icon below.
        if (iconPath != null)
            spriteDict.TryGetValue(iconPath, out sprite);
        IconSprite.atlas = sprite == null ? null : sprite.atlas;
        IconSprite.spriteName = sprite == null ? string.Empty : sprite.spriteName;
        NameLabel.text = PlayerContext.GetItemName(type, id);
        CountLabel.text = count;
    }
}
