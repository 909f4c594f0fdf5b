using UnityEngine;
using Quaterex.ProjectM.Core;

/// <summary>
/// The one-card result's buttons: "again" shows free or its gold price.
/// </summary>
public class OneGachaGetController : UIControllerBase
{
    [AutoBind]
    public UILabel FreeLabel;
    [AutoBind]
    public GameObject PriceRoot;
    [AutoBind("PriceRoot/PriceLabel")]
    public UILabel PriceLabel;
    [AutoBind]
    public UIButton AgainButton;
    [AutoBind]
    public UIButton ConfirmButton;

    /// <summary>
    /// "Free" or "Gold".
    /// </summary>
    public void SwitchMode(string mode)
    {
        FreeLabel.gameObject.SetActive(mode == "Free");
        PriceRoot.SetActive(mode == "Gold");
    }

    public void SetNeedGold(int gold)
    {
        PriceLabel.text = gold.ToString();
    }
}
