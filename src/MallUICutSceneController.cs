/*
 * Runs the gacha reveal by switching between three roots: the cut-in, the one-card result and the
 * ten-card grid. A single draw shows the cut-in sprite and then swaps to the result after
 * CutInFrames through ExcuteNextUpdate, or goes straight there with ShowOneGachaGetQuick. The list
 * overload rebuilds the grid from a template, one sprite and name for each card. Awake forwards
 * the again and confirm buttons of the one-card result, and the ten-card confirm button, to their
 * events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quaterex.ProjectM.ClientLogicData;
using Quaterex.ProjectM.Core;

/// <summary>
/// The gacha reveal. One card: its cut-in first, then the result with "again" and "confirm"; ten cards:
/// the ten results with "confirm".
/// </summary>
public class MallUICutSceneController : UIControllerBase
{
    public enum GachaType
    {
        BounsBoothGet,
        NormalBoothGet,
    }

    [AutoBind]
    public GameObject CutInRoot;
    [AutoBind("CutInRoot/CutInSprite")]
    public UISprite CutInSprite;
    [AutoBind]
    public GameObject OneGetRoot;
    [AutoBind("OneGetRoot/OneCardSprite")]
    public UISprite OneCardSprite;
    [AutoBind]
    public UILabel OneCardNameLabel;
    [AutoBind("OneGetRoot/OneGachaGet")]
    public OneGachaGetController OneGachaGetCtrl;
    [AutoBind]
    public GameObject TenGetRoot;
    [AutoBind]
    public UIGrid TenCardGrid;
    [AutoBind("TenGetRoot/TenCardGrid/TenCardSource")]
    public UISprite TenCardSource;
    [AutoBind]
    public UIButton TenConfirmButton;

    /// <summary>
    /// Frames the cut-in shows before the result.
    /// </summary>
    public int CutInFrames = 15;

    public event Action EventOnOneGetAgainButtonClick;
    public event Action EventOnOneGetConfirmButtonClick;
    public event Action EventOnTenGetConfirmButtonClick;

    private List<GameObject> _tenCards = new List<GameObject>();

    void Awake()
    {
        UIEventListener.Get(OneGachaGetCtrl.AgainButton.gameObject).onClick += go => { if (EventOnOneGetAgainButtonClick != null) EventOnOneGetAgainButtonClick(); };
        UIEventListener.Get(OneGachaGetCtrl.ConfirmButton.gameObject).onClick += go => { if (EventOnOneGetConfirmButtonClick != null) EventOnOneGetConfirmButtonClick(); };
        UIEventListener.Get(TenConfirmButton.gameObject).onClick += go => { if (EventOnTenGetConfirmButtonClick != null) EventOnTenGetConfirmButtonClick(); };
    }

    public void InitGachaCutScene(GachaType type, ClientCardInfo cardInfo, SpriteInfo normalSprite, SpriteInfo cutInSprite)
    {
        // The ten-card root is hidden and the cut-in shown first. The one-card sprite and name are
        // set now, so the result is ready when the swap happens.
        TenGetRoot.SetActive(false);
        OneGetRoot.SetActive(false);
        CutInRoot.SetActive(true);
        SetSprite(CutInSprite, cutInSprite);
        SetOneCard(cardInfo, normalSprite);
        // After CutInFrames frames, 15 by default, the cut-in is hidden and the one-card result
        // shown.
        ExcuteNextUpdate(() =>
        {
            CutInRoot.SetActive(false);
            OneGetRoot.SetActive(true);
        }, CutInFrames);
    }

    /// <summary>
    /// Each card takes the atlas of its own picture's atlas path and its own sprite name.
    /// </summary>
    public void InitGachaCutScene(List<ClientCardInfo> cardInfoList, Dictionary<string, SpriteInfo> spriteByAtlasPath)
    {
        // Only the ten-card root stays visible.
        CutInRoot.SetActive(false);
        OneGetRoot.SetActive(false);
        TenGetRoot.SetActive(true);
        // Cards from the last draw are unparented and destroyed, so each call builds the grid from
        // scratch.
        foreach (GameObject card in _tenCards)
        {
            card.transform.parent = null;
            Destroy(card);
        }
        _tenCards.Clear();
        // One card is built for each entry, so the grid holds as many cards as the list, whether
        // or not that is ten.
        for (int i = 0; i < cardInfoList.Count; i++)
        {
            GameObject card = NGUITools.AddChild(TenCardGrid.gameObject, TenCardSource.gameObject);
            card.name = "Card" + i;
            card.SetActive(true);
            // The card's sprite info comes from its picture resource. When the dictionary has an
            // atlas loaded for that atlas path, the card uses it; otherwise it keeps the atlas
            // that SpriteInfo already carries.
            SpriteInfo picture = new SpriteInfo(cardInfoList[i].confCardPictureInfo.NormalPicRes);
            SpriteInfo loaded;
            if (spriteByAtlasPath.TryGetValue(picture.atlasPath, out loaded))
                picture.atlas = loaded.atlas;
            SetSprite(card.GetComponent<UISprite>(), picture);
            // Takes the first UILabel found on the card or its children, and sets it to the
            // character name.
            card.GetComponentInChildren<UILabel>().text = cardInfoList[i].confCardInfo.CharacterName;
            _tenCards.Add(card);
        }
        TenCardGrid.Reposition();
    }

    /// <summary>
    /// Straight to the one-card result, without the cut-in.
    /// </summary>
    public void ShowOneGachaGetQuick(ClientCardInfo cardInfo, SpriteInfo normalSprite)
    {
        // Sets the result before showing it. The ten-card root is left as it is.
        SetOneCard(cardInfo, normalSprite);
        CutInRoot.SetActive(false);
        OneGetRoot.SetActive(true);
    }

    private void SetOneCard(ClientCardInfo cardInfo, SpriteInfo normalSprite)
    {
        SetSprite(OneCardSprite, normalSprite);
        OneCardNameLabel.text = cardInfo.confCardInfo.CharacterName;
    }

    private static void SetSprite(UISprite target, SpriteInfo sprite)
    {
        // The sprite must not be null, because its fields are read directly.
        target.atlas = sprite.atlas;
        target.spriteName = sprite.spriteName;
    }
}
