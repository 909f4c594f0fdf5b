using UnityEngine;
using Quaterex.ProjectM.Core;

/// <summary>
/// One tab of the activity screen: its text, its selected look and its new-event tag.
/// </summary>
public class GameActivityTabItemController : UIControllerBase
{
    [AutoBind]
    public UILabel TabLabel;
    [AutoBind]
    public GameObject SelectedSprite;
    [AutoBind]
    public GameObject NewTag;

    public string TabText
    {
        get { return TabLabel.text; }
        set { TabLabel.text = value; }
    }

    public bool IsSelected
    {
        get { return SelectedSprite.activeSelf; }
        set { SelectedSprite.SetActive(value); }
    }

    public void ShowNewEventTag(bool show)
    {
        NewTag.SetActive(show);
    }
}
