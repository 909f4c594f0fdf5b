/*
 * Represents one required-item slot of the evolution panel. It shows an icon and an owned/needed
 * count, stores the item type and table id, and raises its click event with itself when the icon
 * is clicked.
 */
using System;
using Quaterex;
using Quaterex.ProjectM.Core;
using UnityEngine;
using Quaterex.ProjectM.Config;

public class CardInfoUINeedItemSubController : UIControllerBase
{
    /// <summary>
    /// 物品类型
    /// </summary>
    [HideInInspector]
    public ItemType ItemType { get; set; }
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

    #endregion

    [HideInInspector]
    public  event Action<CardInfoUINeedItemSubController> eventOnCardNeedItemClick;

    private void Awake()
    {
        // Clicks are taken from the icon sprite's GameObject through UIEventListener, not from a
        // separate button.
        UIEventListener.Get(itemSprite.gameObject).onClick += OnCardNeedItemClick;
    }

    public override void ClearContext()
    {
        eventOnCardNeedItemClick = null;
    }

	public void SetNeedItemClickEvent(System.Action<CardInfoUINeedItemSubController> action)
	{
		// Clearing before adding leaves exactly one handler, so repeated registration never
		// stacks; a null action leaves no handler at all.
		eventOnCardNeedItemClick = null;
		eventOnCardNeedItemClick += action;
	}

    public void SetBaseItemInfo(ItemType itemType, int itemId)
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
            // Clearing the atlas hides the old icon when no sprite is given.
            itemSprite.atlas = null;
        }
    }

    public void SetItemInfoNum(uint hasNum,uint needNum)
    {
        itemNumLabel.text = string.Format("{0}/{1}", hasNum.ToString(), needNum.ToString());
        // 3 of 5 shows "3/5" in red, while owning at least the needed amount shows white.
        if (hasNum < needNum)
            itemNumLabel.color = Color.red;
        else
            itemNumLabel.color = Color.white;
    }

    private void OnCardNeedItemClick(GameObject go)
    {
        if (eventOnCardNeedItemClick != null)
        {
            eventOnCardNeedItemClick(this);
        }
    }
}
