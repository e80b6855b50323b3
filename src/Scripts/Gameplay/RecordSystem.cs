/*
 * Wraps the Everyplay static API behind a singleton, so gameplay code can check whether recording
 * is supported, control a recording from start to stop, and share it. Each method forwards to one
 * or a few Everyplay calls.
 */
using UnityEngine;
using Vallara;

namespace Gameplay
{

// --------------------------------------------------------------------------------
/// <summary>
/// Everyplay記録システム.
/// </summary>
// --------------------------------------------------------------------------------
    public class RecordSystem : Singleton<RecordSystem>
    {
        // 公開メンバ関数.
        // ==================================================

        /// <summary>
        /// Everyplayが使用可能か取得する
        /// </summary>
        public bool IsSupported()
        {
            return Everyplay.IsRecordingSupported();
        }

        /// <summary>
        /// 記録を開始する
        /// </summary>
        public void Start()
        {
            // The two device options are set each time, just before recording starts.
            Everyplay.SetDisableSingleCoreDevices(false);
            Everyplay.SetLowMemoryDevice(true);

            Everyplay.StartRecording();
        }

        /// <summary>
        /// 記録を終了する
        /// </summary>
        public void Stop()
        {
            Everyplay.StopRecording();
        }

        /// <summary>
        /// 記録を一時停止する
        /// </summary>
        public void Pause()
        {
            Everyplay.PauseRecording();
        }

        /// <summary>
        /// 記録を再開する
        /// </summary>
        public void Resume()
        {
            Everyplay.ResumeRecording();
        }

        /// <summary>
        /// 記録を共有する
        /// </summary>
        public void Upload(string i_message, int i_score = 0)
        {
            // 現時点ではスコアとメッセージのみしか送信できない.
            // ===========================
            Everyplay.SetMetadata("Message", i_message);
            // Both metadata values are set before the sharing modal opens; a score that is left
            // out is sent as 0.
            Everyplay.SetMetadata("Score", i_score);
            // ===========================
            Everyplay.ShowSharingModal();
        }

        /// <summary>
        /// Everyplayを表示する
        /// </summary>
        public void ShowEveryplay()
        {
            Everyplay.Show();
        }
    }
}
