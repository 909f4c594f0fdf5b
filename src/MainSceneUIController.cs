/*
 * Shows the player's gold and level on the main scene and passes clicks on the activity and PVE
 * event buttons to their events, which ClearContext empties.
 */
using System;
using UnityEngine;
using Quaterex.ProjectM.Core;

/// <summary>
/// The main scene: the player's gold and level, and the buttons to the activity and PVE event screens.
/// </summary>
public class MainSceneUIController : UIControllerBase
{
    [AutoBind]
    public UILabel GoldLabel;
    [AutoBind]
    public UILabel LevelLabel;
    [AutoBind]
    public UIButton ActivityButton;
    [AutoBind]
    public UIButton PVEEventButton;

    public event Action EventOnActivityButtonClick;
    public event Action EventOnPVEEventButtonClick;

    void Awake()
    {
        UIEventListener.Get(ActivityButton.gameObject).onClick += OnActivityButtonClick;
        UIEventListener.Get(PVEEventButton.gameObject).onClick += OnPVEEventButtonClick;
    }

    public override void ClearContext()
    {
        EventOnActivityButtonClick = null;
        EventOnPVEEventButtonClick = null;
    }

    public void SetPlayerInfo(int gold, int level)
    {
        // Both values are written as plain decimal text.
        GoldLabel.text = gold.ToString();
        LevelLabel.text = level.ToString();
    }

    private void OnActivityButtonClick(GameObject go)
    {
        // The event is raised only when it has subscribers, so a click with none does nothing.
        if (EventOnActivityButtonClick != null)
            EventOnActivityButtonClick();
    }

    private void OnPVEEventButtonClick(GameObject go)
    {
        if (EventOnPVEEventButtonClick != null)
            EventOnPVEEventButtonClick();
    }
}
