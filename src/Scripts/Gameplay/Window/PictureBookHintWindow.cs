/*
 * Shows the hint for one mandragora in a message window. Setting MandragoraID looks the entry up
 * in MandragoraTable and puts its hint text into the window message. It then shows or hides the
 * report object according to ExistUnitHint, and lets the entry apply its report to the sprite.
 */
using UnityEngine;
using Vallara;
using UI;
using Mandragora;

namespace Gameplay.Window
{
	/// <summary>
	/// 図鑑のヒント表示ウィンドウ
	/// </summary>
	class PictureBookHintWindow : MessageWindow
	{
		/// <summary>遺物所持報告</summary>
		[SerializeField]
		private GameObject m_reportObj = null;

		/// <summary>遺物所持報告メッセージ</summary>
		[SerializeField]
		private UISprite m_reportSprite = null;

		/// <summary>マンドラゴラID</summary>
		private int m_mandragoraID;

		/// <summary>マンドラゴラID</summary>
		public int MandragoraID
		{
			get { return m_mandragoraID; }
			set
			{
				m_mandragoraID = value;
				
				// マンドラゴラからヒントのメッセージを取得
				MandragoraInformation info = Singleton<MandragoraTable>.Instance.GetInfo(value);
				VallaraDebug.NullAssert(info, "Not found MandragoraInfo! ID=" + value);
				
				// ヒント情報を作成
				Message = info.HintMessage;

				// 遺物ヒントメッセージ
				VallaraDebug.NullAssert(m_reportObj, "Not set m_reportObj!");
				VallaraDebug.NullAssert(m_reportSprite, "Not set m_reportSprite!");

				// 遺物所持情報が存在しないならない
				m_reportObj.SetActive(info.ExistUnitHint);
				// The report is applied to the sprite even when the report object has just been
				// hidden.
				info.ApplyHintReport(m_reportSprite);
			}
		}
	}
}
