/*
 * Turns left-button mouse drags into a virtual joystick. A press records a center point, and each
 * frame the button is held, the pointer's offset from that center is split into a unit direction
 * and a length in screen pixels. Update must run once per frame to track the button.
 */
using GameSystem;
using UnityEngine;

namespace Gameplay.Minigame.Space
{
	public class VirtualStickInput
	{
		private bool m_isDown	= false;
		private float m_magnitude 		= 0;
		private Vector3	m_centerPosition= Vector3.zero;
		/// <summary>
		/// Stays forward until the first drag. A zero offset normalizes to the zero vector.
		/// </summary>
		private Vector3 m_direction 	= Vector3.forward;

		#region Property
		public Vector3 Direction { get { return m_direction; } }
		public float Magnitude { get { return m_magnitude; } }
		public Vector3 CenterPosition { get { return m_centerPosition; } }
		#endregion

		public void Update()
		{
			ProcessDragMouse();
		}

		public bool IsDown() { return Input.GetMouseButton( 0 ); }
		
		private void ProcessDragMouse()
		{
			if( Input.GetMouseButtonDown( 0 ) )
			{
				this.Click( Input.mousePosition );
			}

			if( Input.GetMouseButton( 0 ) )
			{
				// Records a center if the button is held without a press being seen, so Drag
				// always measures from a set point.
				if( !m_isDown ){ this.Click( Input.mousePosition );	}
				this.Drag( Input.mousePosition );
			}

			if( Input.GetMouseButtonUp( 0 ) )
			{
				m_isDown = false;
			}
		}

		private void Click( Vector3 i_touchPosition )
		{
			m_centerPosition = i_touchPosition;
			m_isDown = true;
		}

		private void Drag( Vector3 i_touchPosition )
		{
			m_direction = i_touchPosition - m_centerPosition;
			m_magnitude = m_direction.magnitude;
			m_direction.Normalize();
		}
	}	
}
