/*
 * Shows the treasure hunt tab's labels and reward icon, and raises events for the begin button and
 * for clicks on the reward. The reward click reports the type and id stored by SetRewardItemInfo.
 * The icon itself is set separately through SetItemIconInfo, so the two calls have to be kept in
 * step by the caller.
 */
using System;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

/// <summary>
/// The treasure hunt tab: its time, countdown, the player's gold, the reward item and the begin button.
/// </summary>
public class GameActivityTresureHuntUIController : UIControllerBase
{
    [AutoBind]
    public UILabel TimeInfoLabel;
    [AutoBind]
    public UILabel CountDownLabel;
    [AutoBind]
    public UILabel GoldLabel;
    [AutoBind]
    public UISprite RewardItem;
    [AutoBind("RewardItem/RewardNameLabel")]
    public UILabel RewardNameLabel;
    [AutoBind("RewardItem/FragmentTag")]
    public GameObject FragmentTag;
    [AutoBind]
    public UIButton BeginButton;

    public event Action eventOnBeginButtonClick;
    public event Action<ItemType, int> eventOnRewardItemClick;

    /// <summary>
    /// Until SetRewardItemInfo is called, a reward click reports the default ItemType and id 0.
    /// </summary>
    private ItemType _rewardItemType;
    private int _rewardItemId;

    void Awake()
    {
        UIEventListener.Get(BeginButton.gameObject).onClick += go => { if (eventOnBeginButtonClick != null) eventOnBeginButtonClick(); };
        // The stored type and id are read at click time, so a later SetRewardItemInfo changes what
        // the next click reports.
        UIEventListener.Get(RewardItem.gameObject).onClick += go => { if (eventOnRewardItemClick != null) eventOnRewardItemClick(_rewardItemType, _rewardItemId); };
    }

    public override void ClearContext()
    {
        eventOnBeginButtonClick = null;
        eventOnRewardItemClick = null;
    }

    public void SetCountDown(string countDown)
    {
        CountDownLabel.text = countDown;
    }

    public void SetRewardItemInfo(ItemType type, int id)
    {
        _rewardItemType = type;
        _rewardItemId = id;
    }

    public void SetCurrGold(int gold)
    {
        GoldLabel.text = gold.ToString();
    }

    public void SetActivityTimeInfo(string info)
    {
        TimeInfoLabel.text = info;
    }

    public void SetItemIconInfo(SpriteInfo sprite, string name, bool isFragment)
    {
        // A null sprite clears both the atlas and the sprite name, leaving the icon blank, while
        // the name and the fragment tag are still set.
        RewardItem.atlas = sprite == null ? null : sprite.atlas;
        RewardItem.spriteName = sprite == null ? string.Empty : sprite.spriteName;
        RewardNameLabel.text = name;
        FragmentTag.SetActive(isFragment);
    }
}
