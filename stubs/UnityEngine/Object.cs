// Stand-in for Unity's object model (UnityEngine.Object, Component, Behaviour, MonoBehaviour, GameObject, Transform):
// components on GameObjects, a Transform tree, Unity's "destroyed is null" rule and its lifecycle, driven by Host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextInstanceId;

        internal readonly int m_instanceId = ++s_nextInstanceId;
        internal bool m_destroyed;
        internal string m_name = string.Empty;

        public string name
        {
            get { return this is Component c && !(c.m_gameObject is null) ? c.m_gameObject.m_name : m_name; }
            set
            {
                if (this is Component c && !(c.m_gameObject is null)) { c.m_gameObject.m_name = value; }
                else { m_name = value; }
            }
        }

        internal static bool IsNull(Object i_obj)
        {
            return ReferenceEquals(i_obj, null) || i_obj.m_destroyed;
        }

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : (other == null && IsNull(this));
        public override int GetHashCode() => m_instanceId;
        public override string ToString() => name + " (" + GetType().Name + ")";

        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            return Serialization.Instantiate(original);
        }

        public static void Destroy(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            Host.QueueDestroy(obj);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Host.FindObjectOfType(type);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public Transform transform => m_gameObject.m_transform;
        public GameObject gameObject => m_gameObject;

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();

        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName, null);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);

        public Collider collider => m_gameObject.collider;
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Host.OnEnabledChanged(this);
            }
        }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitFor;
        internal double m_resumeTime;
        internal int m_yieldFrame;
        internal bool m_finished;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var method = Messages.Find(GetType(), methodName, 0);
            if (method == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Host.StartCoroutine(this, (IEnumerator)method.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Host.StopCoroutine(this, methodName);
        }
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_activeCache;
        internal bool m_inScene;
        internal bool m_pendingDestroy;
        int m_layer;

        public GameObject() : this("New Game Object", true)
        {
        }

        internal GameObject(string i_name, bool i_inScene)
        {
            m_name = i_name;
            m_inScene = i_inScene;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (i_inScene)
            {
                Host.RegisterGameObject(this);
                m_activeCache = true;
            }
        }

        public Transform transform => m_transform;

        public int layer
        {
            get { return m_layer; }
            // Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to
            // 31.
            set { m_layer = value; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        internal bool activeSelf => m_activeSelf;

        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            Host.RefreshActivation(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type i_type)
        {
            foreach (RequireComponent require in i_type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_type) == null)
                {
                    AddComponent(require.m_type);
                }
            }
            var component = (Component)Activator.CreateInstance(i_type, true);
            component.m_gameObject = this;
            m_components.Add(component);
            Serialization.Normalize(component);
            Host.OnComponentAdded(component);
            return component;
        }

        internal Component GetComponent(Type i_type)
        {
            foreach (var c in m_components)
            {
                if (!c.m_destroyed && i_type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_components)
            {
                if (!c.m_destroyed && c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            foreach (var c in EnumerateComponents(false))
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            foreach (var c in EnumerateComponents(false))
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        /// <summary>Components of this object and its children, depth first; inactive objects only when asked.</summary>
        internal IEnumerable<Component> EnumerateComponents(bool i_includeInactive)
        {
            if (!i_includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            foreach (var c in m_components.ToArray())
            {
                if (!c.m_destroyed)
                {
                    yield return c;
                }
            }
            foreach (var child in m_transform.m_children.ToArray())
            {
                foreach (var c in child.m_gameObject.EnumerateComponents(i_includeInactive))
                {
                    yield return c;
                }
            }
        }

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (var c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.m_destroyed)
                {
                    Messages.Send(mb, methodName, value);
                }
            }
        }

        public void BroadcastMessage(string methodName, object parameter)
        {
            SendMessage(methodName, parameter);
            foreach (var child in m_transform.m_children.ToArray())
            {
                child.m_gameObject.BroadcastMessage(methodName, parameter);
            }
        }

        public Collider collider => GetComponent<Collider>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.LocalToWorld.MultiplyPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.LocalToWorld.Inverse().MultiplyPoint(value); }
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Vector3 localEulerAngles
        {
            // Only a z angle is returned, in 0 to 360, and x and y are always 0 here, unlike
            // Unity, which returns all three Euler angles of the rotation.
            get { return new Vector3(0, 0, (m_localRotation.AngleZ + 360f) % 360f); }
            set { m_localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public int childCount => m_children.Count;

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_localRotation = Quaternion.Multiply(m_localRotation, Quaternion.Euler(xAngle, yAngle, zAngle));
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            return LocalToWorld.Inverse().MultiplyPoint(position);
        }

        public void DetachChildren()
        {
            foreach (var child in m_children.ToArray())
            {
                child.SetParent(null);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        internal Affine LocalToWorld
        {
            get
            {
                Affine local = Affine.TRS(m_localPosition, m_localRotation, m_localScale);
                return m_parent == null ? local : m_parent.LocalToWorld * local;
            }
        }

        internal Quaternion WorldRotation => m_parent == null ? m_localRotation : Quaternion.Multiply(m_parent.WorldRotation, m_localRotation);

        internal Vector3 LossyScale
        {
            get
            {
                Vector3 s = m_localScale;
                for (Transform t = m_parent; t != null; t = t.m_parent)
                {
                    // Scales are multiplied axis by axis, and parent rotations are ignored, unlike
                    // Unity's lossyScale, which is taken from the world matrix and so reflects
                    // rotated parents.
                    s = new Vector3(s.x * t.m_localScale.x, s.y * t.m_localScale.y, s.z * t.m_localScale.z);
                }
                return s;
            }
        }

        internal Vector3 TransformPoint(Vector3 i_point) => LocalToWorld.MultiplyPoint(i_point);

        internal Transform Root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        /// <summary>Sets the parent keeping the world position, rotation and scale, as Unity does.</summary>
        internal void SetParent(Transform i_parent)
        {
            if (ReferenceEquals(i_parent, m_parent))
            {
                return;
            }
            for (Transform t = i_parent; t != null; t = t.m_parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("Cannot make a transform a child of itself.");
                    return;
                }
            }

            Vector3 worldPosition = position;
            Quaternion worldRotation = WorldRotation;
            Vector3 worldScale = LossyScale;

            m_parent?.m_children.Remove(this);
            m_parent = i_parent;
            i_parent?.m_children.Add(this);

            position = worldPosition;
            if (i_parent != null)
            {
                m_localRotation = Quaternion.Multiply(i_parent.WorldRotation.Inverse, worldRotation);
                Vector3 ps = i_parent.LossyScale;
                m_localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            else
            {
                m_localRotation = worldRotation;
                m_localScale = worldScale;
            }
            Host.RefreshActivation(m_gameObject);
        }

        static float Div(float a, float b) => Math.Abs(b) < 1e-9f ? a : a / b;
    }
}
