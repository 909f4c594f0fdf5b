/*
 * Fills the enhancement preview panel. Each stat is shown as its current value next to its value
 * after enhancement, alongside the level, a progress bar and the owned versus needed LiLian
 * amounts. Each stat setter takes the current value and an optional next value, and leaving the
 * next value out shows MAX in the new-value label. The setters keep no state and are independent
 * of each other, and Show and Hide toggle this component's own GameObject.
 */
using Quaterex;
using Quaterex.ProjectM.Core;
using UnityEngine;
using Quaterex.ProjectM.VO;

public class CardInfoUIEnhanceSubController : UIControllerBase
{
    #region autoBind

    [AutoBind("EnhanceRoot_LabelCardName")]
    public UILabel cardNameLabel;

    [AutoBind("EnhanceRoot_Preview_LabelNewATKValue")]
    public UILabel newATKValueLabel;

    [AutoBind("EnhanceRoot_preview_LabelNewEnhanceValue")]
    public UILabel newEnhanceValueLabel;

    [AutoBind("EnhanceRoot_Preview_LabelNewHpValue")]
    public UILabel newHpValueLabel;

    [AutoBind("EnhanceRoot_Preview_LabelOldATKValue")]
    public UILabel oldATKValueLabel;

    [AutoBind("EnhanceRoot_Preview_LabelOldEnhanceValue")]
    public UILabel oldEnhanceValueLabel;

    [AutoBind("EnhanceRoot_Preview_LabelOldHpValue")]
    public UILabel oldHpValueLabel;

    [AutoBind("EnhanceRoot_DetailInfo_LabelLevel")]
    public UILabel levelInfoLabel;

    [AutoBind("EnhanceRoot_DetailInfo_ProgressBarLevel")]
    public UIProgressBar levelProgressBar;

    /// <summary>
    /// 拥有的历练值
    /// </summary>
    [AutoBind("EnhanceRoot_DetailInfo_LabelHasLiLianNum")]
    public UILabel hasLiLianNumLabel;

    /// <summary>
    /// 需要的历练值
    /// </summary>
    [AutoBind("EnhanceRoot_DetailInfo_LabelNeedLiLianNum")]
    public UILabel needLiLianNumLabel;

    #endregion

    private void Awake()
    {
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
    public void SetCardName(string name)
    {
        cardNameLabel.text = name;
    }

    /// <summary>
    /// 设置攻击力
    /// </summary>
    public void SetATKValue(int oldValue, int? newValue = null)
    {
        oldATKValueLabel.text = oldValue.ToString();
        // A null next value means there is no further step: SetATKValue(120) shows 120 as the old
        // value and MAX as the new one, while SetATKValue(120, 135) shows 135 as the new one.
        if (newValue != null)
            newATKValueLabel.text = newValue.ToString();
        else
            newATKValueLabel.text = "MAX";
    }

    /// <summary>
    /// 设置生命值
    /// </summary>
    public void SetHpValue(int oldValue, int? newValue = null)
    {
        // Same null-means-MAX rule as the attack setter.
        oldHpValueLabel.text = oldValue.ToString();
        if (newValue != null)
            newHpValueLabel.text = newValue.ToString();
        else
            newHpValueLabel.text = "MAX";
    }

    /// <summary>
    /// 设置气劲
    /// </summary>
    public void SetEnhanceValue(int oldValue, int? newValue = null)
    {
        // Same null-means-MAX rule as the attack setter.
        oldEnhanceValueLabel.text = oldValue.ToString();
        if (newValue != null)
            newEnhanceValueLabel.text = newValue.ToString();
        else
            newEnhanceValueLabel.text = "MAX";
    }

    /// <summary>
    /// 设置当前等级
    /// </summary>
    public void SetLevelInfo(int currLevel, int maxLevel)
    {
        // Both numbers go into one label, so level 5 of 40 reads "LV:5/40".
        levelInfoLabel.text = string.Format("LV:{0}/{1}", currLevel.ToString(), maxLevel.ToString());
    }

    /// <summary>
    /// 设置历练值
    /// </summary>
    /// <param name="hasValue">拥有的数量</param>
    /// <param name="needValue">需要的数量</param>
    public void SetLiLianValue(int hasValue, int needValue)
    {
        needLiLianNumLabel.text = needValue.ToString();
        hasLiLianNumLabel.text = hasValue.ToString();

        // Having exactly the needed amount counts as enough: 50 of 50 stays white, while 49 of 50
        // turns red.
        if (hasValue >= needValue)
        {
            hasLiLianNumLabel.color = Color.white;
        }
        else
        {
            hasLiLianNumLabel.color = Color.red;
        }
    }

    /// <summary>
    /// 设置当前进度
    /// </summary>
    public void SetCurrentProgress(int currExp, int maxExp)
    {
        // Float division gives the bar's fraction: 45 of 180 yields 0.25. maxExp must be positive.
        levelProgressBar.value = (float)currExp / maxExp;
    }
}
