// Stand-in for NGUI's layout helpers: UIGrid lays its children out, UIScrollView moves with a drag (handed on by
// UIDragScrollView) and keeps its panel within the content, UICenterOnChild centres a child (and calls back as the
// spring would), also when a drag ends; UIWrapContent, UIProgressBar and UISlider keep values.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal = 0
    }

    public enum Sorting
    {
        Alphabetic = 1
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting;
    public UIWidget.Pivot pivot;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    [SerializeField]
    internal bool hideInactive = true;

    void Start()
    {
        Reposition();
    }

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform child in transform)
        {
            if (!hideInactive || child.gameObject.activeInHierarchy)
            {
                list.Add(child);
            }
        }
        if (sorting == Sorting.Alphabetic)
        {
            list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        }
        return list;
    }

    public bool RemoveChild(Transform t)
    {
        List<Transform> list = GetChildList();
        if (list.Remove(t))
        {
            ResetPosition(list);
            return true;
        }
        return false;
    }

    public virtual void Reposition()
    {
        ResetPosition(GetChildList());
    }

    void ResetPosition(List<Transform> i_list)
    {
        int x = 0, y = 0, maxX = 0, maxY = 0;
        bool horizontal = arrangement == Arrangement.Horizontal;
        foreach (Transform t in i_list)
        {
            float depth = t.localPosition.z;
            t.localPosition = horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            maxX = Mathf.Max(maxX, x);
            maxY = Mathf.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        if ((int)pivot == 0)
        {
            return;
        }
        Vector2 po = UIWidget.PivotOffset(pivot);
        float fx, fy;
        if (horizontal)
        {
            fx = maxX * cellWidth * po.x;
            fy = -maxY * cellHeight * (1f - po.y);
        }
        else
        {
            fx = maxY * cellWidth * po.x;
            fy = -maxX * cellHeight * (1f - po.y);
        }
        foreach (Transform t in i_list)
        {
            Vector3 p = t.localPosition;
            t.localPosition = new Vector3(p.x - fx, p.y - fy, p.z);
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    /// <summary>NGUI's Movement: 0 horizontal (its default), 1 vertical, 2 unrestricted.</summary>
    [SerializeField]
    internal int movement;

    public OnDragNotification onDragFinished;

    bool mPressed;
    bool mDragged;
    // a child was centred since the drag ended: in NGUI its spring replaces the one that restricts
    internal bool mCentred;

    public UIPanel panel => GetComponent<UIPanel>();

    internal bool CanMoveHorizontally => movement != 1;
    internal bool CanMoveVertically => movement != 0;

    /// <summary>A touch on the view (or an item handing it on) begins or ends; a drag that ends is kept within bounds.</summary>
    internal void Press(bool i_pressed)
    {
        if (!enabled)
        {
            return;
        }
        if (i_pressed)
        {
            mPressed = true;
            mDragged = false;
            return;
        }
        bool dragged = mPressed && mDragged;
        mPressed = false;
        if (!dragged)
        {
            return;
        }
        mCentred = false;
        onDragFinished?.Invoke();
        if (!mCentred)
        {
            RestrictWithinBounds(false);
        }
    }

    /// <summary>Moves the view with the touch: its transform and its panel's clip offset together, along its movement.</summary>
    internal void Drag(Vector2 i_screenDelta)
    {
        Camera cam = UICamera.currentCamera;
        if (!enabled || !mPressed || cam == null)
        {
            return;
        }
        Transform parent = transform.parent;
        Vector3 from = cam.ScreenToWorldPoint(Vector3.zero), to = cam.ScreenToWorldPoint(i_screenDelta);
        Vector3 offset = parent != null ? parent.InverseTransformPoint(to) - parent.InverseTransformPoint(from) : to - from;
        if (!CanMoveHorizontally) { offset.x = 0; }
        if (!CanMoveVertically) { offset.y = 0; }
        offset.z = 0;
        MoveRelative(offset);
        mDragged = true;
    }

    /// <summary>Moves the content by the offset in its parent's space: the transform one way, the panel's clip offset the other.</summary>
    void MoveRelative(Vector3 i_offset)
    {
        transform.localPosition += i_offset;
        panel.clipOffset -= new Vector2(i_offset.x, i_offset.y);
    }

    /// <summary>Moves the panel back so its clip region stays over the widgets it holds.</summary>
    public bool RestrictWithinBounds(bool instant)
    {
        UIPanel p = panel;
        if (p == null || !ContentBounds(out Vector2 min, out Vector2 max))
        {
            return false;
        }
        Vector4 cr = p.finalClipRegion;
        Vector2 areaMin = new Vector2(cr.x - cr.z * 0.5f, cr.y - cr.w * 0.5f);
        Vector2 areaMax = new Vector2(cr.x + cr.z * 0.5f, cr.y + cr.w * 0.5f);
        Vector2 offset = new Vector2(Constrain(min.x, max.x, areaMin.x, areaMax.x), Constrain(min.y, max.y, areaMin.y, areaMax.y));
        if (!CanMoveHorizontally) { offset.x = 0; }
        if (!CanMoveVertically) { offset.y = 0; }
        if (offset.sqrMagnitude <= 0.1f)
        {
            return false;
        }
        MoveRelative(offset);
        return true;
    }

    /// <summary>How far the content must move on one axis: content larger than the area covers it, smaller content stays inside it.</summary>
    static float Constrain(float i_min, float i_max, float i_areaMin, float i_areaMax)
    {
        bool larger = i_max - i_min >= i_areaMax - i_areaMin;
        if (larger ? i_min > i_areaMin : i_min < i_areaMin)
        {
            return i_areaMin - i_min;
        }
        if (larger ? i_max < i_areaMax : i_max > i_areaMax)
        {
            return i_areaMax - i_max;
        }
        return 0f;
    }

    bool ContentBounds(out Vector2 o_min, out Vector2 o_max)
    {
        o_min = new Vector2(float.MaxValue, float.MaxValue);
        o_max = new Vector2(float.MinValue, float.MinValue);
        bool any = false;
        foreach (var widget in GetComponentsInChildren<UIWidget>())
        {
            Vector4 d = widget.drawingDimensions;
            foreach (var corner in new[] { new Vector3(d.x, d.y, 0), new Vector3(d.z, d.w, 0) })
            {
                Vector3 p = transform.InverseTransformPoint(widget.transform.TransformPoint(corner));
                o_min = new Vector2(Mathf.Min(o_min.x, p.x), Mathf.Min(o_min.y, p.y));
                o_max = new Vector2(Mathf.Max(o_max.x, p.x), Mathf.Max(o_max.y, p.y));
                any = true;
            }
        }
        return any;
    }
}

/// <summary>On an item's collider: hands its press and drag to the scroll view it lies in.</summary>
public class UIDragScrollView : MonoBehaviour
{
    UIScrollView mScrollView;

    UIScrollView ScrollView
    {
        get
        {
            for (Transform t = transform; mScrollView == null && t != null; t = t.parent)
            {
                mScrollView = t.GetComponent<UIScrollView>();
            }
            return mScrollView;
        }
    }

    void OnPress(bool isPressed)
    {
        if (enabled && ScrollView != null)
        {
            ScrollView.Press(isPressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (enabled && ScrollView != null)
        {
            ScrollView.Drag(delta);
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public SpringPanel.OnFinished onFinished;

    GameObject mCenteredObject;
    bool mFinishPending;

    public GameObject centeredObject => mCenteredObject;

    void Start()
    {
        UIPanel panel = UIPanel.Find(transform);
        UIScrollView scroll = panel != null ? panel.GetComponent<UIScrollView>() : null;
        if (scroll != null)
        {
            // a drag of the scroll view ends on the nearest child
            scroll.onDragFinished += Recenter;
        }
        if (mCenteredObject == null)
        {
            Recenter();
        }
    }

    void Update()
    {
        if (mFinishPending)
        {
            mFinishPending = false;
            onFinished?.Invoke();
        }
    }

    /// <summary>Moves the panel so the target sits in the middle of its clip region; onFinished follows, as the spring's end.</summary>
    public void CenterOn(Transform target)
    {
        if (target == null)
        {
            return;
        }
        mCenteredObject = target.gameObject;
        UIPanel panel = UIPanel.Find(transform);
        if (panel != null)
        {
            Transform panelTrans = panel.transform;
            Vector4 clip = panel.finalClipRegion;
            Vector3 offset = panelTrans.InverseTransformPoint(target.position) - new Vector3(clip.x, clip.y, 0);
            UIScrollView scroll = panel.GetComponent<UIScrollView>();
            if (scroll != null && !scroll.CanMoveHorizontally) { offset.x = 0; }
            if (scroll != null && !scroll.CanMoveVertically) { offset.y = 0; }
            if (scroll != null) { scroll.mCentred = true; }
            offset.z = 0;
            panelTrans.localPosition -= offset;
            panel.clipOffset += new Vector2(offset.x, offset.y);
        }
        mFinishPending = true;
    }

    /// <summary>Centres on the child nearest the middle of the panel.</summary>
    internal void Recenter()
    {
        UIPanel panel = UIPanel.Find(transform);
        Vector3 center = panel != null ? panel.transform.TransformPoint(new Vector3(panel.finalClipRegion.x, panel.finalClipRegion.y, 0)) : transform.position;
        Transform closest = null;
        float best = float.MaxValue;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeInHierarchy)
            {
                continue;
            }
            float d = (child.position - center).sqrMagnitude;
            if (d < best)
            {
                best = d;
                closest = child;
            }
        }
        if (closest != null)
        {
            CenterOn(closest);
        }
    }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();
}

public class UIWrapContent : MonoBehaviour
{
    [SerializeField]
    internal int itemSize = 100;

    /// <summary>Sorts the children by name and lines them up a cell apart along the scroll view's direction.</summary>
    public void SortAlphabetically()
    {
        var children = new List<Transform>();
        foreach (Transform child in transform)
        {
            children.Add(child);
        }
        children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        UIPanel panel = UIPanel.Find(transform);
        UIScrollView scroll = panel != null ? panel.GetComponent<UIScrollView>() : null;
        bool horizontal = scroll == null || scroll.movement == 0;
        for (int i = 0; i < children.Count; ++i)
        {
            children[i].localPosition = horizontal ? new Vector3(i * itemSize, 0, 0) : new Vector3(0, -i * itemSize, 0);
        }
    }
}

public class UIProgressBar : UIWidgetContainer
{
    [SerializeField]
    internal float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar { }
