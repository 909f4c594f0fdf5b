/*
 * Shows a card's link entries in three fixed groups of labels: two equipment slots, two kongfu
 * slots and three friend slots. Each slot pairs a name label with a description label.
 * SetCardLinkInfo walks each group's slots in order, fills a slot from the entry at the same index
 * or hides it once the entries run out, and colours both labels by that entry's flag using the
 * four colour fields. The three list properties build the slot lists lazily from the bound labels.
 * Show and Hide toggle the bound root.
 */
using System.Collections.Generic;
using Quaterex;
using UnityEngine;
using Quaterex.ProjectM.Config;
using Quaterex.ProjectM.Core;

public class CardInfoUILinkInfoSubController : UIControllerBase
{
    #region autoBind

    [AutoBind("LinkInfoRoot")]
    public GameObject root;

    [AutoBind("CardNameLabel")]
    public UILabel cardNameLabel;

    [AutoBind("FriendsLinkNameLabel1")]
    public UILabel friendsLinkNameLabel1;

    [AutoBind("FriendsLinkNameLabel2")]
    public UILabel friendsLinkNameLabel2;

    [AutoBind("FriendsLinkNameLabel3")]
    public UILabel friendsLinknameLabel3;

    [AutoBind("FriendsLinkDescLabel1")]
    public UILabel friendsLinkDescLabel1;

    [AutoBind("FriendsLinkDescLabel2")]
    public UILabel friendsLinkDescLabel2;

    [AutoBind("FriendsLinkDescLabel3")]
    public UILabel friendsLinkDescLabel3;

    /// <summary>
    /// Cached friend slot pairs, with the name label as key and the description label as value; the
    /// list is built on the first read of FriendsLinkList.
    /// </summary>
    private List<KeyValuePair<UILabel, UILabel>> _friendsLinkList;

    [AutoBind("WeaponLinkNameLabel1")]
    public UILabel weaponLinkNameLabel1;

    [AutoBind("WeaponLinkNameLabel2")]
    public UILabel weaponLinkNameLabel2;

    [AutoBind("WeaponLinkDescLabel1")]
    public UILabel weaponLinkDescLabel1;

    [AutoBind("WeaponLinkDescLabel2")]
    public UILabel weaponLinkDescLabel2;

    private List<KeyValuePair<UILabel, UILabel>> _weaponLinkList;

    [AutoBind("KongfuLinkNameLabel1")]
    public UILabel kongfuLinkNameLabel1;

    [AutoBind("KongfuLinkNameLabel2")]
    public UILabel kongfuLinkNameLabel2;

    [AutoBind("KongfuLinkDescLabel1")]
    public UILabel kongfuLinkDescLabel1;

    [AutoBind("KongfuLinkDescLabel2")]
    public UILabel kongfuLinkDescLabel2;

    private List<KeyValuePair<UILabel, UILabel>> _kongfuLinkList;

    #endregion

    /// <summary>
    /// Colours set in the Inspector: the _Lock pair is used when an entry's flag is true, and the
    /// _Unlock pair when it is false.
    /// </summary>
    public Color linkNameColor_Lock;

    public Color linkNameColor_Unlock;

    public Color linkDescColor_Lock;

    public Color linkDescColor_Unlock;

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
        cardNameLabel.text = name;
    }

    /// <summary>
    /// 设置卡牌拥有的援护信息
    /// </summary>
    /// <param name="cardEquipLinkList">装备援护信息</param>
    /// <param name="cardKongfuLinkList">武功援护信息</param>
    /// <param name="cardCardLinkList">好友援护信息</param>
    public void SetCardLinkInfo(List<KeyValuePair<CardInfoEquipLink, bool>> cardEquipLinkList, List<KeyValuePair<CardInfoKongfuLink, bool>> cardKongfuLinkList,
        List<KeyValuePair<ConfCardLinkInfo, bool>> cardCardLinkList)
    {
        // Each loop runs over the slots, not the entries, so entries beyond the slot count are
        // ignored. Three equipment entries fill both weapon slots and drop the third, while one
        // entry fills slot 1 and hides slot 2. An empty list hides the whole group, and all three
        // lists must be non-null.
        for (int i = 0; i < WeaponLinkList.Count; i++)
        {
            KeyValuePair<UILabel, UILabel> item = WeaponLinkList[i];
            if (i < cardEquipLinkList.Count)
            {
                // Both labels are re-enabled because an earlier call with fewer entries may have
                // hidden them.
                item.Key.gameObject.SetActive(true);
                item.Value.gameObject.SetActive(true);
                item.Value.text = cardEquipLinkList[i].Key.LinkDes;
                // Both labels of a slot take their colour from the same flag, so the name and
                // description always show the same state.
                item.Value.color = cardEquipLinkList[i].Value ? linkDescColor_Lock : linkDescColor_Unlock;
                item.Key.text = cardEquipLinkList[i].Key.LinkName;
                item.Key.color = cardEquipLinkList[i].Value ? linkNameColor_Lock : linkNameColor_Unlock;
            }
            else
            {
                item.Key.gameObject.SetActive(false);
                item.Value.gameObject.SetActive(false);
            }
        }

        // Same fill-or-hide pattern for the two kongfu slots.
        for (int i = 0; i < KongfuLinkList.Count; i++)
        {
            KeyValuePair<UILabel, UILabel> item = KongfuLinkList[i];
            if (i < cardKongfuLinkList.Count)
            {
                item.Key.gameObject.SetActive(true);
                item.Value.gameObject.SetActive(true);
                item.Value.text = cardKongfuLinkList[i].Key.LinkDes;
                item.Value.color = cardKongfuLinkList[i].Value ? linkDescColor_Lock : linkDescColor_Unlock;
                item.Key.text = cardKongfuLinkList[i].Key.LinkName;
                item.Key.color = cardKongfuLinkList[i].Value ? linkNameColor_Lock : linkNameColor_Unlock;
            }
            else
            {
                item.Key.gameObject.SetActive(false);
                item.Value.gameObject.SetActive(false);
            }
        }

        // The friend group reads Name and Desc from ConfCardLinkInfo instead of LinkName and
        // LinkDes, and it has three slots.
        for (int i = 0; i < FriendsLinkList.Count; i++)
        {
            KeyValuePair<UILabel, UILabel> item = FriendsLinkList[i];
            if (i < cardCardLinkList.Count)
            {
                item.Key.gameObject.SetActive(true);
                item.Value.gameObject.SetActive(true);
                item.Value.text = cardCardLinkList[i].Key.Desc;
                item.Value.color = cardCardLinkList[i].Value ? linkDescColor_Lock : linkDescColor_Unlock;
                item.Key.text = cardCardLinkList[i].Key.Name;
                item.Key.color = cardCardLinkList[i].Value ? linkNameColor_Lock : linkNameColor_Unlock;
            }
            else
            {
                item.Key.gameObject.SetActive(false);
                item.Value.gameObject.SetActive(false);
            }
        }
    }

    public List<KeyValuePair<UILabel, UILabel>> FriendsLinkList
    {
        get
        {
            // The list is built once on first access and then cached, so later reads reuse the
            // same pairs. The order of the pairs decides which entry index lands in which slot.
            if (_friendsLinkList == null)
            {
                _friendsLinkList = new List<KeyValuePair<UILabel, UILabel>>();
                _friendsLinkList.Add(new KeyValuePair<UILabel, UILabel>(friendsLinkNameLabel1, friendsLinkDescLabel1));
                _friendsLinkList.Add(new KeyValuePair<UILabel, UILabel>(friendsLinkNameLabel2, friendsLinkDescLabel2));
                _friendsLinkList.Add(new KeyValuePair<UILabel, UILabel>(friendsLinknameLabel3, friendsLinkDescLabel3));
            }
            return _friendsLinkList;
        }
    }

    public List<KeyValuePair<UILabel, UILabel>> WeaponLinkList
    {
        get
        {
            // Same lazy build for the two weapon slots, which receive the equipment entries.
            if (_weaponLinkList == null)
            {
                _weaponLinkList = new List<KeyValuePair<UILabel, UILabel>>();
                _weaponLinkList.Add(new KeyValuePair<UILabel, UILabel>(weaponLinkNameLabel1, weaponLinkDescLabel1));
                _weaponLinkList.Add(new KeyValuePair<UILabel, UILabel>(weaponLinkNameLabel2, weaponLinkDescLabel2));
            }
            return _weaponLinkList;
        }
    }

    public List<KeyValuePair<UILabel, UILabel>> KongfuLinkList
    {
        get
        {
            // Same lazy build for the two kongfu slots.
            if (_kongfuLinkList == null)
            {
                _kongfuLinkList = new List<KeyValuePair<UILabel, UILabel>>();
                _kongfuLinkList.Add(new KeyValuePair<UILabel, UILabel>(kongfuLinkNameLabel1, kongfuLinkDescLabel1));
                _kongfuLinkList.Add(new KeyValuePair<UILabel, UILabel>(kongfuLinkNameLabel2, kongfuLinkDescLabel2));
            }
            return _kongfuLinkList;
        }
    }

    public void Show()
    {
        // Toggles the bound root and leaves this component's GameObject active; Hide works the
        // same way.
        root.SetActive(true);
    }

    public void Hide()
    {
        root.SetActive(false);
    }
}
