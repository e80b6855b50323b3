/*
 * Trigger strips sit just outside the playfield edges. A player that touches one is warped by
 * mirroring its position, and any other physical object that touches one is destroyed. Initialize
 * must run once after the object is created: it adds the Rigidbody2D and trigger BoxCollider2D,
 * places the strip and remembers which edge it guards. Contacts arrive through SpaceObject's
 * trigger callbacks as HitObject.
 */
using System;
using UnityEngine;
using Vallara;

namespace Gameplay.Minigame.Space
{
    public class SpaceEndLine : SpaceObject
    {
        public enum EWallPosition
        {
            Left,
            Right,
            Top,
            Bottom,
        }

        private const float BASE_COLLISION_SIZE = 500f;
        private const float WARP_OFFSET = 500f;

        /// <summary>
        /// The edge this strip guards, set by Initialize and read by GetReflectPosition to pick the
        /// mirror axis.
        /// </summary>
        EWallPosition m_wallPos = EWallPosition.Bottom;

        #region UnityEngine.Object

        protected override void Awake()
        {
            base.Awake();

            ObjType = EObjectType.EndLine;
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

            // collider
            BoxCollider2D collider = this.gameObject.AddComponent<BoxCollider2D>();
            collider.isTrigger = true;

            // position
            i_fieldSize.x += BASE_COLLISION_SIZE;
            i_fieldSize.y += BASE_COLLISION_SIZE;
            Vector2 offset = i_fieldSize * 0.5f;

            switch (i_posType)
            {
                case EWallPosition.Left:
                    Position = new Vector3(-offset.x, 0, 0);
                    // The side strips are made taller than the enlarged field, here 1300 + 1000 =
                    // 2300, so they also cover the corners.
                    collider.size = new Vector2(BASE_COLLISION_SIZE, i_fieldSize.y + BASE_COLLISION_SIZE * 2f);
                    break;
                case EWallPosition.Right:
                    Position = new Vector3(offset.x, 0, 0);
                    collider.size = new Vector2(BASE_COLLISION_SIZE, i_fieldSize.y + BASE_COLLISION_SIZE * 2f);
                    break;
                case EWallPosition.Top:
                    Position = new Vector3(0, offset.y, 0);
                    collider.size = new Vector2(i_fieldSize.x, BASE_COLLISION_SIZE);
                    break;
                case EWallPosition.Bottom:
                    Position = new Vector3(0, -offset.y, 0);
                    collider.size = new Vector2(i_fieldSize.x, BASE_COLLISION_SIZE);
                    break;
            }

            m_wallPos = i_posType;
            this.name = "EndLine_" + i_posType.ToString();
        }

        #endregion

        #region internal methods

        /// <summary>
        /// Only SpacePhysicalObject contacts react; other SpaceObjects, such as walls, pass through
        /// untouched.
        /// </summary>
        protected override void HitObject(SpaceObject i_obj)
        {
            base.HitObject(i_obj);

            SpacePhysicalObject obj = i_obj as SpacePhysicalObject;
            if (obj != null)
            {
                // Reaction.
                if (obj.ObjType == EObjectType.Player)
                {
                    obj.Position = GetReflectPosition(obj.Position);
                }
                else
                {
                    // Any physical object that isn't the player is removed once it leaves the
                    // field.
                    Destroy(obj.gameObject);
                }
            }
        }

        /// <summary>
        /// Mirrors the hit axis through the origin and then shifts it WARP_OFFSET back toward the
        /// wall that was hit. For example, on the left wall x = -510 becomes 510 - 500 = 10; the
        /// other axis is unchanged.
        /// </summary>
        private Vector3 GetReflectPosition(Vector3 i_pos)
        {
            Vector3 pos = i_pos;
            switch (m_wallPos)
            {
                case EWallPosition.Left:
                    pos.x = -pos.x;
                    pos.x -= WARP_OFFSET;
                    break;
                case EWallPosition.Right:
                    pos.x = -pos.x;
                    pos.x += WARP_OFFSET;
                    break;
                case EWallPosition.Top:
                    pos.y = -pos.y;
                    pos.y += WARP_OFFSET;
                    break;
                case EWallPosition.Bottom:
                    pos.y = -pos.y;
                    pos.y -= WARP_OFFSET;
                    break;
            }

            return pos;
        }

        #endregion
    }
}
