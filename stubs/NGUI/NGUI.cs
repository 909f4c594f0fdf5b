// Stand-in for the NGUI plug-in (global namespace, as NGUI is): the widgets, grids, scroll views and click
// listener that the game calls, doing their plain work without rendering. Not NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName = "";
}

public class UIAtlas : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
}

public class UIScrollBar : UIProgressBar
{
}

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    /// <summary>Orders the active children by name and lays them out in a row.</summary>
    public void Reposition()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeSelf) list.Add(child);
        }
        list.Sort(delegate (Transform a, Transform b) { return string.CompareOrdinal(a.name, b.name); });
        for (int i = 0; i < list.Count; i++)
        {
            list[i].localPosition = new Vector3(cellWidth * i, 0f, 0f);
            list[i].SetAsLastSibling();
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public Vector2 dragAmount;

    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        dragAmount = new Vector2(x, y);
    }

    public void ResetPosition()
    {
        dragAmount = Vector2.zero;
    }

    public bool RestrictWithinBounds(bool instant)
    {
        bool moved = dragAmount.x != 0f || dragAmount.y != 0f;
        dragAmount = Vector2.zero;
        return moved;
    }
}

public class UIPanel : MonoBehaviour
{
    public Vector2 clipOffset;
    public Vector2 clipSize = new Vector2(600f, 300f);

    /// <summary>Bottom-left, top-left, top-right, bottom-right of the clipped area, around the position plus the clip offset.</summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector3 c = transform.position + (Vector3)clipOffset;
            float hx = clipSize.x / 2f, hy = clipSize.y / 2f;
            return new Vector3[] { c + new Vector3(-hx, -hy, 0f), c + new Vector3(-hx, hy, 0f), c + new Vector3(hx, hy, 0f), c + new Vector3(hx, -hy, 0f) };
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public System.Action onFinished;
    public GameObject centeredObject;

    /// <summary>Centring on a child ends with onFinished, as NGUI's spring does when it settles.</summary>
    public void CenterOn(Transform target)
    {
        centeredObject = target.gameObject;
        if (onFinished != null) onFinished();
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        SetActive(go, state, true);
    }

    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        if (go != null) go.SetActive(state);
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent.transform) as GameObject;
        go.name = prefab.name;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }
}
