/*
 * Shared by the picture book menus to open a mandragora hint window. Callers switch off their
 * child colliders first. CreateHintMessage opens and logs the window, and the window's close
 * callback turns the colliders back on and destroys it.
 */
using Vallara;
using GameSystem;
using Gameplay.Window;
using Social;
using UnityEngine;

namespace UI
{

    //-------------------------------------------------------------------------
    /// <summary>
    /// 図鑑担当UIクラス.
    /// </summary>
    //-------------------------------------------------------------------------
    internal class PictureBookMenuBase : UIBase
    {
        /// <summary>
        /// 確認メッセージを作成する.
        /// </summary>
        protected void CreateHintMessage(int i_mandragoraID)
        {
            PictureBookHintWindow window = MessageWindow.CreateWindow<PictureBookHintWindow>(EMessageWindowType.Question, gameObject);
            window.Show();
            window.OnClosedCallback += OnClosedHintWindow;
            window.MandragoraID = i_mandragoraID;

            // Each hint that opens is also logged to Flurry with the mandragora ID.
            Vallara.Singleton<FlurryManager>.Instance.SendLogEvent(EFlurryID.MandoragoraDescription, i_mandragoraID);
        }

        protected void SetCollision(bool i_enable)
        {
            // 自分のオブジェクトの子供のコリジョンを見る.
            Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
            // GetComponentsInChildren without includeInactive skips colliders on inactive children
            // but includes this object's own.
            foreach(Collider collider in colliders)
            {
                collider.enabled = i_enable;
            }
        }

        /// <summary>
        /// 確認ウィンドウ閉じた時のコールバック.
        /// </summary>
        private void OnClosedHintWindow(MessageWindow i_window)
        {
            SetCollision(true);
            Object.Destroy(i_window.gameObject);
        }

    }
}
