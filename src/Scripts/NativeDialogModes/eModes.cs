namespace NativeDialogModes
{
    /// <summary>
    /// WEBVIEW_DIALOG_MODE is the implicit 0, so an unset mode selects it.
    /// </summary>
    public enum eModes
    {
        // WebViewDialog形式. 透過ブラウザアプリを起動する. 対応OSは4.0以降
        WEBVIEW_DIALOG_MODE				//!< 透過型ブラウザ
        ,FAST_APP_SWITCH_SHARE_DIALOG	//!< Facebookアプリでの投稿
    }
}
