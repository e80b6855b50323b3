/*
 * Runs the space minigame: builds a tiled background with wall and end-line objects, finds or
 * creates the HUD, and drives a Ready → Game → Result state machine from Update. Score is mirrored
 * into the HUD, while fuel and bomb energy have no field of their own and are read back from the
 * HUD sliders, so the HUD must exist before any of them is set. Start therefore builds the
 * background first (fixing FieldSize), then the UI, then calls Reset. Awake wires the spawn
 * controller with callbacks for random positions, the current level and item or enemy contacts,
 * and InitializeUI wires the HUD's bomb events and its map's object-list query back to this class.
 */
using System.Collections.Generic;

using UnityEngine;

using GameSystem;
using GameSystem.Minigame;
using Sound;
using Vallara;


namespace Gameplay.Minigame.Space
{
public class SpaceMinigameManager : MinigameSceneBase
{
	/// <summary>
	/// Fuel level, as a fraction from 0 to 1, given to the tank on every Reset.
	/// </summary>
	[Header( "Fuel" )]
	[SerializeField, Range( 0f, 1f )]
	float					m_initFuel		= 0.8f;

	/// <summary>
	/// Seconds a full tank lasts before any bomb is used; the BombCount setter shortens it.
	/// </summary>
	[SerializeField, Range( 0.1f, 300f )]
	float					m_useFuelTime	= 20f;


	[Range( FixedValue.MIN_LEVEL, FixedValue.MAX_LEVEL ), Header( "Level" )]
	[SerializeField]
	int						m_initLevel		= 1;

	/// <summary>
	/// Each time this timer runs over, the level rises by one until FixedValue.MAX_LEVEL.
	/// </summary>
	[SerializeField]
	Timer					m_levelTimer	= new Timer();


	[Header("Bomb")]
	[SerializeField,Range( 0f, 1f )]
	float					m_initBomb		= 0f;

	/// <summary>
	/// Seconds needed to charge bomb energy from 0 to 1 while the player is active.
	/// </summary>
	[SerializeField, Range( 0.1f, 600f )]
	float					m_useBombTime	= 60f;

	/// <summary>
	/// Fraction of m_useFuelTime removed from the tank's lifetime for each bomb used.
	/// </summary>
	[SerializeField, Range( 0f, 1f )]
	float					m_bombFuelDamage= 0.2f;


	[SerializeField]
	[Header("Prefab")]
	SpaceMinigameUI			m_uiPrefab		= null;

	[SerializeField]
	UISprite				m_bgSpritePrefab	= null;


	/// <summary>
	/// Number of background tile columns; the tile rows come from m_bgHeightCell, and the tile
	/// count is columns × rows.
	/// </summary>
	[SerializeField, Range( 1, 999 ), Header("Background")]
	int					m_bgWidthCell		= 6;

	[SerializeField, Range( 1, 999 )]
	int					m_bgHeightCell		= 4;

	[SerializeField]
	UIGrid				m_bgGrid			= null;

	/// <summary>
	/// Parent for the SpaceFieldWall objects made in InitializeBackground.
	/// </summary>
	[SerializeField]
	GameObject			m_bgCollisionLocate	= null;

	/// <summary>
	/// Parent for the SpaceEndLine objects made in InitializeBackground.
	/// </summary>
	[SerializeField]
	GameObject			m_bgEndLineLocate	= null;

	
	[Header( "Spawn" )]
	[SerializeField]
	SpaceSpawnController		m_spawnController	= new SpaceSpawnController();


	int							m_score				= 0;

	int							m_level				= 1;

	int							m_bombCount			= 0;

	/// <summary>
	/// Seconds a full tank lasts at the current bomb count; UseFuel burns 1/this per second.
	/// </summary>
	float						m_currentUseFuelTime= 1f;

	/// <summary>
	/// Player position captured in Awake; every Reset puts the player back here.
	/// </summary>
	Vector3						m_defaultPlayerPosition	= Vector3.zero;
	

	SpacePlayer					m_playerObject		= null;

	SpaceMinigameUI				m_uiManager			= null;

	UIScrollView				m_scrollView		= null;

	FSMState					m_fsmState			= new FSMState();


	/// <summary>
	/// Negative values are stored as 0, and each write also updates the HUD label.
	/// </summary>
	public int Score
	{
		set
		{
			m_score = Mathf.Max( 0, value );

			VallaraDebug.NullAssert( CurrentUI );
			CurrentUI.Score = Score;
		}
		get{	return m_score;		}
	}

	/// <summary>
	/// The HUD slider holds the fuel value itself, so writes are clamped to 0–1 and reads need a
	/// HUD.
	/// </summary>
	public float Fuel
	{
		set
		{
			VallaraDebug.NullAssert( CurrentUI );
			CurrentUI.Fuel = Mathf.Clamp01( value );
		}
		get
		{
			VallaraDebug.NullAssert( CurrentUI );
			return CurrentUI.Fuel;
		}
	}

	public float BombEnergy
	{
		set
		{
			VallaraDebug.NullAssert( CurrentUI );
			CurrentUI.BombEnergy = Mathf.Clamp01( value );
		}
		get
		{
			VallaraDebug.NullAssert( CurrentUI );
			return CurrentUI.BombEnergy;
		}
	}

	/// <summary>
	/// Recomputes the fuel lifetime from scratch. With 20 s and 0.2 damage, a count of 2 gives 20 −
	/// 20 × 0.4 = 12 s, while a count of 5 gives 0, which is raised to the 1 s floor.
	/// </summary>
	public int BombCount
	{
		set
		{
			m_bombCount = value;
			m_currentUseFuelTime = m_useFuelTime;
			m_currentUseFuelTime -= ( m_useFuelTime * ( value * m_bombFuelDamage ) );
			m_currentUseFuelTime = Mathf.Max( m_currentUseFuelTime, 1f );
		}
		get{	return m_bombCount;		}
	}

	
	/// <summary>
	/// Size of one background cell, or zero without a grid. InitializeBackground sets it from the
	/// sprite prefab, so it is only meaningful after Start has begun.
	/// </summary>
	Vector2 BGSize
	{
		get
		{
			if( m_bgGrid == null )	return Vector2.zero;

			Vector2 vec = Vector2.zero;
			vec.x = m_bgGrid.cellWidth;
			vec.y = m_bgGrid.cellHeight;

			return vec;
		}
	}

	/// <summary>
	/// Size of the whole playfield; for example, 256×256 cells in a 6×4 layout give 1536×1024.
	/// </summary>
	Vector2 FieldSize
	{
		get
		{
			Vector2 vec = Vector2.zero;
			vec.x = BGSize.x * m_bgWidthCell;
			vec.y = BGSize.y * m_bgHeightCell;

			return vec;
		}
	}

	/// <summary>
	/// Writing also sets the base class's MinigameUI, so both always refer to the same HUD.
	/// </summary>
	SpaceMinigameUI CurrentUI
	{
		set
		{
			m_uiManager = value;
			MinigameUI = value;
		}
		get{	return m_uiManager;		}
	}


	/// <summary>
	/// The player must be a child of this object. All callbacks and states are registered here,
	/// once, before Start and Reset use them.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		m_playerObject = GetComponentInChildren<SpacePlayer>();
		VallaraDebug.NullAssert( m_playerObject, "Not found m_playerObject!" );

		m_playerObject.m_onCrashed += OnCrashedPlayerObject;
		m_defaultPlayerPosition = m_playerObject.Position;

		m_spawnController.m_getRandomFunc	+= GetRandomLocatePosition;
		m_spawnController.m_getLevelFunc	+= GetLevel;
		m_spawnController.m_onTakeScore		+= OnTakeScoreItem;
		m_spawnController.m_onTakeFuel		+= OnTakeFuelItem;
		m_spawnController.m_onHitEnemy		+= OnEnemyHitPlayer;

		RegistryState();
	}

	/// <summary>
	/// Order matters: FieldSize must be known before InitializeUI passes it to the HUD, and Reset
	/// writes score and fuel through the HUD.
	/// </summary>
	protected override void Start() {
		base.Start();

		InitializeBackground();

		InitializeUI();

		Reset();
	}

	protected override void Update() {
		base.Update();

		m_fsmState.Update();
	}

	/// <summary>
	/// The HUD may live under a separate UI field rather than under this object, so it is destroyed
	/// explicitly here.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		if( CurrentUI != null )
		{
			Object.Destroy( CurrentUI.gameObject );
		}
	}

	/// <summary>
	/// Restores the starting values, clears spawned objects, returns the player to the start
	/// position and re-enters Ready.
	/// </summary>
	public override void Reset()
	{
		InitializeParameter();

		m_spawnController.Reset();

		m_playerObject.Restart( m_defaultPlayerPosition );

		m_fsmState.ChangeState( State_Ready );
	}

	/// <summary>
	/// オブジェクトリストを返す
	/// </summary>
	public SpacePhysicalObject[] GetObjectList()
	{
		// Spawned objects come first and the player is always last; the HUD map pairs its points
		// with this order.
		List<SpacePhysicalObject> list = new List<SpacePhysicalObject>();
		list.AddRange( m_spawnController.ObjectList );
		list.Add( m_playerObject );

		return list.ToArray();
	}

	public int GetLevel() { return m_level; }


	/// <summary>
	/// 燃料を使う
	/// </summary>
	public void UseFuel()
	{
		// Burns fuel at 1/useTime per second; for example, 20 s with a 0.016 s frame removes
		// 0.0008. A non-positive time would burn 1000 per second.
		float useTime	= m_currentUseFuelTime;
		float usePerSec	= ( useTime > 0 ) ? ( 1 / useTime ) : 1000f;
		float useValue	= usePerSec * Time.deltaTime;

		Fuel -= useValue;
	}

	public bool IsEmptyFuel() { return Fuel <= 0f; }


	protected override void OnPause()
	{
		base.OnPause();

		PauseObject( true );
	}

	protected override void OnResume()
	{
		base.OnResume();

		PauseObject( false );
	}

	/// <summary>
	/// Sets Pause on the SpaceObject components found under this object.
	/// </summary>
	void PauseObject( bool i_pause )
	{
		SpaceObject[] objs = GetComponentsInChildren<SpaceObject>();
		foreach( var obj in objs )
		{
			obj.Pause = i_pause;
		}
	}



	/// <summary>
	/// BombCount = 0 also restores the full fuel lifetime.
	/// </summary>
	void InitializeParameter()
	{
		Score = 0;

		BombCount = 0;

		Fuel = m_initFuel;

		m_level = m_initLevel;

		BombEnergy = m_initBomb;
	}


	/// <summary>
	/// Does nothing once a HUD exists, so the event subscriptions below are made only once. It
	/// reuses a SpaceMinigameUI already in the main UI field, or creates the field and instantiates
	/// the prefab.
	/// </summary>
	void InitializeUI()
	{
		if( CurrentUI == null )
		{
			// なければ作る
			UIFieldManager field = RootFieldManagerGeneric<UIFieldManager>.FindField( UIFieldManager.MAINUI_FIELD_NAME );
			field = field ?? UIFieldManager.CreateField( UIFieldManager.MAINUI_FIELD_NAME, 10f, RootFieldManager.EPosition.Center );

			VallaraDebug.NullAssert( field );

			CurrentUI = field.FindChildObject<SpaceMinigameUI>();

			if( CurrentUI == null )
			{
				CurrentUI = Instantiate( m_uiPrefab ) as SpaceMinigameUI;

				VallaraDebug.NullAssert( CurrentUI );

				field.AttachObject( CurrentUI.gameObject );
			}

			CurrentUI.m_onStartBomb		+= OnStartBombAttack;
			CurrentUI.m_onFinishBomb	+= OnFinishBombAttack;
			CurrentUI.m_getObjListFunc	+= GetObjectList;
			CurrentUI.FieldSize			= FieldSize;
		}
	}

	/// <summary>
	/// Rebuilds the background grid. Old tiles are removed, the cell size is taken from the sprite
	/// prefab, and columns × rows new tiles are laid out. One wall and one end line are made for
	/// each value of their enums, sized to FieldSize, and the containing field is switched to
	/// scroll mode.
	/// </summary>
	void InitializeBackground()
	{
		VallaraDebug.NullAssert( m_bgGrid );
		VallaraDebug.NullAssert( m_bgSpritePrefab );
		VallaraDebug.NullAssert( m_bgCollisionLocate );
		VallaraDebug.NullAssert( m_bgEndLineLocate );

		List<Transform> listChildren = m_bgGrid.GetChildList();
		foreach( var t in listChildren )
		{
			m_bgGrid.RemoveChild( t );
			Object.Destroy( t.gameObject );
		}

		// Childを切り離し
		m_bgGrid.transform.DetachChildren();

		
		int columnCount = Mathf.Max( m_bgWidthCell, 1 );
		int rowCount	= Mathf.Max( m_bgHeightCell, 1 );
		int spriteCount	= ( columnCount * rowCount );

		// クリッピング単位は四角形限定
		Vector4 clipPos = m_bgSpritePrefab.drawingDimensions;
		// Cell size comes from the sprite's drawing rectangle; for example, (-128, -96, 128, 96)
		// gives a 256×192 cell.
		m_bgGrid.cellWidth	= Mathf.Abs( clipPos.z - clipPos.x );
		m_bgGrid.cellHeight	= Mathf.Abs( clipPos.w - clipPos.y );
		m_bgGrid.arrangement = UIGrid.Arrangement.Horizontal;
		m_bgGrid.pivot = UIWidget.Pivot.Center;
		m_bgGrid.maxPerLine = columnCount;
		m_bgGrid.sorting = UIGrid.Sorting.Alphabetic;

		for( int index = 0; index < spriteCount; ++index )
		{
			var sprite = Instantiate( m_bgSpritePrefab ) as UISprite;
			VallaraDebug.NullAssert( sprite );

			// Zero-padded names such as Sprite_02 and Sprite_10 keep the Alphabetic sort in
			// creation order.
			sprite.name = "Sprite_" + index.ToString( "D2" );
		
			GameUtility.AttachParentGameObject( sprite.gameObject, m_bgGrid.gameObject );
        }

		m_bgGrid.Reposition();

		// 当たり判定生成
		foreach( SpaceFieldWall.EWallPosition position in System.Enum.GetValues( typeof(SpaceFieldWall.EWallPosition) ) )
		{
			GameObject colliderGameObj			= new GameObject();
            SpaceFieldWall		spaceFieldWall	= colliderGameObj.AddComponent<SpaceFieldWall>();
			spaceFieldWall.Initialize( position, FieldSize );
			GameUtility.AttachParentGameObject( colliderGameObj, m_bgCollisionLocate );
		}

		// 隕石生成区間生成
		foreach( SpaceEndLine.EWallPosition position in System.Enum.GetValues( typeof(SpaceEndLine.EWallPosition) ) )
		{
			GameObject colliderGameObj		= new GameObject();
            SpaceEndLine	spaceEndLine	= colliderGameObj.AddComponent<SpaceEndLine>();
			spaceEndLine.Initialize( position, FieldSize );
			GameUtility.AttachParentGameObject( colliderGameObj, m_bgEndLineLocate );
		}

		Game2DFieldManager field = RootFieldManagerGeneric<Game2DFieldManager>.FindFieldFromChildObject( gameObject );

		VallaraDebug.NullAssert( field );
		
		field.Mode = RootFieldManager.EMode.Scroll;
		m_scrollView = field.GetScrollComponent();

		VallaraDebug.NullAssert( m_scrollView );
	}

	/// <summary>
	/// Moves the view opposite to the player and offsets the clip region to match, so the player
	/// stays centred. RestrictWithinBounds then pulls the view back at the field edges.
	/// </summary>
	void ScrollBG()
	{
		m_scrollView.transform.localPosition = -m_playerObject.Position;
		m_scrollView.panel.clipOffset = m_playerObject.Position;
		m_scrollView.RestrictWithinBounds( true );
	}

	/// <summary>
	/// The direction indicator is shown only while input is pressed; the input centre is converted
	/// into a position in the main UI field.
	/// </summary>
	void ApplyPlayerDirectionUI()
	{
		if( m_playerObject == null )	return;

		CurrentUI.ActiveInput = m_playerObject.CurrentInput.IsPress;

		if( m_playerObject.CurrentInput.IsPress )
		{
			CurrentUI.InputDirectionFlags = m_playerObject.CurrentInput.DirectionFlags;
			Vector3 pos = RootFieldManagerGeneric<UIFieldManager>.FindField( UIFieldManager.MAINUI_FIELD_NAME ).GetTouchPosition( m_playerObject.CurrentInput.CenterPosition );

			CurrentUI.InputPosition = pos;
		}
	}


	/// <summary>
	/// Stops counting once the level reaches the maximum.
	/// </summary>
	void UpdateLevel()
	{
		if( m_level >= FixedValue.MAX_LEVEL )	return;

		m_levelTimer.Update();
		if( m_levelTimer.IsOver() )
		{
			m_levelTimer.Reset();
			m_level++;
		}
	}


	Vector3 GetRandomLocatePosition()
	{
		return GetRandomLocatePosition( Vector2.zero );
	}

	/// <summary>
	/// Picks a random cell that does not touch the player's cell-sized area, then a point within
	/// half a cell (plus i_offset) of that cell's centre; with 256-wide cells and no offset, that
	/// is ±128. If every cell is excluded, any point in the field, widened by the offset, is used
	/// instead.
	/// </summary>
	Vector3 GetRandomLocatePosition( Vector2 i_offset )
	{
		VallaraDebug.NullAssert( m_bgGrid );

		List<Transform> listGrid = FindCanLocateList();

		if( listGrid.Count == 0 )
		{
			// 指定位置から新規に配置する。
			Vector2 halfFieldSize = ( ( FieldSize * 0.5f ) + i_offset );
			return GameUtility.GetRandomVector2( -halfFieldSize, halfFieldSize );
		}

		// 位置をランダムに決める
		int index = Random.Range( 0, listGrid.Count );
		Transform randomLocateTrans		= listGrid[ index ];
		Vector2 randomGridRange			= BGSize * 0.5f + i_offset;
		Vector3 randomPos				= GameUtility.GetRandomVector2( -randomGridRange, randomGridRange );
		Vector3 gridlocalPos			= randomLocateTrans.localPosition;

		return gridlocalPos + randomPos;
	}


	/// <summary>
	/// 配置しても大丈夫なエリアを返す。
	/// </summary>
	List<Transform> FindCanLocateList()
	{
		VallaraDebug.NullAssert( m_bgGrid );
		VallaraDebug.NullAssert( m_playerObject );

		Vector3 center = m_playerObject.Position;

		float cellWidth		= m_bgGrid.cellWidth;
		float cellHeight	= m_bgGrid.cellHeight;
		float panelHalfWidth= cellWidth * 0.5f;
		float panelHalfHeight=cellHeight * 0.5f;

		// 四角形表示用の4点
		Vector3[] points = new Vector3[4];
										points[0] = center + new Vector3( -panelHalfWidth, panelHalfHeight, 0 );// 左上

										points[1] = points[0] + new Vector3( cellWidth, 0, 0 );// 右上

										points[2] = points[1] + new Vector3( 0, -cellHeight, 0 );// 右下

										points[3] = points[2] + new Vector3( -cellWidth, 0.0f, 0 );// 左下

		List<Transform> childNodes = m_bgGrid.GetChildList();

		{
			foreach( var point in points )
			{
				childNodes.RemoveAll( delegate ( Transform trans )
				{
					Vector3 pos = trans.localPosition;
					if( ( pos.x - panelHalfWidth <= point.x ) && ( pos.x + panelHalfWidth >= point.x )
						&& ( pos.y - panelHalfHeight <= point.y ) && ( pos.y + panelHalfHeight >= point.y ) )
					{
						return true;
					}
					return false;
				} );
			}
		}

		return childNodes;
	}


	/// <summary>
	/// Charges at 1/m_useBombTime per second; with 60 s, a full charge takes a minute of active
	/// play. The HUD ignores these writes while a bomb effect is running.
	/// </summary>
	void ChargeBombEnergy()
	{
		float useTime	= m_useBombTime;
		float usePerSec	= ( useTime > 0 ) ? ( 1 / useTime ) : 1000f;
		float useValue	= usePerSec * Time.deltaTime;

		BombEnergy += useValue;
	}

	/// <summary>
	/// Plays the crash sound only when the player is active as the crash is triggered.
	/// </summary>
	void CrashPlayer()
	{
		if( m_playerObject.IsActive() )
		{
			m_playerObject.Crash();

			SoundManger.Instance.PlayOnceSE( ESEType.Space_Crash );
		}
	}


	/// <summary>
	/// A crash moves the game to Result only during the Game state; crashes at any other time are
	/// ignored.
	/// </summary>
	void OnCrashedPlayerObject()
	{
		if( m_fsmState.IsCurrent( State_Game ) )
		{
			m_fsmState.ChangeState( State_Result );
		}
	}

	void OnTakeScoreItem( int i_score )
	{
		Score += i_score;

		SoundManger.Instance.PlayOnceSE( ESEType.Space_GetHamster );
	}

	void OnTakeFuelItem( float i_value )
	{
		Fuel += i_value;

		SoundManger.Instance.PlayOnceSE( ESEType.Space_GetFuel );
	}

	/// <summary>
	/// Damage applies only when the player can receive it; it removes fuel directly and sets the
	/// player's damage flag.
	/// </summary>
	void OnEnemyHitPlayer( float i_damage )
	{
		if( GameFixedValue.DebugInvincibleUFOMode )	return;

		if( m_playerObject.CanReceiveDamage() )
		{
			m_playerObject.DamageFlag = true;
			Fuel -= i_damage;

			SoundManger.Instance.PlayOnceSE( ESEType.Space_HitEnemy );
		}
	}


	/// <summary>
	/// The player cannot be hurt while the bomb effect plays.
	/// </summary>
	void OnStartBombAttack()
	{
		m_playerObject.Invincible = true;
	}

	/// <summary>
	/// The HUD re-enables charging before raising this event, so the zero written here reaches the
	/// slider. Each bomb clears all spawned objects and, through BombCount, shortens the fuel
	/// lifetime.
	/// </summary>
	void OnFinishBombAttack()
	{
		BombEnergy = 0;
		m_spawnController.Clear();
		BombCount++;

		m_playerObject.Invincible = false;
	}


	void RegistryState()
	{
		m_fsmState.Reset();
		m_fsmState.Registry( State_Ready, State_Ready_Begin,	State_Ready_End );
		m_fsmState.Registry( State_Game , State_Game_Begin,		State_Game_End );
		m_fsmState.Registry( State_Result , State_Result_Begin,	State_Result_End );
	}

	/// <summary>
	/// The scene stays paused and the HUD disabled until the ready animation finishes.
	/// </summary>
	void State_Ready_Begin()
	{
		Pause = true;
		CurrentUI.EnableUI = false;

		StartRecord();

		CurrentUI.ShowReadyAnimation();
	}

	void State_Ready()
	{
		if( !CurrentUI.IsPlayReadyAnimation )
		{
			m_fsmState.ChangeState( State_Game );
		}
	}

	void State_Ready_End()
	{
		Pause = false;
		CurrentUI.EnableUI = true;
	}


	void State_Game_Begin()
	{
		if( MinigameStorage.Instance.RecordFlag )
		{
			RecordUI.Instance.Show( RecordUI.EPosition.Left );
		}
	}

	/// <summary>
	/// Per-frame order: level, scroll, input display, spawns. Bomb charge and fuel burn run only
	/// while the player is active, and empty fuel crashes the player, which leads to Result through
	/// OnCrashedPlayerObject.
	/// </summary>
	void State_Game()
	{
		if( Pause )	return;

		UpdateLevel();

		ScrollBG();

		ApplyPlayerDirectionUI();

		m_spawnController.Update();

		if( m_playerObject.IsActive() )
		{
			ChargeBombEnergy();

			UseFuel();

			if( IsEmptyFuel() )
			{
				CrashPlayer();
			}
		}
	}

	void State_Game_End()
	{
		RecordUI.Instance.Hide();
	}


	/// <summary>
	/// Pauses the scene and hands the final score to the base class's result display.
	/// </summary>
	void State_Result_Begin()
	{
		Pause = true;

		ShowResult( Score );
	}
	
	/// <summary>
	/// Result does no work each frame.
	/// </summary>
	void State_Result()
	{
	}

	void State_Result_End()
	{
	}
}
}
