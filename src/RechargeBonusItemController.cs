/*
 * Controls one gift box of the accumulated recharge activity. The owner sets BoxIndex and the
 * click handlers. UpdateRechargeBonusBoxItemState reads the player's recharge context, works out
 * the box state and writes the needed total and a state label. Button clicks pass this controller
 * to the handler the owner set, and ClearContext drops both handlers.
 */
using System;
using UnityEngine;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.Protocol;

/// <summary>
/// One box of the accumulated recharge event: the total it needs, its state, preview and get.
/// </summary>
public class RechargeBonusItemController : UIControllerBase
{
    public enum BonusBoxState
    {
        NotReady,
        Ready,
        Opened,
    }

    [AutoBind]
    public UILabel AchieveLabel;
    [AutoBind]
    public UIButton PreviewButton;
    [AutoBind]
    public UIButton GetButton;
    [AutoBind("GetButton/StateLabel")]
    public UILabel StateLabel;

    [HideInInspector]
    public int BoxIndex;

    public BonusBoxState BoxState { get; private set; }

    private event Action<RechargeBonusItemController> _eventOnPreviewClick;
    private event Action<RechargeBonusItemController> _eventOnGetClick;

    void Awake()
    {
        // The listeners are added once in Awake and call whichever handler is set at click time,
        // so the setters can swap handlers without re-hooking.
        UIEventListener.Get(PreviewButton.gameObject).onClick += go => { if (_eventOnPreviewClick != null) _eventOnPreviewClick(this); };
        UIEventListener.Get(GetButton.gameObject).onClick += go => { if (_eventOnGetClick != null) _eventOnGetClick(this); };
    }

    public override void ClearContext()
    {
        _eventOnPreviewClick = null;
        _eventOnGetClick = null;
    }

    /// <summary>
    /// Opened when taken, ready when the total reaches the box's need, else not ready.
    /// </summary>
    public void UpdateRechargeBonusBoxItemState()
    {
        ProRechargeActivity ctx = GameClient.instance.playerContext.RechargeActivityCtx;
        // BoxIndex must be a valid index into the active box list.
        ProRechargeGiftBox box = ctx.ActiveGiftBoxInfoList[BoxIndex];
        // Opened wins over the total check. Otherwise, a total of 300 against an AchieveNum of 500
        // is NotReady, and 500 or more is Ready.
        if (box.IsOpened)
            BoxState = BonusBoxState.Opened;
        else if (ctx.TotalRechargeNum >= box.AchieveNum)
            BoxState = BonusBoxState.Ready;
        else
            BoxState = BonusBoxState.NotReady;
        AchieveLabel.text = box.AchieveNum.ToString();
        // The array is indexed by the enum value, so the key order must match NotReady, Ready,
        // Opened.
        string[] keys = { "GameActivityUI_BoxNotReady", "MailDetailUI_GetAward", "MailDetailUI_GotAward" };
        StateLabel.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(keys[(int)BoxState]).Value;
    }

    public void SetBoxPreviewClickEvent(Action<RechargeBonusItemController> action)
    {
        // Assignment replaces any earlier handler, so only one runs per click.
        _eventOnPreviewClick = action;
    }

    public void SetBoxButtonClickEvent(Action<RechargeBonusItemController> action)
    {
        _eventOnGetClick = action;
    }
}
