/*
 * Shows one dropped item with the inherited tile display, keeps the drop so click handlers can
 * read it, and passes clicks on the whole tile to EventOnClick with the tile itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Protocol;

/// <summary>
/// An item tile that keeps the drop it shows and reports clicks on it.
/// </summary>
public class CommonDropItemUIController : GetItemUIItemController
{
    [HideInInspector]
    public ProDropItemInfo DropItemInfo;

    public event Action<CommonDropItemUIController> EventOnClick;

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick += OnClick;
    }

    public override void ClearContext()
    {
        EventOnClick = null;
    }

    public void SetCommonDropItem(ProDropItemInfo item, Dictionary<string, SpriteInfo> spriteDict)
    {
        // The drop is stored before drawing, so DropItemInfo always matches what is shown.
        DropItemInfo = item;
        SetDropItem(item, spriteDict);
    }

    private void OnClick(GameObject go)
    {
        // Raises EventOnClick only when it has subscribers, so an unwatched tile ignores clicks.
        if (EventOnClick != null)
            EventOnClick(this);
    }
}
