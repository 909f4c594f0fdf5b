/*
 * Shows one level profit row, with its title, detail, gold amount and get button, and keeps the
 * config entry it stands for. SetRewardGetState both sets isGotReward and chooses the label's
 * string-table text. A click on the get button calls the single action given to
 * SetGetItemButtonClickAction and passes this row, so the handler can read ProfitData and
 * isGotReward.
 */
using System;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.LogicData;

/// <summary>
/// One level profit row: title, detail, gold, and the get button.
/// </summary>
public class GameActivityBiaoJuProfitItemController : UIControllerBase
{
    [AutoBind]
    public UILabel TitleLabel;
    [AutoBind]
    public UILabel DetailLabel;
    [AutoBind]
    public UILabel GoldLabel;
    [AutoBind]
    public UIButton GetButton;
    [AutoBind("GetButton/StateLabel")]
    public UILabel StateLabel;

    /// <summary>
    /// Width reported by GetItemWidth; 200 unless changed in the inspector.
    /// </summary>
    public int ItemWidth = 200;

    [HideInInspector]
    public ConfPlayerLevelProfit ProfitData;
    [HideInInspector]
    public bool isGotReward;

    /// <summary>
    /// A single callback: setting a new one replaces the old one instead of adding to it.
    /// </summary>
    private Action<GameActivityBiaoJuProfitItemController> _getItemAction;

    void Awake()
    {
        UIEventListener.Get(GetButton.gameObject).onClick += OnGetButtonClick;
    }

    public override void ClearContext()
    {
        _getItemAction = null;
    }

    public int GetItemWidth()
    {
        return ItemWidth;
    }

    public void SetProfitConfigInfo(ConfPlayerLevelProfit conf)
    {
        ProfitData = conf;
    }

    public void SetTitleInfo(string title)
    {
        TitleLabel.text = title;
    }

    public void SetDetailInfo(string detail)
    {
        DetailLabel.text = detail;
    }

    public void SetGoldMoneyNum(int num)
    {
        GoldLabel.text = num.ToString();
    }

    /// <summary>
    /// 1 is taken.
    /// </summary>
    public void SetRewardGetState(int state)
    {
        // Only 1 counts as taken. 0 or any other value shows the text for a reward that can still
        // be taken.
        isGotReward = state == 1;
        StateLabel.text = LogicDataHelper.ConfigDataLoader.GetStringTableInfo(isGotReward ? "MailDetailUI_GotAward" : "MailDetailUI_GetAward").Value;
    }

    public void SetGetItemButtonClickAction(Action<GameActivityBiaoJuProfitItemController> action)
    {
        _getItemAction = action;
    }

    private void OnGetButtonClick(GameObject go)
    {
        // Clicks do nothing until an action is set, or after ClearContext.
        if (_getItemAction != null)
            _getItemAction(this);
    }
}
