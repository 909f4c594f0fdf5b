/*
 * Declares the row types that ConfigDataLoader fills from its tab-separated tables, plus the enums
 * those rows use. Each public property name matches a column header, and the property's type
 * decides how the loader parses the cell. Enums accept a member name or a number, and
 * List<ConfBoxItem> properties are read from "type:id:num" lists. ConfGoods gathers the columns
 * shared by equips, kongfus and items, which add no columns of their own.
 */
using System.Collections.Generic;

namespace Quaterex.ProjectM.Config
{
    /// <summary>
    /// Kinds of items in drops and boxes; 2 is gold money.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// Zero is the value an ItemType property keeps when a table has no column for it.
        /// </summary>
        None = 0,
        Money = 1,
        GoldMoney = 2,
        Equip = 3,
        EquipFragment = 4,
        Kongfu = 5,
        KongfuFragment = 6,
        Item = 7,
        Card = 8,
        CardFragment = 9,
    }

    /// <summary>
    /// Each member keys one row of the MainSceneUIFunctionLevelRequirement table. Cells may hold
    /// the name or its number, and numbers follow declaration order from 0.
    /// </summary>
    public enum UIFunctionType
    {
        Treasure,
        FightPowerGift,
        SFExpress,
        JuxianzhuangTask,
        KongfuRob,
        Adventure,
        ActiveInstance,
        MoJiaoRuQinTask,
    }

    /// <summary>
    /// Cells are parsed with Enum.Parse, so reordering these members changes what a numeric cell
    /// means, while named cells keep working.
    /// </summary>
    public enum ConfigableConstId
    {
        MessHallLunchStartTime,
        MessHallLunchEndTime,
        MessHallSupperStartTime,
        MessHallSupperEndTime,
        MessHallStamina,
        SRGachaTenDrawGoldCost,
        SRGachaOutBurstThreshold,
    }

    /// <summary>
    /// When a key is absent, GetStringTableInfo returns a fresh row like this one, holding the
    /// caller's default value.
    /// </summary>
    public class ConfStringTableInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class ConfConfigableConst
    {
        public ConfigableConstId Id { get; set; }
        public int Value { get; set; }
    }

    /// <summary>
    /// Path goes straight to Resources.Load in PlaySoundWithID, so it is relative to a Resources
    /// folder and has no file extension.
    /// </summary>
    public class ConfSound
    {
        public string Id { get; set; }
        public string Path { get; set; }
    }

    public class ConfUserGuideData
    {
        public int Id { get; set; }
        public string Location { get; set; }
        public string Text { get; set; }
        public string Param { get; set; }
        public bool IsActivateByUILoading { get; set; }
        public bool IsActivateByUIClicked { get; set; }
        public int NextId { get; set; }
    }

    public class ConfMainSceneUIFunctionLevelRequirement
    {
        public UIFunctionType FunctionType { get; set; }
        public int NeedLevel { get; set; }
        public string LowerLevelInfo { get; set; }
    }

    public class ConfMallRecharge
    {
        public int Id { get; set; }
        public int RMBCostNum { get; set; }
        public int RechargeGoldNum { get; set; }
    }

    /// <summary>
    /// The loader keeps these rows in a SortedDictionary, so they are enumerated in ascending Id
    /// order.
    /// </summary>
    public class ConfFirstRechargeGiftBox
    {
        public int Id { get; set; }
        public ItemType ItemType { get; set; }
        public int ItemId { get; set; }
    }

    /// <summary>
    /// The columns shared by equips, kongfus and items.
    /// </summary>
    public class ConfGoods
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        public string Quality { get; set; }
    }

    public class ConfEquip : ConfGoods
    {
    }

    public class ConfKongfu : ConfGoods
    {
    }

    public class ConfItem : ConfGoods
    {
    }

    /// <summary>
    /// CardPictureId links to a ConfCardPictureInfo row; ClientCardInfo follows that link when it
    /// builds a card.
    /// </summary>
    public class ConfCardInfo
    {
        public int Id { get; set; }
        public string CharacterName { get; set; }
        public int CardPictureId { get; set; }
        public string Quality { get; set; }
        public string Description { get; set; }
        public string Profession { get; set; }
        public int SubStar { get; set; }
        public int ActiveSkillId { get; set; }
        public string IllustrationName { get; set; }
        public int MaxLevel { get; set; }
    }

    public class ConfSkillInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string IconPath { get; set; }
        public int Cost { get; set; }
    }

    /// <summary>
    /// Several rows may share a CardId; GetCardPassiveSkills returns all of them for one card.
    /// </summary>
    public class ConfCardPassiveSkill
    {
        public int CardId { get; set; }
        public int SkillId { get; set; }
        public int UnlockEvolution { get; set; }
    }

    /// <summary>
    /// The loader keys these rows by Level, so if two rows share a Level only the later one is
    /// kept.
    /// </summary>
    public class ConfCardLevel
    {
        public int Level { get; set; }
        public int Atk { get; set; }
        public int Hp { get; set; }
        public int Enhance { get; set; }
        public int NeedExp { get; set; }
    }

    /// <summary>
    /// NeedItems is read from a cell such as "Equip:1001:2;7:5:1", which gives equip 1001 twice and
    /// item 5 once; the type part may be a name or a number.
    /// </summary>
    public class ConfCardEvolution
    {
        public int Evolution { get; set; }
        public int NeedLevel { get; set; }
        public int NeedFlyLevel { get; set; }
        public int NeedMoney { get; set; }
        public List<ConfBoxItem> NeedItems { get; set; }
    }

    /// <summary>
    /// Link rows are matched by CardId with FindAll, so a card may have any number of them.
    /// </summary>
    public class ConfCardLinkInfo
    {
        public int CardId { get; set; }
        public string Name { get; set; }
        public string Desc { get; set; }
        public int LinkCardId { get; set; }
    }

    public class CardInfoEquipLink
    {
        public int CardId { get; set; }
        public string LinkName { get; set; }
        public string LinkDes { get; set; }
        public int EquipId { get; set; }
    }

    public class CardInfoKongfuLink
    {
        public int CardId { get; set; }
        public string LinkName { get; set; }
        public string LinkDes { get; set; }
        public int KongfuId { get; set; }
    }

    public class ConfCardPictureInfo
    {
        public int Id { get; set; }
        public string NormalPicRes { get; set; }
        public string BattleCutInRes { get; set; }
    }

    public class ConfGachaInfo
    {
        public int Id { get; set; }
        public int NeedGold { get; set; }
    }

    /// <summary>
    /// Kept as a plain list in file order, with no key.
    /// </summary>
    public class ConfPlayerLevelProfit
    {
        public int Index { get; set; }
        public int NeedLevel { get; set; }
        public int GoldMoneyNum { get; set; }
    }

    public class ConfPlayerFightPowerGift
    {
        public int Index { get; set; }
        public int FightPower { get; set; }
        public int BoxId { get; set; }
    }

    public class ConfBoxItem
    {
        public ItemType Type { get; set; }
        public int Id { get; set; }
        public int Num { get; set; }
    }

    /// <summary>
    /// Content uses the same "type:id:num;..." format as NeedItems, and an empty cell gives an
    /// empty list.
    /// </summary>
    public class ConfStaticBox
    {
        public int Id { get; set; }
        public List<ConfBoxItem> Content { get; set; }
    }
}
