/*
 * Drives the card detail panel by pushing values straight into UI widgets that AutoBind attaches
 * to the named child objects. Every setter writes one value into one bound label, bar or sprite.
 * The setters keep no state of their own and can be called in any order, so a caller refreshes the
 * panel by calling only the setters whose values changed. Show and Hide switch the bound root
 * object rather than this component's own GameObject.
 */
using Quaterex;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

public class CardInfoUIDetailSubController : UIControllerBase
{
    #region autoBind

    [AutoBind("Name-value")]
    public UILabel nameLabel;

    [AutoBind("CharacterDesc")]
    public UILabel characterDesc;

    [AutoBind("LVValueLabel")]
    public UILabel lvValueLabel;

    [AutoBind("ExpBarFore")]
    public UIProgressBar expProgressBar;

    [AutoBind("ProfessionValueLabel")]
    public UILabel professionValueLabel;

    [AutoBind("SubStarValueLabel")]
    public UILabel subStarValueLabel;

    [AutoBind("OverflyValueLabel")]
    public UILabel overflyValueLabel;

    [AutoBind("EvolutionValueLabel")]
    public UILabel evolutionValueLabel;

    [AutoBind("SkillName")]
    public UILabel cardActiveSkillLabel;

    [AutoBind("SkillBallBg")]
    public UISprite cardSkillBallSprite;

    [AutoBind("SkillCostLabel")]
    public UILabel cardSkillCostLabel;

    [AutoBind("SkillDesLabel")]
    public UILabel cardSkillDescriptionLabel;

    [AutoBind("IllustrationNameLabel")]
    public UILabel illustrationNameLabel;

    [AutoBind("CardInfoRoot")]
    public GameObject root;

    #endregion

    private void Awake()
    {
    }

    public override void ClearContext()
    {
    }

    /// <summary>
    /// 设置卡牌名称
    /// </summary>
    public void SetCardName(string name)
    {
        nameLabel.text = name;
    }

    /// <summary>
    /// 设置卡牌人物描述
    /// </summary>
    public void SetCharDesc(string desc)
    {
        characterDesc.text = desc;
    }



    /// <summary>
    /// 设置卡牌等级
    /// </summary>
    public void SetCardLevel(int level)
    {
        lvValueLabel.text = level.ToString();
    }

   
    /// <summary>
    /// 设置当前经验值
    /// </summary>
    public void SetCardCurrentExp(int curr, int max)
    {
        // The cast to float happens before the division, so the result is fractional: curr 30 and
        // max 120 give 0.25, where integer division would give 0. Callers pass a positive max.
        expProgressBar.value = (float)curr / max;
    }

    /// <summary>
    /// 设置卡牌职业
    /// </summary>
    public void SetCardProfession(string info)
    {
        professionValueLabel.text = info;
    }

    /// <summary>
    /// 设置卡牌副星级
    /// </summary>
    public void SetSubStar(int value)
    {
        subStarValueLabel.text = value.ToString();
    }

    /// <summary>
    /// 设置卡牌超频等级
    /// </summary>
    public void SetOverflyLevel(int level)
    {
        overflyValueLabel.text = level.ToString();
    }

    /// <summary>
    /// 设置卡牌进化等级
    /// </summary>
    public void SetEvolutionLevel(int level)
    {
        evolutionValueLabel.text = level.ToString();
    }

    /// <summary>
    /// 设置卡牌积极技能
    /// </summary>
    public void SetCardActiveSkillName(string skillName)
    {
        cardActiveSkillLabel.text = skillName;
    }

    /// <summary>
    /// 设置技能球图片
    /// </summary>
    public void SetCardSkillBallInfo(SpriteInfo sprite)
    {
        // A null sprite leaves the atlas and sprite name from the last call in place, so the skill
        // ball keeps its previous image.
        if (sprite != null)
        {
            cardSkillBallSprite.atlas = sprite.atlas;
            cardSkillBallSprite.spriteName = sprite.spriteName;
        }
    }

    /// <summary>
    /// 设置技能球消耗值
    /// </summary>
    public void SetCardSkillCostInfo(int costNum)
    {
        // The cost gets a fixed prefix, so a cost of 3 is shown as "X 3".
        cardSkillCostLabel.text = "X " + costNum.ToString();
    }

    /// <summary>
    /// 设置技能描述
    /// </summary>
    public void SetCardSkillDescriptionInfo(string description)
    {
        cardSkillDescriptionLabel.text = description;
    }


    public void SetIllustrationNameLabel(string name)
    {
        illustrationNameLabel.text = name;
    }

    public void Show()
    {
        // Only the bound root is toggled, so this controller's own GameObject stays active while
        // the panel is hidden; Hide works the same way.
        root.SetActive(true);
    }

    public void Hide()
    {
        root.SetActive(false);
    }

}
