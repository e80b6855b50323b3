/*
 * How-to menu whose two buttons each mark the "Tutorial_02" norm complete and then switch to the
 * search or the farming how-to page. Return keeps the base behaviour of going back to the main
 * help menu.
 */
using UnityEngine;
using GameSystem;
using UI;
using Vallara;

namespace UI
{
    class HelpHowToMenu : HelpMenuBase
    {
        #region MonoBehavior
        protected override void Awake()
        {
            base.Awake();
        }
        #endregion
        #region Event Method
        public void OnHowToSearch()
        {
            //-----------------
            // ノルマ消化
            //-----------------
            Norm.NormTable.Instance.CompleteNorm( "Tutorial_02" );
            SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.HowToSearch.ToString() );
        }

        public void OnHowToFarm()
        {
            //-----------------
            // ノルマ消化
            //-----------------
            Norm.NormTable.Instance.CompleteNorm( "Tutorial_02" );
            SendCommand( EStateCommand.SwitchMenu, HelpUIManager.EMenu.HowToFarm.ToString() );
        }
        #endregion
    }
}
