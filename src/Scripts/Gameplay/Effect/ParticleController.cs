/*
 * Tracks the ParticleSystems found under this object; on the first frame none is alive, it raises
 * the finished event once and, if enabled, destroys the object. Play clears the finished state so
 * the event can fire again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// パーティクル制御
/// </summary>
namespace Gameplay.Effect
{
	internal class ParticleController : MonoBehaviour
	{

		[SerializeField]
		private bool m_deleteIfFinished = true;

		public event System.Action<GameObject> m_onFinished = (GameObject obj) => {};

		private List<ParticleSystem> m_particleList = new List<ParticleSystem>();

		private bool m_finished = false;

		public float CameraDepth
		{
			get
			{
				Camera camera = GetComponent<Camera>();
				return camera != null ? camera.depth : 0.0f;
			}
			set
			{
				Camera camera = GetComponent<Camera>();
				if(camera != null)
					camera.depth = value;
			}
		}

		private void Awake()
		{
			m_particleList = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
		}

		private void Update()
		{
			// The flag stops the event from firing every frame after the particles end.
			if( !m_finished && IsEnd() )
			{
				m_finished = true;
				m_onFinished( gameObject );
				if( m_deleteIfFinished )
                	Destroy( gameObject );
			}
		}

        public void Play()
        {
            m_finished = false;
            m_particleList.ForEach( obj => obj.Play() );
        }

        public void Reset()
        {
            m_particleList.ForEach( obj =>
            {
                obj.Clear();
                obj.time = 0.0f;
            } );
        }

		public bool IsEnd()
		{
			// With no particle systems the list is empty, so TrueForAll is true and the first
			// Update finishes.
			return m_particleList.TrueForAll( obj => !obj.IsAlive() );
		}

	}
}
