/*
 * Controls the evolution panel. It shows either the skill unlocked by the next evolution or a
 * top-level tip, the level, fly level and money requirements coloured by whether they are met, and
 * up to four required-item slots. SetNeedItemsAndCards fills and reveals the slots,
 * RegNeedItemButtonEvent gives all four slots the same click handler, and ClearContext removes
 * those handlers. EvolutionSpriteEffect sends copies of the visible item icons flying to
 * EvolutionEffectTarget in two iTween phases, chained through an oncomplete callback.
 */
using System.Collections.Generic;
using Quaterex;
using Quaterex.ProjectM.Core;
using UnityEngine;
using System;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Logic;

public class CardInfoUIEvolutionSubController : UIControllerBase
{
    #region autoBind

    [AutoBind]
    public GameObject EvolutionEffectTarget;
    [AutoBind]
    public GameObject EvolutionEffectRoot;

    [AutoBind("EvolutionRoot_LabelCardName")]
    public UILabel cardNameLabel;

    [AutoBind("EvolutionRoot_Preview_Root1")]
    public GameObject evolutionRoot1;

    [AutoBind("EvolutionRoot_Preview_PassiveSkillInfo")]
    public UILabel nextUnlockSkillInfo;

    [AutoBind("EvolutionRoot_Preview_PassiveSkillSprite")]
    public UISprite nextUnlockSkillSprite;

    [AutoBind("EvolutionRoot_Preview_PassiveSkillName")]
    public UILabel nextUnlockSkillName;

    [AutoBind("EvolutionRoot_Preview_Root2")]
    public GameObject evolutionRoot2;

    [AutoBind("EvolutionRoot_Preview_EvolutionTop")]
    public UILabel evolutionTopTipsLabel;

    [AutoBind("EvolutionRoot_DetailInfo_LabelNeedLevelValue")]
    public UILabel needLevelValueLabel;

    [AutoBind("EvolutionRoot_DetailInfo_CostMoneyValue")]
    public UILabel costMoneyValueLabel;

    [AutoBind("EvolutionRoot_DetailInfo/FlyLeverequire")]
    public UILabel needFlyLevelLabel;

    [AutoBind("EvolutionRoot_DetailInfo/FlyLeverequire/FlyLevelRequireLabel")]
    public UILabel needFlyLevelValueLabel;

    [AutoBind("EvolutionRoot_DetailInfo_ItemInfo_Item1")]
    public CardInfoUINeedItemSubController needItem1;

    [AutoBind("EvolutionRoot_DetailInfo_ItemInfo_Item2")]
    public CardInfoUINeedItemSubController needItem2;

    [AutoBind("EvolutionRoot_DetailInfo_ItemInfo_Item3")]
    public CardInfoUINeedItemSubController needItem3;

    [AutoBind("EvolutionRoot_DetailInfo_ItemInfo_Item4")]
    public CardInfoUINeedItemSubController needItem4;

    #endregion

    /// <summary>
    /// Duration in seconds of the second animation phase; it is also the delay before each icon
    /// copy is destroyed.
    /// </summary>
    private float animationTime = 2.0f;

    private List<KeyValuePair<byte, int>> itemInfoDataList = new List<KeyValuePair<byte, int>>();

    [HideInInspector]
    public event Action<byte, int> eventOnItemInfoButtonClick;

    private void Awake()
    {
    }

    public override void ClearContext()
    {
        needItem1.ClearContext();
        needItem2.ClearContext();
        needItem3.ClearContext();
        needItem4.ClearContext();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置卡牌名称
    /// </summary>
    public void SetCardName(string cardName)
    {
        cardNameLabel.text = cardName;
    }

    public void SetNextEvolutionUnlockSkill(SpriteInfo skillIcon, string skillName, string skillInfo)
    {
        // Root1 holds the unlock-skill preview and Root2 holds the top-evolution tip; each of the
        // three preview setters leaves exactly one of them active.
        evolutionRoot1.SetActive(true);
        evolutionRoot2.SetActive(false);
        // A null icon keeps the previous sprite, while the name and description still update.
        if (skillIcon != null)
        {
            nextUnlockSkillSprite.atlas = skillIcon.atlas;
            nextUnlockSkillSprite.spriteName = skillIcon.spriteName;
        }
        nextUnlockSkillName.text = skillName;
        nextUnlockSkillInfo.text = skillInfo;
    }

    public void SetMoreEvolutionsUnlockSkill(SpriteInfo skillIcon, string skillName, int unlockEvolutionLevel, string skillInfo)
    {
        evolutionRoot1.SetActive(true);
        evolutionRoot2.SetActive(false);
        if (skillIcon != null)
        {
            nextUnlockSkillSprite.atlas = skillIcon.atlas;
            nextUnlockSkillSprite.spriteName = skillIcon.spriteName;
        }
        nextUnlockSkillName.text = skillName;
        nextUnlockSkillInfo.text = skillInfo;
    }

    public void SetTopEvolutionUnlockSkill()
    {
        evolutionRoot1.SetActive(false);
        evolutionRoot2.SetActive(true);
    }

    public void SetEvolutionNeedLevel(int hasLevel, int? needLevel = null)
    {
        if (needLevel != null)
        {
            needLevelValueLabel.text = needLevel.ToString();
            // needLevel is known to be non-null here, so the lifted comparison acts as a plain
            // one: has 12 against need 15 shows 15 in red.
            if (hasLevel >= needLevel)
            {
                needLevelValueLabel.color = Color.white;
            }
            else
            {
                needLevelValueLabel.color = Color.red;
            }
        }
        else
        {
            // With no required level the text is cleared, but the colour from the last call is
            // kept.
            needLevelValueLabel.text = string.Empty;
        }
    }

    public void SetRequireFlyLevel(int hasLevel, int? needLevel = null)
    {
        if (needLevel.HasValue)
        {
            // A required fly level of 0 hides the whole requirement row, as null does. The value
            // label is a child of that row's object, so it is hidden with it.
            if (needLevel.Value == 0)
            {
                NGUITools.SetActive(needFlyLevelLabel.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(needFlyLevelLabel.gameObject, true);
                needFlyLevelValueLabel.text = needLevel.Value.ToString();
                needFlyLevelValueLabel.color = hasLevel >= needLevel.Value ? Color.white : Color.red;
            }
        }
        else
        {
            NGUITools.SetActive(needFlyLevelLabel.gameObject, false);
        }
        
    }

    public void SetCostMoney(int hasMoney, int? needMoney = null)
    {
        // Same pattern as the level requirement: money short of the cost turns the cost red, and
        // null clears the text but keeps the colour.
        if (needMoney != null)
        {
            costMoneyValueLabel.text = needMoney.Value.ToString();
            if (hasMoney >= needMoney)
            {
                costMoneyValueLabel.color = Color.white;
            }
            else
            {
                costMoneyValueLabel.color = Color.red;
            }
        }
        else
        {
            costMoneyValueLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// 设置需求物品信息
    /// </summary>
    /// <param name="itemSprites">物品图片信息</param>
    /// <param name="itemCount">物品数量</param>
    /// <param name="itemInfo">物品类型,物品表id</param>
    public void SetNeedItemsAndCards(List<SpriteInfo> itemSprites, List<KeyValuePair<uint, uint>> itemCount, List<KeyValuePair<ItemType, int>> itemInfo)
    {
        // All four slots are hidden first, so slots filled by a longer earlier list do not stay
        // visible.
        CardInfoUINeedItemSubController[] temp = new CardInfoUINeedItemSubController[4] { needItem1, needItem2, needItem3, needItem4 };

        foreach (var item in temp)
        {
            item.gameObject.SetActive(false);
        }

        // The number of slots filled is the smaller of four and the sprite count. Two sprites fill
        // slots 1 and 2 and leave 3 and 4 hidden, and sprites past the fourth are ignored.
        // itemCount and itemInfo are read at the same indexes, so each needs at least that many
        // entries.
        var controllersNum = Math.Min(temp.Length, itemSprites.Count);
        for (int i = 0; i < controllersNum; i++)
        {
            temp[i].gameObject.SetActive(true);
            temp[i].SetBaseItemInfo(itemInfo[i].Key, itemInfo[i].Value);
            temp[i].SetItemInfoNum(itemCount[i].Key, itemCount[i].Value);
            temp[i].SetItemSprite(itemSprites[i]);
        }
    }

    public void RegNeedItemButtonEvent(Action<CardInfoUINeedItemSubController> action)
    {
        CardInfoUINeedItemSubController[] items = new CardInfoUINeedItemSubController[] { needItem1, needItem2, needItem3, needItem4 };
        foreach (var item in items)
        {
            // SetNeedItemClickEvent replaces the handler rather than adding one, so calling this
            // again does not stack handlers. The handler receives the clicked slot and can read
            // its item type and id.
            item.SetNeedItemClickEvent(action);
        }
    }

    public void EvolutionSpriteEffect()
    {
        // activeInHierarchy limits the effect to slots that SetNeedItemsAndCards revealed, and
        // only while the panel itself is visible.
        if (needItem1.gameObject.activeInHierarchy)
        {
            TweenAnimationScale(needItem1.itemSprite.gameObject);
        }
        if (needItem2.gameObject.activeInHierarchy)
        {
            TweenAnimationScale(needItem2.itemSprite.gameObject);
        }
        if (needItem3.gameObject.activeInHierarchy)
        {
            TweenAnimationScale(needItem3.itemSprite.gameObject);
        }
        if (needItem4.gameObject.activeInHierarchy)
        {
            TweenAnimationScale(needItem4.itemSprite.gameObject);
        }
    }

    private void TweenAnimationScale(GameObject go)
    {
        float time = 0.4f;
        // The effect animates a copy and leaves the real icon in place. The copy is reparented
        // under EvolutionEffectRoot, its local scale is reset to one, and its world position is
        // matched to the source icon.
        GameObject temp = Instantiate(go);
        temp.transform.parent = EvolutionEffectRoot.transform;
        temp.transform.localScale = Vector3.one;
        temp.transform.position = go.transform.position;
        // Phase one scales the copy to 1.3 over 0.4 seconds while MoveAdd lifts it 0.1 units. On
        // completion iTween calls TweenAnimation on this object by name, passing the copy, so that
        // method's name must match the string.
        iTween.ScaleTo(temp, iTween.Hash("scale", new Vector3(1.3f, 1.3f, 1.3f), "time", time, "onCompleteTarget", gameObject, "oncomplete", "TweenAnimation", "oncompleteparams", temp, "easetype", iTween.EaseType.easeOutCubic));
        iTween.MoveAdd(temp, new Vector3(0, 0.1f, 0), time);
    }

    private void TweenAnimation(GameObject go)
    {
        // Phase two moves the copy, spins it 720 degrees about z and shrinks it to zero, all over
        // animationTime, and then destroys it at the same moment. Each copy therefore lives about
        // 2.4 seconds.
        iTween.MoveTo(go, EvolutionEffectTarget.transform.position, animationTime);
        iTween.RotateAdd(go, new Vector3(0, 0, 720), animationTime);
        iTween.ScaleTo(go, Vector3.zero, animationTime);
        Destroy(go, animationTime);
    }
}
