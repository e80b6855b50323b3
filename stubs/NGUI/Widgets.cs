// Stand-in for NGUI's widgets and panels (UIRect, UIWidget, UISprite, UILabel, UIPanel, UIAtlas, UIRoot, UIAnchor):
// they keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [SerializeField]
    internal float mAlpha = 1f;

    public virtual float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        Center = 4,
        Bottom = 7
    }

    [SerializeField]
    internal Color mColor = Color.white;
    [SerializeField]
    internal int mDepth;
    [SerializeField]
    internal int mWidth = 100;
    [SerializeField]
    internal int mHeight = 100;
    [SerializeField]
    internal Pivot mPivot = Pivot.Center;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = Mathf.Max(2, value); }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = Mathf.Max(2, value); }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    /// <summary>The widget's rectangle in its own space: left, bottom, right, top.</summary>
    public Vector4 drawingDimensions
    {
        get
        {
            Vector2 offset = PivotOffset(mPivot);
            float left = -offset.x * mWidth, bottom = -offset.y * mHeight;
            return new Vector4(left, bottom, left + mWidth, bottom + mHeight);
        }
    }

    /// <summary>Where the pivot sits in the rectangle, 0..1 from the bottom left (NGUI's numbering: 0 top left .. 8 bottom right).</summary>
    internal static Vector2 PivotOffset(Pivot i_pivot)
    {
        int p = (int)i_pivot;
        return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
    }

    /// <summary>Sizes the widget to its art; without art the size stays.</summary>
    public virtual void MakePixelPerfect() { }

    /// <summary>Depth the event system sorts hits by: the panel's depth, then the widget's.</summary>
    internal int RaycastDepth
    {
        get
        {
            UIPanel panel = UIPanel.Find(transform);
            return (panel != null ? panel.depth * 1000 : 0) + mDepth;
        }
    }
}

public abstract class UIBasicSprite : UIWidget { }

public class UISprite : UIBasicSprite
{
    [SerializeField]
    internal UIAtlas mAtlas;
    [SerializeField]
    internal string mSpriteName = string.Empty;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? string.Empty; }
    }
}

public class UILabel : UIWidget
{
    [SerializeField]
    internal string mText = string.Empty;

    public string text
    {
        get { return mText; }
        set { mText = value ?? string.Empty; }
    }
}

public class UIPanel : UIRect
{
    [SerializeField]
    internal int mDepth;
    [SerializeField]
    internal UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField]
    internal Vector4 mClipRange = new Vector4(0, 0, 300, 200);
    [SerializeField]
    internal Vector2 mClipOffset;

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector4 finalClipRegion => new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    /// <summary>Whether a world point lies outside the clip region of the panel the object draws in (the one above it).</summary>
    internal static bool ClipsOut(Transform i_transform, Vector3 i_world)
    {
        UIPanel panel = Find(i_transform.parent);
        if (panel == null || panel.mClipping == UIDrawCall.Clipping.None)
        {
            return false;
        }
        Vector4 clip = panel.finalClipRegion;
        Vector3 local = panel.transform.InverseTransformPoint(i_world);
        return Mathf.Abs(local.x - clip.x) > clip.z / 2f || Mathf.Abs(local.y - clip.y) > clip.w / 2f;
    }

    /// <summary>The panel a widget draws in: the nearest one up the hierarchy.</summary>
    internal static UIPanel Find(Transform i_transform)
    {
        for (Transform t = i_transform; t != null; t = t.parent)
        {
            UIPanel panel = t.GetComponent<UIPanel>();
            if (panel != null)
            {
                return panel;
            }
        }
        return null;
    }
}

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None = 0
    }
}

/// <summary>An atlas: the names of the sprites it holds (the art itself is absent).</summary>
public class UIAtlas : MonoBehaviour
{
    [SerializeField]
    internal List<string> mSprites = new List<string>();
}

public class UIRoot : MonoBehaviour
{
    public int manualWidth = 1280;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom
    }

    /// <summary>NGUI's default side is Center (8), a value the code never names.</summary>
    public Side side = (Side)8;
}
