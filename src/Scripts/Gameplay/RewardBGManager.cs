/*
 * Shows a reward picture in a separately loaded scene object with its own camera, and keeps at
 * most one such object through a static Instance that its Awake sets and its OnDestroy clears.
 * While the object exists the field object is deactivated, and it is reactivated when the object
 * is destroyed.
 */
namespace Gameplay
{
	using UnityEngine;
    using Plugin;

	using Norm;
	using Vallara;
    using GameSystem;

	internal class RewardBGManager : MonoBehaviour
	{
		#region Constant
		private const string RESOURCE_PATH = "Reward/RewardBGManager";
		#endregion

		#region Memgber
		private Camera m_useCamera = null;
		private UISprite m_rewardSprite = null;

		private int m_rewardID = -1;
		#endregion

		#region Property
		static private RewardBGManager s_instance = null;
		static public RewardBGManager Instance {
			get { return s_instance; }
			private set {
				// Allows clearing at any time, but a second object assigning itself while one
				// exists triggers the assertion.
				VallaraDebug.Assert(value == null || s_instance == null, "Already static instance!");
				s_instance = value;
			}
		}

		public int RewardID
		{
			get { return m_rewardID; }
			set {
				RewardInformation info = Singleton<RewardTable>.Instance.GetInformation(value);
				VallaraDebug.NullAssert(info, "Not found reward! id=" + value);

				// The atlas comes from a loaded prefab's UIAtlas component, and the id is stored
				// only after the sprite has been switched.
				var go = Singleton<ResourceCache>.Instance.LoadResource(info.AtlasPath) as GameObject;
				VallaraDebug.NullAssert(go, "Not found atlas! path=" + info.AtlasPath);

				m_rewardSprite.atlas = go.GetComponent<UIAtlas>();
				m_rewardSprite.spriteName = info.Sprite;

				m_rewardID = value;
			}
		}
		#endregion

		#region Public
		static public void CreateInstance(int i_rewardID)
		{
			if( Instance == null ) {
				// Depends on the loaded object's Awake having set Instance before the next line
				// runs, since RewardID is then set through Instance.
				Singleton<ResourceCache>.Instance.LoadGameObject(RESOURCE_PATH);
			}
			Instance.RewardID = i_rewardID;
		}

		static public void DeleteInstance()
		{
			if( Instance != null ) {
				// Instance is cleared in OnDestroy, which Unity runs when the deferred Destroy
				// completes, not immediately.
				Destroy(Instance.gameObject);
			}
		}

		public void Screenshot(System.Action i_finishCallback)
		{
			ScreenshotPlugin.StartCapture(m_useCamera.gameObject, i_finishCallback);
		}
		#endregion

		#region MonoBehaviour
		private void Awake()
		{
			Instance = this;

			m_useCamera = gameObject.GetComponentInChildren<Camera>();
			VallaraDebug.NullAssert(m_useCamera, "Not found Camera!");

			m_rewardSprite = gameObject.GetComponentInChildren<UISprite>();
			VallaraDebug.NullAssert(m_rewardSprite, "Not found m_rewardSprite!");
		}

		void Start()
		{
			if( FieldManager.Instance != null ) {
				FieldManager.Instance.gameObject.SetActive(false);
			}
		}

		void OnDestroy()
		{
			Instance = null;
			if( FieldManager.Instance != null ) {
				FieldManager.Instance.gameObject.SetActive(true);
			}
			// Frees the reward atlas and other assets no longer referenced once the object is
			// gone.
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
		#endregion
	}
}
