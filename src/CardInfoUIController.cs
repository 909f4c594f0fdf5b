/*
 * Fills every panel of the card info screen for one configured card, shown as the player would get
 * it new: level 1, no evolution, no experience and no overfly. Awake wires the back and panel
 * buttons, and ShowPanel hides all four sub-controllers before showing one. SetCard reads the
 * card, level, skill, evolution and link config through the shared ConfigDataLoader. It also reads
 * the player's money, experience points and owned cards from the GameClient player context. Icons
 * come only from the sprite dictionary the caller passes in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;
using Quaterex.ProjectM.Logic;
using Quaterex.ProjectM.LogicData;
using Quaterex.ProjectM.VO;

/// <summary>
/// The card info screen: the detail, enhance, evolution and link panels, switched by the panel buttons,
/// all filled for a card as a new card (level 1, no evolution) of the player's would be.
/// </summary>
public class CardInfoUIController : UIControllerBase
{
    [AutoBind]
    public UIButton BackButton;
    [AutoBind]
    public UIButton DetailButton;
    [AutoBind]
    public UIButton EnhanceButton;
    [AutoBind]
    public UIButton EvolutionButton;
    [AutoBind]
    public UIButton LinkButton;
    [AutoBind("Detail")]
    public CardInfoUIDetailSubController detailCtrl;
    [AutoBind("Link")]
    public CardInfoUILinkInfoSubController linkCtrl;
    [AutoBind("EnhanceRoot")]
    public CardInfoUIEnhanceSubController enhanceCtrl;
    [AutoBind("EvolutionRoot")]
    public CardInfoUIEvolutionSubController evolutionCtrl;
    [AutoBind]
    public UIGrid PassiveSkillGrid;
    [AutoBind("PassiveSkillGrid/PassiveSkillItem")]
    public CardInfoUIPassiveSkillItemController PassiveSkillItem;

    public event Action EventOnBackClick;

    private List<GameObject> _passiveSkillItems = new List<GameObject>();

    void Awake()
    {
        // The link panel's lock and unlock colours are set here, before any link info can be
        // passed to it by SetCard.
        linkCtrl.linkNameColor_Lock = Color.gray;
        linkCtrl.linkDescColor_Lock = Color.gray;
        linkCtrl.linkNameColor_Unlock = Color.green;
        linkCtrl.linkDescColor_Unlock = Color.white;
        // The back button only raises EventOnBackClick and leaves closing the screen to the
        // subscriber; the null check lets clicks with no subscriber do nothing.
        UIEventListener.Get(BackButton.gameObject).onClick += go => { if (EventOnBackClick != null) EventOnBackClick(); };
        UIEventListener.Get(DetailButton.gameObject).onClick += go => ShowPanel("Detail");
        UIEventListener.Get(EnhanceButton.gameObject).onClick += go => ShowPanel("Enhance");
        UIEventListener.Get(EvolutionButton.gameObject).onClick += go => ShowPanel("Evolution");
        UIEventListener.Get(LinkButton.gameObject).onClick += go => ShowPanel("Link");
    }

    public override void ClearContext()
    {
        // Drops the back-click subscribers and clears the evolution panel's context. The Awake
        // button handlers stay wired because they belong to this object.
        EventOnBackClick = null;
        evolutionCtrl.ClearContext();
    }

    /// <summary>
    /// "Detail", "Enhance", "Evolution" or "Link"; anything else shows the detail panel.
    /// </summary>
    public void ShowPanel(string mode)
    {
        // All four panels are hidden first, so exactly one is visible afterwards whatever was
        // shown before.
        detailCtrl.Hide();
        enhanceCtrl.Hide();
        evolutionCtrl.Hide();
        linkCtrl.Hide();
        switch (mode)
        {
            case "Enhance": enhanceCtrl.Show(); break;
            case "Evolution": evolutionCtrl.Show(); break;
            case "Link": linkCtrl.Show(); break;
            default: detailCtrl.Show(); break;
        }
    }

    /// <summary>
    /// Needs both the level 1 and the active skill config to exist, because their fields are read
    /// without a null check. A missing icon path only leaves the sprite null.
    /// </summary>
    public void SetCard(ConfCardInfo card, Dictionary<string, SpriteInfo> spriteDict)
    {
        ConfigDataLoader conf = LogicDataHelper.ConfigDataLoader;
        PlayerContext player = GameClient.instance.playerContext;
        const int level = 1;
        const int evolution = 0;
        ConfCardLevel levelInfo = conf.GetCardLevel(level);
        // Next-level stats exist only when the card can level past 1. With MaxLevel 5 this reads
        // level 2, but with MaxLevel 1 it is null, and the enhance panel gets null for every next
        // value.
        ConfCardLevel nextLevelInfo = level < card.MaxLevel ? conf.GetCardLevel(level + 1) : null;
        ConfSkillInfo activeSkill = conf.GetSkillInfo(card.ActiveSkillId);

        detailCtrl.SetCardName(card.CharacterName);
        detailCtrl.SetCharDesc(card.Description);
        detailCtrl.SetCardLevel(level);
        // Experience starts at 0 out of the level 1 NeedExp, the same pair given to the enhance
        // progress below.
        detailCtrl.SetCardCurrentExp(0, levelInfo.NeedExp);
        detailCtrl.SetCardProfession(card.Profession);
        detailCtrl.SetSubStar(card.SubStar);
        detailCtrl.SetOverflyLevel(0);
        detailCtrl.SetEvolutionLevel(evolution);
        detailCtrl.SetCardActiveSkillName(activeSkill.Name);
        detailCtrl.SetCardSkillBallInfo(Sprite(spriteDict, activeSkill.IconPath));
        detailCtrl.SetCardSkillCostInfo(activeSkill.Cost);
        detailCtrl.SetCardSkillDescriptionInfo(activeSkill.Description);
        detailCtrl.SetIllustrationNameLabel(card.IllustrationName);
        SetPassiveSkills(card, evolution, spriteDict);

        enhanceCtrl.SetCardName(card.CharacterName);
        enhanceCtrl.SetATKValue(levelInfo.Atk, nextLevelInfo == null ? (int?)null : nextLevelInfo.Atk);
        enhanceCtrl.SetHpValue(levelInfo.Hp, nextLevelInfo == null ? (int?)null : nextLevelInfo.Hp);
        enhanceCtrl.SetEnhanceValue(levelInfo.Enhance, nextLevelInfo == null ? (int?)null : nextLevelInfo.Enhance);
        enhanceCtrl.SetLevelInfo(level, card.MaxLevel);
        // Shows the player's current experience points against what level 1 needs, and is not tied
        // to the card.
        enhanceCtrl.SetLiLianValue(player.expPoint, levelInfo.NeedExp);
        enhanceCtrl.SetCurrentProgress(0, levelInfo.NeedExp);

        evolutionCtrl.SetCardName(card.CharacterName);
        // Finds the passive skill that the next evolution unlocks, starting from evolution 0; null
        // means there is nothing left to unlock.
        ConfCardPassiveSkill next = CardLogic.GetNextUnlockSkill(card.Id, evolution);
        if (next == null)
        {
            evolutionCtrl.SetTopEvolutionUnlockSkill();
        }
        else
        {
            ConfSkillInfo skill = conf.GetSkillInfo(next.SkillId);
            // A skill that unlocks at evolution 1 is shown as the next evolution's reward. One at,
            // say, evolution 3 uses the other layout, which is also given 3 as the evolution it
            // needs.
            if (next.UnlockEvolution == evolution + 1)
                evolutionCtrl.SetNextEvolutionUnlockSkill(Sprite(spriteDict, skill.IconPath), skill.Name, skill.Description);
            else
                evolutionCtrl.SetMoreEvolutionsUnlockSkill(Sprite(spriteDict, skill.IconPath), skill.Name, next.UnlockEvolution, skill.Description);
        }
        // Reads the config for evolution 1. When it is null, the one-argument setters and an empty
        // need list are used in place of the requirement values.
        ConfCardEvolution nextEvolution = conf.GetCardEvolution(evolution + 1);
        if (nextEvolution == null)
        {
            evolutionCtrl.SetEvolutionNeedLevel(level);
            evolutionCtrl.SetRequireFlyLevel(0);
            evolutionCtrl.SetCostMoney(player.money);
            evolutionCtrl.SetNeedItemsAndCards(new List<SpriteInfo>(), null, null);
        }
        else
        {
            evolutionCtrl.SetEvolutionNeedLevel(level, nextEvolution.NeedLevel);
            evolutionCtrl.SetRequireFlyLevel(0, nextEvolution.NeedFlyLevel);
            evolutionCtrl.SetCostMoney(player.money, nextEvolution.NeedMoney);
            // Builds the item and card requirements, with their sprites, counts and items, from
            // the evolution config, the player and the sprite dictionary.
            CardEvolutionNeedVO needs = CardLogic.GetEvolutionNeeds(nextEvolution, player, spriteDict);
            evolutionCtrl.SetNeedItemsAndCards(needs.Sprites, needs.Counts, needs.Items);
        }

        linkCtrl.SetCardName(card.CharacterName);
        List<KeyValuePair<CardInfoEquipLink, bool>> equipLinks = new List<KeyValuePair<CardInfoEquipLink, bool>>();
        foreach (CardInfoEquipLink link in conf.GetCardEquipLinks(card.Id))
            equipLinks.Add(new KeyValuePair<CardInfoEquipLink, bool>(link, true));
        List<KeyValuePair<CardInfoKongfuLink, bool>> kongfuLinks = new List<KeyValuePair<CardInfoKongfuLink, bool>>();
        foreach (CardInfoKongfuLink link in conf.GetCardKongfuLinks(card.Id))
            kongfuLinks.Add(new KeyValuePair<CardInfoKongfuLink, bool>(link, true));
        List<KeyValuePair<ConfCardLinkInfo, bool>> cardLinks = new List<KeyValuePair<ConfCardLinkInfo, bool>>();
        foreach (ConfCardLinkInfo link in conf.GetCardLinks(card.Id))
            cardLinks.Add(new KeyValuePair<ConfCardLinkInfo, bool>(link, !player.HasCard(link.LinkCardId)));
        linkCtrl.SetCardLinkInfo(equipLinks, kongfuLinks, cardLinks);
    }

    /// <summary>
    /// One row a passive skill, locked until its evolution.
    /// </summary>
    private void SetPassiveSkills(ConfCardInfo card, int evolution, Dictionary<string, SpriteInfo> spriteDict)
    {
        foreach (GameObject item in _passiveSkillItems)
        {
            // Each old row is unparented before Destroy, which Unity defers to the end of the
            // frame. This keeps the Reposition below from laying out rows that are about to
            // vanish.
            item.transform.parent = null;
            Destroy(item);
        }
        _passiveSkillItems.Clear();
        // The template is turned on so that its clones come out active, and then turned off again
        // at the end so the template itself is never shown or laid out.
        PassiveSkillItem.gameObject.SetActive(true);
        foreach (ConfCardPassiveSkill passive in LogicDataHelper.ConfigDataLoader.GetCardPassiveSkills(card.Id))
        {
            ConfSkillInfo skill = LogicDataHelper.ConfigDataLoader.GetSkillInfo(passive.SkillId);
            GameObject go = NGUITools.AddChild(PassiveSkillGrid.gameObject, PassiveSkillItem.gameObject);
            // Row names count up from 0 in config order.
            go.name = "PassiveSkill" + _passiveSkillItems.Count;
            CardInfoUIPassiveSkillItemController item = go.GetComponent<CardInfoUIPassiveSkillItemController>();
            // A skill is locked while the card's evolution is below its unlock evolution. At
            // evolution 0, a skill that unlocks at 1 is locked and one that unlocks at 0 is not.
            bool isLocked = evolution < passive.UnlockEvolution;
            item.SetSkillIconInfo(Sprite(spriteDict, skill.IconPath));
            item.SetSkillNameInfo(skill.Name, isLocked);
            item.SetSkillDescriptionInfo(skill.Description);
            item.SetUnlockConditionInfo(passive.UnlockEvolution, isLocked);
            _passiveSkillItems.Add(go);
        }
        PassiveSkillItem.gameObject.SetActive(false);
        PassiveSkillGrid.Reposition();
    }

    private static SpriteInfo Sprite(Dictionary<string, SpriteInfo> spriteDict, string path)
    {
        SpriteInfo sprite;
        // A missing path leaves the sprite null, so the caller shows no icon. A null path makes
        // Dictionary throw ArgumentNullException.
        spriteDict.TryGetValue(path, out sprite);
        return sprite;
    }
}
