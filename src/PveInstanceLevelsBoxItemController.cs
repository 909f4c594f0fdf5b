/*
 * Drives one reward box on a progress bar. The owning screen fills in its labels, index, item id
 * and state through the setters, and registers a click callback that receives this box when it is
 * tapped.
 */
using System;
using UnityEngine;
using Quaterex.ProjectM.Core;

/// <summary>
/// A reward box on a progress bar: the number it needs, and its state (0 not reached, 1 reached, 2 taken)
/// shown by its sprite.
/// </summary>
public class PveInstanceLevelsBoxItemController : UIControllerBase
{
    private static readonly string[] StateSprites = { "box_locked", "box_ready", "box_opened" };

    [AutoBind]
    public UILabel NumLabel;
    [AutoBind]
    public UILabel UnitLabel;

    [HideInInspector]
    public int BoxIndex;
    [HideInInspector]
    public int BoxItemId;
    [HideInInspector]
    public int BoxState;

    private Action<PveInstanceLevelsBoxItemController> _clickAction;

    void Awake()
    {
        // The listener is added only once and reads _clickAction at click time, so a swapped or
        // cleared handler takes effect immediately.
        UIEventListener.Get(gameObject).onClick += go => { if (_clickAction != null) _clickAction(this); };
    }

    public override void ClearContext()
    {
        _clickAction = null;
    }

    public void SetNumUnit(string unit)
    {
        UnitLabel.text = unit;
    }

    public void SetBoxIndex(int index)
    {
        BoxIndex = index;
    }

    public void SetBoxItemId(int id)
    {
        BoxItemId = id;
    }

    public void SetStarNum(int num)
    {
        NumLabel.text = num.ToString();
    }

    public void SetBoxState(int state)
    {
        BoxState = state;
        // The state indexes StateSprites, so it must be 0, 1 or 2. Any other value throws here,
        // after BoxState has already been set.
        GetComponent<UISprite>().spriteName = StateSprites[state];
    }

    public void SetBoxItemClickEvent(Action<PveInstanceLevelsBoxItemController> action)
    {
        _clickAction = action;
    }
}
