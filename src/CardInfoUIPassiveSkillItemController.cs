/*
 * Displays one passive skill entry: its icon, its description, its name coloured by lock state
 * and, while the skill is locked, the evolution level that unlocks it. Each setter is independent
 * and updates only its own widget, so entries can be refreshed piece by piece.
 */
using Quaterex;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

public class CardInfoUIPassiveSkillItemController : UIControllerBase
{
    [HideInInspector]
    public int passiveSkillId;

    /// <summary>
    /// 技能框
    /// </summary>
    [AutoBind("SkillFrame")]
    public UISprite skillFrame;

    /// <summary>
    /// 技能图标
    /// </summary>
    [AutoBind("SkillIcon")]
    public UISprite skillIconSprite;

    /// <summary>
    /// 技能描述
    /// </summary>
    [AutoBind("SkillDesc")]
    public UILabel skillDescriptionLabel;

    /// <summary>
    /// 技能名称
    /// </summary>
    [AutoBind("SkillName")]
    public UILabel skillNameLabel;

    /// <summary>
    /// 技能解锁条件
    /// </summary>
    [AutoBind("UnLockCondition")]
    public UILabel unlockConditionLabel;

    private void Awake()
    {
    }

    public override void ClearContext()
    {
    }

    /// <summary>
    /// 设置技能图片
    /// </summary>
    public void SetSkillIconInfo(SpriteInfo sprite)
    {
        if (sprite != null)
        {
            skillIconSprite.atlas = sprite.atlas;
            skillIconSprite.spriteName = sprite.spriteName;
        }
        else
        {
            // A null sprite clears the atlas, so no icon from an earlier skill remains.
            skillIconSprite.atlas = null;
        }
    }

    /// <summary>
    /// 设置技能描述
    /// </summary>
    public void SetSkillDescriptionInfo(string info)
    {
        skillDescriptionLabel.text = info;
    }

    /// <summary>
    /// 设置技能名称
    /// </summary>
    public void SetSkillNameInfo(string name, bool isLocked)
    {
        skillNameLabel.text = name;
        // Locked skills show their name in white and unlocked ones in green.
        skillNameLabel.color = isLocked ? Color.white : Color.green;
    }

    /// <summary>
    /// 设置解锁条件
    /// </summary>
    public void SetUnlockConditionInfo(int unlockEvolution, bool isLocked)
    {
        if (isLocked)
        {
            // The level is inserted into a fixed template with full-width brackets, so 3 yields
            // "（突破到+3解锁）". An unlocked skill shows an empty condition.
            unlockConditionLabel.text = string.Format("（突破到+{0}解锁）", unlockEvolution.ToString());
        }
        else
        {
            unlockConditionLabel.text = string.Empty;
        }
    }
}
