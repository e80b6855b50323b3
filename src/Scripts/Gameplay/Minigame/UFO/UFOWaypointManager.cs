/*
 * Collects the UFOWaypoint components under this object and starts CarryObject moves from a
 * waypoint chosen by type. StartMove first passes the object and m_objPoint to
 * GameUtility.AttachParentGameObject, then walks the object from the found waypoint. ThrowMove
 * flings an object toward one, and SetFuncWaypointForForkBranch hands a single chooser to every
 * collected waypoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vallara;
using GameSystem;

namespace Gameplay.Minigame.UFO
{
    /// <summary>
    /// WaypointManager
    /// 各Wayポイント(UFOWaypoint)を管理している
    /// </summary>
	internal class UFOWaypointManager : MonoBehaviour
	{
        /// <summary>
        /// オブジェクトの解放地点
        /// </summary>
        [SerializeField]
        private GameObject m_objPoint;
        public GameObject ObjFolder
        {
            get
            {
                return m_objPoint;
            }
        }

        /// <summary>
        /// Waypointたち
        /// </summary>
        private List<UFOWaypoint> m_waypointList = new List<UFOWaypoint>();

        #region UnityCallbacks

        private void Awake()
        {
            VallaraDebug.NullAssert(m_objPoint, "Not set m_objPoint!");

            // Waypoints are gathered once, in hierarchy order, so later lookups see only those
            // present at Awake. GetComponentsInChildren skips inactive ones by default.
            m_waypointList.AddRange(GetComponentsInChildren<UFOWaypoint>());
        }
        #endregion

        #region public methods

        /// <summary>
        /// 移動開始
        /// </summary>
        /// <param name="i_object"></param>
        /// <param name="i_wayType"></param>
        public void StartMove(CarryObject i_object, UFOWaypoint.EWayType i_wayType)
        {
            VallaraDebug.NullAssert(m_objPoint, "Not set m_objPoint!");
            VallaraDebug.NullAssert(i_object, "Not set i_object!");
            GameObject obj = i_object.gameObject;
            GameUtility.AttachParentGameObject(ref obj, m_objPoint);

            var waypoint = FindWaypoint(i_wayType);
            VallaraDebug.NullAssert(waypoint, "Not found waypoint! type=" + i_wayType);
            waypoint.StartMove(i_object);
        }


        /// <summary>
        /// 盗塁開始
        /// </summary>
        /// <param name="i_object"></param>
        /// <param name="i_wayType"></param>
        public void ThrowMove(CarryObject i_object, UFOWaypoint.EWayType i_wayType)
        {
            VallaraDebug.NullAssert(i_object, "Not set i_object!");

            var waypoint = FindWaypoint(i_wayType);
            VallaraDebug.NullAssert(waypoint, "Not found waypoint! type=" + i_wayType);
            waypoint.ThrowMove(i_object);
        }

        /// <summary>
        /// 分岐点の行き先となるウェイポイントを取得する
        /// デリゲート
        /// </summary>
        /// <param name="i_func"></param>
        public void SetFuncWaypointForForkBranch(Func<UFOWaypoint> i_func)
        {
            m_waypointList.ForEach(waypoint =>
            {
                // Handlers are added, not replaced. Calling this twice registers the chooser twice
                // on each waypoint, and the multicast call returns the last handler's result.
                waypoint.m_getWaypointForForkBranch += i_func;
            });
        }

        /// <summary>
        /// ポイントの情報を取得する
        /// </summary>
        /// <param name="i_wayType"></param>
        /// <returns></returns>
        public UFOWaypoint FindWaypoint(UFOWaypoint.EWayType i_wayType)
        {
            // Returns the first waypoint of that type in list order, or null when none matches.
            return m_waypointList.Find(info => info.WayType == i_wayType);
        }
        #endregion
    }
}
