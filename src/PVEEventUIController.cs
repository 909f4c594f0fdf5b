/*
 * Builds and runs the PVE event list. ReloadItems clears the last build, each Add method clones
 * the item template and sets its name text from the string table, and FinishAddAction lays the
 * list out and resets its scroll. SetCurrentSelectedItem keeps one highlighted item, and
 * DoEventOnEventItemClick plays a short scale effect before running the caller's action. The enter
 * and main buttons are passed to events, and the references to the added items are kept so the
 * owner can reach particular events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;

/// <summary>
/// The PVE events screen: the event list built item by item, the selected item's description, the enter
/// and main buttons.
/// </summary>
public class PVEEventUIController : UIControllerBase
{
    [AutoBind]
    public UIButton EnterButton;
    [AutoBind]
    public UIButton MainUIButton;
    [AutoBind]
    public UILabel DescribeLabel;
    [AutoBind]
    public UIScrollView EventListScrollView;
    [AutoBind]
    public UIGrid EventListGrid;
    [AutoBind("EventListGrid/EventItemSource")]
    public PVEEventItemController EventItemSource;
    [AutoBind("EventListScrollBar")]
    public UIScrollBar eventListScrollBar;

    public event Action eventOnEnterButtonClick;
    public event Action eventOnMainUIButtonClick;

    /// <summary>
    /// Items in the order they were added; emptied by ReloadItems.
    /// </summary>
    [HideInInspector]
    public List<PVEEventItemController> subControllerList = new List<PVEEventItemController>();
    /// <summary>
    /// The item last passed to SetCurrentSelectedItem, and null after ReloadItems.
    /// </summary>
    [HideInInspector]
    public PVEEventItemController currentSelectedItem;
    [HideInInspector]
    public PVEEventItemController SFExpressageController;
    [HideInInspector]
    public PVEEventItemController normalJuXianZhuangController;
    [HideInInspector]
    public PVEEventItemController jieBiaoController;
    [HideInInspector]
    public PVEEventItemController adventureController;
    [HideInInspector]
    public PVEEventItemController chuangWangBaoZangController;

    /// <summary>
    /// Frames between an item's click effect and its action.
    /// </summary>
    public int ClickEffectFrames = 3;

    void Awake()
    {
        UIEventListener.Get(EnterButton.gameObject).onClick += go => { if (eventOnEnterButtonClick != null) eventOnEnterButtonClick(); };
        UIEventListener.Get(MainUIButton.gameObject).onClick += go => { if (eventOnMainUIButtonClick != null) eventOnMainUIButtonClick(); };
    }

    public override void ClearContext()
    {
        eventOnEnterButtonClick = null;
        eventOnMainUIButtonClick = null;
    }

    /// <summary>
    /// Drops the items of the last build.
    /// </summary>
    public void ReloadItems()
    {
        // Old items are unparented before Destroy, so FinishAddAction does not lay out items that
        // are going away.
        foreach (PVEEventItemController item in subControllerList)
        {
            item.transform.parent = null;
            Destroy(item.gameObject);
        }
        subControllerList.Clear();
        // Every named reference is cleared with the list, so none of them can point at a destroyed
        // item.
        currentSelectedItem = null;
        SFExpressageController = null;
        normalJuXianZhuangController = null;
        jieBiaoController = null;
        adventureController = null;
        chuangWangBaoZangController = null;
    }

    public void AddSFExpressageItem(bool locked)
    {
        SFExpressageController = AddItem("SFExpressItem", UIFunctionType.SFExpress, locked, string.Empty);
    }

    public void AddJuXianZhuangSpecialItem(bool locked, string timeStr)
    {
        // The special item uses the same function type as the normal JuXianZhuang item, but is
        // kept only in subControllerList and in no named field.
        AddItem("JuXianZhuangSpecialItem", UIFunctionType.JuxianzhuangTask, locked, timeStr);
    }

    public void AddJuXianZhuangItem(bool locked, string timeStr = "")
    {
        // The time text defaults to empty, which leaves the time label blank.
        normalJuXianZhuangController = AddItem("JuXianZhuangItem", UIFunctionType.JuxianzhuangTask, locked, timeStr);
    }

    public void AddJieBiaoItem(bool locked)
    {
        jieBiaoController = AddItem("JieBiaoItem", UIFunctionType.KongfuRob, locked, string.Empty);
    }

    public void AddAdventureItem(bool locked)
    {
        adventureController = AddItem("AdventureItem", UIFunctionType.Adventure, locked, string.Empty);
    }

    public void AddChuanWangBaoZangItem(bool locked)
    {
        chuangWangBaoZangController = AddItem("ChuangWangBaoZangItem", UIFunctionType.ActiveInstance, locked, string.Empty);
    }

    /// <summary>
    /// The name text comes from the string table key "PVEEvent_" plus the item name, so
    /// AddAdventureItem reads "PVEEvent_AdventureItem". Each new item starts unselected.
    /// </summary>
    private PVEEventItemController AddItem(string itemName, UIFunctionType type, bool locked, string timeStr)
    {
        GameObject go = NGUITools.AddChild(EventListGrid.gameObject, EventItemSource.gameObject);
        go.name = itemName;
        // Clones are turned on explicitly, whatever the state of the template.
        go.SetActive(true);
        PVEEventItemController item = go.GetComponent<PVEEventItemController>();
        item.SetEventInfo(type, LogicDataHelper.ConfigDataLoader.GetStringTableInfo("PVEEvent_" + itemName).Value, locked, timeStr);
        item.SetSelected(false);
        subControllerList.Add(item);
        return item;
    }

    /// <summary>
    /// Lays the list out; subControllerList keeps the order the items were added in.
    /// </summary>
    public void FinishAddAction()
    {
        // Call this after the last Add, so the grid lays out all the items and the scroll view
        // starts from its reset position.
        EventListGrid.Reposition();
        EventListScrollView.ResetPosition();
    }

    public void SetCurrentSelectedItem(PVEEventItemController item)
    {
        // Passing null, or an item not in the list, leaves every item unhighlighted.
        currentSelectedItem = item;
        foreach (PVEEventItemController controller in subControllerList)
            controller.SetSelected(controller == item);
    }

    public void SetDescribeInfo(string info)
    {
        DescribeLabel.text = info;
    }

    public void EnableAllScrollView()
    {
        // Only the scroll view component is switched. The items and their clicks stay as they
        // were.
        EventListScrollView.enabled = true;
    }

    public void DisableAllScrollView()
    {
        EventListScrollView.enabled = false;
    }

    /// <summary>
    /// The item's click effect, then the action a few frames later.
    /// </summary>
    public void DoEventOnEventItemClick(PVEEventItemController item, Action action)
    {
        // Scales the item to 1.1 in x and y over 0.1 seconds as click feedback.
        iTween.ScaleTo(item.gameObject, iTween.Hash("scale", new Vector3(1.1f, 1.1f, 1f), "time", 0.1f));
        ExcuteNextUpdate(() =>
        {
            // The scale is set back to one before the action runs, so the item is back at normal
            // size whatever the tween had reached.
            item.transform.localScale = Vector3.one;
            action();
        }, ClickEffectFrames);
    }
}
