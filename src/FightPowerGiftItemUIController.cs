/*
 * Shows one fight power gift row: the fight power needed, a tile for each content entry of a
 * static box, and a get button whose label reflects one of three states. The owner sets Index. The
 * get button reports that Index, and clicks on content tiles are forwarded as the tile's own
 * controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

/// <summary>
/// One fight power gift: the fight power it needs, one tile a content entry, and the get button.
/// </summary>
public class FightPowerGiftItemUIController : UIControllerBase
{
    [AutoBind]
    public UILabel FightPowerLabel;
    [AutoBind]
    public UIGrid ItemGrid;
    [AutoBind("ItemGrid/DropItemSource")]
    public CommonDropItemUIController DropItemSource;
    [AutoBind]
    public UIButton GetButton;
    [AutoBind("GetButton/StateLabel")]
    public UILabel StateLabel;

    [HideInInspector]
    public int Index;

    public event Action<CommonDropItemUIController> EvntOnGiftItemSpriteClick;
    public event Action<int> EvntOnGiftItemButtonClick;

    private List<CommonDropItemUIController> _items = new List<CommonDropItemUIController>();

    void Awake()
    {
        UIEventListener.Get(GetButton.gameObject).onClick += go => { if (EvntOnGiftItemButtonClick != null) EvntOnGiftItemButtonClick(Index); };
    }

    public override void ClearContext()
    {
        EvntOnGiftItemSpriteClick = null;
        EvntOnGiftItemButtonClick = null;
    }

    public void SetFightPowerGiftItem(ConfStaticBox box, Dictionary<string, SpriteInfo> spriteDict)
    {
        // Old tiles are unparented and destroyed before the rebuild, so calling this again
        // replaces the content instead of adding to it.
        foreach (CommonDropItemUIController item in _items)
        {
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        _items.Clear();
        int i = 0;
        foreach (ConfBoxItem content in box.Content)
        {
            GameObject go = NGUITools.AddChild(ItemGrid.gameObject, DropItemSource.gameObject);
            // Tiles are named DropItem0, DropItem1 and so on, in the box's content order.
            go.name = "DropItem" + i++;
            // Clones are turned on explicitly, whatever the state of the template.
            go.SetActive(true);
            CommonDropItemUIController item = go.GetComponent<CommonDropItemUIController>();
            // Each box entry is turned into a drop record so the shared drop tile can draw it. The
            // type goes through int and is cast back to ItemType in SetDropItem.
            item.SetCommonDropItem(new ProDropItemInfo { Type = (int)content.Type, Id = content.Id, Num = content.Num }, spriteDict);
            // The gift's event is read when the click happens, so subscribers added after this
            // call still get the click.
            item.EventOnClick += c => { if (EvntOnGiftItemSpriteClick != null) EvntOnGiftItemSpriteClick(c); };
            _items.Add(item);
        }
        ItemGrid.Reposition();
    }

    public void SetFightPowerNum(int fightPower)
    {
        FightPowerLabel.text = fightPower.ToString();
    }

    /// <summary>
    /// 0 fight power short, 1 can be taken, 2 taken.
    /// </summary>
    public void SetGetButtonState(int state)
    {
        // The state indexes this array of string table keys: 0 shows the first key, 1 the second
        // and 2 the third. Any other value throws IndexOutOfRangeException.
        string[] keys = { "FightPowerGiftPowerIsLack", "MailDetailUI_GetAward", "MailDetailUI_GotAward" };
        StateLabel.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(keys[state]).Value;
    }
}
