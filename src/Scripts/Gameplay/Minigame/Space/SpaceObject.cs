/*
 * Base behaviour for every object in the space minigame. It holds a pause flag that gates the
 * per-frame UpdateInternal, an object type, a position summed through its parent SpaceObjects, and
 * the first Collider2D found on itself or its children. Unity's 2D trigger and collision enter and
 * exit messages are forwarded to HitObject and ReleaseObject, but only when the other object
 * carries a SpaceObject. Subclasses override these hooks, plus OnPause, to react.
 */
using UnityEngine;
using System;

namespace Gameplay.Minigame.Space
{
    public class SpaceObject : MonoBehaviour
    {
        bool m_pause = false;
        /// <summary>
        /// Found in Start from the direct transform parent; stays null when the parent has no
        /// SpaceObject.
        /// </summary>
        SpaceObject m_parentObject = null;
        /// <summary>
        /// Cached in Awake; null when no Collider2D exists at that time, which makes ObjSize zero.
        /// </summary>
        Collider2D m_objCollision;

        #region unity inspector

        [HeaderAttribute("SpaceObject")]
        [SerializeField]
        private EObjectType m_objType = EObjectType.None;

        #endregion

        #region inspector interface

        public bool Pause
        {
            get { return m_pause; }
            // Every assignment, even of the same value, calls OnPause.
            set
            {
                m_pause = value;
                this.OnPause(value);
            }
        }

        public EObjectType ObjType { 
            get{return m_objType;}
            protected set{m_objType = value;}
        }

        /// <summary>
        /// The getter adds the parent's Position recursively, while the setter writes only the
        /// local position. For example, with the parent at (100, 0), setting (10, 0) reads back as
        /// (110, 0). Before Start links the parent, the getter returns the local value alone.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                Vector3 localpos = this.transform.localPosition;
                if (m_parentObject != null)
                {
                    localpos += m_parentObject.Position;
                }
                return localpos;
            }
            set
            {
                this.transform.localPosition = value;
            }
        }

        public Collider2D ObjCollision
        {
            get { return m_objCollision; }
        }

        public Vector2 ObjSize
        {
            get
            {
                if (ObjCollision == null)
                {
                    return Vector2.zero;
                }

                // bounds gives the collider's world-space size.
                return ObjCollision.bounds.size;
            }
        }

        #endregion

        #region UnityEngine.Object

        protected virtual void Awake()
        {
            m_objCollision = GetComponentInChildren<Collider2D>();
        }

        protected virtual void Start()
        {
            if (transform.parent != null)
            {
                m_parentObject = transform.parent.gameObject.GetComponent<SpaceObject>();
            }
        }

        /// <summary>
        /// Not virtual; subclasses put their frame logic in UpdateInternal so the pause check
        /// always applies.
        /// </summary>
        protected void Update()
        {
            if (Pause)
            {
                return;
            }

            UpdateInternal();
        }

        protected virtual void UpdateInternal() { }

        protected virtual void OnDestroy() { }

        #endregion

        #region events

        protected virtual void OnTriggerEnter2D(Collider2D i_collider)
        {
            // Contacts with objects that have no SpaceObject component are ignored.
            var target = i_collider.gameObject.GetComponent<SpaceObject>();
            if (target == null)
            {
                return;
            }

            HitObject(target);
        }

        protected virtual void OnTriggerExit2D(Collider2D i_collider)
        {
            var target = i_collider.gameObject.GetComponent<SpaceObject>();
            if (target == null)
            {
                return;
            }

            ReleaseObject(target);
        }

        protected virtual void OnCollisionEnter2D(Collision2D i_collision)
        {
            var target = i_collision.gameObject.GetComponent<SpaceObject>();
            if (target == null)
            {
                return;
            }

            HitObject(target);
        }

        protected virtual void OnCollisionExit2D(Collision2D i_collision)
        {
            var target = i_collision.gameObject.GetComponent<SpaceObject>();
            if (target == null)
            {
                return;
            }

            ReleaseObject(target);
        }

        #endregion

        #region extern methods

        public virtual void OnHitAction(SpaceObject i_obj)
        {
            Vallara.VallaraDebug.NullAssert(i_obj);
        }

        #endregion

        #region internal methods

        protected virtual void HitObject(SpaceObject i_obj)
        {
            Vallara.VallaraDebug.NullAssert(i_obj);
        }

        protected virtual void ReleaseObject(SpaceObject i_obj)
        {
            Vallara.VallaraDebug.NullAssert(i_obj);
        }

        /// <summary>
        /// Pausing also stops a TweenPosition on this same GameObject; unpausing resumes it.
        /// </summary>
        protected virtual void OnPause(bool i_pause)
        {
            TweenPosition tp = GetComponent<TweenPosition>();
            if (tp != null)
            {
                tp.enabled = !i_pause;
            }
        }

        #endregion
    }
}
