/*
 * Moves a sprite showing an entry's idle image to a target local position over MoveTime, fades it
 * to transparent over AlphaTime, then hides and resets it and raises OnFinished. Set both
 * durations before StartShot, because the tweens read them when they begin.
 */
using UnityEngine;
using System;

namespace UI
{
    //作物履歴ショット用
    class FieldCropHistoryShot : MonoBehaviour
	{
        /// <summary>
        /// Starts with an empty delegate so it can be invoked without a null check.
        /// </summary>
        public event Action OnFinished = delegate {};
        private TweenPosition m_tweenPos;
        private TweenAlpha m_tweenAlpha;
        private float m_moveTime;
        public float MoveTime
        {
            get { return m_moveTime; }
            set
            {
                m_moveTime = value;
                // Only a move still running gets the new duration, since the reference is cleared
                // when movement ends.
                if( m_tweenPos != null ){ m_tweenPos.duration = value; }
            }
        }
        private float m_alphaTime;
        public float AlphaTime
        {
            get { return m_alphaTime; }
            set
            {
                m_alphaTime = value;
                if( m_tweenAlpha != null ){ m_tweenAlpha.duration = value; }
            }
        }
        void Awake()
        {

        }
        /// <summary>
        /// Restores full alpha and the origin position so the next shot starts visible; this object
        /// needs a UIWidget.
        /// </summary>
        public void Reset()
        {
            gameObject.SetActive( false );
            var widget = gameObject.GetComponent<UIWidget>();
            widget.alpha = 1f;
            transform.localPosition = Vector3.zero;
        }
        public void StartShot( Mandragora.MandragoraInformation i_info, Vector2 i_target )
        {
            gameObject.SetActive( true );
            var sp = GetComponentInChildren<UISprite>();
            i_info.ChangeAtlas( sp );
            sp.spriteName = i_info.IdleSprite;

            m_tweenPos = TweenPosition.Begin( gameObject, MoveTime, i_target );
            // Cleared first so callbacks left on the tween by an earlier shot do not fire again.
            m_tweenPos.onFinished.Clear();
            m_tweenPos.onFinished.Add( new EventDelegate( OnFinishMoveTarget ) );
        }
        private void OnFinishMoveTarget()
        {
            m_tweenAlpha = TweenAlpha.Begin( gameObject, AlphaTime, 0f );
            m_tweenAlpha.onFinished.Clear();
            m_tweenAlpha.onFinished.Add( new EventDelegate( OnFinishAlpha ) );
            m_tweenPos = null;
        }
        private void OnFinishAlpha()
        {
            // The object is already hidden when listeners run.
            Reset();
            OnFinished();
            m_tweenAlpha = null;
        }
    }
}
