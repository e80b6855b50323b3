/*
 * Spawns score items, fuel items and enemies for a space minigame, each kind on its own timer, and
 * keeps a list of live objects so that each kind stays under its cap. Reset builds the kind table
 * on its first call, clears and pre-spawns each kind, then arms the timers. Update must follow
 * Reset, because the table is empty until then. Each frame, Update ticks the timers and spawns
 * when one runs out, with intervals that shrink as the level rises. Spawned objects report their
 * destruction back, which frees a slot and can restart a stopped timer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vallara;
using GameSystem;

namespace Gameplay.Minigame.Space
{
	[Serializable]
	public class SpaceSpawnController
	{
		/// <summary>敵のレベルごとに出現する敵のパラメーターのリストを保持するクラスのインスタンス</summary>
		[SerializeField, Header( "Enemy" )] private EnemyLevelParameter m_enemyParameter = null;


		#region Variable
		[SerializeField, Header( "Spawn" )] ScoreParameter	m_scoreInfo		= new ScoreParameter();
		[SerializeField] FuelParameter m_fuelInfo		= new FuelParameter();
		[SerializeField] EnemyParameter m_enemyInfo 	= new EnemyParameter();

		/// <summary>
		/// Live spawned objects of every kind. The list is counted per kind to enforce m_maxCount,
		/// and entries are removed in OnDestroySpaceObject.
		/// </summary>
		List<SpacePhysicalObject> m_objectList			= new List<SpacePhysicalObject>();
		/// <summary>
		/// Holds one entry per kind, added on the first Reset only. Its order (score, fuel, enemy)
		/// sets the order of spawning and timer handling.
		/// </summary>
		List<ItemUtilityInfo> m_itemUtilityList			= new List<ItemUtilityInfo>();

		/// <summary>
		/// Spawners call this with the negated object size as the offset, and the default places
		/// objects at the origin.
		/// </summary>
		public event Func<Vector2, Vector3> m_getRandomFunc		= ( Vector2 offset ) => Vector3.zero;
		/// <summary>
		/// The level starts at 1. With this default, GetLevelRate is 0, so intervals stay at their
		/// maximum.
		/// </summary>
		public event Func<int> m_getLevelFunc					= () => 1;
		public event Action<int> m_onTakeScore					= ( int score ) => { };
		public event Action<float> m_onTakeFuel					= ( float fuel ) => { };
		public event Action<float> m_onHitEnemy					= ( float damage ) => { };
		#endregion


		/// <summary>
		/// Shared spawn settings for one kind. Subclasses supply Prefab, and its ObjType picks
		/// which cap CanSpawnObject applies.
		/// </summary>
		[Serializable] class SpawnParameter
		{
			/// <summary>初期化でのスポーン数</summary>
			[Range( 0, 1000 ), SerializeField] public int m_initializeCount;

			/// <summary>生成したオブジェクトを配置するオブジェクト</summary>
			[SerializeField] public GameObject m_locateObject = null;

			/// <summary>
			/// When this many objects of the kind are alive, the timer is deactivated until one of
			/// them is destroyed.
			/// </summary>
			[Range( 0, 1000 ), SerializeField] public int m_maxCount = 10;

			/// <summary>スポーンする最小の頻度</summary>
			[Range( 0, 100 ), SerializeField] public float m_minTime = 1.0f;

			/// <summary>スポーンする最大の頻度</summary>
			[Range( 0, 100 ), SerializeField] public float m_maxTime = 1.0f;

			/// <summary>スポーンが反映されるまでの残り時間</summary>
			[NonSerialized] public Vallara.Timer m_spawnTimer = new Vallara.Timer();


			/// <summary>
			/// The base returns null, so SetSpawnTimer, which reads Prefab.ObjType, works only with
			/// the subclasses.
			/// </summary>
			public virtual SpaceObject Prefab { get { return null; } }
		}

		[Serializable] class ScoreParameter : SpawnParameter
		{
			/// <summary>スコアアイテムの生成に使うプレハブ</summary>
			[SerializeField] public SpaceScoreItem m_prefab = null;

			public override SpaceObject Prefab { get { return m_prefab; } }
		}	

		[Serializable] class FuelParameter : SpawnParameter
		{
			/// <summary>燃料アイテムの生成に使うプレハブ</summary>
			[SerializeField] public SpaceFuelItem m_prefab = null;

			public override SpaceObject Prefab { get { return m_prefab; } }
		}	

		[Serializable] class EnemyParameter : SpawnParameter
		{
			/// <summary>敵の生成に使うプレハブ</summary>
			[SerializeField] public SpaceEnemy m_prefab = null;

			public override SpaceObject Prefab { get { return m_prefab; } }
		}	


		#region Property
		/// <summary>
		/// Returns a fresh array, so callers cannot add to or remove from the internal list.
		/// </summary>
		public SpacePhysicalObject[] ObjectList { get { return m_objectList.ToArray(); } }
		#endregion

		/// <summary>リセットによるスポーン処理</summary>
		public void Reset()
		{
			// This guard keeps repeated Resets from adding duplicate entries.
			if( m_itemUtilityList.Count == 0 )
			{
				m_itemUtilityList.Add( new ItemUtilityInfo( m_scoreInfo, this.SpawnScoreItem ) );
				m_itemUtilityList.Add( new ItemUtilityInfo( m_fuelInfo, this.SpawnFuelItem ) );
				m_itemUtilityList.Add( new ItemUtilityInfo( m_enemyInfo, this.SpawnEnemy ) );			
			}

			// Initial spawns must happen before the timers are armed, so that CanSpawnObject
			// counts them when deciding whether to start each timer.
			InitializeSpawnObject();

			foreach( var itemInfo in m_itemUtilityList )
			{
				SetSpawnTimer( ref itemInfo.m_paramInfo );
			}
		}

		/// <summary>生成したオブジェクトのクリア処理</summary>
		public void Clear()
		{
			foreach( var itemInfo in m_itemUtilityList )
			{
				GameUtility.ClearChildGameObject( itemInfo.m_paramInfo.m_locateObject );
			}
		}

		/// <summary>スポーン処理</summary>
		public void Update()
		{
			foreach( var itemInfo in m_itemUtilityList )
			{
				Vallara.Timer spawnTimer = itemInfo.m_paramInfo.m_spawnTimer;
				spawnTimer.Update();

				// After a spawn, re-arming checks the cap again, so the timer stops once the new
				// object fills the last slot.
				if( spawnTimer.IsOver() )
				{
					itemInfo.m_spawnFunc();
					
					SetSpawnTimer( ref itemInfo.m_paramInfo );
				}
			}
		}

		/// <summary>存在状態の初期化によるスポーン初期化</summary>
		private void InitializeSpawnObject()
		{
			foreach( var itemInfo in m_itemUtilityList )
			{
				GameUtility.ClearChildGameObject( itemInfo.m_paramInfo.m_locateObject );
				// Initial spawns do not check m_maxCount, so m_initializeCount can exceed the cap.
				for( int i=0 ; i<itemInfo.m_paramInfo.m_initializeCount ; ++i )
				{
					itemInfo.m_spawnFunc();
				}
			}
		}

		private int FindObjectCount( EObjectType i_type )
		{
			List<SpacePhysicalObject> list =
			m_objectList.FindAll( ( SpacePhysicalObject obj ) => obj.ObjType == i_type );

			return list.Count;
		}

		/// <summary>
		/// Interpolates from max at level 1 down to min at level 99. For example, with min 1, max 5
		/// and level 50, rate = 1 - 49/98 = 0.5, giving 1 + 4 * 0.5 = 3.
		/// </summary>
		private float ComputeSpawnTime( float i_min, float i_max )
		{
			// If min is not below max, the level is ignored and min is the fixed interval.
			if( i_min >= i_max ) return i_min;

			float range	= i_max - i_min;
			float rate	= 1 - GetLevelRate();

			return i_min + range * rate;
		}

		/// <summary>
		/// Maps the level as (level - 1) / 98, so level 1 gives 0 and level 99 gives 1.
		/// </summary>
		public float GetLevelRate()
		{
			int stageLevel = m_getLevelFunc() - 1;
			int maxLevel = 98;

			return (float)stageLevel / (float)maxLevel;
		}

		/// <summary>
		/// Counts live objects of the given kind against that kind's cap. Any other type returns
		/// false.
		/// </summary>
		private bool CanSpawnObject( EObjectType i_type )
		{
			int count = FindObjectCount( i_type );

			switch( i_type )
			{
				case EObjectType.ScoreItem:
					return count < m_scoreInfo.m_maxCount;

				case EObjectType.FuelItem:
					return count < m_fuelInfo.m_maxCount;

				case EObjectType.Enemy:
					return count < m_enemyInfo.m_maxCount;
			}

			return false;
		}

		/// <summary>
		/// Deactivates the timer when the kind is full. Otherwise it sets a new interval scaled by
		/// the level.
		/// </summary>
		private void SetSpawnTimer( ref SpawnParameter io_param )
		{
			bool doSpawn = CanSpawnObject( io_param.Prefab.ObjType );
			io_param.m_spawnTimer.Active = doSpawn;

			if( !doSpawn ) return;

			float spawnTime = ComputeSpawnTime( io_param.m_minTime, io_param.m_maxTime );
			io_param.m_spawnTimer.Set( spawnTime );
		}

		/// <summary>
		/// Runs for every spawned object on destruction. Only stopped timers are re-armed, so a
		/// countdown already in progress is not restarted.
		/// </summary>
		private void OnDestroySpaceObject( SpacePhysicalObject i_obj )
		{
			m_objectList.Remove( i_obj );
			
			foreach( var itemInfo in m_itemUtilityList )
			{
				if( itemInfo.m_paramInfo.Prefab.ObjType != i_obj.ObjType ) continue;

				if( !itemInfo.m_paramInfo.m_spawnTimer.Active )
				{
					SetSpawnTimer( ref itemInfo.m_paramInfo );
				}
			}
		}

		private void SpawnScoreItem()
		{
			VallaraDebug.NullAssert( m_scoreInfo.m_locateObject );
			VallaraDebug.NullAssert( m_scoreInfo.m_prefab );

			var item = GameObject.Instantiate( m_scoreInfo.m_prefab ) as SpaceScoreItem;

			// The random position provider receives the negated object size as its offset.
			item.Position = m_getRandomFunc( -item.ObjSize );
			item.m_onTakeScore += m_onTakeScore;
			item.m_onDestroy += this.OnDestroySpaceObject;

			// Listing the object right away means the next cap check already counts it.
			m_objectList.Add( item );
			GameUtility.AttachParentGameObject( item.gameObject, m_scoreInfo.m_locateObject );
		}

		private void SpawnFuelItem()
		{
			VallaraDebug.NullAssert( m_fuelInfo.m_locateObject );
			VallaraDebug.NullAssert( m_fuelInfo.m_prefab );

			var item = GameObject.Instantiate( m_fuelInfo.m_prefab ) as SpaceFuelItem;

			item.Position = m_getRandomFunc( -item.ObjSize );
			item.m_onTakeFuel += m_onTakeFuel;
			item.m_onDestroy += this.OnDestroySpaceObject;

			m_objectList.Add( item );
			GameUtility.AttachParentGameObject( item.gameObject, m_fuelInfo.m_locateObject );
		}

		private void SpawnEnemy()
		{
			VallaraDebug.NullAssert( m_enemyInfo.m_locateObject );
			VallaraDebug.NullAssert( m_enemyInfo.m_prefab );

			var enemy = GameObject.Instantiate( m_enemyInfo.m_prefab ) as SpaceEnemy;

			enemy.Position = m_getRandomFunc( -enemy.ObjSize );
			enemy.m_onHit += m_onHitEnemy;
			enemy.m_onDestroy += this.OnDestroySpaceObject;

			m_objectList.Add( enemy );
			GameUtility.AttachParentGameObject( enemy.gameObject, m_enemyInfo.m_locateObject );


			//パラメーターを渡す
            VallaraDebug.NullAssert( m_enemyParameter, "Not set m_enemyParameter!" );

            int level = m_getLevelFunc();
            
            // Picks one of the current level's enemy parameter sets uniformly. The integer
            // Random.Range excludes its upper bound, so every index is valid.
            List<Gameplay.Minigame.Space.EnemyParameter> enemyParameterList = m_enemyParameter.GetEnemyList( level );
            
            VallaraDebug.Assert( enemyParameterList.Count > 0, "Not found enemyParam! level=" + level );

            int randomIndex = UnityEngine.Random.Range( 0, enemyParameterList.Count );
            Gameplay.Minigame.Space.EnemyParameter parameter = enemyParameterList[ randomIndex ];
            
            enemy.SetParameter( parameter );
        }
		
		
		
		/// <summary>
		/// Pairs a kind's spawn settings with the method that spawns one object of that kind.
		/// </summary>
		private class ItemUtilityInfo
		{
			public SpawnParameter m_paramInfo;
			public System.Action m_spawnFunc;
			
			public ItemUtilityInfo( SpawnParameter i_param, System.Action i_func )
			{
				m_paramInfo	= i_param;
				m_spawnFunc	= i_func;
			}
		}
	}
}
