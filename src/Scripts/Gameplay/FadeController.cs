/*
 * Fades a UISprite's alpha between clear and the fade colour over a timer, raising an event when
 * each fade ends. The component's enabled flag marks a running fade: SetFade turns it on, and
 * Update turns it off when the timer runs out.
 */
using UnityEngine;
using Vallara;

namespace Gameplay
{
	internal class FadeController : SingletonMonoBehaviour<FadeController>
	{

		[SerializeField]
		private Color m_fadeColor = Color.black;

		[SerializeField]
		private float m_defaultTime = 0.5f;

		public event System.Action OnFadeOutFinished = () => {};
		public event System.Action OnFadeInFinished = () => {};

		public bool Fading
		{ get { return enabled; } }


		private UISprite m_sprite;
		/// <summary>
		/// Starts as FadeIn, so calling StartFadeIn before any fade-out only raises
		/// OnFadeInFinished.
		/// </summary>
		private EFadeMode m_mode;

		private enum EFadeMode
		{
			FadeIn,
			FadeOut,
		}

		private Timer m_timer = new Timer();

		protected override void Awake()
		{
			base.Awake();
			m_sprite = GetComponent<UISprite>();
			VallaraDebug.NullAssert( m_sprite, "Not found UISprite!" );
			m_sprite.color = m_fadeColor;
			// フェードなし
			m_sprite.alpha = 0f;
			m_sprite.enabled = false;
			// Update stays off until SetFade enables the component again.
			enabled = false;
		}

		private void Update()
		{
			if( m_timer.IsOver() )
			{
				enabled = false;
				if( m_mode == EFadeMode.FadeOut )
					OnFadeOutFinished();
				else
					OnFadeInFinished();
				return;
			}
			m_timer.Update();
			// A fade-in runs from opaque to clear. At 25% elapsed the alpha is 0.75, where a
			// fade-out would give 0.25.
			float alpha = ( m_mode == EFadeMode.FadeIn ) ? 1f - m_timer.TimePercent : m_timer.TimePercent;
			m_sprite.alpha = alpha;
			if( m_sprite.alpha > 0f )
				m_sprite.enabled = true;
			else
				m_sprite.enabled = false;
		}

		public void StartFadeIn()
		{ StartFadeIn( m_defaultTime ); }
		public void StartFadeIn( float i_time )
		{
			// すでにフェードイン中
			if( m_mode == EFadeMode.FadeIn )
			{
				// Asking again for the current direction raises its finished event at once and
				// leaves the timer alone.
				OnFadeInFinished();
				return;
			}
			bool ret = SetFade( i_time );
			if( ret )
				m_mode = EFadeMode.FadeIn;
		}

		public void StartFadeOut()
		{ StartFadeOut( m_defaultTime ); }
		public void StartFadeOut( float i_time )
		{
			// すでにフェードアウト中
			if( m_mode == EFadeMode.FadeOut )
			{
				OnFadeOutFinished();
				return;
			}
			bool ret = SetFade( i_time );
			if( ret )
				m_mode = EFadeMode.FadeOut;
		}

		private bool SetFade( float i_time )
		{
			// A running fade is not restarted, and the caller then keeps the old mode.
			if( enabled )
			{
				VallaraDebug.WarningLog( "Already started fade!" );
				return false;
			}
			m_timer.Set( i_time );
			enabled = true;
			return true;
		}

	}
}
