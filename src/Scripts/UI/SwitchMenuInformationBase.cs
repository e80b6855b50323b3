/*
 * Serializable inspector data that switches a menu between two looks. SwitchMenu(true) disables
 * every button in m_enableButtons, activates m_showObjects and deactivates m_hideObjects;
 * SwitchMenu(false) reverses all three.
 */
using UnityEngine;

namespace UI
{
	[System.Serializable]
	internal class SwitchMenuInformationBase
	{
		[SerializeField]
		private System.Collections.Generic.List< GameObject >	m_enableButtons		= new System.Collections.Generic.List<GameObject>();

		[SerializeField]
		private System.Collections.Generic.List< GameObject >	m_showObjects		= new System.Collections.Generic.List< GameObject >();

		[SerializeField]
		private System.Collections.Generic.List< GameObject >	m_hideObjects		= new System.Collections.Generic.List< GameObject >();

		/// <summary>
		/// メニューの切り替え
		/// </summary>
		/// <param name="i_enable">切り替え時の状態</param>
		protected void SwitchMenu( bool i_enable )
		{
			bool enableFlag = i_enable;

			// ボタン
			m_enableButtons.ForEach( ( GameObject obj )=>
			{
				// Each object in m_enableButtons must carry a UIButton. The buttons receive the
				// opposite of i_enable, so they are disabled while the menu is switched on.
				obj.GetComponent< UIButton >().isEnabled = !enableFlag;
			} );

			// Show対象のオブジェクト
			m_showObjects.ForEach( ( GameObject obj )=>
			{
				obj.SetActive( enableFlag );
			} );

			// Hide対象のオブジェクト
			m_hideObjects.ForEach( ( GameObject obj )=>
			{
				obj.SetActive( !enableFlag );
			} );
		}
	}
}
