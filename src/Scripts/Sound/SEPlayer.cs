/*
 * Plays one sound effect when the object starts and again every m_loopTime seconds, restarting its
 * timer after each play.
 */
namespace Sound
{
	using UnityEngine;
	
	internal class SEPlayer : MonoBehaviour
	{
		[SerializeField]
		private ESEType m_seType = ESEType.Seed_Heavy;

		[SerializeField]
		private float m_loopTime = 1.0f;

		private Vallara.Timer m_timer = new Vallara.Timer();
		
		private void Awake() {
			m_timer.Set(m_loopTime);
			m_timer.OnOver += OnFinishedTime;
		}
		
		private void Start()
		{
			SoundManger.Instance.PlayOnceSE(m_seType);
		}

		private void Update()
		{
			m_timer.Update();
		}
		
		private void OnFinishedTime()
		{
			SoundManger.Instance.PlayOnceSE(m_seType);
			m_timer.Reset();
		}
	}
}
