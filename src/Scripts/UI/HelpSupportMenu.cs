/*
 * A help menu page whose button opens GameFixedValue.SupportURL with Application.OpenURL.
 */
using GameSystem;
using UnityEngine;

namespace UI
{
    class HelpSupportMenu : HelpMenuBase
    {
        #region Event Method
        public void OnSupport()
        {
            Application.OpenURL( GameFixedValue.SupportURL );
        }
        #endregion
    }
}
