/*
 * Represents one required-item slot that shows an icon and an owned/needed count and reports
 * clicks on its button. SetBaseItemInfo stores the item's type and table id, so a click handler,
 * which receives this controller, can tell which item was clicked. ClearContext drops all
 * subscribed handlers.
 */
using System;
using Quaterex;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

public class CardInfoUIEvolutionNeedItemSubController : UIControllerBase
{
    /// <summary>
    /// 物品类型
    /// </summary>
    [HideInInspector]
    public byte ItemType { get; set; }
    /// <summary>
    /// 物品表ID
    /// </summary>
    [HideInInspector]
    public int ItemId { get; set; }

    #region autoBind

    [AutoBind("ItemInfoSprite")]
    public UISprite itemSprite;

    [AutoBind("ItemInfoNum")]
    public UILabel itemNumLabel;

    [AutoBind("ItemInfoButton")]
    public UIButton itemButton;

    #endregion

    [HideInInspector]
    public event Action<CardInfoUIEvolutionNeedItemSubController> eventOnCardEvolutionNeedItemClick;

    private void Awake()
    {
        // Subscribes once, on Awake, to the button's click through UIEventListener. ClearContext
        // removes the event's handlers but not this subscription.
        UIEventListener.Get(itemButton.gameObject).onClick += OnCardEvolutionNeedItemClick;
    }

    public override void ClearContext()
    {
        eventOnCardEvolutionNeedItemClick = null;
    }

    public void SetBaseItemInfo(byte itemType, int itemId)
    {
        ItemType = itemType;
        ItemId = itemId;
    }

    public void SetItemSprite(SpriteInfo sprite)
    {
        if (sprite != null)
        {
            itemSprite.atlas = sprite.atlas;
            itemSprite.spriteName = sprite.spriteName;
        }
        else
        {
            // Clearing the atlas for a null sprite makes the slot show no icon instead of the
            // previous one.
            itemSprite.atlas = null;
        }
    }

    public void SetItemInfoNum(uint hasNum, uint needNum)
    {
        itemNumLabel.text = string.Format("{0}/{1}", hasNum.ToString(), needNum.ToString());
        // Red marks a shortfall: 2 of 5 shows "2/5" in red, while 5 of 5 shows white.
        if (hasNum < needNum)
            itemNumLabel.color = Color.red;
        else
            itemNumLabel.color = Color.white;
    }

    private void OnCardEvolutionNeedItemClick(GameObject go)
    {
        if (eventOnCardEvolutionNeedItemClick != null)
        {
            eventOnCardEvolutionNeedItemClick(this);
        }
    }
}
