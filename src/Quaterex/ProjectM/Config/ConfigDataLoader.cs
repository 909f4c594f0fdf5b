/*
 * Loads every config table into memory in one LoadAll call, then answers lookups from the
 * resulting collections. ReadTable turns a text table into rows by matching header names to
 * properties through reflection and converting each cell with Convert. ToMap then indexes most
 * tables by a key column, while tables searched by card id or read in order stay as lists. Keyed
 * getters return null for unknown keys, except the string table, which returns a fresh row holding
 * the caller's default. LoadAll must run before any getter, because every collection field starts
 * out null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Quaterex.ProjectM.Config
{
    /// <summary>
    /// Reads each table of Assets/Config once at start: tab-separated, the first row names the properties.
    /// </summary>
    public class ConfigDataLoader
    {
        private Dictionary<string, ConfStringTableInfo> _strings;
        private Dictionary<ConfigableConstId, ConfConfigableConst> _consts;
        private Dictionary<string, ConfSound> _sounds;
        private Dictionary<int, ConfUserGuideData> _userGuides;
        private Dictionary<UIFunctionType, ConfMainSceneUIFunctionLevelRequirement> _levelRequirements;
        private Dictionary<int, ConfMallRecharge> _mallRecharges;
        private SortedDictionary<int, ConfFirstRechargeGiftBox> _firstRechargeGiftBoxes;
        private Dictionary<int, ConfEquip> _equips;
        private Dictionary<int, ConfKongfu> _kongfus;
        private Dictionary<int, ConfItem> _items;
        private Dictionary<int, ConfCardInfo> _cards;
        private Dictionary<int, ConfCardPictureInfo> _cardPictures;
        private Dictionary<int, ConfGachaInfo> _gachas;
        private List<ConfPlayerLevelProfit> _levelProfits;
        private List<ConfPlayerFightPowerGift> _fightPowerGifts;
        private Dictionary<int, ConfStaticBox> _staticBoxes;
        private Dictionary<int, ConfSkillInfo> _skills;
        private List<ConfCardPassiveSkill> _cardPassiveSkills;
        private Dictionary<int, ConfCardLevel> _cardLevels;
        private Dictionary<int, ConfCardEvolution> _cardEvolutions;
        private List<ConfCardLinkInfo> _cardLinks;
        private List<CardInfoEquipLink> _equipLinks;
        private List<CardInfoKongfuLink> _kongfuLinks;

        public void LoadAll()
        {
            // Tables are read one after another. A missing file only logs and yields an empty
            // collection, but a cell that fails to parse throws out of LoadAll and leaves the
            // later fields null.
            _strings = ToMap(ReadTable<ConfStringTableInfo>("StringTable"), delegate (ConfStringTableInfo c) { return c.Key; });
            _consts = ToMap(ReadTable<ConfConfigableConst>("ConfigableConst"), delegate (ConfConfigableConst c) { return c.Id; });
            _sounds = ToMap(ReadTable<ConfSound>("Sound"), delegate (ConfSound c) { return c.Id; });
            _userGuides = ToMap(ReadTable<ConfUserGuideData>("UserGuide"), delegate (ConfUserGuideData c) { return c.Id; });
            _levelRequirements = ToMap(ReadTable<ConfMainSceneUIFunctionLevelRequirement>("MainSceneUIFunctionLevelRequirement"), delegate (ConfMainSceneUIFunctionLevelRequirement c) { return c.FunctionType; });
            _mallRecharges = ToMap(ReadTable<ConfMallRecharge>("MallRecharge"), delegate (ConfMallRecharge c) { return c.Id; });
            // Copied into a SortedDictionary so that GetFirstRechargeGfitBoxMap yields rows in
            // ascending Id order, whatever the file order.
            _firstRechargeGiftBoxes = new SortedDictionary<int, ConfFirstRechargeGiftBox>(ToMap(ReadTable<ConfFirstRechargeGiftBox>("FirstRechargeGiftBox"), delegate (ConfFirstRechargeGiftBox c) { return c.Id; }));
            _equips = ToMap(ReadTable<ConfEquip>("Equip"), delegate (ConfEquip c) { return c.Id; });
            _kongfus = ToMap(ReadTable<ConfKongfu>("Kongfu"), delegate (ConfKongfu c) { return c.Id; });
            _items = ToMap(ReadTable<ConfItem>("Item"), delegate (ConfItem c) { return c.Id; });
            _cards = ToMap(ReadTable<ConfCardInfo>("CardInfo"), delegate (ConfCardInfo c) { return c.Id; });
            _cardPictures = ToMap(ReadTable<ConfCardPictureInfo>("CardPicture"), delegate (ConfCardPictureInfo c) { return c.Id; });
            _gachas = ToMap(ReadTable<ConfGachaInfo>("Gacha"), delegate (ConfGachaInfo c) { return c.Id; });
            // These tables stay as lists in file order with no key, so rows with repeated values
            // are all kept.
            _levelProfits = ReadTable<ConfPlayerLevelProfit>("PlayerLevelProfit");
            _fightPowerGifts = ReadTable<ConfPlayerFightPowerGift>("PlayerFightPowerGift");
            _staticBoxes = ToMap(ReadTable<ConfStaticBox>("StaticBox"), delegate (ConfStaticBox c) { return c.Id; });
            _skills = ToMap(ReadTable<ConfSkillInfo>("Skill"), delegate (ConfSkillInfo c) { return c.Id; });
            _cardPassiveSkills = ReadTable<ConfCardPassiveSkill>("CardPassiveSkill");
            // Keyed by level number, so GetCardLevel(5) finds the row whose Level column is 5
            // wherever it sits in the file.
            _cardLevels = ToMap(ReadTable<ConfCardLevel>("CardLevel"), delegate (ConfCardLevel c) { return c.Level; });
            _cardEvolutions = ToMap(ReadTable<ConfCardEvolution>("CardEvolution"), delegate (ConfCardEvolution c) { return c.Evolution; });
            _cardLinks = ReadTable<ConfCardLinkInfo>("CardLink");
            _equipLinks = ReadTable<CardInfoEquipLink>("CardEquipLink");
            _kongfuLinks = ReadTable<CardInfoKongfuLink>("CardKongfuLink");
        }

        public ConfStringTableInfo GetStringTableInfo(string key, string defaultValue = "")
        {
            ConfStringTableInfo info;
            // A missing key is not an error here. The caller gets a new row with Value set to
            // defaultValue, and that row is not added to _strings.
            if (_strings.TryGetValue(key, out info))
                return info;
            return new ConfStringTableInfo { Key = key, Value = defaultValue };
        }

        public ConfConfigableConst GetConfigableConst(ConfigableConstId id) { return Get(_consts, id); }
        public ConfSound GetSoundInfo(string id) { return Get(_sounds, id); }
        public ConfUserGuideData GetUserGuideData(int id) { return Get(_userGuides, id); }
        public ConfMainSceneUIFunctionLevelRequirement GetMainSceneUIFunctionLevelRequirement(UIFunctionType type) { return Get(_levelRequirements, type); }
        public ConfMallRecharge GetMallRechargeInfo(int id) { return Get(_mallRecharges, id); }
        /// <summary>
        /// Returns the sorted map itself, typed as a sequence of pairs in ascending Id order.
        /// </summary>
        public IEnumerable<KeyValuePair<int, ConfFirstRechargeGiftBox>> GetFirstRechargeGfitBoxMap() { return _firstRechargeGiftBoxes; }
        public ConfEquip GetEquipInfo(int id) { return Get(_equips, id); }
        public ConfKongfu GetKongfuInfo(int id) { return Get(_kongfus, id); }
        public ConfItem GetItemInfo(int id) { return Get(_items, id); }
        public ConfCardInfo GetCardInfo(int id) { return Get(_cards, id); }
        public ConfCardPictureInfo GetCardPictureInfo(int id) { return Get(_cardPictures, id); }
        public ConfGachaInfo GetGachaInfo(int id) { return Get(_gachas, id); }
        /// <summary>
        /// Returns the stored list, not a new one, so any change a caller makes is seen by every
        /// later caller.
        /// </summary>
        public List<ConfPlayerLevelProfit> GetPlayerLevelProfitList() { return _levelProfits; }
        public List<ConfPlayerFightPowerGift> GetPlayerFightPowerGiftList() { return _fightPowerGifts; }
        public ConfStaticBox GetStaticBox(int id) { return Get(_staticBoxes, id); }
        public ConfSkillInfo GetSkillInfo(int id) { return Get(_skills, id); }
        /// <summary>
        /// FindAll scans the whole list on each call and returns a new list, which is empty when
        /// the card has no rows.
        /// </summary>
        public List<ConfCardPassiveSkill> GetCardPassiveSkills(int cardId) { return _cardPassiveSkills.FindAll(c => c.CardId == cardId); }
        public ConfCardLevel GetCardLevel(int level) { return Get(_cardLevels, level); }
        public ConfCardEvolution GetCardEvolution(int evolution) { return Get(_cardEvolutions, evolution); }
        public List<ConfCardLinkInfo> GetCardLinks(int cardId) { return _cardLinks.FindAll(c => c.CardId == cardId); }
        public List<CardInfoEquipLink> GetCardEquipLinks(int cardId) { return _equipLinks.FindAll(c => c.CardId == cardId); }
        public List<CardInfoKongfuLink> GetCardKongfuLinks(int cardId) { return _kongfuLinks.FindAll(c => c.CardId == cardId); }

        /// <summary>
        /// TryGetValue leaves value null when the key is absent, so the keyed getters return null
        /// for an unknown id instead of throwing.
        /// </summary>
        private static T Get<TKey, T>(Dictionary<TKey, T> map, TKey key) where T : class
        {
            T value;
            map.TryGetValue(key, out value);
            return value;
        }

        private static Dictionary<TKey, T> ToMap<TKey, T>(List<T> rows, Func<T, TKey> key)
        {
            Dictionary<TKey, T> map = new Dictionary<TKey, T>();
            // A later row overwrites an earlier one with the same key, so a duplicate id keeps the
            // last row in the file.
            foreach (T row in rows)
                map[key(row)] = row;
            return map;
        }

        /// <summary>
        /// Maps each column to the property of that name: int, long, bool, string, enums by name or number,
        /// and drop lists written "type:id:num;type:id:num".
        /// </summary>
        public static List<T> ReadTable<T>(string table) where T : new()
        {
            List<T> rows = new List<T>();
            // For example, table "Sound" is read from Application.dataPath/Config/Sound.txt.
            string file = Path.Combine(Application.dataPath, "Config", table + ".txt");
            if (!File.Exists(file))
            {
                Debug.LogError("Config table missing: " + file);
                return rows;
            }
            string[] lines = File.ReadAllLines(file);
            if (lines.Length == 0)
                return rows;
            string[] header = lines[0].Split('\t');
            PropertyInfo[] columns = new PropertyInfo[header.Length];
            // Header names are trimmed and matched case-sensitively to public properties. A header
            // with no matching property leaves a null slot, and that column is skipped in every
            // row.
            for (int i = 0; i < header.Length; i++)
                columns[i] = typeof(T).GetProperty(header[i].Trim());
            for (int l = 1; l < lines.Length; l++)
            {
                // Blank and whitespace-only lines are skipped, so they never produce rows full of
                // defaults.
                if (lines[l].Trim().Length == 0)
                    continue;
                string[] cells = lines[l].Split('\t');
                T row = new T();
                // A short line leaves its trailing properties at their defaults; cells beyond the
                // header's width are ignored.
                for (int i = 0; i < columns.Length && i < cells.Length; i++)
                {
                    if (columns[i] != null)
                        columns[i].SetValue(row, Convert(cells[i], columns[i].PropertyType));
                }
                rows.Add(row);
            }
            return rows;
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            // Only "1" or "true" in any letter case gives true; "0", "yes" or an empty cell give
            // false.
            if (type == typeof(bool))
                return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            // "GoldMoney" and "2" both give ItemType.GoldMoney. This branch comes before the
            // empty-cell check, so an enum cell must not be empty, since Enum.Parse throws on it.
            if (type.IsEnum)
                return Enum.Parse(type, text.Trim());
            if (type == typeof(List<ConfBoxItem>))
            {
                List<ConfBoxItem> list = new List<ConfBoxItem>();
                // A trailing ';' leaves an empty entry, which is dropped. "Card:12:1;9:12:5" gives
                // card 12 once and card fragment 12 five times; each entry needs all three parts.
                foreach (string entry in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] parts = entry.Split(':');
                    list.Add(new ConfBoxItem { Type = (ItemType)Enum.Parse(typeof(ItemType), parts[0]), Id = int.Parse(parts[1]), Num = int.Parse(parts[2]) });
                }
                return list;
            }
            // An empty value cell becomes the type's default, for example 0 for int, instead of
            // failing to parse.
            if (text.Trim().Length == 0)
                return Activator.CreateInstance(type);
            // InvariantCulture makes numbers parse the same way whatever the device's locale.
            return System.Convert.ChangeType(text.Trim(), type, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
