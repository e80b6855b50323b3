/*
 * Solid boundary walls sit on the playfield edges and bounce physical objects back inside.
 * Initialize adds a kinematic Rigidbody2D and a non-trigger BoxCollider2D, centres the wall on its
 * edge and records the inward normal. When a SpacePhysicalObject that accepts force collides with
 * the wall, HitObject passes that normal to ReflectionPower.
 */
using System;
using UnityEngine;

namespace Gameplay.Minigame.Space
{
    public class SpaceFieldWall : SpaceObject
    {
        public enum EWallPosition
        {
            Left,
            Right,
            Top,
            Bottom,
        }

        private const float BASE_COLLISION_SIZE = 200f;

        /// <summary>
        /// The unit normal pointing from this wall into the field: right for Left, left for Right,
        /// down for Top, up for Bottom.
        /// </summary>
        private Vector2 m_normal = Vector2.right;

        /// <summary>
        /// Added to the field size before placement; as a zero vector it leaves the size unchanged.
        /// </summary>
        private readonly Vector2 COLLISION_OFFSET = new Vector2(0f, 0f);

        #region UnityEngine.Object

        protected override void Awake()
        {
            base.Awake();

            ObjType = EObjectType.FieldWall;
        }

        protected override void Start()
        {
            base.Start();
        }

        protected override void UpdateInternal()
        {
            base.UpdateInternal();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        #endregion

        #region external methods

        public void Initialize(EWallPosition i_posType, Vector2 i_fieldSize)
        {
            Rigidbody2D rb = this.gameObject.AddComponent<Rigidbody2D>();
            rb.gravityScale = 0f;
            rb.fixedAngle = true;
            rb.isKinematic = true;

            // collider
            BoxCollider2D collider = this.gameObject.AddComponent<BoxCollider2D>();
            collider.isTrigger = false;

            // position
            i_fieldSize += COLLISION_OFFSET;
            // For a 1000×800 field the offset is (500, 400). The left wall is centred at x = -500
            // and is 200 wide, so it spans -600 to -400 and half of it overlaps the field.
            Vector2 offset = i_fieldSize * 0.5f;

            switch (i_posType)
            {
                case EWallPosition.Left:
                    Position = new Vector3(-offset.x, 0, 0);
                    m_normal = Vector2.right;
                    // Side walls extend one wall width past each end, 800 + 400 = 1200 here, so
                    // they close the corners.
                    collider.size = new Vector2(BASE_COLLISION_SIZE, i_fieldSize.y + BASE_COLLISION_SIZE * 2f);
                    break;
                case EWallPosition.Right:
                    Position = new Vector3(offset.x, 0, 0);
                    m_normal = -Vector2.right;
                    collider.size = new Vector2(BASE_COLLISION_SIZE, i_fieldSize.y + BASE_COLLISION_SIZE * 2f);
                    break;
                case EWallPosition.Top:
                    Position = new Vector3(0, offset.y, 0);
                    m_normal = -Vector2.up;
                    collider.size = new Vector2(i_fieldSize.x, BASE_COLLISION_SIZE);
                    break;
                case EWallPosition.Bottom:
                    Position = new Vector3(0, -offset.y, 0);
                    m_normal = Vector2.up;
                    collider.size = new Vector2(i_fieldSize.x, BASE_COLLISION_SIZE);
                    break;
            }

            this.name = "FieldWall_" + i_posType.ToString();
        }

        #endregion

        #region internal methods

        protected override void HitObject(SpaceObject i_obj)
        {
            base.HitObject(i_obj);

            // Reaction.
            SpacePhysicalObject obj = i_obj as SpacePhysicalObject;
            // Objects that report they can't take force pass by without being reflected.
            if (obj != null && obj.CanApplyForce())
            {
                obj.ReflectionPower(m_normal);
            }
        }

        #endregion
    }
}
