/*
 * Shows one PVE event in the list and keeps its function type and lock flag, so click handlers can
 * read them. A click on the item raises eventOnPVEEventItemClick with the item itself.
 */
using System;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

/// <summary>
/// One PVE event in the list: its name, countdown, lock and selected look.
/// </summary>
public class PVEEventItemController : UIControllerBase
{
    [AutoBind]
    public UILabel NameLabel;
    [AutoBind]
    public UILabel TimeLabel;
    [AutoBind]
    public GameObject LockSprite;
    [AutoBind]
    public GameObject SelectedSprite;

    [HideInInspector]
    public UIFunctionType PVEEventType;
    [HideInInspector]
    public bool IsLocked;

    public event Action<PVEEventItemController> eventOnPVEEventItemClick;

    void Awake()
    {
        UIEventListener.Get(gameObject).onClick += go => { if (eventOnPVEEventItemClick != null) eventOnPVEEventItemClick(this); };
    }

    public override void ClearContext()
    {
        eventOnPVEEventItemClick = null;
    }

    public void SetEventInfo(UIFunctionType type, string eventName, bool isLocked, string timeStr)
    {
        PVEEventType = type;
        IsLocked = isLocked;
        NameLabel.text = eventName;
        TimeLabel.text = timeStr;
        // The lock sprite is shown exactly when the item is locked.
        LockSprite.SetActive(isLocked);
    }

    public void SetSelected(bool selected)
    {
        // Only toggles the highlight; the owner list keeps track of which item is selected.
        SelectedSprite.SetActive(selected);
    }
}
