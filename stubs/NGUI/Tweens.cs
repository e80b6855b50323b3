// Stand-in for NGUI's tweens and sprite animation: they run per frame on Time.deltaTime and call back when done.
// UISpriteAnimation carries the project's own extra members (SnapFlag, AnimationIndex, OnFinishAnimation, ResetToBeginning(int)).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public enum Style
    {
        PingPong = 2
    }

    public Style style;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    double mStartTime;
    float mFactor;
    float mAmountPerDelta = 1000f;

    float AmountPerDelta
    {
        get
        {
            float amount = duration > 0f ? 1f / duration : 1000f;
            return mAmountPerDelta < 0f ? -amount : amount;
        }
    }

    void Update()
    {
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = Host.s_time + delay;
        }
        if (Host.s_time < mStartTime)
        {
            return;
        }
        mAmountPerDelta = AmountPerDelta;
        // This stub always uses scaled Time.deltaTime, whereas NGUI's tweens ignore the time scale
        // by default because ignoreTimeScale starts true.
        mFactor += mAmountPerDelta * Time.deltaTime;
        if ((int)style == 1)
        {
            if (mFactor > 1f) { mFactor -= (float)Math.Floor(mFactor); }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= (float)Math.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }
        if ((int)style == 0 && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(mFactor);
        }
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void PlayForward()
    {
        mAmountPerDelta = Math.Abs(AmountPerDelta);
        enabled = true;
    }

    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mAmountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    void Sample(float i_factor)
    {
        float value = animationCurve != null ? animationCurve.Evaluate(Mathf.Clamp01(i_factor)) : Mathf.Clamp01(i_factor);
        OnUpdate(value);
    }

    internal virtual void OnUpdate(float i_factor) { }

    /// <summary>NGUI's UITweener.Begin: the tween on the object (added if missing), restarted once forwards.</summary>
    internal static T Begin<T>(GameObject i_go, float i_duration) where T : UITweener
    {
        T comp = i_go.GetComponent<T>() ?? i_go.AddComponent<T>();
        // NGUI's Begin also clears onFinished, which drops the callbacks of an earlier run; this
        // stub keeps them, so a restarted tween calls them again.
        comp.mStarted = false;
        comp.duration = i_duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Math.Abs(comp.AmountPerDelta);
        comp.style = 0;
        comp.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
        comp.enabled = true;
        return comp;
    }

    /// <summary>A tween begun with no duration jumps to its end at once (without calling back, as in NGUI).</summary>
    internal void FinishIfInstant()
    {
        if (duration <= 0f)
        {
            Sample(1f);
            enabled = false;
        }
    }
}

public class TweenPosition : UITweener
{
    [SerializeField]
    internal Vector3 from;
    [SerializeField]
    internal Vector3 to;

    internal override void OnUpdate(float i_factor)
    {
        transform.localPosition = from * (1f - i_factor) + to * i_factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    [SerializeField]
    internal Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    internal override void OnUpdate(float i_factor)
    {
        value = from * (1f - i_factor) + to * i_factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    [SerializeField]
    internal float from = 1f;
    [SerializeField]
    internal float to = 1f;

    UIRect Target => GetComponent<UIRect>();

    internal override void OnUpdate(float i_factor)
    {
        UIRect rect = Target;
        if (rect != null)
        {
            rect.alpha = from * (1f - i_factor) + to * i_factor;
        }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        UIRect rect = comp.Target;
        comp.from = rect != null ? rect.alpha : 1f;
        comp.to = alpha;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenColor : UITweener
{
    [SerializeField]
    internal Color from = Color.white;
    [SerializeField]
    internal Color to = Color.white;

    internal override void OnUpdate(float i_factor)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.color = new Color(from.r + (to.r - from.r) * i_factor, from.g + (to.g - from.g) * i_factor,
                                     from.b + (to.b - from.b) * i_factor, from.a + (to.a - from.a) * i_factor);
        }
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        UIWidget widget = go.GetComponent<UIWidget>();
        comp.from = widget != null ? widget.color : Color.white;
        comp.to = color;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenRotation : UITweener
{
    [SerializeField]
    internal Vector3 from;
    [SerializeField]
    internal Vector3 to;

    internal override void OnUpdate(float i_factor)
    {
        Vector3 euler = from * (1f - i_factor) + to * i_factor;
        transform.localRotation = Quaternion.Euler(euler.x, euler.y, euler.z);
    }
}

/// <summary>Steps through the sprites of its UISprite's atlas whose names start with namePrefix.</summary>
public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField]
    internal int mFPS = 30;
    [SerializeField]
    internal string mPrefix = string.Empty;
    [SerializeField]
    internal bool mLoop = true;
    [SerializeField]
    internal bool mSnap = true;

    UISprite mSprite;
    float mDelta;
    int mIndex;
    bool mActive = true;
    readonly List<string> mSpriteNames = new List<string>();
    UIAtlas mListAtlas;
    string mListPrefix;

    public int framesPerSecond
    {
        get { return mFPS; }
        set { mFPS = value; }
    }

    public string namePrefix
    {
        get { return mPrefix; }
        set
        {
            if (mPrefix != value)
            {
                mPrefix = value ?? string.Empty;
                RebuildSpriteList();
            }
        }
    }

    public bool loop
    {
        get { return mLoop; }
        set { mLoop = value; }
    }

    // --- the project's own members (its copy of NGUI was modified) ---

    /// <summary>Whether each frame resizes the sprite to its art.</summary>
    public bool SnapFlag
    {
        get { return mSnap; }
        set { mSnap = value; }
    }

    /// <summary>The frame shown now.</summary>
    public int AnimationIndex
    {
        get { return mIndex; }
        set { mIndex = value; }
    }

    /// <summary>Restarts the animation at a frame.</summary>
    public void ResetToBeginning(int index)
    {
        mActive = true;
        mDelta = 0f;
        RebuildSpriteList();
        mIndex = mSpriteNames.Count > 0 ? Mathf.Clamp(index, 0, mSpriteNames.Count - 1) : 0;
        ShowFrame();
    }

    /// <summary>Called when an animation that does not loop has shown its last frame.</summary>
    public event Action OnFinishAnimation = () => { };

    void Start()
    {
        RebuildSpriteList();
    }

    void Update()
    {
        if (mSprite == null || mSprite.atlas != mListAtlas || mPrefix != mListPrefix)
        {
            RebuildSpriteList();
        }
        // NGUI animates only when there are at least two sprites; this stub also steps a single
        // sprite, so a one-sprite animation that does not loop calls OnFinishAnimation after one
        // frame interval.
        if (!mActive || mSpriteNames.Count == 0 || mFPS <= 0)
        {
            return;
        }
        // NGUI adds unscaled real time here; this stub uses Time.deltaTime, so a time scale of 0
        // freezes the animation.
        mDelta += Time.deltaTime;
        float rate = 1f / mFPS;
        if (rate < mDelta)
        {
            mDelta = rate > 0f ? mDelta - rate : 0f;
            if (++mIndex >= mSpriteNames.Count)
            {
                mIndex = 0;
                mActive = mLoop;
            }
            if (mActive)
            {
                ShowFrame();
            }
            else
            {
                mIndex = mSpriteNames.Count - 1;
                OnFinishAnimation();
            }
        }
    }

    void ShowFrame()
    {
        if (mSprite != null && mIndex < mSpriteNames.Count)
        {
            mSprite.spriteName = mSpriteNames[mIndex];
            if (mSnap)
            {
                mSprite.MakePixelPerfect();
            }
        }
    }

    void RebuildSpriteList()
    {
        if (mSprite == null)
        {
            mSprite = GetComponent<UISprite>();
        }
        mSpriteNames.Clear();
        mListAtlas = mSprite != null ? mSprite.atlas : null;
        mListPrefix = mPrefix;
        if (mListAtlas == null)
        {
            return;
        }
        foreach (string name in mListAtlas.mSprites)
        {
            if (string.IsNullOrEmpty(mPrefix) || name.StartsWith(mPrefix, StringComparison.Ordinal))
            {
                mSpriteNames.Add(name);
            }
        }
        mSpriteNames.Sort(string.CompareOrdinal);
    }
}
