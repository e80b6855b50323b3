// Stand-in for NGUI's event side: UICamera turns the Player's touch into hoveredObject and OnPress/OnDrag/OnClick
// messages to the top collider under it; UIButton, UIButtonMessage and UIEventTrigger pass them on; EventDelegate calls back.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField]
    internal MonoBehaviour mTarget;
    [SerializeField]
    internal string mMethodName;

    Callback mCachedCallback;

    internal EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCachedCallback = call;
    }

    /// <summary>Calls the delegate, or the method named in the prefab on its target.</summary>
    internal void Execute()
    {
        if (mCachedCallback != null)
        {
            mCachedCallback();
            return;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName))
        {
            return;
        }
        // NGUI calls the named method on mTarget alone; this stub sends the name to every
        // MonoBehaviour on the target's GameObject instead.
        foreach (var component in mTarget.gameObject.m_components.ToArray())
        {
            if (component is MonoBehaviour mb && mb != null)
            {
                Messages.Send(mb, mMethodName, null);
            }
        }
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (var del in list.ToArray())
        {
            del?.Execute();
        }
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        var del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null)
        {
            return;
        }
        list.Clear();
        list.Add(del);
    }
}

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;

    /// <summary>A touch that moved further than this (in pixels) was a drag, not a click.</summary>
    const float CLICK_THRESHOLD = 40f;

    static GameObject s_hovered;
    static int s_hoveredFrame = -1;
    static int s_processedFrame = -1;
    static GameObject s_pressed;
    static Vector2 s_pressPosition;
    static Vector2 s_lastPosition;

    /// <summary>
    /// Raycast never reads this mask in this stub, whereas NGUI limits its raycast to these layers
    /// together with the camera's culling mask.
    /// </summary>
    public LayerMask eventReceiverMask = -1;

    /// <summary>The object under the touch in this frame (null without a touch).</summary>
    public static GameObject hoveredObject
    {
        get
        {
            if (s_hoveredFrame != Host.s_frameCount)
            {
                s_hoveredFrame = Host.s_frameCount;
                s_hovered = Input.touchCount > 0 ? Raycast(Input.touches[0].position) : null;
            }
            return s_hovered;
        }
        set
        {
            s_hoveredFrame = Host.s_frameCount;
            s_hovered = value;
        }
    }

    void Update()
    {
        if (s_processedFrame == Host.s_frameCount)
        {
            return;
        }
        s_processedFrame = Host.s_frameCount;
        ProcessTouch();
    }

    /// <summary>
    /// Only the first touch is read here; NGUI's UICamera also turns mouse input into the same
    /// press, drag and click events.
    /// </summary>
    static void ProcessTouch()
    {
        if (Input.touchCount == 0)
        {
            s_pressed = null;
            return;
        }
        Touch touch = Input.touches[0];
        GameObject hit = hoveredObject;
        switch (touch.phase)
        {
            case TouchPhase.Began:
                s_pressed = hit;
                s_pressPosition = s_lastPosition = touch.position;
                Notify(s_pressed, "OnPress", true);
                break;
            case TouchPhase.Moved:
                // with a second finger down it is a pinch, whose fingers' drags cancel out
                if (Input.touchCount == 1)
                {
                    Notify(s_pressed, "OnDrag", touch.position - s_lastPosition);
                }
                s_lastPosition = touch.position;
                break;
            case TouchPhase.Ended:
            case TouchPhase.Canceled:
                GameObject pressed = s_pressed;
                s_pressed = null;
                Notify(pressed, "OnPress", false);
                if (pressed != null && pressed == hit && touch.phase == TouchPhase.Ended && (touch.position - s_pressPosition).magnitude < CLICK_THRESHOLD)
                {
                    Notify(pressed, "OnClick", null);
                }
                break;
        }
    }

    static void Notify(GameObject i_go, string i_message, object i_arg)
    {
        if (i_go != null && i_go.activeInHierarchy)
        {
            i_go.SendMessage(i_message, i_arg);
        }
    }

    /// <summary>The top collider under a screen point, as seen by the enabled UI cameras from the front one back.</summary>
    internal static GameObject Raycast(Vector2 i_screen)
    {
        // NGUI casts a physics ray from each camera; this stub instead tests each collider's box,
        // or its widget's rect, against the screen point in the collider's own space.
        var cameras = new List<UICamera>();
        foreach (var ui in Host.FindAll<UICamera>())
        {
            Camera cam = ui.GetComponent<Camera>();
            if (ui.enabled && ui.gameObject.activeInHierarchy && cam != null && cam.enabled)
            {
                cameras.Add(ui);
            }
        }
        cameras.Sort((a, b) => b.GetComponent<Camera>().depth.CompareTo(a.GetComponent<Camera>().depth));
        List<Collider> colliders = Host.FindAll<Collider>();
        foreach (var ui in cameras)
        {
            Camera cam = ui.GetComponent<Camera>();
            Vector3 world = cam.ScreenToWorldPoint(i_screen);
            Collider best = null;
            int bestDepth = int.MinValue;
            foreach (var col in colliders)
            {
                if (!col.enabled || !col.gameObject.activeInHierarchy || !Contains(col, world))
                {
                    continue;
                }
                int depth = RaycastDepth(col.gameObject);
                if (best == null || depth >= bestDepth)
                {
                    best = col;
                    bestDepth = depth;
                }
            }
            if (best != null)
            {
                currentCamera = cam;
                return best.gameObject;
            }
        }
        if (cameras.Count > 0)
        {
            currentCamera = cameras[0].GetComponent<Camera>();
        }
        return null;
    }

    /// <summary>The collider's box in its object's space; a box of no size takes the size of its widget.</summary>
    internal static bool TryGetRect(Collider i_collider, out Vector4 o_rect)
    {
        o_rect = default;
        if (i_collider is BoxCollider box && box.size.x > 0 && box.size.y > 0)
        {
            Vector3 c = box.center, s = box.size;
            o_rect = new Vector4(c.x - s.x / 2, c.y - s.y / 2, c.x + s.x / 2, c.y + s.y / 2);
            return true;
        }
        UIWidget widget = i_collider.GetComponent<UIWidget>();
        if (widget == null)
        {
            return false;
        }
        o_rect = widget.drawingDimensions;
        return true;
    }

    static bool Contains(Collider i_collider, Vector3 i_world)
    {
        if (!TryGetRect(i_collider, out Vector4 rect))
        {
            return false;
        }
        if (UIPanel.ClipsOut(i_collider.transform, i_world))
        {
            return false;
        }
        Vector3 local = i_collider.transform.InverseTransformPoint(i_world);
        return local.x >= rect.x && local.x <= rect.z && local.y >= rect.y && local.y <= rect.w;
    }

    /// <summary>NGUI's CalculateRaycastDepth: the widget's depth, else the lowest of the widgets below it.</summary>
    static int RaycastDepth(GameObject i_go)
    {
        UIWidget widget = i_go.GetComponent<UIWidget>();
        if (widget != null)
        {
            return widget.RaycastDepth;
        }
        UIWidget[] widgets = i_go.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0)
        {
            return 0;
        }
        int depth = int.MaxValue;
        foreach (var w in widgets)
        {
            if (w.enabled)
            {
                depth = Mathf.Min(depth, w.RaycastDepth);
            }
        }
        return depth;
    }
}

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }
}

public class UIButton : UIButtonColor
{
    [SerializeField]
    internal string mNormalSprite = string.Empty;

    public string normalSprite
    {
        get { return mNormalSprite; }
        set
        {
            mNormalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = value;
            }
        }
    }

    /// <summary>A button is enabled while its collider is.</summary>
    public override bool isEnabled
    {
        get
        {
            Collider col = collider;
            return enabled && col != null && col.enabled;
        }
        set
        {
            // NGUI's setter also switches the button to its disabled or normal colour and sprite;
            // this stub only toggles the collider, or the component when there is no collider.
            Collider col = collider;
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
        }
    }
}

public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger
    {
        OnClick = 0,
        OnPress = 3,
        OnRelease = 4
    }

    public GameObject target;
    public string functionName;
    public Trigger trigger = Trigger.OnClick;

    void OnPress(bool isPressed)
    {
        if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))
        {
            Send();
        }
    }

    void OnClick()
    {
        if (enabled && trigger == Trigger.OnClick)
        {
            Send();
        }
    }

    void Send()
    {
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        if (target == null)
        {
            target = gameObject;
        }
        target.SendMessage(functionName, gameObject);
    }
}

public class UIEventTrigger : MonoBehaviour
{
    [SerializeField]
    internal List<EventDelegate> onPress = new List<EventDelegate>();
    [SerializeField]
    internal List<EventDelegate> onRelease = new List<EventDelegate>();
    [SerializeField]
    internal List<EventDelegate> onClick = new List<EventDelegate>();

    void OnPress(bool isPressed)
    {
        if (enabled)
        {
            EventDelegate.Execute(isPressed ? onPress : onRelease);
        }
    }

    void OnClick()
    {
        if (enabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
