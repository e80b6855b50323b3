/*
 * Drives the farm screen's UI. Awake registers named parameter and function commands for child UI,
 * hooks the farm's crop event and builds the main or tutorial menu from saved tutorial progress.
 * Most commands forward to the MandragoraFarm. SetSeed either starts planting a seed type or tries
 * core mode and then raises the callbacks added through SetPlantCallback.
 */
using UnityEngine;
using System.Collections.Generic;
using Vallara;
using SaveSystem;

namespace UI
{
	internal class FarmUIManager : UIBase
	{
		[SerializeField]
		private List<MenuResourceInfo> m_menuResourceList = new List<MenuResourceInfo>();

		[SerializeField]
		private MandragoraFarm m_farm;

		private enum EMenu
		{
			Main,
			Tutorial,
		}

		protected override void Awake()
		{
			base.Awake();
			RegistryCommand();
			VallaraDebug.NullAssert( m_farm, "Not set m_farm!" );
			m_farm.OnCoreMandragora += OnCropMandragora;

			// Any tutorial step other than Complete selects the tutorial menu.
			EMenu menu = (SaveVariable.Instance.TutorialStep == Tutorial.ETutorialStep.Complete) ? EMenu.Main : EMenu.Tutorial;
			CreateMenu( menu );
		}

		protected override void Update()
		{
			base.Update();
		}

		private void RegistryCommand()
		{
			m_setParamActionList.Add( "SetSeed", OnSetSeed );
			m_setParamActionList.Add( "SetPlantCallback", OnSetPlantCallback );
			m_setParamActionList.Add( "SetAllCoreCallback", OnSetAllCoreCallback );
			m_setParamActionList.Add( "FixGrowMode", OnFixGrowMode );

			m_funcActionList.Add( "EnableTouchMandragora", OnEnableTouchMandragora );
			m_funcActionList.Add( "DisableTouchMandragora", OnDisableTouchMandragora );
			m_funcActionList.Add( "ForceGrowMandragora", OnForceGrowMandragora );
		}

		private void CreateMenu( EMenu i_type )
		{
			MenuResourceInfo resourceInfo = m_menuResourceList.Find( info => info.MenuType == i_type );
			VallaraDebug.NullAssert( resourceInfo, "Not found menu resource! menu=" + i_type );
			m_childUI = CreateChildUI( resourceInfo.Path );
		}

		private void OnSetSeed( object i_param )
		{
			// A boxed ESeedType gives a value. Any other parameter, including null, gives null and
			// takes the core-mode branch.
			Mandragora.ESeedType? type = i_param as Mandragora.ESeedType?;
			if( type != null )
			{
				m_farm.ChangePlantMode( type.Value );
			}
			else
			{ 
				if( m_farm.ChangeCoreMode() )
					OnPlantSeed();
			}
		}

		private void OnCropMandragora( int i_id )
		{
			if( SaveVariable.Instance.TutorialStep != Tutorial.ETutorialStep.Complete )
				return;
			// An empty list for this id shows the new mark on the picture book button.
			if( SaveVariable.Instance.CropMandragoraList[i_id].Count == 0 )
				SendCommandToChild( "OnShowNewMarkToPictureBookButton" );
		}

		private void OnFixGrowMode( object i_param )
		{
			// The parameter must be a boxed int, or the cast throws.
			int mandragoraID = (int)i_param;
			m_farm.FixGrowMode( mandragoraID );
		}

		private void OnSetPlantCallback( object i_param )
		{
			// A parameter that is not an Action adds null, which leaves the invocation list
			// unchanged.
			OnPlantSeed += i_param as System.Action;
		}

		private void OnSetAllCoreCallback( object i_param )
		{
			m_farm.OnAllCoreMandragora += i_param as System.Action;
		}

		private void OnEnableTouchMandragora( GameObject i_sender )
		{
			m_farm.EnableTouchMandragora();
		}

		private void OnDisableTouchMandragora( GameObject i_sender )
		{
			m_farm.DisableTouchMandragora();
		}

		private void OnForceGrowMandragora( GameObject i_sender )
		{
			m_farm.ForceGrowMandragora();
		}

		[System.Serializable]
		private class MenuResourceInfo : MenuResourceInfoBase<EMenu> { }

		/// <summary>
		/// The empty starting handler lets the event be invoked without a null check.
		/// </summary>
		private event System.Action OnPlantSeed = () => {};

	}

}
