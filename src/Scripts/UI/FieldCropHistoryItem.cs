/*
 * One row of the crop list. It holds a mandragora ID, a crop count and an added-hamster count, and
 * each setter stores its value and then refreshes its sprite or label when that reference is
 * assigned in the inspector.
 */
using UnityEngine;

namespace UI {
/// ---------------------------------------------
/// とりいれリストのアイテム.
/// ---------------------------------------------
internal class FieldCropHistoryItem : MonoBehaviour
{
	//-------------------------------------------------
	// SeriazlayzField.
	//-------------------------------------------------
	[SerializeField]
	private UISprite m_mandragoraSprite;
	[SerializeField]
	private UILabel m_countLabel;
	[SerializeField]
	private UILabel m_addLabel;
	[SerializeField]
	private GameObject m_mandragoraObject;

	//-------------------------------------------------
	// the others.
	//-------------------------------------------------
	private int m_mandragoraID = 0;
	private int m_count = 0;
	private ulong m_addCount = 0;

	//-------------------------------------------------
	// Define property.
	//-------------------------------------------------
	public GameObject MandragoraObject {get{return m_mandragoraObject;}}

	/// <summary>
	/// Setting the ID also swaps the row's sprite to that mandragora's idle image.
	/// </summary>
	public int MandragoraID
	{
		get
		{
			return m_mandragoraID;
		}

		set
		{
			m_mandragoraID = value;

			// Without a sprite only the ID is kept, and the table lookup is skipped.
			if (m_mandragoraSprite == null) {
				return;
			}

			// テクスチャを取得でき無い場合は処理終了.
			Mandragora.MandragoraInformation info = Vallara.Singleton<Mandragora.MandragoraTable>.Instance.GetInfo(value);
			Vallara.VallaraDebug.NullAssert (info, "Not found MandragoraInformation! id=" + value);
			
			// テクスチャセット.
			info.ChangeAtlas (m_mandragoraSprite);
			// The atlas is switched before the sprite name is set, so the name refers to the atlas
			// that info supplies.
			m_mandragoraSprite.spriteName = info.IdleSprite;
		}
	}

	public int Count
	{
		get
		{
			return m_count;
		}
		set
		{
			m_count = value;
			if (m_countLabel != null) {
				// Shown as plain decimal text, e.g. 12 becomes "12"; the value is stored even when
				// no label is assigned.
				m_countLabel.text = value.ToString ();
			}
		}
	}

	public ulong AddCount
	{
		get
		{
			return m_addCount;
		}
		set
		{
			m_addCount = value;
			if (m_addLabel != null) {
				m_addLabel.text = value.ToString ();
			}
		}
	}

	//-------------------------------------------------
	// Event method.
	//-------------------------------------------------
	private void Awake()
	{
	}
}
} // namespace
