using System;
using UnityEngine;
using Quaterex.ProjectM.Core;

/// <summary>
/// The view shared by the screens that show a title and text, with an optional confirm button and a close.
/// </summary>
public class SimpleInfoUIController : UIControllerBase
{
    [AutoBind]
    public UILabel TitleLabel;
    [AutoBind]
    public UILabel TextLabel;
    [AutoBind]
    public UIButton ConfirmButton;
    [AutoBind("ConfirmButton/ConfirmLabel")]
    public UILabel ConfirmLabel;
    [AutoBind]
    public UIButton CloseButton;

    public event Action EventOnConfirm;
    public event Action EventOnClose;

    void Awake()
    {
        UIEventListener.Get(ConfirmButton.gameObject).onClick += go => { if (EventOnConfirm != null) EventOnConfirm(); };
        UIEventListener.Get(CloseButton.gameObject).onClick += go => { if (EventOnClose != null) EventOnClose(); };
    }

    public override void ClearContext()
    {
        EventOnConfirm = null;
        EventOnClose = null;
    }

    /// <summary>
    /// A null confirm text hides the confirm button.
    /// </summary>
    public void SetInfo(string title, string text, string confirmText)
    {
        TitleLabel.text = title;
        TextLabel.text = text;
        ConfirmButton.gameObject.SetActive(confirmText != null);
        ConfirmLabel.text = confirmText ?? string.Empty;
    }
}
