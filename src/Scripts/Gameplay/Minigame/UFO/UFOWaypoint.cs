/*
 * One point on a path that a CarryObject travels. StartMove snaps the object onto this point and
 * sends it toward the next point. That point comes from the serialized link or, for a ForkBranch
 * point, from the m_getWaypointForForkBranch delegate. ThrowMove sends the object here from
 * wherever it is, and the object's arrival callback calls the reached point's StartMove to
 * continue the chain.
 */
using UnityEngine;
using System;
using Vallara;

namespace Gameplay.Minigame.UFO
{
    /// <summary>
    /// 直線に並んだポイント
    /// 順番にこう呼ばれる(Next→Next→...→Next)
    /// こいつらを管理してるやつ→(WaypointManager)
    /// </summary>
    internal class UFOWaypoint : MonoBehaviour
    {
        #region WayType

        /// <summary>
        /// タイプ
        /// </summary>
        public enum EWayType
        {
            Start,
            ForkLeft,
            ForkCenter,
            ForkRight,
            EndLeft,
            EndCenter,
            EndRight,
            TrashLeft,
            TrashRight,
            None,
            ForkBranch,
        }
        [SerializeField]
        private EWayType m_wayType = EWayType.None;
        #endregion

        /// <summary>
        /// 次
        /// </summary>
        [SerializeField]
        private UFOWaypoint m_next;

        /// <summary>
        /// 分岐点での道を取得する変数
        /// </summary>
        public event Func<UFOWaypoint> m_getWaypointForForkBranch = () => { return null; };

        /// <summary>
        /// 待機地点
        /// </summary>
        [SerializeField]
        private ETargetPos m_wayPos = ETargetPos.Center;

        #region public methods

        /// <summary>
        /// タイプ
        /// </summary>
        public EWayType WayType
        {
            get
            {
                return m_wayType;
            }
        }

        /// <summary>
        /// 待機地点
        /// </summary>
        public ETargetPos WayPos
        {
            get
            {
                return m_wayPos;
            }
        }

        /// <summary>
        /// 位置
        /// </summary>
        public Vector3 PointPosition
        {
            get
            {
                return transform.localPosition;
            }
        }
        #endregion

        #region UnityCallbacks
        private void Awake()
        {
        }
        #endregion

        #region private methods

        /// <summary>
        /// 移動スタート
        /// </summary>
        /// <param name="i_object">移動するオブジェクト</param>
        public void StartMove(CarryObject i_object)
        {
            UFOWaypoint next = m_wayType == EWayType.ForkBranch ? m_getWaypointForForkBranch() : m_next;

            // With no next point, the object is left untouched, including its current and next
            // waypoints.
            if (next == null)
                return;

            VallaraDebug.NullAssert(i_object, "Not set i_object!");
            // Assigning CurrentWaypoint may disable the object's collider. Snapping Position makes
            // every leg start exactly on this point.
            i_object.CurrentWaypoint = this;
            i_object.NextWaypoint = next;
            i_object.Position = PointPosition;

            Vector3 diff = PointPosition - next.PointPosition;
            float len = diff.magnitude;
            // Duration is distance over Speed, so 200 units at Speed 100 takes 2 seconds; a Speed
            // of 0 or less makes the move instant.
            float time = i_object.Speed > 0 ? len / i_object.Speed : 0;
            i_object.StartMove(time, next.PointPosition, false);
        }

        /// <summary>
        /// 盗塁開始
        /// </summary>
        /// <param name="i_object"></param>
        public void ThrowMove(CarryObject i_object)
        {
            VallaraDebug.NullAssert(i_object, "Not set i_object!");
            // CurrentWaypoint is left unchanged until the throw tween finishes. The flight time
            // uses ThrowSpeed from the object's present position.
            i_object.NextWaypoint = this;
            Vector3 diff = PointPosition - i_object.Position;
            float time = i_object.ThrowSpeed > 0 ? diff.magnitude / i_object.ThrowSpeed : 0;
            i_object.StartMove(time, PointPosition, true);
        }

        /// <summary>
        /// 次が存在
        /// </summary>
        public bool IsExistNext()
        {
            return m_next != null;
        }

        /// <summary>
        /// 当たり判定を消すかどうか
        /// </summary>
        public bool IsDisableCollision()
        {
            // Every type except Start and None turns off collision for an object arriving there.
            return WayType != EWayType.Start && WayType != EWayType.None;
        }
        #endregion
    }
}
