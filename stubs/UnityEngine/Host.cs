// The host's part of the Unity stand-in: the frame loop (Start, Update, coroutines, LateUpdate, deferred Destroy),
// the lifecycle messages found by name, 2D overlaps, input for the frame, and the log. Driven by the Player and the tests.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Engine messages and SendMessage receivers, found by name on the runtime type (private ones too).</summary>
    internal static class Messages
    {
        static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived instance method of that name taking i_paramCount parameters (-1: 0 or 1).</summary>
        internal static MethodInfo Find(Type i_type, string i_name, int i_paramCount)
        {
            return s_cache.GetOrAdd((i_type, i_name, i_paramCount), key =>
            {
                for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int count = m.GetParameters().Length;
                        if (m.Name == key.Item2 && !m.IsGenericMethodDefinition
                            && (key.Item3 < 0 ? count <= 1 : count == key.Item3))
                        {
                            return m;
                        }
                    }
                }
                return null;
            });
        }

        /// <summary>Calls an engine message if the component has it; an exception is logged, as Unity does.</summary>
        internal static void Call(MonoBehaviour i_target, string i_name, params object[] i_args)
        {
            var method = Find(i_target.GetType(), i_name, i_args.Length);
            if (method != null)
            {
                Invoke(i_target, method, i_args);
            }
        }

        internal static void Send(MonoBehaviour i_target, string i_name, object i_value)
        {
            var method = Find(i_target.GetType(), i_name, -1);
            if (method == null)
            {
                // A message that no component has is dropped silently here, unlike Unity, whose
                // default RequireReceiver option logs an error when nothing on the object receives
                // it.
                return;
            }
            var parameters = method.GetParameters();
            if (parameters.Length == 1 && i_value != null && !parameters[0].ParameterType.IsInstanceOfType(i_value))
            {
                Debug.LogError("SendMessage " + i_name + " has a wrong argument type on " + i_target.GetType().Name);
                return;
            }
            Invoke(i_target, method, parameters.Length == 0 ? null : new[] { i_value });
        }

        internal static object Invoke(object i_target, MethodInfo i_method, object[] i_args)
        {
            try
            {
                return i_method.Invoke(i_target, i_args);
            }
            catch (TargetInvocationException e)
            {
                Host.LogException(e.InnerException ?? e);
                return null;
            }
        }
    }

    internal static class Host
    {
        internal static float s_deltaTime;
        internal static double s_time;
        internal static int s_frameCount;
        internal static bool s_quitRequested;
        internal static bool s_networkReachable = true;
        internal static readonly List<ParticleSystem> s_particles = new List<ParticleSystem>();

        /// <summary>Where printed lines go (the Player's standard output by default).</summary>
        internal static Action<string> s_output = Console.WriteLine;

        static readonly List<GameObject> s_sceneObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly HashSet<(int, int)> s_overlaps = new HashSet<(int, int)>();

        #region Setup

        /// <summary>Empties the scene and the engine state for a new start of the game.</summary>
        internal static void Reset()
        {
            foreach (var go in s_sceneObjects.ToArray())
            {
                go.m_destroyed = true;
                foreach (var c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            s_sceneObjects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            s_overlaps.Clear();
            s_particles.Clear();
            s_time = 0;
            s_frameCount = 0;
            s_deltaTime = 0;
            s_quitRequested = false;
            s_networkReachable = true;
            Application.s_targetFrameRate = -1;
            Application.s_logCallback = null;
            Assets.Clear();
            PlayerPrefs.Reload();
            Input.s_touches = new Touch[0];
            Input.s_mouseHeld = Input.s_mouseDown = Input.s_mouseUp = false;
            Input.s_keysHeld.Clear();
            Input.s_keysDown.Clear();
            Input.s_acceleration = new Vector3(0, 0, -1);
        }

        internal static void Print(string i_line)
        {
            s_output?.Invoke(i_line);
        }

        internal static void Log(object i_message, LogType i_type)
        {
            string text = i_message == null ? "Null" : i_message.ToString();
            string prefix = i_type == LogType.Error ? "Error: " : i_type == (LogType)2 ? "Warning: " : string.Empty;
            Print(prefix + text);
            // The stack trace passed to the log callback is always empty in this stub, unlike
            // Unity, which passes the trace of the logging call.
            Application.s_logCallback?.Invoke(text, string.Empty, i_type);
        }

        internal static void LogException(Exception i_e)
        {
            Print("Exception: " + i_e.GetType().Name + ": " + i_e.Message + "\n" + i_e.StackTrace);
            Application.s_logCallback?.Invoke(i_e.Message, i_e.StackTrace, LogType.Exception);
        }

        #endregion

        #region Scene

        internal static void RegisterGameObject(GameObject i_go)
        {
            s_sceneObjects.Add(i_go);
        }

        internal static IEnumerable<GameObject> SceneRoots()
        {
            foreach (var go in s_sceneObjects.ToArray())
            {
                if (!go.m_destroyed && go.m_transform.m_parent == null)
                {
                    yield return go;
                }
            }
        }

        internal static List<Camera> Cameras()
        {
            var list = new List<Camera>();
            foreach (var go in s_sceneObjects)
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.m_components)
                {
                    if (c is Camera cam && !cam.m_destroyed && cam.enabled)
                    {
                        list.Add(cam);
                    }
                }
            }
            return list;
        }

        internal static Object FindObjectOfType(Type i_type)
        {
            foreach (var go in s_sceneObjects)
            {
                if (go.m_destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in go.m_components)
                {
                    if (!c.m_destroyed && i_type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        /// <summary>All live components of the scene of a type, in creation order of their objects.</summary>
        internal static List<T> FindAll<T>() where T : Component
        {
            var list = new List<T>();
            foreach (var go in s_sceneObjects)
            {
                if (go.m_destroyed)
                {
                    continue;
                }
                foreach (var c in go.m_components)
                {
                    if (!c.m_destroyed && c is T t)
                    {
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        #endregion

        #region Lifecycle

        static bool IsLive(MonoBehaviour i_mb)
        {
            var go = i_mb.m_gameObject;
            return !i_mb.m_destroyed && go.m_inScene && !go.m_destroyed && go.activeInHierarchy;
        }

        internal static void OnComponentAdded(Component i_component)
        {
            var go = i_component.m_gameObject;
            if (!go.m_inScene || !(i_component is MonoBehaviour mb))
            {
                return;
            }
            s_behaviours.Add(mb);
            if (go.activeInHierarchy)
            {
                Activate(mb);
            }
        }

        static void Activate(MonoBehaviour i_mb)
        {
            if (!i_mb.m_awoken)
            {
                i_mb.m_awoken = true;
                Messages.Call(i_mb, "Awake");
            }
            if (i_mb.enabled && !i_mb.m_enableCalled && IsLive(i_mb))
            {
                i_mb.m_enableCalled = true;
                Messages.Call(i_mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour i_mb)
        {
            if (i_mb.m_enableCalled)
            {
                i_mb.m_enableCalled = false;
                Messages.Call(i_mb, "OnDisable");
            }
            s_coroutines.RemoveAll(c => ReferenceEquals(c.m_owner, i_mb));
        }

        internal static void OnEnabledChanged(Behaviour i_behaviour)
        {
            if (!(i_behaviour is MonoBehaviour mb) || !mb.m_awoken || !IsLive(mb))
            {
                return;
            }
            if (mb.enabled && !mb.m_enableCalled)
            {
                mb.m_enableCalled = true;
                Messages.Call(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.m_enableCalled)
            {
                mb.m_enableCalled = false;
                Messages.Call(mb, "OnDisable");
            }
        }

        /// <summary>Fires Awake/OnEnable or OnDisable for every object under i_root whose active state changed.</summary>
        internal static void RefreshActivation(GameObject i_root)
        {
            if (!i_root.m_inScene || i_root.m_destroyed)
            {
                return;
            }
            var changed = new List<(GameObject, bool)>();
            Collect(i_root, changed);
            foreach (var (go, active) in changed)
            {
                foreach (var c in go.m_components.ToArray())
                {
                    if (c is ParticleSystem ps && active && go.activeInHierarchy)
                    {
                        ps.OnActivated();
                    }
                    if (!(c is MonoBehaviour mb) || mb.m_destroyed)
                    {
                        continue;
                    }
                    if (active && go.activeInHierarchy)
                    {
                        Activate(mb);
                    }
                    else if (!active)
                    {
                        Deactivate(mb);
                    }
                }
            }
        }

        static void Collect(GameObject i_go, List<(GameObject, bool)> o_changed)
        {
            bool active = i_go.activeInHierarchy;
            if (active != i_go.m_activeCache)
            {
                i_go.m_activeCache = active;
                o_changed.Add((i_go, active));
            }
            foreach (var child in i_go.m_transform.m_children.ToArray())
            {
                Collect(child.m_gameObject, o_changed);
            }
        }

        /// <summary>Makes a tree built by Instantiate part of the scene and wakes it.</summary>
        internal static void AddToScene(GameObject i_root)
        {
            var all = new List<GameObject>();
            Gather(i_root, all);
            foreach (var go in all)
            {
                go.m_inScene = true;
                go.m_activeCache = go.activeInHierarchy;
                s_sceneObjects.Add(go);
                foreach (var c in go.m_components)
                {
                    if (c is MonoBehaviour mb)
                    {
                        s_behaviours.Add(mb);
                    }
                }
            }
            foreach (var go in all)
            {
                if (!go.activeInHierarchy || go.m_destroyed)
                {
                    continue;
                }
                foreach (var c in go.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_destroyed)
                    {
                        Activate(mb);
                    }
                    else if (c is ParticleSystem ps)
                    {
                        ps.OnActivated();
                    }
                }
            }
        }

        internal static void Gather(GameObject i_go, List<GameObject> o_list)
        {
            o_list.Add(i_go);
            foreach (var child in i_go.m_transform.m_children)
            {
                Gather(child.m_gameObject, o_list);
            }
        }

        internal static void QueueDestroy(Object i_obj)
        {
            if (i_obj is GameObject go)
            {
                if (go.m_pendingDestroy)
                {
                    return;
                }
                go.m_pendingDestroy = true;
            }
            s_destroyQueue.Add(i_obj);
        }

        static void ProcessDestroyQueue()
        {
            for (int guard = 0; s_destroyQueue.Count > 0 && guard < 100; ++guard)
            {
                var queue = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (var obj in queue)
                {
                    if (obj.m_destroyed)
                    {
                        continue;
                    }
                    if (obj is GameObject go)
                    {
                        DestroyGameObject(go);
                    }
                    else if (obj is Component c)
                    {
                        DestroyComponent(c);
                    }
                    else
                    {
                        obj.m_destroyed = true;
                    }
                }
            }
        }

        static void DestroyGameObject(GameObject i_go)
        {
            var all = new List<GameObject>();
            Gather(i_go, all);
            foreach (var go in all)
            {
                foreach (var c in go.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_destroyed)
                    {
                        Deactivate(mb);
                    }
                }
            }
            foreach (var go in all)
            {
                foreach (var c in go.m_components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.m_destroyed && mb.m_awoken && go.m_inScene)
                    {
                        Messages.Call(mb, "OnDestroy");
                    }
                }
            }
            i_go.m_transform.m_parent?.m_children.Remove(i_go.m_transform);
            i_go.m_transform.m_parent = null;
            foreach (var go in all)
            {
                go.m_destroyed = true;
                foreach (var c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
        }

        static void DestroyComponent(Component i_component)
        {
            if (i_component is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
                return;
            }
            if (i_component is MonoBehaviour mb)
            {
                Deactivate(mb);
                if (mb.m_awoken && mb.m_gameObject.m_inScene)
                {
                    Messages.Call(mb, "OnDestroy");
                }
            }
            i_component.m_gameObject.m_components.Remove(i_component);
            i_component.m_destroyed = true;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour i_owner, IEnumerator i_routine, string i_name)
        {
            var routine = new Coroutine { m_owner = i_owner, m_methodName = i_name };
            if (i_routine == null)
            {
                return routine;
            }
            routine.m_stack.Push(i_routine);
            Advance(routine);
            if (!routine.m_finished)
            {
                s_coroutines.Add(routine);
            }
            return routine;
        }

        internal static void StopCoroutine(MonoBehaviour i_owner, string i_name)
        {
            foreach (var c in s_coroutines)
            {
                if (ReferenceEquals(c.m_owner, i_owner) && c.m_methodName == i_name)
                {
                    c.m_finished = true;
                }
            }
            s_coroutines.RemoveAll(c => c.m_finished);
        }

        /// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
        static void Advance(Coroutine i_routine)
        {
            while (i_routine.m_stack.Count > 0)
            {
                IEnumerator top = i_routine.m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e);
                    i_routine.m_finished = true;
                    return;
                }
                if (!more)
                {
                    i_routine.m_stack.Pop();
                    continue;
                }
                object value = top.Current;
                if (value is IEnumerator nested)
                {
                    i_routine.m_stack.Push(nested);
                    continue;
                }
                i_routine.m_waitFor = value;
                i_routine.m_yieldFrame = s_frameCount;
                if (value is WaitForSeconds wait)
                {
                    i_routine.m_resumeTime = s_time + wait.m_seconds;
                }
                return;
            }
            i_routine.m_finished = true;
        }

        static bool IsReady(Coroutine i_routine)
        {
            if (i_routine.m_yieldFrame >= s_frameCount)
            {
                return false;
            }
            switch (i_routine.m_waitFor)
            {
                case WaitForSeconds _:
                    return s_time >= i_routine.m_resumeTime - 1e-6;
                case WWW www:
                    if (!www.isDone)
                    {
                        www.WaitDone();
                    }
                    return true;
                default:
                    return true;
            }
        }

        static void RunCoroutines()
        {
            foreach (var routine in s_coroutines.ToArray())
            {
                if (routine.m_finished)
                {
                    continue;
                }
                if (!IsLive(routine.m_owner))
                {
                    routine.m_finished = true;
                    continue;
                }
                if (IsReady(routine))
                {
                    Advance(routine);
                }
            }
            s_coroutines.RemoveAll(c => c.m_finished);
        }

        #endregion

        #region Frame

        /// <summary>Seconds a frame lasts: 1 / Application.targetFrameRate, 30 fps unless set.</summary>
        internal static float FrameTime => 1f / (Application.s_targetFrameRate > 0 ? Application.s_targetFrameRate : 30);

        /// <summary>Runs one frame: 2D overlaps, Start, Update, coroutines, LateUpdate, then the deferred destroys.</summary>
        internal static void Step()
        {
            ++s_frameCount;
            // deltaTime is a fixed step in this stub, one FrameTime (1/30 s unless targetFrameRate
            // is set), so time advances frame by frame and not by the clock as in Unity.
            s_deltaTime = FrameTime;
            s_time += s_deltaTime;

            // Overlaps are checked once per frame, before Start and Update, and FixedUpdate is
            // never sent, unlike Unity's fixed-timestep physics loop.
            Physics2DStep();

            var behaviours = s_behaviours.ToArray();
            for (int pass = 0; pass < 4; ++pass)
            {
                bool any = false;
                foreach (var mb in s_behaviours.ToArray())
                {
                    if (!mb.m_started && mb.m_awoken && mb.enabled && IsLive(mb) && !mb.m_gameObject.m_pendingDestroy)
                    {
                        mb.m_started = true;
                        any = true;
                        Messages.Call(mb, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }
            foreach (var mb in behaviours)
            {
                if (mb.m_started && mb.enabled && IsLive(mb))
                {
                    Messages.Call(mb, "Update");
                }
            }
            RunCoroutines();
            foreach (var mb in behaviours)
            {
                if (mb.m_started && mb.enabled && IsLive(mb))
                {
                    Messages.Call(mb, "LateUpdate");
                }
            }
            foreach (var ps in s_particles.ToArray())
            {
                ps.Tick(s_deltaTime);
                if (!ps.isPlaying || ps.m_destroyed)
                {
                    s_particles.Remove(ps);
                }
            }

            ProcessDestroyQueue();
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
            s_sceneObjects.RemoveAll(go => go.m_destroyed);
            InputFrame.EndFrame();
        }

        /// <summary>Sends a message with one argument to every live behaviour (OnApplicationPause, OnApplicationQuit).</summary>
        internal static void Broadcast(string i_message, params object[] i_args)
        {
            foreach (var mb in s_behaviours.ToArray())
            {
                if (mb.m_awoken && IsLive(mb))
                {
                    Messages.Call(mb, i_message, i_args);
                }
            }
        }

        #endregion

        #region Physics2D

        static void Physics2DStep()
        {
            var colliders = new List<Collider2D>();
            foreach (var c in FindAll<Collider2D>())
            {
                if (c.enabled && c.m_gameObject.activeInHierarchy)
                {
                    colliders.Add(c);
                }
            }
            var now = new HashSet<(int, int)>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (ReferenceEquals(a.m_gameObject, b.m_gameObject) || !Overlap(a, b))
                    {
                        continue;
                    }
                    var key = a.m_instanceId < b.m_instanceId ? (a.m_instanceId, b.m_instanceId) : (b.m_instanceId, a.m_instanceId);
                    now.Add(key);
                    if (!s_overlaps.Contains(key))
                    {
                        // Contacts are reported without looking for a Rigidbody2D, unlike Unity,
                        // which needs one on at least one of the two colliders before it sends any
                        // trigger or collision message.
                        Contact(a, b, true);
                    }
                }
            }
            foreach (var key in s_overlaps)
            {
                if (!now.Contains(key))
                {
                    var a = colliders.Find(c => c.m_instanceId == key.Item1);
                    var b = colliders.Find(c => c.m_instanceId == key.Item2);
                    if (a != null && b != null)
                    {
                        Contact(a, b, false);
                    }
                }
            }
            s_overlaps.Clear();
            s_overlaps.UnionWith(now);
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector3 ca = a.WorldCenter, cb = b.WorldCenter, sa = a.WorldSize, sb = b.WorldSize;
            // Overlap is tested only as axis-aligned boxes from WorldCenter and WorldSize, and
            // boxes that only touch at an edge do not count, unlike Unity, which tests circles,
            // polygons and rotated boxes by their own shapes.
            return Math.Abs(ca.x - cb.x) * 2 < sa.x + sb.x && Math.Abs(ca.y - cb.y) * 2 < sa.y + sb.y;
        }

        static void Contact(Collider2D a, Collider2D b, bool i_enter)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            // Only Enter and Exit messages are sent here; Unity also sends OnTriggerStay2D and
            // OnCollisionStay2D on each step that the contact lasts.
            string message = trigger ? (i_enter ? "OnTriggerEnter2D" : "OnTriggerExit2D") : (i_enter ? "OnCollisionEnter2D" : "OnCollisionExit2D");
            // The Collision2D here carries only the other gameObject, unlike Unity's, which also
            // fills in contacts, the colliders and the relative velocity.
            Notify(a.m_gameObject, message, trigger ? (object)b : new Collision2D { m_gameObject = b.m_gameObject });
            Notify(b.m_gameObject, message, trigger ? (object)a : new Collision2D { m_gameObject = a.m_gameObject });
        }

        static void Notify(GameObject i_go, string i_message, object i_arg)
        {
            foreach (var c in i_go.m_components.ToArray())
            {
                // Disabled behaviours get no contact messages in this stub, unlike Unity, which
                // also sends trigger and collision events to disabled MonoBehaviours.
                if (c is MonoBehaviour mb && !mb.m_destroyed && mb.enabled && IsLive(mb))
                {
                    Messages.Call(mb, i_message, i_arg);
                }
            }
        }

        #endregion
    }

    /// <summary>The Player's touch, keys and tilt, turned into Unity's per-frame Input state.</summary>
    internal static class InputFrame
    {
        internal static bool Touching => Input.s_touches.Length > 0 && Input.s_touches[0].phase != TouchPhase.Ended;

        internal static void Press(Vector2 i_screen)
        {
            SetTouch(i_screen, TouchPhase.Began);
            Input.s_mouseDown = true;
            Input.s_mouseHeld = true;
            Input.s_keysHeld.Add(KeyCode.Mouse0);
        }

        internal static void MoveTo(Vector2 i_screen)
        {
            SetTouch(i_screen, TouchPhase.Moved);
        }

        internal static void Release()
        {
            if (Input.s_touches.Length == 0)
            {
                return;
            }
            SetTouch(Input.s_touches[0].position, TouchPhase.Ended);
            Input.s_mouseHeld = false;
            Input.s_mouseUp = true;
            Input.s_keysHeld.Remove(KeyCode.Mouse0);
        }

        internal static void KeyDown(KeyCode i_key)
        {
            Input.s_keysDown.Add(i_key);
        }

        internal static void SetAcceleration(Vector3 i_acceleration)
        {
            Input.s_acceleration = i_acceleration;
        }

        /// <summary>Several fingers at once, as a pinch has them.</summary>
        internal static void Fingers(Vector2[] i_screens, TouchPhase i_phase)
        {
            Input.s_touches = new Touch[i_screens.Length];
            for (int i = 0; i < i_screens.Length; ++i)
            {
                Input.s_touches[i] = new Touch { fingerId = i, position = i_screens[i], phase = i_phase };
            }
            Input.s_mousePosition = i_screens[0];
        }

        static void SetTouch(Vector2 i_screen, TouchPhase i_phase)
        {
            Input.s_touches = new[] { new Touch { fingerId = 0, position = i_screen, phase = i_phase } };
            Input.s_mousePosition = i_screen;
        }

        /// <summary>After a frame: a new or moved touch stays still, a lifted one is gone, key presses are over.</summary>
        internal static void EndFrame()
        {
            var held = new List<Touch>();
            foreach (Touch t in Input.s_touches)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                {
                    held.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
                }
            }
            Input.s_touches = held.ToArray();
            Input.s_mouseDown = false;
            Input.s_mouseUp = false;
            Input.s_keysDown.Clear();
        }
    }
}
